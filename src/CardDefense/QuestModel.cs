/*
 * Holds per-quest player progress in four dictionaries keyed by quest id: display type, current
 * progress, four reward-claimed flags and a fought flag. The constructor seeds one entry per
 * QuestTable row, and LoadFromServer then overwrites entries from server records through the
 * setters. Each setter first checks the id against QuestTable and only logs an error for unknown
 * ids. Getters log an error and return -1 or false for ids with no entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
    [System.Serializable]
    public class QuestModel
    {
		private Dictionary<int, int> ShowType = new Dictionary<int, int>();
		private Dictionary<int, int> Current  = new Dictionary<int, int>();
		private Dictionary<int, List<bool>> Reward = new Dictionary<int, List<bool>>();
		private Dictionary<int, bool> fighted = new Dictionary<int, bool>();
		
		public QuestModel()
		{
			var qi = BaseEntities.Table<QuestTable>().GetEnumerator();
			while (qi.MoveNext())
			{
				var item = qi.Current.Value;
				ShowType.Add(item.id, item.showType);
				Current.Add(item.id, 0);
				// Each quest starts with four unclaimed reward slots, indexed 0 to 3.
				Reward.Add(item.id, new List<bool>(){false,false,false,false});
				fighted.Add(item.id, false);
			}
		}
		
		
        public void SetQuestCurrent(int key, int value)
        {
			if (QuestTable.Instance.GetData (key) != null)
			{
				if(Current.ContainsKey(key))
				{
					Current [key] = value;
				}
				else
				{
					Current.Add(key, value);
				}
			}
			else
			{
				Debug.LogError("QuestTable can not found the key : " + key);
			}
        }
		
		public void SetQuestShowType(int key, int value)
		{
			if (QuestTable.Instance.GetData (key) != null)
			{
				if (ShowType.ContainsKey (key))
				{
					ShowType [key] = value;
				}
				else
				{
					ShowType.Add(key, value);
				}
			}
			else
			{
				Debug.LogError("QuestTable can not found the key : " + key);
			}
		}
		
		public int GetQuestShowType(int key)
		{
			if (ShowType.ContainsKey(key))
			{
				return ShowType [key];
			}
			
			Debug.LogError ("PlayerModel.QuestValue (ShowType) can not found the key : " + key);
			return -1;
		}
		
		public int GetQuestCurrent(int key)
		{
			if(Current.ContainsKey (key))
			{
				return Current [key];
			}
			
			Debug.LogError ("PlayerModel.QuestValue (Current) can not found the key : " + key);
			return -1;
		}
		
		public void SetQuestReward(int key, int value)
		{
			if (QuestTable.Instance.GetData (key) != null)
			{
				if(Reward.ContainsKey (key))
				{
					List<bool> Rwd = Reward [key];
					// value is a slot index, not a flag; an index outside 0 to 3 makes the List
					// indexer throw ArgumentOutOfRangeException. Slots are only ever set to true
					// here.
					Rwd [value] = true;
				}
				else
				{
					// Creates the four-slot list for a quest id that QuestTable knows but that has
					// no entry yet.
					Reward.Add(key, new List<bool>(){false, false, false, false});
					List<bool> Rwd = Reward [key];
					Rwd [value] = true;
				}
			}
			else
			{
				Debug.LogError("QuestTable can not found the key : " + key);
			}
		}
		
		public bool GetQuestReward(int key, int value)
		{
			if(Reward.ContainsKey (key))
			{
				// For a known key, a value outside 0 to 3 throws instead of returning false.
				return Reward [key][value];
			}
			
			Debug.LogError ("PlayerModel.QuestValue (Reward) can not found the key : " + key);
			return false;
		}
		
		public void SetQuestFighted(int key, bool value)
		{
			if (QuestTable.Instance.GetData (key) != null)
			{
				if(fighted.ContainsKey (key))
				{
					fighted [key] = value;
				}
				else
				{
					fighted.Add(key, value);
				}
			}
			else
			{
				Debug.LogError("QuestTable can not found the key : " + key);
			}
		}
		
		public bool GetQuestFighted(int key)
		{
			if(fighted.ContainsKey (key))
			{
				return fighted [key];
			}
			
			Debug.LogError ("PlayerModel.QuestValue (Fighted) can not found the key : " + key);
			return false;
		}
		
		public void LoadFromServer(List<QuestProto> quests)
		{
			Debug.Log ("Fucking and Fuvking");
			// Reward flags are only raised, so a false RewardN leaves an already claimed slot
			// unchanged. For example, Reward1 and Reward3 true set slots 0 and 2.
			foreach(var q in quests)
			{
				SetQuestShowType(q.questId, q.ShowType);
				SetQuestCurrent(q.questId, q.Current);
				if(q.Reward1) SetQuestReward(q.questId, 0);
				if(q.Reward2) SetQuestReward(q.questId, 1);
				if(q.Reward3) SetQuestReward(q.questId, 2);
				if(q.Reward4) SetQuestReward(q.questId, 3);
				SetQuestFighted(q.questId, q.fighted);
			}
		}
    }
}
