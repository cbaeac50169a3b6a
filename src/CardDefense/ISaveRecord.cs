namespace CardDefense
{
    /// <summary>
    /// A data collection that sends its records to the server (DataCollectionFactory.SaveAll);
    /// Save returns the request frame, or null when nothing is sent.
    /// </summary>
    public interface ISaveRecord
    {
        NetworkFrame Save();
    }
}
