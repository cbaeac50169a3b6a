namespace CardDefense
{
    public partial class CardTable
    {
        /// <summary>
        /// Codes of the cardType column the card screens branch on: a fighting character (10) or
        /// an equipment (20), as ItemType.Character and ItemType.Equip.
        /// </summary>
        public static class IC
        {
            public static class type
            {
                public const int fight = (int)ItemType.Character;
                public const int equip = (int)ItemType.Equip;
            }
        }
    }
}
