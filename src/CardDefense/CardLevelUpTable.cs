/*
 * Loads per-level stat rows from db_card_levelup and exposes each row's private hit point, attack
 * and two defense values through read-only properties for ILevelUp.
 */
namespace CardDefense
{
	public class CardLevelUpTable : DataTable<CardLevelUpTable, CardLevelUpTable.Item>
	{
		public class Item : DataItem, ILevelUp {

			private float maxHp;
			private float attackPower;
			private float def;
			private float mdf;

			public float HP { get { return maxHp; } }
			public float Power { get { return attackPower; } }
			public float Def { get { return def; } }
			public float MDf { get { return mdf; } }
		}

		public CardLevelUpTable() {
			Load("db_card_levelup");
		}

		public static void CompilerHints() {

			DataTable<CardLevelUpTable, CardLevelUpTable.Item>.CompilerHints(new CardLevelUpTable().mDict.GetEnumerator());
		}
	}
}
