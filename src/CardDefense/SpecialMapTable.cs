/*
 * Loads special map rows from db_SpecialMap, each one opening at a player rank. CheckMapRank finds
 * the map that opens at a given rank through an index built lazily on first use. SetRankUpEvent
 * queues a rank-up event for each map that a rise from the player's current rank would open.
 */
namespace CardDefense
{
    using System.Collections.Generic;
    using Renmeto;

    public class SpecialMapTable : DataTable<SpecialMapTable, SpecialMapTable.Item>
    {
        private Dictionary<int, Item> openMapRank = new Dictionary<int, Item>();

        public SpecialMapTable()
        {
            Load("db_SpecialMap");
        }

        public Item CheckMapRank(int rank)
        {
            // The index is rebuilt whenever it is empty, so with no rows loaded every call rescans
            // the table.
            if (this.openMapRank.Count == 0)
            {
                this.SetupItem();
            }
            if (this.openMapRank.ContainsKey(rank))
            {
                // openMapRank is filled by SetupItem on the first check.
                return this.openMapRank[rank];
            }
            return null;
        }

        private void SetupItem()
        {
            using (Dictionary<int, Item>.Enumerator enumerator = base.mDict.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Item value = enumerator.Current.Value;
                    // Keyed by openRank. Dictionary.Add throws if two maps share a rank.
                    this.openMapRank.Add(value.openRank, value);
                }
            }
        }

        public void SetRankUpEvent(int newRank)
        {
            int currentRank = DataCollectionFactory.CurrentPlayerData.CurrentRank;
            using (Dictionary<int, Item>.Enumerator enumerator = base.mDict.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Item value = enumerator.Current.Value;
                    // The range excludes the current rank and includes the new one. Going from
                    // rank 5 to 7 queues the maps opening at 6 and 7, but not at 5.
                    if ((value.openRank > currentRank) && (value.openRank <= newRank))
                    {
                        ASingleton<RankUpEvnetManager>.Instance.AddEvent(0x437, value.name);
                    }
                }
            }
        }

        public class Item : DataItem
        {
            public string name;
            public int questGroup;
            public string objName;
            public int openRank;
            public string showType;
            public string closeTip;

            public Item()
            {
            }
        }
    }
}
