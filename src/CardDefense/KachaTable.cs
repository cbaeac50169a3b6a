using System;
using UnityEngine;

namespace CardDefense
{
	/// <summary>
	/// Draw pool table; star1 to star7 hold the per-star chance values for each pool.
	/// </summary>
	[Serializable()]
	public class KachaTable : DataTable<KachaTable, KachaTable.Item>
	{
		public KachaTable()
		{
			mDict.Clear();
			Load("db_Kacha");

			Debug.Log("KachaTable : LoadFromResource Completed");
		}

		[Serializable()]
		public class Item : DataItem
		{
			public int kachatype;//종류
			public int linkNumber;//링크번호
			public string cityId; //타운 Table ID
			public string cityIcon;//타운 아이콘
			public int itemId;// 스타먼지 리스트 Table ID
			public int cost; //별 먼지비용
			public string background;//배경이미지
			public int clan;//1: 드라고니아, 2: 라니비아, 3:칼리오페, 4:케르누아, 5:그라시아, 6:레이긴
			public int star1;//확률 star
			public int star2;//확률 star
			public int star3;//확률 star
			public int star4;//확률 star
			public int star5;//확률 star
			public int star6;//확률 star
			public int star7;//확률 star
			public int card; //완료시 획득가능 CardTable ID
			public bool show;
		}
	}
}
