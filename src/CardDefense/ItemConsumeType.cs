namespace CardDefense
{
	/// <summary>
	/// Consumable items by their full subType.
	/// </summary>
	public enum ItemConsumeType
	{
		Potion_AP = 1001,
	}
}
