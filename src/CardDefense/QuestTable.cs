/*
 * Loads quest rows from db_quest. When SetupItem is called with a QuestManager, it registers every
 * quest id under its mapLocation and then has the manager sort its lists. Otherwise the rows are
 * plain data: numbered field families describe four story, battle and reward steps, four trigger
 * pairs, four startup pairs and five completion conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
	[Serializable()]
	public class QuestTable : DataTable<QuestTable, QuestTable.Item>
	{
		public QuestTable()
		{
			Load("db_quest");

			Debug.Log("QuestTable : LoadFromResource Completed");
		}

		/// <summary>
		/// manager must be non-null. Calling this twice passes every row to SetQuestForVillage
		/// again.
		/// </summary>
		public void SetupItem(global::QuestManager manager)
		{
			Dictionary<int, Item>.Enumerator e = this.mDict.GetEnumerator();

			while( e.MoveNext() )
			{
				Item item = e.Current.Value;
				manager.SetQuestForVillage(item.mapLocation, item.id);
			}
			// Sorting runs once, after all rows are registered, not once per row.
			manager.SortQuestList();
		}

		[Serializable()]
		public class Item : DataItem
		{
			public string name;		//0
			public int group;		//10
			public int type;		//20
			public int showType;	//20
			public string level;	//30
			public int ticket;		//40
			public int carryOn;		//50
			public string icon;		//60
			public int apCost;		//70
			public int mapLocation;	//80
			public int gold;		//82
			public int exp;			//84
			public int finishReward;//55
			public int rewardCount;	//90
			public int superbossGroup;	//94
			public int superboss;	//94
			public int superbossPercent;	//96
			public int flagCount;	//95

			/// <summary>
			/// Step n is story n, battle n and reward n together; there are fields for four steps.
			/// </summary>
			public int story1;		//역사1
			public int battle1;		//전투1
			public int reward1;		//보상1
			public int story2;		//역사2
			public int battle2;		//전투2
			public int reward2;		//보상2
			public int story3;		//역사3
			public int battle3;		//전투3
			public int reward3;		//보상3
			public int story4;		//역사4
			public int battle4;		//전투4
			public int reward4;		//보상4

			public int triggerType1;//패턴1
			public int triggerValue1;
			public int triggerType2;//패턴2
			public int triggerValue2;
			public int triggerType3;//패턴3
			public int triggerValue3;
			public int triggerType4;//패턴4
			public int triggerValue4;

			public int startupType1;//선행퀘스트
			public int startupValue1;
			public int startupType2;//선행퀘스트
			public int startupValue2;
			public int startupType3;//선행퀘스트
			public int startupValue3;
			public int startupType4;//선행퀘스트
			public int startupValue4;

			/// <summary>
			/// Completion conditions are type and value pairs; there are five of them, against four
			/// trigger pairs and four startup pairs.
			/// </summary>
			public int completeType1;//완료조건1
			public int completeValue1;
			public int completeType2;//완료조건2
			public int completeValue2;
			public int completeType3;//완료조건3
			public int completeValue3;
			public int completeType4;//완료조건4
			public int completeValue4;
			public int completeType5;//완료조건5
			public int completeValue5;

			public string startTime;
			public string endTime;
			public int repeat;
			public string startDay;
			public string endDay;
		}
	}
}
