/*
 * Holds the current player's VipProto records and keeps them in step with a VipService. Each
 * request method does nothing when no current player is set, and then its callback never runs.
 * Otherwise it sends the player id, and the reply callback applies any returned VipProto through
 * Set. The four purchase methods also take gemCost off owned item 30300001 and merge any returned
 * OwnItemProto into the shared OwnItemCollection, then hand the raw reply list to the caller. The
 * getters read dataList[0], so they need a record from NetworkLoad, or from one of the request
 * replies, before they are called.
 */
using System;
using System.Collections.Generic;
using CardDefense;
using Welbetia;


namespace CardDefense
{
	public class VipCollection :
		ABaseDataCollection<VipProto>,
		ISaveRecord,
		ILoadRecord
	{
		public VipCollection() : base() { }

		/// <summary>
		/// Meets ILoadRecord by delegating to NetworkLoad, so it returns the request's frame, or
		/// null when there is no current player.
		/// </summary>
		public NetworkFrame Load()
		{
			return NetworkLoad();
		}
		/// <summary>
		/// Meets ISaveRecord without sending anything; it always returns null.
		/// </summary>
		public NetworkFrame Save()
		{
			return null;
		}

		/// <summary>
		/// Asks the service for all records of the current player; a non-null reply replaces the
		/// held records through ResetAll, while a null reply leaves them as they were.
		/// </summary>
		public override NetworkFrame NetworkLoad()
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				return service.GetAll(player.Id,
				list =>
				{
					if (list != null) ResetAll(list);
					// This log reads dataList[0] even when list was null, and is skipped while no
					// record is held.
					if (dataList != null && dataList.Count > 0)
						UnityEngine.Debug.Log(string.Format("Vip Load : data id : {0}", dataList[0].Id  ));
				});
			}

			return null;
		}

		/// <summary>
		/// Sends the whole dataList for the current player through SaveAll and ignores the reply.
		/// </summary>
		public void TestNetworkSave()
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				service.SaveAll(player.Id, dataList,
				r =>
				{
					
				});
			}
		}

		/// <summary>
		/// The caller's callback runs after every reply, even a null or empty one, but never when
		/// there is no current player.
		/// </summary>
		public void AddVipLv(Action resultCallBack)
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				service.AddVipLv(player.Id,
				list =>
				{
					if ( list != null && list.Count > 0)
					{
						for(int i = 0; i < list.Count; i++)
						{
							UnityEngine.Debug.Log( "ProtoType : " + list[i].GetType() );
							// An exact type comparison, so subclasses of VipProto are skipped
							// rather than applied.
							if(list[i].GetType() == typeof(VipProto))
							{
								VipProto vipProto = list[i] as VipProto;
								Set(vipProto);
							}
						}
					}
					
					if ( resultCallBack != null)
						resultCallBack();
				});
			}
		}

		/// <summary>
		/// The gem deduction and the merges happen only when the reply is non-empty. With gemCost
		/// 50 the owned count of item 30300001, the id GameDefines.GetSoulGemItem reads, drops by
		/// 50 through Increment(30300001, -50), and the reply is forwarded either way.
		/// </summary>
		public void addRuneTimes(int gemCost, Action<List<DataProto> > resultCallBack)
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				service.addRuneTimes(player.Id,
				list =>
				{
					if ( list != null && list.Count > 0)
					{
						// Fetched once per reply so that the deduction and every merge below act
						// on the same collection.
						OwnItemCollection ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
						ownItemCollection.Increment(30300001, -gemCost);

						//增加取得的拔魔晶, 扫荡券, 金币, 精力数值
						for(int i = 0; i < list.Count; i++)
						{
							UnityEngine.Debug.Log( "ProtoType : " + list[i].GetType() );
							// VipProto entries replace the VIP record, OwnItemProto entries are
							// mapped to OwnItemData only for the log and then merged, and entries
							// of any other type are ignored.
							if(list[i].GetType() == typeof(VipProto))
							{
								VipProto vipProto = (VipProto)list[i];
								Set(vipProto);
							}
							else if( list[i].GetType() == typeof(OwnItemProto) )
							{
								OwnItemData ownItemData = list[i].MappingGet<OwnItemData>();
								UnityEngine.Debug.Log( string.Format("AddItem : {0} - count : {1} - Key : {2}", ownItemData.ItemId, ownItemData.Count, ownItemData.Id) );
								ownItemCollection.MergeProto( (OwnItemProto)list[i] );
							}
						}
                        
					}
					
					// The callback receives the raw reply, which may be null or empty.
					if (resultCallBack != null)
						resultCallBack(list);
				});
			}
		}

		/// <summary>
		/// Same flow as addRuneTimes but through the service's addGoldTimes request; the four
		/// purchase handlers share identical reply handling, so a change to one needs the same
		/// change in the others.
		/// </summary>
		public void addGoldTimes(int gemCost, Action<List<DataProto> > resultCallBack)
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				service.addGoldTimes(player.Id,
				list =>
				{
					if ( list != null && list.Count > 0)
					{
						OwnItemCollection ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
						ownItemCollection.Increment(30300001, -gemCost);

						//增加取得的拔魔晶, 扫荡券, 金币, 精力数值
						for(int i = 0; i < list.Count; i++)
						{
							UnityEngine.Debug.Log( "ProtoType : " + list[i].GetType() );
							if(list[i].GetType() == typeof(VipProto))
							{
								VipProto vipProto = (VipProto)list[i];
								Set(vipProto);
							}
							else if( list[i].GetType() == typeof(OwnItemProto) )
							{
								OwnItemData ownItemData = list[i].MappingGet<OwnItemData>();
								UnityEngine.Debug.Log( string.Format("AddItem : {0} - count : {1} - Key : {2}", ownItemData.ItemId, ownItemData.Count, ownItemData.Id) );
								ownItemCollection.MergeProto( (OwnItemProto)list[i] );
							}
						}
                        
					}
					
					if (resultCallBack != null)
						resultCallBack(list);
				});
			}
		}

		/// <summary>
		/// Same flow as addRuneTimes, sent through addTokenTimes.
		/// </summary>
		public void addTokenTimes(int gemCost, Action<List<DataProto> > resultCallBack)
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				service.addTokenTimes(player.Id,
				list =>
				{
					if ( list != null && list.Count > 0)
					{
						OwnItemCollection ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
						ownItemCollection.Increment(30300001, -gemCost);

						//增加取得的拔魔晶, 扫荡券, 金币, 精力数值
						for(int i = 0; i < list.Count; i++)
						{
							UnityEngine.Debug.Log( "ProtoType : " + list[i].GetType() );
							if(list[i].GetType() == typeof(VipProto))
							{
								VipProto vipProto = (VipProto)list[i];
								Set(vipProto);
							}
							else if( list[i].GetType() == typeof(OwnItemProto) )
							{
								OwnItemData ownItemData = list[i].MappingGet<OwnItemData>();
								UnityEngine.Debug.Log( string.Format("AddItem : {0} - count : {1} - Key : {2}", ownItemData.ItemId, ownItemData.Count, ownItemData.Id) );
								ownItemCollection.MergeProto( (OwnItemProto)list[i] );
							}
						}
                        
					}
					
					if (resultCallBack != null)
						resultCallBack(list);
				});
			}
		}

		/// <summary>
		/// Same flow as addRuneTimes, sent through addApTimes.
		/// </summary>
		public void addApTimes(int gemCost, Action<List<DataProto> > resultCallBack)
		{
			PlayerData player = CurrentPlayerData;

			if (player != null)
			{
				VipService service = GetService<VipService>();
				service.addApTimes(player.Id,
				list =>
				{
					if ( list != null && list.Count > 0)
					{
						OwnItemCollection ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
						ownItemCollection.Increment(30300001, -gemCost);

						//增加取得的拔魔晶, 扫荡券, 金币, 精力数值
						for(int i = 0; i < list.Count; i++)
						{
							UnityEngine.Debug.Log( "ProtoType : " + list[i].GetType() );
							if(list[i].GetType() == typeof(VipProto))
							{
								VipProto vipProto = (VipProto)list[i];
								Set(vipProto);
							}
							else if( list[i].GetType() == typeof(OwnItemProto) )
							{
								OwnItemData ownItemData = list[i].MappingGet<OwnItemData>();
								UnityEngine.Debug.Log( string.Format("AddItem : {0} - count : {1} - Key : {2}", ownItemData.ItemId, ownItemData.Count, ownItemData.Id) );
								ownItemCollection.MergeProto( (OwnItemProto)list[i] );
							}
						}
                        
					}
					
					if (resultCallBack != null)
						resultCallBack(list);
				});
			}
		}

		/// <summary>
		/// Throws when no record is loaded, since it indexes dataList[0] directly.
		/// </summary>
		public int GetVipLevel()
		{
			return dataList[0].vipLevel;
		}

		public int GetVipExp()
		{
			return dataList[0].vipExp;
		}

		/// <summary>
		/// Looks up the VipTable row for the current VIP level and returns the purchases left,
		/// floored at zero: gemGoldLimit 5 and buyRuneTimes 3 give 2, while buyRuneTimes 6 gives 0.
		/// </summary>
		public int GetRuneTimes()
		{
			VipTable.Item vipItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(dataList[0].vipLevel);

			if(vipItem.gemGoldLimit > dataList[0].buyRuneTimes )
				return vipItem.gemGoldLimit - dataList[0].buyRuneTimes;
			else

				return 0;
		}

		/// <summary>
		/// Same as GetRuneTimes but subtracts buyGoldTimes from gemGoldLimit.
		/// </summary>
		public int GetGoldTimes()
		{
			VipTable.Item vipItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(dataList[0].vipLevel);

			if(vipItem.gemGoldLimit > dataList[0].buyGoldTimes )
				return vipItem.gemGoldLimit - dataList[0].buyGoldTimes;
			else

				return 0;
		}

		/// <summary>
		/// Same as GetRuneTimes but subtracts buyTokenTimes from gemGoldLimit.
		/// </summary>
		public int GetTokenTimes()
		{
			VipTable.Item vipItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(dataList[0].vipLevel);

			if(vipItem.gemGoldLimit > dataList[0].buyTokenTimes )
				return vipItem.gemGoldLimit - dataList[0].buyTokenTimes;
			else

				return 0;
		}

		/// <summary>
		/// Uses gemApLimit and buyApTimes, e.g. limit 3 with 3 bought gives 0.
		/// </summary>
		public int GetApTimes()
		{
			VipTable.Item vipItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(dataList[0].vipLevel);

			if(vipItem.gemApLimit > dataList[0].buyApTimes )
				return vipItem.gemApLimit - dataList[0].buyApTimes;
			else

				return 0;
		}
	}
}
