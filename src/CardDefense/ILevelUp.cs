namespace CardDefense
{
    /// <summary>
    /// A row of a level-up table.
    /// </summary>
    public interface ILevelUp
    {
    }
}
