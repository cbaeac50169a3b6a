/*
 * Stores, for each GatherQuestTable id, a show flag, a progress count and, for repeating quests
 * only, a reset tick. Changing the show flag also adds the quest to the GatherQuest singleton or
 * removes it. ResetQuest reopens any repeating quest whose elapsed ticks have passed its stored
 * reset tick. It then zeroes that quest's progress and stores a new reset tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense{
	[Serializable]
	public class GatherQuestModel
	{	
		private Dictionary<int,int> ShowType = new Dictionary<int,int>() ;	// key : GatherQuestTable.id, value : 0控制不顯示, 1 控制顯示
		private Dictionary<int,int> flagCount = new Dictionary<int,int>() ;	// key : GatherQuestTable.id, value : 現在進度(完成到第幾項 有可能是張數/可能是存錢數/可能是登入日數) (登入日數是累加)
		private Dictionary<int,long> resetTimeTick = new Dictionary<int,long>() ;	// key : GatherQuestTable.id, value : 任務之後要重置的timeTick
			
		public GatherQuestModel(){
			foreach (var item in BaseEntities.Table<GatherQuestTable>())
			{
				GatherQuestTable.Item table = item.Value;
				ShowType.Add(table.id,table.showType);
				flagCount.Add(table.id,0);
				
				// Only quests with repeat 1 get a reset tick, so only they are checked by
				// ResetQuest. Types 51, 52 and 55 are computed in login mode.
				if(table.repeat ==1)
				{
					long tickDiff = 0; 
					long max_tick = 0; 
					long TopbarofNowTick = 0; 
					bool isLogin = false;
					if(table.type ==51 || table.type == 52 || table.type == 55) isLogin = true;
					PanelGatherQuest.CreateElapsedTicksForQuest(table,out tickDiff,out max_tick,out TopbarofNowTick,isLogin);
					// Of the three outputs from CreateElapsedTicksForQuest, only TopbarofNowTick
					// is kept.
					resetTimeTick.Add(table.id,TopbarofNowTick);
				}
				
			}
			
		}
		
		public void SetQuestShowType(int key,int value)
		{
			// Ids missing from the table are logged and leave both the dictionary and GatherQuest
			// unchanged.
			if (GatherQuestTable.Instance.GetData (key) != null) 
			{
				if (ShowType.ContainsKey (key)) 
				{
					ShowType [key] = value;
				} 
				else 
				{
					ShowType.Add (key, value);
				}

				//如果重開新任務將任務放進Location
				if (value == 1)
				{
					Renmeto.ASingleton<GatherQuest>.Instance.SetGatherQuest(key, true);
				}
				else//如果關閉任務將任務從Location上移除
				{
					Renmeto.ASingleton<GatherQuest>.Instance.ClearMission(key);
				}

			} 
			else 
			{
				Debug.LogError ("GatherQuestTable can not found the key : " + key);
			}
		}
		
		public int GetQuestShowType(int key)
		{
			if (ShowType.ContainsKey (key)) 
			{
				return ShowType [key];
			}
			
			Debug.LogError ("PlayerModel.GatherQuestValue (ShowType) can not found the key : " + key);
			// -1 marks a missing id, so callers must handle it separately from real values.
			return -1;
		}

		public void SetQuestFlagCount(int key,int value)
		{
			if (GatherQuestTable.Instance.GetData (key) != null) 
			{
				if (flagCount.ContainsKey (key)) 
				{
					flagCount [key] = value;
				} 
				else 
				{
					flagCount.Add (key, value);
				}
			} 
			else 
			{
				Debug.LogError ("GatherQuestTable can not found the key : " + key);
			}
		}
		
		public int GetQuestFlagCount(int key)
		{
			if (flagCount.ContainsKey (key)) 
			{
				return flagCount [key];
			}
			
			Debug.LogError ("PlayerModel.GatherQuestValue (flagCount) can not found the key : " + key);
			return -1;
		}


		public long GetQuestResetTime(int key)
		{
			if (resetTimeTick.ContainsKey (key)) 
			{
				return resetTimeTick [key];
			}
			
			Debug.LogError ("PlayerModel.GatherQuestValue (flagCount) can not found the key : " + key);
			return -1;
		}

		//tickTimeReset
		public void ResetQuest()
		{
			Dictionary<int,long>.Enumerator itor = resetTimeTick.GetEnumerator();
			Dictionary<int,long> updateDictionary = new Dictionary<int, long>();
			while(itor.MoveNext())
			{
				long resetTick = itor.Current.Value;
				// Ids come from the table at construction, so each lookup is expected to find a
				// row.
				GatherQuestTable.Item table = GatherQuestTable.Instance.GetData(itor.Current.Key);
				long tickDiff = 0; 
				long max_tick = 0; 
				long TopbarofNowTick = 0; 
				bool isLogin = false;
				
				if(table.type ==51 || table.type == 52 || table.type == 55) isLogin = true;

				PanelGatherQuest.CreateElapsedTicksForQuest(table,out tickDiff,out max_tick,out TopbarofNowTick,isLogin);
				if(tickDiff > resetTick)
				{
					SetQuestShowType(table.id,1);
					SetQuestFlagCount(table.id,0);
					// New ticks are collected here and applied after the loop, because assigning
					// into resetTimeTick while enumerating it would invalidate the enumerator.
					updateDictionary.Add(itor.Current.Key,TopbarofNowTick);
				}
			}
			
			Dictionary<int,long>.Enumerator itor2 = updateDictionary.GetEnumerator();
			while(itor2.MoveNext()){
				resetTimeTick[itor2.Current.Key] = itor2.Current.Value;
			}
		}
		
	}
}
