using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
	/// <summary>
	/// Tips shown while waiting: type 1 is a message for the wait panel, type 2 a picture with a
	/// character line for the long waiting panel.
	/// </summary>
	public class TipTable : DataTable<TipTable, TipTable.Item>
	{
		public class Item : DataItem
		{
			public int type;
			public string message;
			public string pictureName;
			public string characterMemo;
		}

		public TipTable()
		{
			Load("db_tip");
		}

		/// <summary>
		/// One row of the type picked at random; null when the type has none.
		/// </summary>
		public Item GetRandomData(int type)
		{
			var list = new List<Item>();
			foreach (Item item in Values)
			{
				if (item.type == type)
					list.Add(item);
			}
			if (list.Count == 0)
				return null;
			return list[Random.Range(0, list.Count)];
		}
	}
}
