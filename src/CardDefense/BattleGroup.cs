namespace CardDefense
{
	/// <summary>
	/// The team sent with quest/battle.start for a long battle: the long battle's formation group.
	/// </summary>
	public enum BattleGroup
	{
		Super = (int)FormationGroup.LongBattle,
	}
}
