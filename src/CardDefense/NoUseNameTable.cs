/*
 * Loads blocked words from db_nousename, keeps one entry per distinct name, and uses them to check
 * text for those names and to mask them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	[Serializable()]
	public class NoUseNameTable : DataTable<NoUseNameTable, NoUseNameTable.Item>
	{
		Dictionary<string, Item> nouseDict = new Dictionary<string, Item>();

		public NoUseNameTable()
		{
			Load("db_nousename");
			this.SetupItem();
		}

		public void SetupItem()
		{
			Dictionary<int, Item>.Enumerator e = this.mDict.GetEnumerator();

			while( e.MoveNext() )
			{
				Item item = e.Current.Value;
				// The first row with a given name is kept, and later duplicates are skipped.
				if( !nouseDict.ContainsKey(item.name) )
				{
					nouseDict.Add(item.name, item);
				}
			}
		}

		public bool IsNoUseName(string nickname)
		{
			Dictionary<string, Item>.Enumerator e = nouseDict.GetEnumerator();

			while( e.MoveNext() )
			{
				Item item = e.Current.Value;
				string name = item.name;
				// Substring match, so a nickname is rejected if any blocked name appears anywhere
				// in it. String.Contains compares ordinally, so case matters.
				if( nickname.Contains(name) )
				{
					return true;
				}
			}
			return false;

		}

		public string MaskNoUseName(string text)
		{
			Dictionary<string, Item>.Enumerator e = nouseDict.GetEnumerator();

			while( e.MoveNext() )
			{
				Item item = e.Current.Value;
				string name = item.name;
				if( text.Contains(name) )
				{
					// Builds one asterisk per character and replaces every occurrence, so name
					// "abc" turns "xabcyabc" into "x***y***". Later names are matched against the
					// already masked text.
					int length = name.Length;
					string replaceStr = string.Empty;
					for( int i = 0 ; i < length ; i++ )
					{
						replaceStr += "*";
					}
					text = text.Replace(name, replaceStr);
				}
			}

			return text;
		}

		[Serializable()]
		public class Item : DataItem
		{
			public string name;
		}
	}
}
