namespace CardDefense
{
    /// <summary>
    /// The common resource items, by item id (see the GameDefines getters).
    /// </summary>
    public enum CommonItems
    {
        SoulGem = 30300001,
        Rune = 30300002,
        Token = 30300003,
        Gold = 30300004,
        ActionPoint = 30300010,
    }
}
