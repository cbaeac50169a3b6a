namespace CardDefense
{
	/// <summary>
	/// Timed boosts, by the full subType of the item that grants them; the same number is the
	/// ability of ItemBaffAbilityData and the id of its ItemBaffTable row.
	/// </summary>
	public enum ItemBaffType
	{
		Unknow = 0,
		Battle_Experience = 2001,
		Strengthen_Experience = 2002,
		Forging_Experience = 2003,
		AP_Per_Recover = 2004,
		Base_Life_Upgrade = 2005,
		Base_Invincible = 2006,
		Battle_Team_Attack = 2007,
	}
}
