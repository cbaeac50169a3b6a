namespace CardDefense
{
	/// <summary>
	/// Equipment slot of a character card; sent as its number with ownCards/save.characterEquip.
	/// </summary>
	public enum CharacterEquip
	{
		Weapon = 1,
	}
}
