namespace CardDefense
{
    /// <summary>
    /// A table row shown as a resource (card or item): its id, texts and icon files.
    /// </summary>
    public interface IResourceItem
    {
        int GetId();
        string GetName();
        string GetMemo();
        string GetSmallIconFileName();
        string GetLargeIconFileName();
    }
}
