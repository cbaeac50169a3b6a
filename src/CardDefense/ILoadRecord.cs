namespace CardDefense
{
    /// <summary>
    /// A data collection that asks the server for its records at login (DataCollectionFactory.LoadAll);
    /// Load returns the request frame, or null when nothing is asked.
    /// </summary>
    public interface ILoadRecord
    {
        NetworkFrame Load();
    }
}
