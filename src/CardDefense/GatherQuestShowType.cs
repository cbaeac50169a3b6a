namespace CardDefense
{
	/// <summary>
	/// Show type the server keeps per gather quest: 0 hidden (claimed), NC shown and not yet
	/// completed, so its counter still grows.
	/// </summary>
	public enum GatherQuestShowType
	{
		NC = 1,
	}
}
