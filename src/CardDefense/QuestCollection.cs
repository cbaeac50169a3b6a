/*
 * Keeps the player's quest progress as a list of QuestProto entries matched by questId, kept in
 * step with QuestService. Load, Create, OpenAllQuest and the server responses replace the whole
 * list through ResetAll. ResetLongBattle and UpdateQuest copy returned entries into existing ones
 * instead. The setters check the key against QuestTable and append a new entry when the list has
 * none. The getters log an error and return -1 or false for missing entries. BattleFinished hands
 * server rewards to the item collection, PlayerCollection.AddItem and QuestManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto;
using Renmeto.UnityEngine;

using System.Reflection;
using AlbeRex;

namespace CardDefense
{
    public class QuestCollection : ABaseDataCollection<QuestProto>, ISaveRecord, ILoadRecord
    {
        public QuestCollection() {
        }

		/// <summary>
		/// Appends one default entry per QuestTable row, with zero progress and all reward and
		/// fighted flags false, without clearing the list first. TestNetworkCreate then asks the
		/// server to create the quests. If the server returns a non-null list, that list replaces
		/// everything appended here.
		/// </summary>
		public void Create()
		{
            foreach (var quest in BaseEntities.Table<QuestTable>())
            {
                var quest2 = new QuestProto();
                quest2.questId = quest.Value.id;
                quest2.ShowType = quest.Value.showType;
                quest2.Current = 0;
                quest2.Reward1 = false;
                quest2.Reward2 = false;
                quest2.Reward3 = false;
                quest2.Reward4 = false;
                quest2.fighted = false;


                dataList.Add(quest2);
            }
            TestNetworkCreate();
        }
        /// <summary>
        /// Returns NetworkLoad's frame, which is null when there is no current player.
        /// </summary>
        public NetworkFrame Load()
        {
            return NetworkLoad();
        }
        public NetworkFrame Save()
        {    
            return null;
        }
        public NetworkFrame NetworkLoad()
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return null;
            }
            var service = this.GetService<QuestService>();
            // A null response leaves the current list untouched; a non-null one replaces it
            // completely.
            return service.GetAll(player.Id, list => {
                        if (list != null)
                        {
                                ResetAll(list);
                        }
             });

        }
        public void TestNetworkSave()
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return;
            }

            var service = this.GetService<QuestService>();
            // Sends the entire local list and ignores the result code.
            service.SaveAll(this.dataList, resultCode => { });
        }
        public void TestNetworkUpdate(QuestProto quest,string cmd1)
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return;
            }
            var service = this.GetService<QuestService>();
            // cmd1 is sent with the quest entry as the update command, and the result code is
            // ignored.
            service.UpdateValue(cmd1, quest, resultCode => { });

        }
        public void TestNetworkCreate()
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return;
            }

            var service = this.GetService<QuestService>();
            service.CreateAll(player.Id,list => {
                if (list != null)
                {
                    ResetAll(list);
                }
            });
        }
        /// <summary>
        /// An unknown key only logs an error and changes nothing. A key in the table but missing
        /// from the list gets a new entry with only questId and Current set; its other fields keep
        /// their defaults.
        /// </summary>
        public void SetQuestCurrent(int key, int value)
        {
            if (QuestTable.Instance.GetData(key) != null)
            {
                var quest = dataList.Find(data => data.questId == key);
                if (quest != null)
                {
                    quest.Current = value;
                }else
                {
                    Debug.Log("Get questData is null.");
                    var quest2 = new QuestProto();
                    quest2.questId = key;
                    quest2.Current = value;
                    dataList.Add(quest2);
                }
            }else
            {
                Debug.LogError("QuestTable can not found the key : " + key);
            }

        }
        /// <summary>
        /// Follows the same rules as SetQuestCurrent, but for ShowType, and does not log when it
        /// appends a new entry.
        /// </summary>
        public void SetQuestShowType(int key, int value)
        {
            if(QuestTable.Instance.GetData(key) != null)
            {
                var quest = dataList.Find(data => data.questId == key);
                if (quest != null)
                {
                    quest.ShowType = value;
                }else
                {
                    var quest2 = new QuestProto();
                    quest2.questId = key;
                    quest2.ShowType = value;
                    dataList.Add(quest2);
                }
                

            }
            else
            {
                Debug.LogError("QuestTable can not found the key : " + key);
            }
        }

        /// <summary>
        /// Returns -1 for a quest missing from the list, so callers cannot tell that case apart
        /// from a stored ShowType of -1.
        /// </summary>
        public int GetQuestShowType(int key)
        {
            var quest = dataList.Find(data => data.questId == key);
            if (quest != null)
            {
                return quest.ShowType;
            }else 
            {
                Debug.LogError("PlayerModel.QuestValue (ShowType) can not found the key : " + key);
                return -1;
            }
        }

        public int GetQuestCurrent(int key)
        {
            var quest = dataList.Find(data => data.questId == key);
            if (quest != null)
            {
                return quest.Current;
            }
            else
            {
                Debug.LogError("PlayerModel.QuestValue (Current) can not found the key : " + key);
                return -1;
            }
        }

        /// <summary>
        /// value is a zero-based reward index turned into a field name, so 0 selects Reward1 and 3
        /// selects Reward4. The field is found by reflection and always set to true; this method
        /// cannot clear a reward. A newly appended entry has all four rewards cleared before the
        /// chosen one is set.
        /// </summary>
        public void SetQuestReward(int key,int value)
        {
           
            if (QuestTable.Instance.GetData(key) != null)
            {
                var quest = dataList.Find(data => data.questId == key);
                if (quest != null)
                {
                    FieldInfo rewardField = AlbeRex.FieldUtils.FindField(quest.GetType(), reward => reward.Name == "Reward" + (value + 1).ToString());
                    rewardField.SetValue(quest, true);
                }
                else
                {
                    var quest2 = new QuestProto();
                    quest2.questId = key;
                    quest2.Reward1 = false;
                    quest2.Reward2 = false;
                    quest2.Reward3 = false;
                    quest2.Reward4 = false;
                    FieldInfo rewardField = AlbeRex.FieldUtils.FindField(quest2.GetType(), reward => reward.Name == "Reward" + (value + 1).ToString());
                    rewardField.SetValue(quest2, true);
                    dataList.Add(quest2);
                }

            }
            else
            {
                Debug.LogError("QuestTable can not found the key : " + key);
            }

        }
        /// <summary>
        /// Uses the same zero-based mapping as SetQuestReward, so value 1 reads Reward2. The
        /// reflected value is cast to bool.
        /// </summary>
        public bool GetQuestReward(int key,int value)
        {
            var quest = dataList.Find(data => data.questId == key);

            if (quest != null)
            {
                FieldInfo rewardField = AlbeRex.FieldUtils.FindField(quest.GetType(), reward => reward.Name == "Reward" + (value + 1).ToString());
                return (bool)rewardField.GetValue(quest);
            }
            else
            {
                Debug.LogError("PlayerModel.QuestValue (Reward) can not found the key : " + key);
                return false;
            }

        }
        public void SetQuestFighted(int key, bool value)
        {
            if (QuestTable.Instance.GetData(key) != null)
            {
                var quest = dataList.Find(data => data.questId == key);
                if (quest != null)
                {
                    quest.fighted = value;
                }
                else
                {
                    var quest2 = new QuestProto();
                    quest2.questId = key;
                    quest2.fighted = value;
                    dataList.Add(quest2);
                }
            }
            else
            {
                Debug.LogError("QuestTable can not found the key : " + key);
            }

        }

        public bool GetQuestFighted(int key)
        {
            var quest = dataList.Find(data => data.questId == key);
            if (quest != null)
            {
                return quest.fighted;
            }
            else
            {
                Debug.LogError("PlayerModel.QuestValue (Fighted) can not found the key : " + key);
                return false;
            }
        }
        /// <summary>
        /// Copies the server's DataKey, ShowType, Current, fighted and the four rewards into the
        /// local entry with the same questId. Unlike the setters, an id that is not in the list is
        /// only logged and is not appended.
        /// </summary>
        public void SetQuestDataValue(QuestProto quest)
        {
            var quest2 = dataList.Find(data => data.questId == quest.questId);
            if (quest2 != null)
            {
                quest2.DataKey = quest.DataKey;
                quest2.ShowType = quest.ShowType;
                quest2.Current = quest.Current;
                quest2.fighted = quest.fighted;
                quest2.Reward1 = quest.Reward1;
                quest2.Reward2 = quest.Reward2;
                quest2.Reward3 = quest.Reward3;
                quest2.Reward4 = quest.Reward4;

            }
            else
            {
                Debug.LogError("QuestTable can not found the key : " + quest.questId);
            }
        }
        
        public void OpenAllQuest(Action callback = null)
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return;
            }

            var service = this.GetService<QuestService>();
            // The callback runs even when the response list is null, after any replacement has
            // been applied.
            service.OpenAll(player.Id,list => {
                if (list != null)
                {
                    ResetAll(list);
                }
                if (callback != null) {
                    callback();
                }
            });

        }
        /// <summary>
        /// The local entry for key is looked up and sent with teamId and TriggerType. The server's
        /// list goes to the callback without being processed here.
        /// </summary>
        public void BattleStart(int key,int teamId,int TriggerType,Action<List<DataProto>> callback)
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return;
            }

            var service = this.GetService<QuestService>();
            var qData = dataList.Find(data => data.questId == key);
            Debug.Log("questId : " + key);
             service.BattleStart(qData, teamId, TriggerType, list => {
                if (callback != null) {
                    callback(list);
                }
            });

        }
		/// <summary>
		/// The response is sorted by exact runtime type. OwnItemProto is merged into
		/// OwnItemCollection. OwnCardProto is mapped and added through PlayerCollection.AddItem, so
		/// the props rule applies. QuestTreasureProto may set QuestManager's FinishTreasureInfo.
		/// Other types are ignored. resultCallBack runs after processing, even when the list is
		/// null or empty.
		/// </summary>
		public void BattleFinished(int key,int TriggerType,bool victory, RoadProto roadData = null, Action resultCallBack = null)
		{
			var player = this.CurrentPlayerData;
			if (player == null)
			{
				return;
			}

			var QService = this.GetService<QuestService>();
			var qData = dataList.Find(data => data.questId == key);

			QService.BattleFinished(TriggerType, victory, qData, roadData, (List<DataProto> list) =>
			{

				var mItem = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();

				var mPlayer = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();


				if ((list != null) && (list.Count > 0))
				{
					Debug.Log("dataProto Count : " + list.Count);
					for (int i = 0; i < list.Count; i++)
					{
						Debug.Log("ProtoType : " + list[i].GetType());
						// The types are compared with GetType() == typeof, so subclasses of these
						// proto types are not matched.
						if (list[i].GetType() == typeof(OwnItemProto))
						{
							var itemData = list[i].MappingGet<OwnItemData>();
							Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}", itemData.ItemId, itemData.Count,itemData.Id));
                            
                            mItem.MergeProto((OwnItemProto)list[i]);
						}
						else if (list[i].GetType() == typeof(OwnCardProto))
						{
							var cardData = list[i].MappingGet<OwnCardData>();
							Debug.Log(string.Format("AddCard : {0} - Key : {1}",cardData.CardId, list[i].Id));
							mPlayer.AddItem(cardData);
						}
						else if (list[i].GetType() == typeof(QuestTreasureProto))
						{
							var questTreasureProto = (QuestTreasureProto)list[i];
							// Only treasure entries with treasureType 3 build drop info. When
							// several are present, the last one in the list overwrites the earlier
							// ones.
							if (questTreasureProto.treasureType == 3)
							{
								var itemData = ((QuestTreasureProto)list[i]).itemData.MappingGet<OwnItemData>();
								DropTreasure.DropInfo dropInfo = new DropTreasure.DropInfo();
                                dropInfo.itemId = itemData.ItemId;
								dropInfo.item = itemData.GetItem();
								dropInfo.count = itemData.Count;
                                Debug.Log(string.Format("FinishItem : {0} - Key : {1}", dropInfo.itemId, list[i].Id));
								QuestManager.Instance.FinishTreasureInfo = dropInfo;
							}
						} 
					}

				}
				if (resultCallBack != null)
				{
					resultCallBack();
				}
			});
		}

        public void ResetLongBattle(Action<List<DataProto>> callback)
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return;
            }

            var service = this.GetService<QuestService>();

            // Only QuestProto entries are applied, by copying them into existing entries through
            // SetQuestDataValue. The callback receives the full raw list.
            service.ResetLongBattle((List<DataProto> list) => {
                if ((list != null) && (list.Count > 0))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        Debug.Log("ProtoType : " + list[i].GetType());
                        if (list[i].GetType() == typeof(QuestProto))
                        {
                            var qData = (QuestProto)list[i];
                            SetQuestDataValue(qData);
                        }
                    }
                }
                if (callback != null)
                {
                    callback(list);
                }

            });

        }
        public void UpdateQuest(int villageId,Action callback = null)
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return;
            }
            var service = this.GetService<QuestService>();
            service.UpdateQuest(player.Id, villageId, list => {
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Every entry is cast directly to QuestProto, so a response holding any
                        // other type would throw InvalidCastException here.
                        var quest2 = (QuestProto)item;
                        SetQuestDataValue(quest2);
                    }
                }
                if (callback != null) {
                    callback();
                }
            });
        }
	}
}
