/*
 * Keeps road progress as a list of RoadProto entries matched by roadId, in step with RoadService,
 * following the same pattern as the quest data. Load replaces the list with the server's copy, and
 * the setters validate keys against RoadTable and append missing entries. The getters return -1
 * when an entry is missing. GoTreasure sends a "GoTreasure" update for one road and adds the
 * returned items and cards to the player's collections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto;
using Renmeto.UnityEngine;

namespace CardDefense
{
    public class RoadCollection : ABaseDataCollection<RoadProto>, ISaveRecord, ILoadRecord
    {
        public RoadCollection() {
        }

        public NetworkFrame Load()
        {
            return NetworkLoad();
        }
        public NetworkFrame Save()
        {
            // No frame is produced when saving; the full list is sent only through TestNetwork.
            return null;
        }
        public void TestNetwork()
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return;
            }

            var service = this.GetService<RoadService>();
            // Sends every road entry for the current player and ignores the result code.
            service.SaveAll(player.Id, this.dataList, resultCode => { });
            
        }

        public NetworkFrame NetworkLoad()
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return null;
            }
            var service = this.GetService<RoadService>();
            // A null response keeps the existing list; a non-null one replaces it through
            // ResetAll.
            return service.GetAll(player.Id, list => {
                        if (list != null)
                        {
                                ResetAll(list);
                        }
            });
        }

        /// <summary>
        /// The road entry with roadId equal to key is sent with the "GoTreasure" command. Returned
        /// OwnItemProto entries are mapped and merged into OwnItemCollection. OwnCardProto entries
        /// are given unmapped to PlayerCollection.AddItem, which maps them itself; the mapped
        /// cardData here is only used for logging. The callback always receives the raw list.
        /// </summary>
        public void GoTreasure(int key,Action<List<DataProto>> callback)
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return;
            }

            var service = this.GetService<RoadService>();
            var road = dataList.Find(data => data.roadId == key);
            Debug.Log("questId : " + key);
            service.UpdateValue("GoTreasure", road, (List<DataProto> list) => {

						var mItem = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
						var mPlayer = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();


						if ((list != null) && (list.Count > 0))
						{
							Debug.Log("dataProto Count : " + list.Count);
							for (int i = 0; i < list.Count; i++)
							{
								Debug.Log("ProtoType : " + list[i].GetType());
								if (list[i].GetType() == typeof(OwnItemProto))
								{
									Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}", ((OwnItemProto)list[i]).ItemId, ((OwnItemProto)list[i]).Count, list[i].Id));
									var itemData = list[i].MappingGet<OwnItemData>();
									mItem.MergeProto(itemData);
								}
								else if (list[i].GetType() == typeof(OwnCardProto))
								{
									var cardData = list[i].MappingGet<OwnCardData>();
									Debug.Log(string.Format("AddCard : {0} - Key : {1}", cardData.CardId, list[i].Id));
									mPlayer.AddItem((IPlayerResource)list[i]);
								}
						 }

						}
						if (callback != null) {
						    callback(list);
						}
          });
        }
        /// <summary>
        /// Unknown keys only log an error. A key missing from the list gets a new entry with just
        /// roadId and CurrentDoc set.
        /// </summary>
        public void SetRoadCurrentDoc(int key, int value)
        {
            if (RoadTable.Instance.GetData(key) != null)
            {
                var road = dataList.Find(data => data.roadId == key);
                if (road != null)
                {
                    road.CurrentDoc = value;
                }
                else
                {
                    var road2 = new RoadProto();
                    road2.roadId = key;
                    road2.CurrentDoc = value;
                    dataList.Add(road2);
                }
            }
            else
            {
                Debug.LogError("RoadTable can not found the key : " + key);
            }

        }
        public void SetRoadShowType(int key, int value)
        {
            if (RoadTable.Instance.GetData(key) != null)
            {
                var road = dataList.Find(data => data.roadId == key);
                if (road != null)
                {
                    road.ShowType = value;
                }
                else
                {
                    var road2 = new RoadProto();
                    road2.roadId = key;
                    road2.ShowType = value;
                    dataList.Add(road2);
                }
            }
            else
            {
                Debug.LogError("RoadTable can not found the key : " + key);
            }
        }

        /// <summary>
        /// Returns -1 when the road is missing from the list.
        /// </summary>
        public int GetRoadShowType(int key)
        {
            var road = dataList.Find(data => data.roadId == key);
            if (road != null)
            {
                return road.ShowType;
            }
            else
            {
                Debug.LogError("PlayerModel.RoadValue (ShowType) can not found the key : " + key);
                return -1;
            }
        }

        public int GetRoadCurrentDoc(int key)
        {
            var road = dataList.Find(data => data.roadId == key);
            if (road != null)
            {
                return road.CurrentDoc;
            }
            else
            {
                Debug.LogError("PlayerModel.RoadValue (Current) can not found the key : " + key);
                return -1;
            }
        }
        /// <summary>
        /// Unlike the other getters, this one logs nothing and simply returns whatever Find gives
        /// for a missing road.
        /// </summary>
        public RoadProto GetRoadData(int roadId)
        {
            return dataList.Find(data => data.roadId == roadId);
        }
    }
}
