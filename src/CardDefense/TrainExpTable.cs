namespace CardDefense
{
	/// <summary>
	/// Farm (train scene) levels: the row id is the level, exp the experience it takes to pass it.
	/// </summary>
	public class TrainExpTable : DataTable<TrainExpTable, TrainExpTable.Item>
	{
		public class Item : DataItem
		{
			public int exp;
		}

		public TrainExpTable()
		{
			Load("db_trainexp");
		}
	}
}
