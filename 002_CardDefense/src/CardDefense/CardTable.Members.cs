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

        public partial class Item
        {
            /// <summary>
            /// Requests the files of the card (stage 0: models, textures, skills, weapon) before
            /// they are shown.
            /// </summary>
            public void Load()
            {
                Load(0);
            }
        }
    }
}
