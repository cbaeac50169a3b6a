namespace CardDefense
{
	public partial class ItemTable
	{
		/// <summary>
		/// Codes of the cardType column: 10 character, 20 weapon (equipment, levelled through
		/// WeaponExpTable as in UISimpleExpStatus), 30 prop, as UIIcon.GetTypeByCardType and
		/// Item.IsItem read them; ARMOR is ItemType.Armor. No caller or column gives the code of RUNE;
		/// 40 is apart from every code in use.
		/// </summary>
		public enum eCardType
		{
			CHARACTER = 10,
			WEAPON = 20,
			PROP = 30,
			RUNE = 40,
			ARMOR = (int)ItemType.Armor,
		}

		/// <summary>
		/// Codes of the subType column. No caller fixes the code of the enhancement props; 31 is
		/// outside the codes the code base uses (32-36, 41-59, 61-64).
		/// </summary>
		public enum eSubType
		{
			ENHANCE = 31,
		}

		/// <summary>
		/// cardType codes compared with the int column directly: an enchanting product gets a
		/// UIMaterialSculpture icon, which UIIcon gives to cardType 30.
		/// </summary>
		public static class eType
		{
			public const int ENCHANTING = 30;
		}
	}
}
