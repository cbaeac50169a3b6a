namespace CardDefense
{
	/// <summary>
	/// Sale tag of a shop commodity (ShopTable status). Values equal their positions, because
	/// SalePromptMark reads the tag by position; None shows no tag.
	/// </summary>
	public enum CommodityStatus
	{
		None,
		Hot,
		SpecialOffer,
		Limited,
		EndSale,
	}
}
