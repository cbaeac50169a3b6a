using System.Linq;

namespace CardDefense
{
	/// <summary>
	/// Experience equipment needs per level, one column per rarity (star1..star7), like
	/// CardExpTable for characters; the sums go through ExpHelper.
	/// </summary>
	public class WeaponExpTable : DataTable<WeaponExpTable, WeaponExpTable.Item>, IExpAssistance
	{
		ExpHelper weaponExpHelper = null;

		public class Item : DataItem
		{
			public int lv;
			public int star1;
			public int star2;
			public int star3;
			public int star4;
			public int star5;
			public int star6;
			public int star7;
		}

		public WeaponExpTable()
		{
			Load("db_weaponexp");
			weaponExpHelper = new ExpHelper(this);
		}

		/// <summary>
		/// Searches by the lv column; levels of zero or below return null.
		/// </summary>
		public DataItem Find(int lv)
		{
			if (lv > 0)
				return Values.Cast<Item>().FirstOrDefault(data => data.lv == lv);
			return null;
		}

		public int GetTargetExp(CardTable.Item cardData)
		{
			return weaponExpHelper.GetTargetExp(cardData);
		}

		public int GetTargetExp(int lv, int rarity)
		{
			return weaponExpHelper.GetTargetExp(lv, rarity);
		}

		public float GetCurrentExpInTargetPercentage(CardTable.Item cardData)
		{
			return weaponExpHelper.GetCurrentExpInTargetPercentage(cardData);
		}

		public float GetCurrentExpInTargetPercentage(CardTable.Item cardData, int extraExp)
		{
			return weaponExpHelper.GetCurrentExpInTargetPercentage(cardData, extraExp);
		}

		public int GetGainingLevels(CardTable.Item cardData, int increaseExp)
		{
			return weaponExpHelper.GetGainingLevels(cardData, increaseExp);
		}

		public int GetGainingLevels(CardTable.Item cardData, int increaseExp, out int diffSurplusExp)
		{
			return weaponExpHelper.GetGainingLevels(cardData, increaseExp, out diffSurplusExp);
		}
	}
}
