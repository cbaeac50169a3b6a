/*
 * Loads push-message rows (title, message, time, type) from db_pushmessage. CompilerHints builds a
 * fresh, reloaded instance only to pass its enumerator on.
 */
using System;

namespace CardDefense
{
	[Serializable()]
	public class PushMessageTable : DataTable<PushMessageTable, PushMessageTable.Item>
	{
		public PushMessageTable()
		{
			Load("db_pushmessage");
		}

		public static void CompilerHints()
		{
			DataTable<PushMessageTable, PushMessageTable.Item>.CompilerHints(new PushMessageTable().mDict.GetEnumerator());
		}

		[Serializable()]
		public class Item : DataItem
		{
			public string title;
			public string message;
			public string time;
			public int type;
		}
	}
}
