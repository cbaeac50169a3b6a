namespace CardDefense
{
	/// <summary>
	/// Villages (cities) of the world map. cityCode is the name of the city object on the map
	/// ("0" for villages that are not on it), clanId the country it belongs to, switchFlag whether
	/// it starts open.
	/// </summary>
	public class VillageTable : DataTable<VillageTable, VillageTable.Item>
	{
		public class Item : DataItem
		{
			public string name;
			public string cityCode;
			public int clanId;
			public string background;
			public bool switchFlag;
		}

		public VillageTable()
		{
			Load("db_village");
		}

		/// <summary>
		/// The village whose city object on the map has this name; null when none has.
		/// </summary>
		public Item GetVillageByName(string name)
		{
			foreach (Item item in Values)
			{
				if (item.cityCode == name)
					return item;
			}
			return null;
		}
	}
}
