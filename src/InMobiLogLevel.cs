/// <summary>
/// Three logging levels; None is zero, so it is the enum's default.
/// </summary>
public enum InMobiLogLevel
{
	None,
	Debug,
	Verbose
}
