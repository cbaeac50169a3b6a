/*
 * Loads language rows and indexes them by code string; GetIdByCode normalises its input before
 * looking it up.
 */
using System;
using System.Collections.Generic;

namespace CardDefense
{
	[Serializable()]
	public class LanguagesTable : DataTable<LanguagesTable, LanguagesTable.Item>
	{
		private Dictionary<string, Item> _CodeDic = new Dictionary<string, Item>();

		public LanguagesTable()
		{
			this.Load("Db_Languages");

			foreach( Item item in this.Values )
			{
				// A repeated code overwrites the earlier row, so the last one enumerated wins.
				if( this._CodeDic.ContainsKey(item.code) )
				{
					this._CodeDic[item.code] = item;
				}
				else
				{
					this._CodeDic.Add(item.code, item);
				}
			}
		}

		public Dictionary<string, Item> CodeDic
		{
			get
			{
				return this._CodeDic;
			}
		}

		public int GetIdByCode(string code)
		{
			if( !string.IsNullOrEmpty(code) )
			{
				// " en " becomes "EN". Stored codes are not normalised, so only codes already
				// upper-case in the data can match. Null, empty or unknown codes return -1.
				code = code.Trim().ToUpper();

				if( this._CodeDic.ContainsKey(code) )
				{
					return this._CodeDic[code].id;
				}
			}

			return -1;
		}


		[Serializable()]
		public class Item : DataItem
		{
			public string name;
			public string code;
		}
	}
}
