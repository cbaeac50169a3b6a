namespace CardDefense
{
	/// <summary>
	/// The attribute a buff changes (SkillTable effectCmd). Immune buffs use 200 and up: the value
	/// minus 200 indexes SkillTable.Item.immuneFlags (0 physical). Table cells give the member name.
	/// </summary>
	public enum EffectAttr
	{
		Command = 101,
		HPMax = 102,
		AttackPower = 103,
		CriticalChance = 104,
		CriticalDamage = 105,
		AttackSpeed = 106,
		Movement = 107,
		Def = 108,
		MDef = 109,

		PhysicalImmunity = 200,
	}
}
