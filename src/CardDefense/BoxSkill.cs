namespace CardDefense
{
	/// <summary>
	/// A summon box of the fight screen: brings the card of a prepared hero onto the field, then
	/// waits the card's summon cooldown.
	/// </summary>
	public class BoxSkill : Skill
	{
		public BoxSkill(Character pOwner, CardTable.Item pChrData)
			: base(pOwner, null)
		{
			chrData = pChrData;
			cooldown = pChrData.summonCd;
		}
	}
}
