namespace CardDefense
{
    /// <summary>
    /// A record that stands for a card: a card table row or an owned card (see CardExtensions).
    /// </summary>
    public interface ICard
    {
    }
}
