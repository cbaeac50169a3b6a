namespace CardDefense
{
    /// <summary>
    /// An experience table: Find gives the row of a level.
    /// </summary>
    public interface IExpAssistance
    {
        DataItem Find(int lv);
    }
}
