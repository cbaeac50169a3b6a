namespace CardDefense
{
	/// <summary>
	/// Shape of a skill's reach (SkillTable rangeType), measured in tiles: Melee and Circle are
	/// a radius, Horizon is the skill's attackRect along the row, All is the whole field.
	/// </summary>
	public enum RangeType
	{
		Melee,
		Circle,
		Horizon,
		All,
	}
}
