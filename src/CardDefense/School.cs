namespace CardDefense
{
	/// <summary>
	/// Element of a skill (SkillTable elements) and of an energy ball. Normal is physical and goes
	/// against def; the others go against mdef and index Character.attrDmgReduce, so they stay
	/// within 1..5.
	/// </summary>
	public enum School
	{
		Normal,
		Fire,
		Dark,
		Poison,
		Frost,
		Light,
	}

	/// <summary>
	/// Element names as the character code compares them against a skill's School.
	/// </summary>
	public static class MonsterAttr
	{
		public const School Normal = School.Normal;
	}
}
