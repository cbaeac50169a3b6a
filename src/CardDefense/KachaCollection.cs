/*
 * Wraps KachaService requests for drawing, exchanging and converting gems, and folds the returned
 * data into the local collections. Each method silently does nothing when there is no current
 * player, and in that case resultCallBack is never called. Otherwise the service callback updates
 * local data and then hands the raw list to the caller, even when it is null or empty. The draw
 * and exchange requests add any returned OwnCardProto entries to the player collection; the gem
 * conversion sets an owned item count.
 */
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
	public class KachaCollection : ABaseDataCollection
	{
		public KachaCollection() : base()
		{
		}

        /// <summary>
        /// kachaId and count are passed straight to the service. Returned entries other than cards
        /// are not stored here; they only reach the caller through the list.
        /// </summary>
        public void getKacha(int kachaId, int count, Action<List<DataProto>> resultCallBack)
		{
            PlayerData playerData = this.CurrentPlayerData;
            if (playerData != null)
            {
                KachaService kachaService = this.GetService<KachaService>();
                kachaService.GetKacha(kachaId, count, (list) => 
                {
                    if(list!=null && list.Count>0)
                    {
                        Debug.Log("dataProto Count : " + list.Count);

                        PlayerCollection playerCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
                        for (int i = 0; i<list.Count; i++)
                        {
                            // This is an exact type test, so entries whose runtime type is a
                            // subclass of OwnCardProto are not added.
                            if (list[i].GetType() == typeof(OwnCardProto))
                            {
                                OwnCardData card = list[i].MappingGet<OwnCardData>();
                                Debug.Log(string.Format("AddCard : {0} - Key : {1}", card.CardId, list[i].Id));
                                playerCollection.AddItem(card);
                            }
                        }
                    }

                    if (resultCallBack != null)
                    {
                        resultCallBack(list);
                    }
                });
            }
		}

        public void getExchange(int selectedId, Action<List<DataProto>> resultCallBack)
        {
            PlayerData playerData = this.CurrentPlayerData;
            if (playerData != null)
            {
                KachaService kachaService = this.GetService<KachaService>();
                // Follows the same flow as getKacha, keyed by the selected exchange id.
                kachaService.GetExchange(selectedId, (list) =>
                {
                    if (list != null && list.Count > 0)
                    {
                        Debug.Log("dataProto Count : " + list.Count);

                        PlayerCollection playerCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].GetType() == typeof(OwnCardProto))
                            {
                                OwnCardData card = list[i].MappingGet<OwnCardData>();
                                Debug.Log(string.Format("AddCard : {0} - Key : {1}", card.CardId, list[i].Id));
                                playerCollection.AddItem(card);
                            }
                        }
                    }

                    if (resultCallBack != null)
                    {
                        resultCallBack(list);
                    }
                });
            }
        }

        /// <summary>
        /// 小寶石轉大寶石。
        /// </summary>
        /// <param name="resultCallBack">Result callback.</param>
        public void getLargeGem(Action<List<DataProto>> resultCallBack)
        {
            PlayerData playerData = this.CurrentPlayerData;
            if (playerData != null)
            {
                KachaService kachaService = this.GetService<KachaService>();
                kachaService.GetLargeGem((list) =>
                {
                    if (list != null && list.Count > 0)
                    {
                        Debug.Log("dataProto Count : " + list.Count);

                        OwnItemCollection ownItemCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
                        // Only the first entry is mapped, and it is read as an owned item. Its
                        // ItemId and Count are handed to Set, so the count comes from the server
                        // response rather than being adjusted locally.
                        OwnItemData item = list[0].MappingGet<OwnItemData>();
                        ownItemCollection.Set(item.ItemId, item.Count);
                    }

                    if (resultCallBack != null)
                    {
                        resultCallBack(list);
                    }
                });
            }
        }

    }
}
