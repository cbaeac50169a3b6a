namespace CardDefense
{
	/// <summary>
	/// What pays for continuing a lost fight: a revive item or gems.
	/// </summary>
	public enum ReviveOption
	{
		Item,
		Gems,
	}
}
