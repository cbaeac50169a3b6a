namespace AlbeRex
{
	/// <summary>
	/// Where a match must sit in a name; Front and HeadStart are the callers' other names for StartsWith.
	/// </summary>
	public enum ContainAlignment
	{
		AnyContains,
		StartsWith,
		EndsWith,
		Front = StartsWith,
		HeadStart = StartsWith
	}
}
