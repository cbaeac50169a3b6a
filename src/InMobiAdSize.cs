/// <summary>
/// Ad size options, each member pinned to an explicit, non-consecutive integer value.
/// </summary>
public enum InMobiAdSize
{
	Unit_300x250 = 10,
	Unit_728x90 = 11,
	Unit_468x60 = 12,
	Unit_320x50 = 15
}
