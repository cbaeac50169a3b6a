namespace CardDefense
{
	public partial class ItemTable
	{
		public partial class Item
		{
			/// <summary>
			/// Whether this item is a prop (see GameDefines.IsProps).
			/// </summary>
			public bool? IsProps()
			{
				return GameDefines.IsProps(this);
			}
		}
	}
}
