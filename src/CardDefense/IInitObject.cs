namespace CardDefense
{
    /// <summary>
    /// Marks a component that is set up by its owner after it is created.
    /// </summary>
    public interface IInitObject
    {
    }
}
