/*
 * Loads the Db_Clan rows describing menu entries: name, clan name, position, file name, action
 * text, icon size and a flag.
 */
namespace CardDefense
{
	public class ClanTable : DataTable<ClanTable, ClanTable.Item> 
	{
		public ClanTable() 
		{
			Load("Db_Clan");
		}

		/// <summary>
		/// Constructs a second table, which loads Db_Clan again, and hands its dictionary
		/// enumerator to the base CompilerHints.
		/// </summary>
		public static void CompilerHints()
		{
			CompilerHints(new ClanTable().mDict.GetEnumerator());
		}

		public class Item : DataItem
		{
			public string	name;		//item名稱
            public string   clanName;
			public int  	location;	//菜單上顯示位置
			public string 	fileName;	//檔名
			public string 	actionEvent;	//寫什麼就按下去執行什麼ID
			public int  	sizeW;		//icon寬
			public int  	sizeH;		//icon高
			public int  	flag;		//判斷標記
		}
	}
}
