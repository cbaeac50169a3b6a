namespace CardDefense
{
	/// <summary>
	/// Tutorial script: one command (cmd with parameters p1..p6) per row, run in row order. Dialog
	/// rows also carry the story columns shown by the tutorial's story window.
	/// </summary>
	public class TutorialTable : DataTable<TutorialTable, TutorialTable.Item>
	{
		public class Item : DataItem
		{
			public string cmd;
			public string p1;
			public string p2;
			public string p3;
			public string p4;
			public string p5;
			public string p6;
			public int numberId;
			public int characterId;
			public string name;
			public string pic;
			public string position;
			public string expression;
			public int play;
			public string text;
		}

		public TutorialTable()
		{
			Load("db_tutorial");
		}

		/// <summary>
		/// Replaces the rows with those of another tutorial table, e.g. one set on a Tutorial object.
		/// </summary>
		public void Reload(string table)
		{
			mDict.Clear();
			Load(table);
		}
	}
}
