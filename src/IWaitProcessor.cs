/// <summary>
/// Work that BetterWaitPanel waits for: done when all of it has finished, error when some of it
/// failed.
/// </summary>
public interface IWaitProcessor
{
	bool IsDone { get; }
	bool IsError { get; }
}
