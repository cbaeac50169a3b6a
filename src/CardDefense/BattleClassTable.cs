/*
 * Loads battle classes from Db_BattleClass and finds one by its name column with a linear scan,
 * returning the first match or null; a null or empty name returns null without scanning.
 */
using System.Linq;
using UnityEngine;

namespace CardDefense {
	public class BattleClassTable : DataTable<BattleClassTable, BattleClassTable.Item> {
		
		public class Item : DataItem {

			public string name;
			public string chName;
			public string comment;
		}
		
		public BattleClassTable() {
			Load("Db_BattleClass");
		}

		public static void CompilerHints() {
			DataTable<BattleClassTable, BattleClassTable.Item>.CompilerHints(new BattleClassTable().mDict.GetEnumerator());
		}
		public Item Find(string name) {

			if (!string.IsNullOrEmpty(name)) {

				return Values.Cast<Item>().FirstOrDefault(__data => { return __data.name == name; });
			}
			return null;
		}
	}
}
