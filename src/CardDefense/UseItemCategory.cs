namespace CardDefense
{
	/// <summary>
	/// How an item is used, from the first two digits of its subType (ItemTable.Item.GetMainSubType):
	/// 10xx consumables, 20xx boosts (ItemBaffType), 30xx treasure boxes.
	/// </summary>
	public enum UseItemCategory
	{
		Consume = 10,
		Baff = 20,
		Treasure = 30,
	}
}
