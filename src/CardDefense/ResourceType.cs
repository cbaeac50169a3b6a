namespace CardDefense
{
	/// <summary>
	/// Kinds of card resources that can be requested ahead of use.
	/// </summary>
	public enum ResourceType
	{
		SmallIcon,
		LargeIcon,
		BattleModule,
		Voice,
	}
}
