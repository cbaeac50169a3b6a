/*
 * Serializable starting-team data: a named list of hero ids plus prepared states for each hero.
 * Reserialize rebuilds card data from the saved ids after making sure the card table is
 * initialized, and UpdateHeroPreparedItems only performs that initialization.
 */
using System;
using System.Collections.Generic;

namespace CardDefense
{
    [Serializable]
    public class InitialHeroTeam
    {
        public string name;
        public List<int> heroIds = new List<int>();
        public List<HeroPreparedData> heroPreparedDatas = new List<HeroPreparedData>();

        public void UpdateHeroPreparedItems()
        {
            if (!DataTable<CardTable, CardTable.Item>.IsAwake)
            {
                DataTable<CardTable, CardTable.Item>.Init();
            }
        }
    }

    [Serializable]
    public class HeroPreparedData
    {
        public int pos;
        public CardTable.Item chrData;

        public bool realWeapon = false;
        public CardTable.Item weaponData;

        public int? hp;
        public HeroRes res = new HeroRes();
        public TilePos moveTo = TilePos.Null;
        public int circleSkillId;

        // Serialize only to save player Hero states
        public int serializedChr;
        public int serializedChrLevel;
        public int serializedWeapon;

        public void Reserialize()
        {
            if (!DataTable<CardTable, CardTable.Item>.IsAwake) DataTable<CardTable, CardTable.Item>.Init();

            // The character entry is cloned and levelled by the gap between the saved level and
            // the table level, so table level 1 and saved level 5 call LevelUp with 4. An unknown
            // id leaves chrData null.
            chrData = DataTable<CardTable, CardTable.Item>.Instance.GetData(serializedChr);
            if(chrData != null)
            {
                chrData = chrData.CloneItem();
                Config.CardLevelUp.Instance.LevelUp(chrData, serializedChrLevel - chrData.lv);
            }

            // A positive saved weapon id marks a real weapon. Otherwise the character's default
            // weaponCardid is used, and weaponData keeps its old value when the character is
            // unknown.
            if (serializedWeapon > 0)
            {
                realWeapon = true;
                weaponData = DataTable<CardTable, CardTable.Item>.Instance.GetData(serializedWeapon);
            }
            else
            {
                realWeapon = false;
				if(chrData != null)weaponData = DataTable<CardTable, CardTable.Item>.Instance.GetData(chrData.weaponCardid);
            }
        }

        public void Unload()
        {
        }
    }

    public class HeroRes
    {
        public UnityEngine.Texture chatTex;
    }
}
