/*
 * Loads name parts from db_autoname into three lists and builds a name by picking one first, one
 * middle and one last part independently, joined with no separator. Parts from different rows can
 * be mixed, and blank cells are left out of their lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CardDefense {
	public class AutoNameTable : DataTable<AutoNameTable, AutoNameTable.Item> {
		
		List<string> firstNames = new List<string>();
		List<string> middleNames = new List<string>();
		List<string> lastNames = new List<string>();

		IRandom random;
		int nextId = 1;
		public class Item : DataItem {
			public string firstName;
			public string middleName;
			public string lastName;
		}
		
		public AutoNameTable() {
			Load("db_autoname");

			foreach (Item info in mDict.Values) {
				if (!string.IsNullOrEmpty(info.firstName)) {
					firstNames.Add(info.firstName);
				}
				if (!string.IsNullOrEmpty(info.middleName)) {
					middleNames.Add(info.middleName);
				}
				if (!string.IsNullOrEmpty(info.lastName)) {
					lastNames.Add(info.lastName);
				}
			}
		}

		/// <summary>
		/// Each time a row's firstName column is set, the row gets the next running id, 1, 2, 3 and
		/// so on, so ids follow the order rows are read.
		/// </summary>
		protected override bool SetValue(Item pItem, FieldInfo pField, string strValue) {
			if (pField.Name == "firstName") {
				pItem.id = nextId++;
			}
			return base.SetValue(pItem, pField, strValue);
		}
		
		public string Random() {
			
			// FastRandom is created on first use; each of the three lists needs at least one part
			// for indexing to work.
			if (random == null) {
				random = new FastRandom();
			}
			int first = random.NextInt(firstNames.Count);
			int middle = random.NextInt(middleNames.Count);
			int last = random.NextInt(lastNames.Count);
			
			return firstNames[first] + middleNames[middle] + lastNames[last];
		}
	}
}
