namespace CardDefense
{
	/// <summary>
	/// cardType values of item and card table rows, as plain ints.
	/// </summary>
	public static class CARD_TYPE
	{
		/// <summary>
		/// Item rows (cardType 30), the props used as evolution material.
		/// </summary>
		public const int EVOLUTION_PROP = (int)ItemType.Item;
	}
}
