/*
 * Loads item buff rows from db_item_buff, each with a float value and one file name. CompilerHints
 * builds a fresh, reloaded instance only to pass its enumerator on.
 */
using System;
using UnityEngine;

namespace CardDefense
{
	[Serializable()]
	public class ItemBaffTable : DataTable<ItemBaffTable, ItemBaffTable.Item>
	{
		public ItemBaffTable()
		{
			Load("db_item_buff");
		}

		public static void CompilerHints()
		{
			DataTable<ItemBaffTable, ItemBaffTable.Item>.CompilerHints(new ItemBaffTable().mDict.GetEnumerator());
		}

		[Serializable()]
		public class Item : DataItem
		{		
			public float value;
			public string file1;
		}
	}
}
