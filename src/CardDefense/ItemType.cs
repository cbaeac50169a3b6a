namespace CardDefense
{
	/// <summary>
	/// Kind of a card or item row (the cardType column). The tens digit is the family: 1x
	/// characters, 2x equipment, 3x items (11 and 21 are growth cards). Every item table row is
	/// 30, which is both Item and Props (the props warehouse holds them).
	/// </summary>
	public enum ItemType
	{
		Character = 10,
		Equip = 20,
		Weapon = 22,
		Armor = 23,
		Item = 30,
		Props = 30,
		MiscItem = 31,
		GameItem = 32,
	}
}
