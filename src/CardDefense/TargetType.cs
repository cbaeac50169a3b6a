namespace CardDefense
{
	/// <summary>
	/// Whom a skill aims at (SkillTable targetType). SkillTable.Item.Setup splits it into
	/// TargetType2 (side), TargetType3 (single or all) and TargetType4 (which single one).
	/// </summary>
	public enum TargetType
	{
		Self,
		FriendHero,
		FriendHeroNearest,
		FriendHeroMostHp,
		FriendHeroLeastHp,
		Friend,
		FriendNearest,
		FriendMostHp,
		FriendLeastHp,
		EnemyHero,
		EnemyHeroNearest,
		EnemyHeroMostHp,
		EnemyHeroLeastHp,
		Enemy,
		EnemyNearest,
		EnemyMostHp,
		EnemyLeastHp,
		Tile,
		AllFriends,
		AllEnemies,
		All,
	}

	/// <summary>
	/// The side a skill picks its targets from.
	/// </summary>
	public enum TargetType2
	{
		Self,
		Friend,
		FriendHero,
		Enemy,
		All,
	}

	/// <summary>
	/// One target or every target in reach.
	/// </summary>
	public enum TargetType3
	{
		Single,
		All,
	}

	/// <summary>
	/// Which single target is kept; Null for skills aimed at the caster.
	/// </summary>
	public enum TargetType4
	{
		Null,
		Farest,
		Nearest,
		MostHp,
		LeastHp,
	}
}
