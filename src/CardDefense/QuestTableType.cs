namespace CardDefense
{
	/// <summary>
	/// Last digit of a gather quest type: Cycle counts wins of its target quest, Group counts
	/// wins of any quest in its target group (see GatherQuestTable's indexes).
	/// </summary>
	public enum QuestTableType
	{
		Cycle = 1,
		Group = 5,
	}
}
