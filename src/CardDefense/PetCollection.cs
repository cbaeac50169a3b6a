/*
 * Keeps the player's pets as PetProto entries and forwards pet actions to PetService, keyed by the
 * current player's Id. Every service call is asynchronous and local state changes only inside the
 * callbacks. When CurrentPlayerData is null, the methods return without calling the service or the
 * callback. Load and Save return null, while NetworkLoad and TestNetworkCreate replace all entries
 * from the service reply. FeedFood and Harvesting receive mixed results and route each one by
 * exact runtime type: pets update local entries, items are merged into OwnItemCollection and cards
 * are added to PlayerCollection.
 */
using System;
using System.Collections.Generic;

namespace CardDefense
{
    public class PetCollection : ABaseDataCollection<PetProto>, ISaveRecord, ILoadRecord
    {
		public PetCollection()
        {
        }

		#region 資料庫與遊戲連線
		public NetworkFrame Load()
		{
			// Returns no frame, so loading through ILoadRecord fetches nothing here; NetworkLoad
			// is the method that fetches pets.
			return null;
		}
		public NetworkFrame Save()
		{
			return null;
		}

		public NetworkFrame NetworkLoad()
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				return srv.GetAll(playerData.Id, (list) => 
				{
					// A null reply leaves the current entries untouched.
					if (list != null)
						ResetAll(list);
				});
			}
			return null;
		}

		public void TestNetworkSave()
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				// Sends the live dataList and ignores the reply.
				srv.SaveAll(playerData.Id, dataList, (r) => { });
			}
		}

		public void TestNetworkCreate()
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				srv.CreateAll(playerData.Id, (list) => 
				{
					if (list != null)
						ResetAll(list);
				});
			}
		}

		public void ReLoadPet(Action<List<PetProto>> callback = null)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				// Passes the fetched list to the callback without storing it in this collection.
				srv.GetAll(playerData.Id, (list) => 
				{	
					if (callback != null)
						callback(list);
				});
			}
		}

		public void CreatePet(List<PetProto> petList, Action<List<int>> callback)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				// The copy fixes the request list at call time, so later changes to petList don't
				// affect how the reply is handled.
				List<PetProto> petDataCopy = new List<PetProto>();
				petDataCopy.AddRange(petList.ToArray());
				srv.CreatePet(playerData.Id, petDataCopy, (list) => 
				{
					// Maps the requested pets by petId. Duplicate petIds in petList make
					// Dictionary.Add throw when the reply arrives.
					Dictionary<int , PetProto> petDataDictionary = new Dictionary<int, PetProto>();
					foreach(var petData in petDataCopy)
						petDataDictionary.Add(petData.petId, petData);
					
					if (list != null && list.Count > 0)
					{
						// Each returned pet updates its local entry and is removed from the map,
						// so the callback receives the requested ids the reply left out;
						// requesting 1, 2 and 3 with 1 and 3 returned gives [2].
						foreach(var petData in list)
						{
							SetPetInfo(petData);
							if(petDataDictionary.ContainsKey(petData.petId))
								petDataDictionary.Remove(petData.petId);
						}
					}
					
					List<int> petIdList = new List<int>();
					foreach(var p in petDataDictionary)
						petIdList.Add(p.Key);

					if (callback != null)
						callback(petIdList);
				});
			}
		}

		public void FeedFood(List<PetProto> petList, Action<List<int>> callback)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				List<PetProto> petDataCopy = new List<PetProto>();
				petDataCopy.AddRange(petList.ToArray());
				srv.FeedFood(playerData.Id, petDataCopy, (list) => 
				{
					// Unlike CreatePet, the callback here receives the ids of the pets present in
					// the reply.
					List<int> petIdList = new List<int>();
					var _OwnItemCollection = DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>();
					var _PlayerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();

					if (list != null && list.Count > 0)
					{
						UnityEngine.Debug.Log("dataProto Count : " + list.Count);
						for(int i = 0 ; i < list.Count ; ++i)
						{
							UnityEngine.Debug.Log("ProtoType : " + list[i].GetType());
							// The types are compared exactly, so subclasses of these proto types
							// match no branch and are skipped.
							if(list[i].GetType() == typeof(PetProto))
							{
								var petData = (PetProto)list[i];
								SetPetInfo(petData);
								petIdList.Add(petData.petId);
							}
							else if(list[i].GetType() == typeof(OwnItemProto))
							{
								var itemData = list[i].MappingGet<OwnItemData>();
								UnityEngine.Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}", itemData.ItemId, itemData.Count, itemData.Id));
								// Items go through MergeProto, so an item already held gains the
								// returned count instead of being replaced.
								_OwnItemCollection.MergeProto((OwnItemProto)list[i]);
							}
							else if(list[i].GetType() == typeof(OwnCardProto))
							{
								var cardData = list[i].MappingGet<OwnCardData>();
								UnityEngine.Debug.Log(string.Format("AddCard : {0} - Key : {1}", cardData.CardId, list[i].Id));
								_PlayerCollection.AddItem(cardData);
							}
						}
					}

					if (callback != null)
						callback(petIdList);
				});
			}
		}
		
		public void Harvesting(List<PetProto> petList, Action<List<int>> callback)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				List<PetProto> petDataCopy = new List<PetProto>();
				petDataCopy.AddRange(petList.ToArray());
				srv.Harvesting(playerData.Id, petDataCopy, (list) => 
				{
					// Handles the reply the same way FeedFood does.
					List<int> petIdList = new List<int>();
					var _OwnItemCollection = DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>();
					var _PlayerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();

					if (list != null && list.Count > 0)
					{
						UnityEngine.Debug.Log("dataProto Count : " + list.Count);

						for(int i = 0 ; i < list.Count ; ++i)
						{
							UnityEngine.Debug.Log("ProtoType : " + list[i].GetType());
							if(list[i].GetType() == typeof(PetProto))
							{
								var petData = (PetProto)list[i];
								SetPetInfo(petData);
								petIdList.Add(petData.petId);
							}
							else if(list[i].GetType() == typeof(OwnItemProto))
							{
								var itemData = list[i].MappingGet<OwnItemData>();
								UnityEngine.Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}", itemData.ItemId, itemData.Count, itemData.Id));
								_OwnItemCollection.MergeProto((OwnItemProto)list[i]);
							}
							else if(list[i].GetType() == typeof(OwnCardProto))
							{
								var cardData = list[i].MappingGet<OwnCardData>();
								UnityEngine.Debug.Log(string.Format("AddCard : {0} - Key : {1}", cardData.CardId,  list[i].Id));
								_PlayerCollection.AddItem(cardData);
							}
						}
					}

					if (callback != null)
						callback(petIdList);
				});
			}
		}

		public void BuyPetItem(int seedItemId, Action<int> callback)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				srv.BuyPetItem(playerData.Id, seedItemId, (r) => 
				               {
					if (callback != null)
						callback(r);
				});
			}
		}

		private void SetPetInfo(PetProto pData)
		{
			// Copies the server fields onto the local pet with the same petId. A pet not in
			// dataList is ignored, not added.
			var petData = dataList.Find((data) => data.petId == pData.petId);
			if(petData != null)
			{
				petData.createTimeTicks  		= pData.createTimeTicks;
				petData.bigTimeTicks 			= pData.bigTimeTicks;
				petData.happinessCurrent 		= pData.happinessCurrent;
				petData.CdMatureTime 			= pData.CdMatureTime;
				petData.CdFoodTime   			= pData.CdFoodTime;
				petData.petColor                = pData.petColor;
				petData.petType                 = pData.petType;
				petData.ItemId                  = pData.ItemId;
				petData.backgroundItem 			= pData.backgroundItem;
				petData.containerItem 			= pData.containerItem;
			}
		}

		public PetProto SetPetInfo(int id, long createTimeTicks, float happiness_current, PetProto.PetColor petColor, PetProto.PetType petType, TrainTable.Item _trainItem, int backgroundItemId, int containerItemId)
		{
			// Updates only the listed fields and leaves bigTimeTicks and both cooldown times
			// unchanged. _trainItem must be non-null when a matching pet exists. Returns null when
			// no pet has that id.
			var petData = dataList.Find((data) => data.petId == id);
			if(petData != null)
			{
				petData.createTimeTicks  		= createTimeTicks;
				petData.happinessCurrent 		= happiness_current;
				petData.petColor                = petColor;
				petData.petType                 = petType;
				petData.ItemId                  = _trainItem.id;
				petData.backgroundItem 			= backgroundItemId;
				petData.containerItem 			= containerItemId;
				return petData;
			}
			return null;
		}
		#endregion

		public PetProto GetPetData(int petId)
		{
			// Returns the first pet with this petId, or null.
			var petData = dataList.Find((data) => data.petId == petId);
			if(petData != null)
				return petData;
			return null;
		}

		public void GetFarm(Action<FarmProto> callback = null)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				// The farm reply is passed on without being stored.
				srv.GetFarm(playerData.Id, (farm) =>
				{
					if (callback != null)
						callback(farm);
				});
			}	
		}

		public void SetBackground(int itemId, Action<int> callback = null)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				srv.SetBackground(playerData.Id, itemId, (r) =>
				{
					if (callback != null)
						callback(r);
				});
			}	
		}

		public void SetContainner(int itemId, Action<int> callback = null)
		{
			var playerData = CurrentPlayerData;
			if(playerData != null)
			{
				PetService srv = GetService<PetService>();
				srv.SetContainner(playerData.Id, itemId, (r) =>
				                 {
					if (callback != null)
						callback(r);
				});
			}	
		}
    }
}
