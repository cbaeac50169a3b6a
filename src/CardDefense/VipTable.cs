namespace CardDefense
{
	/// <summary>
	/// VIP levels (vip, from 0): runeExp is the experience that reaches the level, gemGoldLimit
	/// and gemApLimit the gem purchases allowed at it.
	/// </summary>
	public class VipTable : DataTable<VipTable, VipTable.Item>
	{
		public class Item : DataItem
		{
			public int vip;
			public int runeExp;
			public int gemGoldLimit;
			public int gemApLimit;
			public string vipTitle;
			public string vipPowerMemo;
		}

		public VipTable()
		{
			Load("db_vip");
		}

		/// <summary>
		/// The row of the VIP level; null past the last level.
		/// </summary>
		public Item GetItemByVip(int vip)
		{
			foreach (Item item in Values)
			{
				if (item.vip == vip)
					return item;
			}
			return null;
		}
	}
}
