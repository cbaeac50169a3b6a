/*
 * Loads the db_clanname rows, each holding name, classType and color strings.
 */
namespace CardDefense
{
	public class ClanNameTable : DataTable<ClanNameTable, ClanNameTable.Item> 
	{
		public ClanNameTable() 
		{
			Load("db_clanname");
		}

		/// <summary>
		/// Constructs a second table, which loads db_clanname again, and hands its dictionary
		/// enumerator to the base CompilerHints.
		/// </summary>
		public static void CompilerHints()
		{
			CompilerHints(new ClanNameTable().mDict.GetEnumerator());
		}

		public class Item : DataItem
		{
			public string	name;		//姓
			public string	classType;	//性別[classType]&種族[className]屬性
			public string	color;		//屬性
		}
	}
}
