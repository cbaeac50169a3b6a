namespace CardDefense
{
    /// <summary>
    /// The warehouse to expand (StoreService.BuyWarehouse sends the name in lower case).
    /// </summary>
    public enum Warehouse
    {
        Item,
        Card,
    }
}
