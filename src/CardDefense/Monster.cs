/*
 * Defines an enemy character that gets its card's default weapon and keeps the Incoming that
 * spawned it; DropManager reads that Incoming's flag to choose a treasure drop.
 */
using UnityEngine;

namespace CardDefense
{
    public class Monster : Character
    {
        private Incoming incoming;

        public void Init(CardTable.Item pData, Incoming pIncoming)
        {
            this.chrType = Character.ChrType.Enemy;

            if (pData.weaponCardid > 0)
            {
                realWeapon = false;
                weaponData = DataTable<CardTable, CardTable.Item>.Instance.GetData(pData.weaponCardid);
            }

            base.Init(pData);

            moveWhenScouting = true;
            incoming = pIncoming;
        }

        /// <summary>
        /// With no Incoming the flag is 0, so no drop flag matches.
        /// </summary>
        public byte flag { get { return (incoming == null) ? (byte)0 : incoming.flag; } }
    }
}
