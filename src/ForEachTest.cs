using System.Diagnostics;

/// <summary>
/// Timing helpers for the speed tests (TestRandom, TestVector3).
/// </summary>
public class ForEachTest
{
    /// <summary>
    /// A stopwatch; its string is the elapsed time of the last Start..Stop.
    /// </summary>
    public class HighResolutionTimer
    {
        private readonly Stopwatch watch = new Stopwatch();

        public void Start()
        {
            watch.Reset();
            watch.Start();
        }

        public void Stop()
        {
            watch.Stop();
        }

        public override string ToString()
        {
            return string.Format("{0:0.000} ms", watch.Elapsed.TotalMilliseconds);
        }
    }
}
