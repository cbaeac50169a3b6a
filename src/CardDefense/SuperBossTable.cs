using System.Collections.Generic;

namespace CardDefense
{
	/// <summary>
	/// Super bosses by group; a group holds one row per month (1..12).
	/// </summary>
	public class SuperBossTable : DataTable<SuperBossTable, SuperBossTable.Item>
	{
		public class Item : DataItem
		{
			public int group;
			public int month;
		}

		public SuperBossTable()
		{
			Load("db_superboss");
		}

		/// <summary>
		/// The rows of the group keyed by month; empty for an unknown group.
		/// </summary>
		public Dictionary<int, Item> GetSuperBossByGroup(int group)
		{
			var ret = new Dictionary<int, Item>();
			foreach (Item item in Values)
			{
				if (item.group == group)
					ret[item.month] = item;
			}
			return ret;
		}
	}
}
