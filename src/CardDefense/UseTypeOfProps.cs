namespace CardDefense
{
	/// <summary>
	/// Filter of the props library tabs (the tab value is the number): every prop, only usable
	/// ones, or only the others.
	/// </summary>
	public enum UseTypeOfProps
	{
		All,
		Available,
		Unavailable,
	}
}
