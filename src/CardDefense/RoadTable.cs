/*
 * Loads the db_road rows into an emptied table, each row holding a road code, stage, color, from
 * and number values and four typed points, and logs when done.
 */
using UnityEngine;
using System.Linq;

namespace CardDefense
{
	public class RoadTable : DataTable<RoadTable, RoadTable.Item>
	{
		public class Item : DataItem
		{
			public string roadCode;
			public string stage;
			public int color;
			public int from;
			public int number;
			
			public int point1Type;
			public int point1Content;

			public int point2Type;
			public int point2Content;

			public int point3Type;
			public int point3Content;

			public int point4Type;
			public int point4Content;
		}

		public RoadTable()
		{
			mDict.Clear();
			Load("db_road");

			Debug.Log("RoadTable : LoadFromResource Completed");
		}

		
	}
}
