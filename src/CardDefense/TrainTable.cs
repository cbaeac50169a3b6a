namespace CardDefense
{
	/// <summary>
	/// Pets, seeds, foods, backgrounds and containers of the farm (train scene). Pets grow for
	/// growTime minutes, backgrounds and containers add their growTime (a fraction) and happiness
	/// values to the pet they hold; harbestDropRate1..5 weigh the harvest drops.
	/// </summary>
	public class TrainTable : DataTable<TrainTable, TrainTable.Item>
	{
		public class Item : DataItem
		{
			public string name;
			public int color;
			public string modelName;
			public float modelSize;
			public int modelWeapon;
			public int modelAccesory;
			public float growTime;
			public float fullHappiness;
			public float moreHappiness;
			public int exp;
			public int drop1;
			public int drop2;
			public float harbestDropRate1;
			public float harbestDropRate2;
			public float harbestDropRate3;
			public float harbestDropRate4;
			public float harbestDropRate5;
			public int changeId;
			public float changeRate;
		}

		public TrainTable()
		{
			Load("db_train");
		}
	}
}
