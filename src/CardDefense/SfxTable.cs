/*
 * Merges five effect resources into one table and indexes the rows by filename. SetValue numbers
 * rows as they load, and one counter is shared across all five loads so the ids stay distinct.
 * GetData(string) returns the row for a filename, or null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Linq;

namespace CardDefense
{
	public class SfxTable : DataTable<SfxTable, SfxTable.Item>
	{
		public class Item : DataItem
		{
			public string filename;
			public int dummy;
			public int loop;

			public Item() { }
		}


		Dictionary<string, Item> mNameValues = new Dictionary<string, Item>();
		/// <summary>
		/// Field initializers run before the constructor body, so numbering starts at 1 for the
		/// first loaded row.
		/// </summary>
		int mNextId = 1;

		public SfxTable()
		{
			Load("effect_bullet");
			Load("effect_end");
			Load("effect_hit");
			Load("effect_start");
			Load("effect_state");

			foreach (KeyValuePair<int, Item> kv in mDict) {
				var v = kv.Value;
				// A later row with the same filename replaces the earlier one in this index.
				mNameValues[v.filename] = v;
			}
		}

        protected override bool SetValue(Item pItem, FieldInfo pField, string strValue)
        {
			if(pField.Name == "filename") pItem.id = mNextId++;
			
			return base.SetValue(pItem, pField, strValue);
        }

		public Item GetData(string strName) {
			Item item;
			if(mNameValues.TryGetValue(strName, out item)) return item;
			
			else return null;
		}
	}
}
