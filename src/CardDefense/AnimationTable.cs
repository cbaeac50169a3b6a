/*
 * Loads animation rows from db_animation and, right after loading, sorts them into two lookups
 * keyed by castAni: rows with a positive random value are grouped into lists in randomDic, and all
 * others go to criticalDic.
 */
using System.Collections.Generic;

namespace CardDefense
{
    public class AnimationTable : DataTable<AnimationTable, AnimationTable.Item>
    {
        public class Item : DataItem
        {
            public string castAni;
            public string animation;
            public int random;
            public float attackTime;
            public float hitTime;
            public float animationSpeed;
            public string sfxStart;
        }

        public Dictionary<string, Item> criticalDic = new Dictionary<string, Item>();
        public Dictionary<string, List<Item>> randomDic = new Dictionary<string, List<Item>>();

        public AnimationTable()
        {
            Load("db_animation");
            foreach(var item in mDict)
            {
                var itemData = item.Value;
                // When several non-random rows share a castAni, the one enumerated last replaces
                // the others in criticalDic.
                if(itemData.random > 0)
                {
                    if(!randomDic.ContainsKey(itemData.castAni))
                    {
                        randomDic[itemData.castAni] = new List<Item>();
                    }
                    var list = randomDic[itemData.castAni];
                    list.Add(itemData);
                }
                else
                {
                    criticalDic[itemData.castAni] = itemData;
                }
            }
        }
    }
}
