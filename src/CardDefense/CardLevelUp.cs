namespace CardDefense
{
	/// <summary>
	/// Raises card levels. Each level adds the growth of the card's CardLevelUpTable row (the row
	/// with the card's id) to maxHp, attackPower, def and mdf; a card without a row only changes
	/// its level.
	/// </summary>
	public class CardLevelUp : Singleton<CardLevelUp>
	{
		/// <summary>
		/// Recomputes the level-dependent values of a copy whose lv was set, from the card table
		/// row of the same id.
		/// </summary>
		public void LevelUp(CardTable.Item card)
		{
			if (card == null)
				return;
			CardTable.Item origin = DataTable<CardTable, CardTable.Item>.Instance.GetData(card.id);
			if (origin == null)
				return;
			LevelUp(card, origin, card.lv - origin.lv);
		}

		/// <summary>
		/// Raises the card by the given number of levels (a negative number lowers it).
		/// </summary>
		public void LevelUp(CardTable.Item card, int levels)
		{
			LevelUp(card, card, levels);
		}

		/// <summary>
		/// Raises an owned card and its card item by the given number of levels.
		/// </summary>
		public void LevelUp(OwnCardData ownCard, int levels)
		{
			if (ownCard == null)
				return;
			ownCard.CurrentLv = ownCard.CurrentLv + levels;
			LevelUp(ownCard.CardItem);
		}

		/// <summary>
		/// Sets the card to the origin's level plus levels, with the origin's values plus the
		/// growth of those levels. card and origin may be the same item.
		/// </summary>
		public void LevelUp(CardTable.Item card, CardTable.Item origin, int levels)
		{
			if (card == null || origin == null)
				return;

			if (!DataTable<CardLevelUpTable, CardLevelUpTable.Item>.IsAwake)
				DataTable<CardLevelUpTable, CardLevelUpTable.Item>.Init();

			int lv = origin.lv + levels;
			int maxHp = origin.maxHp;
			int attackPower = origin.attackPower;
			int def = origin.def;
			int mdf = origin.mdf;

			CardLevelUpTable table = DataTable<CardLevelUpTable, CardLevelUpTable.Item>.Instance;
			if (table.Contains(origin.id))
			{
				CardLevelUpTable.Item growth = table.GetData(origin.id);
				maxHp += (int)(growth.HP * levels);
				attackPower += (int)(growth.Power * levels);
				def += (int)(growth.Def * levels);
				mdf += (int)(growth.MDf * levels);
			}

			card.lv = lv;
			card.maxHp = maxHp;
			card.attackPower = attackPower;
			card.def = def;
			card.mdf = mdf;
		}
	}
}
