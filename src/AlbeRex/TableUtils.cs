namespace AlbeRex
{
	using CardDefense;

	public static class TableUtils
	{
		/// <summary>
		/// The resource an id of unknown kind stands for: an item (an item whose cardType is not 30
		/// stands for its related card), else a card, else null.
		/// </summary>
		public static IResourceItem GetCorrectResourceItem(int id)
		{
			ItemTable.Item itemData = ItemTable.Find(id);
			if (itemData != null) {
				if (itemData.cardType != 30) {
					return itemData.relateCardData;
				}
				return itemData;
			}
			return CardTable.Find(id);
		}
	}
}
