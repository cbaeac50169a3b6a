namespace CardDefense
{
	/// <summary>
	/// What a skill does to a target (SkillTable effectType). 100s change hp once, 200s are buffs,
	/// auras and marks kept in SkillBuffs, 300s take control of the target (Setup flags them for
	/// control immunity). Table cells give the member name.
	/// </summary>
	public enum EffectType
	{
		DD = 101,
		DH = 102,
		DDP = 103,
		DHP = 104,
		DDxAtt = 105,
		DHxAtt = 106,

		Buff = 201,
		BuffP = 202,
		Debuff = 203,
		DebuffP = 204,
		BuffAction = 205,
		BuffActionP = 206,
		DebuffAction = 207,
		DebuffActionP = 208,
		AuraP = 209,
		AuraN = 210,
		Leech = 211,
		Immune = 212,
		Invisible = 213,
		Energy = 214,

		Stun = 301,
		PhaseOut = 302,
		KnockBack = 303,
	}
}
