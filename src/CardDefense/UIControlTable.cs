namespace CardDefense
{
	/// <summary>
	/// Switches for UI parts (UIControlByCSV.IdInCSV): a row with close set hides the part.
	/// </summary>
	public class UIControlTable : DataTable<UIControlTable, UIControlTable.Item>
	{
		public class Item : DataItem
		{
			public bool close;
		}

		public UIControlTable()
		{
			Load("db_uicontrol");
		}

		/// <summary>
		/// Parts without a row stay open.
		/// </summary>
		public bool IsClose(int id)
		{
			Item item;
			return mDict.TryGetValue(id, out item) && item.close;
		}
	}
}
