namespace CardDefense
{
	/// <summary>
	/// How a skill reaches its targets (SkillTable castType). Melee, Instant and AllHit hit from
	/// the caster, Blink moves the caster next to the target, Bullet* fire a projectile and Fly*
	/// make the caster itself fly; Through pierces and Curve arcs to a floor point.
	/// </summary>
	public enum CastType
	{
		Melee,
		Instant,
		AllHit,
		Blink,
		Bullet,
		BulletThrough,
		BulletCurve,
		Fly,
		FlyThrough,
		FlyCurve,
	}
}
