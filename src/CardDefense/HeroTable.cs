/*
 * Keeps hero rows (lv, chr, weapon) that load only when Load is called; each call empties mDict,
 * then reads "Test/" plus the given name.
 */
using System;

namespace CardDefense
{
	[Serializable()]
	public class HeroTable : DataTable<HeroTable, HeroTable.Item>
	{
		public HeroTable()
		{
		}

		public void Load(string strTable)
		{
			mDict.Clear();
			base.Load("Test/" + strTable);
		}


		[Serializable()]
		public class Item : DataItem
		{
			public int lv;
			public int chr;
			public int weapon;
		}
	}
}
