/*
 * Loads gather-quest rows and indexes them in two maps keyed by each row's targetQuest. The
 * constructor must run Load before SetupItem, since SetupItem reads mDict. SetupItem rebuilds
 * mDict in descending id order, then files rows whose type ends in 1 under m_Quest and rows whose
 * type ends in 5 under m_GroupQuest, and finally sorts every list by ascending id.
 * GetGatherQuestByQuest and GetGatherQuestByGroup only read those maps and return the stored lists
 * themselves, so a caller that changes a returned list changes the index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace CardDefense
{
	[Serializable()]
	public class GatherQuestTable : DataTable<GatherQuestTable, GatherQuestTable.Item>
	{
		#region Quest Method
		/// <summary>
		/// Keyed by targetQuest; holds the rows whose type leaves remainder 1 when divided by 10.
		/// </summary>
		private Dictionary<int, List<Item>>		m_Quest = new Dictionary<int, List<Item>>(); //퀘스트에서 낚을
		/// <summary>
		/// Same keying as m_Quest, for rows whose type leaves remainder 5.
		/// </summary>
		private Dictionary<int, List<Item>>		m_GroupQuest = new Dictionary<int, List<Item>>(); //그룹퀘스트
		#endregion

		public GatherQuestTable()
		{
			Load("db_gatherQuest");
			SetupItem();

			Debug.Log("GatherQuestTable : LoadFromResource Completed");
		}

		public static void CompilerHints()
		{
			DataTable<GatherQuestTable, GatherQuestTable.Item>.CompilerHints(new GatherQuestTable().mDict.GetEnumerator());
		}

		public void SetupItem()
		{
			#region SoulQuest part
			// 정렬
			Dictionary<int, GatherQuestTable.Item> tempDictionary = new Dictionary<int, GatherQuestTable.Item>();
			// With no rows, the empty dictionary still replaces mDict and both indexes stay empty.
			if (mDict.Count>0 )
			{
				// 반전.
				List<KeyValuePair<int, GatherQuestTable.Item>> sortItem = new List<KeyValuePair<int, GatherQuestTable.Item>>(mDict);
				// Comparing y to x gives descending keys, so keys 3, 10 and 7 are added back as
				// 10, 7, 3.
				sortItem.Sort(delegate(KeyValuePair<int, GatherQuestTable.Item> x, KeyValuePair<int, GatherQuestTable.Item> y) { return y.Key.CompareTo(x.Key); });

				foreach (KeyValuePair<int, GatherQuestTable.Item> tempValue in sortItem)
				{
					tempDictionary.Add(tempValue.Key, tempValue.Value);
				}
			}
			mDict = tempDictionary;//정렬완료.

			// The maps are not cleared here, so a second call to SetupItem files every row again.
			foreach( Item item in mDict.Values )
			{
				// C# remainder keeps the sign: type 21 gives 1 and joins m_Quest, while -9 gives
				// -9 and matches neither branch. No type can match both branches.
				if(item.type == 1 || (item.type % 10) == 1)
				{
					Debug.Log("item.type : " + item.type + " , item.targetQuest : " + item.targetQuest);
					if(m_Quest.ContainsKey(item.targetQuest))
					{
						List<Item> tempList = m_Quest[item.targetQuest];
						if(tempList != null){
							tempList.Add(item);
						}
						else{
							tempList = new List<Item>();
							tempList.Add(item);
							m_Quest.Add(item.targetQuest,tempList);
						}
					}
					else
					{
						List<Item> tempList = new List<Item>();
						tempList.Add(item);
						m_Quest.Add(item.targetQuest,tempList);
					} 
				}
				if(item.type == 5 || (item.type % 10) == 5)
				{
					Debug.Log("item.type : " + item.type + " , item.targetQuest : " + item.targetQuest);
					if(m_GroupQuest.ContainsKey(item.targetQuest))
					{
						List<Item> tempList = m_GroupQuest[item.targetQuest];
						if(tempList != null){
							tempList.Add(item);
						}
						else{
							tempList = new List<Item>();
							tempList.Add(item);
							m_GroupQuest.Add(item.targetQuest,tempList);
						}
					}
					else
					{
						List<Item> tempList = new List<Item>();
						tempList.Add(item);
						m_GroupQuest.Add(item.targetQuest,tempList);
					} 
				}
			}

			// Sorting by id makes each list ascending, whatever order mDict was enumerated in
			// above.
			foreach( List<Item> list in m_Quest.Values )
			{
				list.Sort(delegate(Item x, Item y) { return x.id.CompareTo(y.id); });
			}
			foreach( List<Item> list in m_GroupQuest.Values )
			{
				list.Sort(delegate(Item x, Item y) { return x.id.CompareTo(y.id); });
			}
			#endregion	
		}

		#region SoulQuest Method
		public List<Item> GetGatherQuestByQuest(int QuestID)
		{
			if(m_Quest.ContainsKey(QuestID))
			{
				return m_Quest[QuestID];
			}else{
				return null;
			}
		}

		public List<Item> GetGatherQuestByGroup(int group)
		{
			// Group 0 returns null even when rows target 0.
			if(group != 0 && m_GroupQuest.ContainsKey(group))
			{
				return m_GroupQuest[group];
			}else{
				return null;
			}
		}

		#endregion
		
		/// <summary>
		/// The row's type decides which index SetupItem files it in, and targetQuest is the key it
		/// is filed under.
		/// </summary>
		[Serializable()]
		public class Item : DataItem
		{
			public string name;		//0
			public int type;		//10
			public int showType;	//20
			public string descript;	//20
			public int carryOn;		//30
			public string icon;		//40
			public int targetQuest;	//50
			public int questLocation;	//60 낚을 대상이 나올 장소의 갯수
			public int finishReward;	//55
			public int rankExp;		//80
			public string memo;		//90
			public int rewardCount;	//92
			public int flagCount;	//95
			public int repeatTime;

			public int triggerType1;//패턴1
			public int triggerValue1;
			public int triggerType2;//패턴2
			public int triggerValue2;

			public int completeType1;//완료조건1
			public int completeValue1;
			public int completeType2;//완료조건2
			public int completeValue2;

			public string startTime;
			public string endTime;
			public int repeat;
			public string startDay;
			public string endDay;
		}
	}
}
