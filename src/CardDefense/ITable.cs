namespace CardDefense
{
    /// <summary>
    /// Marks a data table (DataTable).
    /// </summary>
    public interface ITable
    {
    }
}
