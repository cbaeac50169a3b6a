namespace CardDefense
{
	/// <summary>
	/// Team numbers sent with quest/battle.start besides the formation groups (1..6); long battles
	/// always fight with the Super group.
	/// </summary>
	public enum BattleGroup
	{
		Super = 7,
	}
}
