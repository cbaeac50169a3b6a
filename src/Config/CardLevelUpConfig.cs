namespace Config
{
	/// <summary>
	/// The card level-up rules as the hero setup reaches them; the same instance as
	/// CardDefense.CardLevelUp.
	/// </summary>
	public static class CardLevelUp
	{
		public static CardDefense.CardLevelUp Instance
		{
			get { return CardDefense.CardLevelUp.Instance; }
		}
	}
}
