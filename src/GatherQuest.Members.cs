public partial class GatherQuest
{
	/// <summary>
	/// Gather quest types (the type column) of the timed quests that repeat daily on the
	/// forenoon schedule.
	/// </summary>
	public enum QuestType
	{
		TimeFlag_PointB = 51,
		TimeFlag_PointC = 52,
		TimeFlag_Forenoon = 55,
	}
}
