/*
 * Loads per-level rows from db_cardexp and answers experience queries by handing each one to an
 * ExpHelper built over this table once loading ends. Every interface method returns a zero or
 * false default when the helper is absent, and Find looks a row up by its lv column.
 */
using System.Linq;
using UnityEngine;

namespace CardDefense
{
	public class CardExpTable : DataTable<CardExpTable, CardExpTable.Item>, IExpAssistance, IMainUpgrade
	{
        ExpHelper characterExpHelper = null;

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

        public CardExpTable() {

            // Clears mDict before loading, so the table holds only rows from db_cardexp.
            mDict.Clear();
            Load("db_cardexp");
            // The helper is created after Load, so it receives a table that already has its rows.
            characterExpHelper = new ExpHelper(this);
            Debug.Log(string.Format("{0} - complete", this));
        }

		/// <summary>
		/// Scans on the lv column rather than the row id; an lv of 0 or below returns null, as does
		/// a level with no row.
		/// </summary>
		public DataItem Find(int lv) {
			
			if (lv > 0) {

				return Values.Cast<Item> ().FirstOrDefault (__data => { return __data.lv == lv; });
			}
			return null;
		}
        #region IExpAssistance implement

        public int GetTargetExp(CardTable.Item cardData)
        {
            if (characterExpHelper != null)
                return characterExpHelper.GetTargetExp(cardData);
            return 0;
        }

        public int GetTargetExp(int lv, int rarity)
        {
            if (characterExpHelper != null)
                return characterExpHelper.GetTargetExp(lv, rarity);
            return 0;
        }

        public float GetCurrentExpInTargetPercentage(int currentExp, int targetLv, int targetRarity)
        {
            if (characterExpHelper != null)
                return characterExpHelper.GetCurrentExpInTargetPercentage(currentExp, targetLv, targetRarity);
            return 0f;
        }

        public float GetCurrentExpInTargetPercentage(CardTable.Item cardData)
        {
            if (characterExpHelper != null)
                return characterExpHelper.GetCurrentExpInTargetPercentage(cardData);
            return 0f;
        }

        public float GetCurrentExpInTargetPercentage(CardTable.Item cardData, int extraExp)
        {
            if (characterExpHelper != null)
                return characterExpHelper.GetCurrentExpInTargetPercentage(cardData, extraExp);

            return 0f;
        }

        public bool TryGetCurrentExpAndGainingLevels(CardTable.Item cardData, int extraExp, out int lastSurplusExp, out int gainingLevels)
        {
            // Both out values are zeroed first, so a caller gets 0 and 0 along with false when the
            // helper is absent.
            lastSurplusExp = 0;
            gainingLevels = 0;

            if (characterExpHelper != null)
                return characterExpHelper.TryGetCurrentExpAndGainingLevels(cardData, extraExp, out lastSurplusExp, out gainingLevels);

            return false;
        }

        public int GetGainingLevels(CardTable.Item cardData, int IncreaseExp)
        {
            if (characterExpHelper != null)
                return characterExpHelper.GetGainingLevels(cardData, IncreaseExp);
            return 0;
        }

        public int GetGainingLevels(CardTable.Item cardData, int IncreaseExp, out int DiffSurplusExp)
        {
            // Zeroed for the same reason, so DiffSurplusExp is 0 when no helper exists.
            DiffSurplusExp = 0;
            if (characterExpHelper != null)
                return characterExpHelper.GetGainingLevels(cardData, IncreaseExp, out DiffSurplusExp);
            return 0;
        }

        #endregion
    }
}
