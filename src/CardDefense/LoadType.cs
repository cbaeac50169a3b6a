namespace CardDefense
{
    /// <summary>
    /// Where FileLoader takes a file from: FromCache is an asset bundle of the file source
    /// ("data" root, kept in the cache) or else the local Resources; FromInternet is a plain
    /// download from the publisher root.
    /// </summary>
    public enum LoadType
    {
        FromCache,
        FromInternet,
    }
}
