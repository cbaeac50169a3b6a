/*
 * Holds simulated opponents loaded from db_fakeplayer, each with a rank and the levels and
 * rarities of four heroes, which the constructor packs into arrays after loading. Random picks one
 * row at random among those whose rank lies within five of the given player rank.
 */
using System.Collections.Generic;
using System.Linq;

namespace CardDefense
{
    /// <summary>
    /// 模拟数据表读取数据
    /// </summary>
    public class FakePlayerTable : DataTable<FakePlayerTable, FakePlayerTable.Item>
    {
        /// <summary>
        /// Created on the first Random call and reused afterwards.
        /// </summary>
        IRandom random;

        public class Item : DataItem
        {
            public int fightRank;
            public int rank;
            public int hero1Lv;
            public int hero2Lv;
            public int hero3Lv;
            public int hero4Lv;
            public int hero1Rarity;
            public int hero2Rarity;
            public int hero3Rarity;
            public int hero4Rarity;
            public int[] heroLevels;
            public int[] heroRarities;
        }

        public FakePlayerTable()
        {
            Load("db_fakeplayer");

            foreach (var item in mDict)
            {
                var temp = item.Value;
                temp.heroLevels = new int[] { temp.hero1Lv, temp.hero2Lv, temp.hero3Lv, temp.hero4Lv };
                temp.heroRarities = new int[] { temp.hero1Rarity, temp.hero2Rarity, temp.hero3Rarity, temp.hero4Rarity };
            }
        }

        public Item Random(int playerRank)
        {
            if (random == null)
            {
                random = new FastRandom();
            }
            var list = new List<Item>();
            foreach (var item in mDict)
            {
                var p = item.Value;
                // The window is inclusive: for playerRank 20, ranks 15 through 25 qualify.
                if (p.rank >= playerRank - 5 && p.rank <= playerRank + 5)
                {
                    list.Add(p);
                }
            }
            if (list.Count == 0)
            {
                // When no opponent is in range the result is null, so callers must handle that.
                return null;
            }
            var num = random.NextInt(list.Count);
            return list[num];
        }
    }
}
