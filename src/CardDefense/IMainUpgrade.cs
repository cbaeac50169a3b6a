namespace CardDefense
{
    /// <summary>
    /// A table that rules the upgrade of a main card.
    /// </summary>
    public interface IMainUpgrade
    {
    }
}
