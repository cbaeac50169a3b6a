/*
 * Loads news rows and filters them by the int type column, whose two known values the enum names.
 */
using System;
using System.Collections.Generic;

namespace CardDefense
{
	[Serializable()]
	public class NewsTable : DataTable<NewsTable, NewsTable.Item>
	{
		public enum TypeEnum
		{
			Advertisement = 1,
			Links = 2
		}

		public NewsTable()
		{
			mDict.Clear();
			Load("db_news");
		}

		public List<Item> GetItemList(TypeEnum type)
		{
			List<Item> itemList = new List<Item>();

			// Each call builds a new list from GetValueList, keeping rows whose type equals the
			// enum's value; no match gives an empty list, not null.
			int convertType = (int)type;

			List<Item> allList = GetValueList();
			foreach( var item in allList )
			{
				if( item.type == convertType )
				{
					itemList.Add(item);
				}
			}

			return itemList;
		}

		[Serializable()]
		public class Item : DataItem
		{
			public int type;
			public string banner;
			public string linkFunction;
			public int functionId;
			public string webLink;
		}
	}
}
