namespace CardDefense
{
    /// <summary>
    /// State of a FileLoader request: waiting to start, downloading, finished (with or without an
    /// error).
    /// </summary>
    public enum LoadState
    {
        Null,
        Started,
        Finished,
    }
}
