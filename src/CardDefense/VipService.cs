/*
 * Client-side calls for the player's VIP record. Each public method checks its arguments and
 * builds a request from NewRequestModel with a command string. It sends that request to the "vip"
 * endpoint through the inherited Send and returns the NetworkFrame that Send gives back. Results
 * reach a callback passed to Send, which logs the VIP fields and reports either a status code
 * (SaveAll) or a list of records. When a guard fails, the method returns null and its callback is
 * never invoked, so callers must handle both outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;
 
namespace CardDefense
{    
	/// <summary>
	/// Holds no fields of its own. Request building and sending come from AService, so calls share
	/// no state here.
	/// </summary>
	public class VipService : AService
	{
        public VipService() : base(){
		}

        #region 公用
		#region 整合批量增加data
		/// <summary>
		/// 整合批量增加data
		/// </summary>
        public NetworkFrame SaveAll(long playerId, List<VipProto> vipList, Action<int> resultCallBack)
        {
            // A null or empty list, or a playerId of zero or less, skips the send entirely: null
            // is returned and resultCallBack never runs.
            if (playerId > 0 && vipList != null && vipList.Count > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "save.all";

				// The records travel in the request's missing-data list, appended to whatever list
				// GetMissingDataList returns.
				request.GetMissingDataList().AddRange(vipList.ToArray());
 
                return Send("vip", request, (response) =>
                {
					int result = -1;

                    if (response != null)
					{
                        Debug.Log(string.Format("VipService::AddAll - result: {0}", response.CurrentResult));
						result = (response.CurrentResult == ClientResponseProto.Result.SUCCESS) ? 1 : 0;

						if (result == 1)
						{
							// Walks as many indexes as records were sent. ElementAtOrDefault
							// yields null past the end of a shorter DataList, so those positions
							// are skipped. The cast expects every entry at the visited positions
							// to be a VipProto.
							for (var i = 0; i < vipList.Count; i++)
							{
				                VipProto data = (VipProto)response.DataList.ElementAtOrDefault(i);

								if (data != null) {
									Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", data.vipLevel, data.vipExp, data.buyRuneTimes, data.buyGoldTimes, data.buyTokenTimes));
								}
							}
						}
					}
                    
					if (resultCallBack != null)
					{
						resultCallBack(result);
					}
                });
			}

			return null;
        }
        #endregion

		#region 取得Vip相關資料
		/// <summary>
		/// 取得Vip相關資料
		/// </summary>
        public NetworkFrame GetAll(long playerId, Action<List<VipProto>> resultCallBack)
        {
            if (playerId > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "get.all";

				return Send("vip", request, (response) =>
				{
					List<VipProto> vipList = null;

					if (response != null)
					{
						Debug.Log(string.Format("VipService::GetAll - result: {0}", response.CurrentResult));
						vipList = response.ConvertDataList<VipProto>();

						// Only the first record is logged, and an empty list is still handed to
						// the callback.
						if (vipList != null && vipList.Count > 0)
						{
							var data = vipList[0];	
										
							Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", data.vipLevel, data.vipExp, data.buyRuneTimes, data.buyGoldTimes, data.buyTokenTimes));
						}
					}
                    
					if (resultCallBack != null) resultCallBack(vipList);
				});
			}

            return null;
        }
        #endregion

		#region 增加Vip相關資料 , 只能增加等級
		/// <summary>
		/// 增加Vip相關資料 , 只能增加等級
		/// </summary>
        public NetworkFrame AddVipLv(long playerId, Action<List<VipProto>> resultCallBack)
        {
            if (playerId > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "add.viplv";

				return Send("vip", request, (response) =>
				{
					List<VipProto> vipList = null;

					if (response != null)
					{
						Debug.Log(string.Format("VipService::AddVipLv - result: {0}", response.CurrentResult));
						vipList = response.ConvertDataList<VipProto>();

						if (vipList != null && vipList.Count > 0)
						{
							var data = vipList[0];	
										
							Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", data.vipLevel, data.vipExp, data.buyRuneTimes, data.buyGoldTimes, data.buyTokenTimes));
						}
					}
                    
					if (resultCallBack != null) resultCallBack(vipList);
				});
			}

            return null;
        }
        #endregion

		#region 購買Gold
		/// <summary>
		/// 購買Gold
		/// </summary>
        public NetworkFrame addGoldTimes(long playerId, Action<List<DataProto>> resultCallBack)
        {
            if (playerId > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "add.goldtimes";

                return Send("vip", request, (response) =>
                {
					int result = -1;
                    List<DataProto> vipList = null;

					if (response != null)
					{
                        Debug.Log(string.Format("VipService::addGoldTimes - result: {0}", response.CurrentResult));

						result = (response.CurrentResult == ClientResponseProto.Result.SUCCESS) ? 1 : 0;

						// result serves only as this gate and is never passed to the caller.
						if (result == 1) {
							vipList = response.DataList;
											
							foreach (DataProto data in vipList)
							{
								// The exact type comparison does not match subclasses of VipProto.
								// The loop logs the first VipProto and stops, leaving the list
								// unchanged for the callback.
								if (data.GetType() == typeof(VipProto))
								{
									VipProto vipProto = (VipProto)data;
									Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", vipProto.vipLevel, vipProto.vipExp, vipProto.buyRuneTimes, vipProto.buyGoldTimes, vipProto.buyTokenTimes));
									break;
								}
							}
						}
					}
                    
					if (resultCallBack != null) resultCallBack(vipList);
                });
			}

			return null;
        }
        #endregion

		#region 購買Token
		/// <summary>
		/// 購買Token
		/// </summary>
        public NetworkFrame addTokenTimes(long playerId, Action<List<DataProto>> resultCallBack)
        {
            if (playerId > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "add.tokentimes";

                return Send("vip", request, (response) =>
                {
					int result = -1;
                    List<DataProto> vipList = null;

					if (response != null)
					{
                        Debug.Log(string.Format("VipService::addTokenTimes - result: {0}", response.CurrentResult));

						result = (response.CurrentResult == ClientResponseProto.Result.SUCCESS) ? 1 : 0;

						if (result == 1) {
							vipList = response.DataList;
											
							foreach (DataProto data in vipList)
							{
								if (data.GetType() == typeof(VipProto))
								{
									VipProto vipProto = (VipProto)data;
									Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", vipProto.vipLevel, vipProto.vipExp, vipProto.buyRuneTimes, vipProto.buyGoldTimes, vipProto.buyTokenTimes));
									break;
								}
							}
						}
					}
                    
					if (resultCallBack != null) resultCallBack(vipList);
                });
			}

			return null;
        }
        #endregion

		#region 購買Rune
		/// <summary>
		/// 購買Rune
		/// </summary>
        public NetworkFrame addRuneTimes(long playerId, Action<List<DataProto>> resultCallBack)
        {
            if (playerId > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "add.runetimes";

                return Send("vip", request, (response) =>
                {
					int result = -1;
                    List<DataProto> vipList = null;

					if (response != null)
					{
                        Debug.Log(string.Format("VipService::addRuneTimes - result: {0}", response.CurrentResult));

						result = (response.CurrentResult == ClientResponseProto.Result.SUCCESS) ? 1 : 0;

						if (result == 1) {
							vipList = response.DataList;
											
							foreach (DataProto data in vipList)
							{
								if (data.GetType() == typeof(VipProto))
								{
									VipProto vipProto = (VipProto)data;
									Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", vipProto.vipLevel, vipProto.vipExp, vipProto.buyRuneTimes, vipProto.buyGoldTimes, vipProto.buyTokenTimes));
									break;
								}
							}
						}
					}
                    
					if (resultCallBack != null) resultCallBack(vipList);
                });
			}

			return null;
        }
        #endregion

		#region 購買Ap
		/// <summary>
		/// 購買Ap
		/// </summary>
        public NetworkFrame addApTimes(long playerId, Action<List<DataProto>> resultCallBack)
        {
            if (playerId > 0)
			{
				ClientRequestProto request = NewRequestModel();
				request.Command = "add.aptimes";

                return Send("vip", request, (response) =>
                {
					int result = -1;
                    List<DataProto> vipList = null;

					if (response != null)
					{
                        Debug.Log(string.Format("VipService::addApTimes - result: {0}", response.CurrentResult));

						result = (response.CurrentResult == ClientResponseProto.Result.SUCCESS) ? 1 : 0;

						if (result == 1) {
							vipList = response.DataList;
											
							foreach (DataProto data in vipList)
							{
								if (data.GetType() == typeof(VipProto))
								{
									VipProto vipProto = (VipProto)data;
									Debug.Log(string.Format("DataList : vipLevel - {0} , vipExp - {1} , buyRuneTimes - {2} , buyGoldTimes - {3} , buyTokenTimes - {4}", vipProto.vipLevel, vipProto.vipExp, vipProto.buyRuneTimes, vipProto.buyGoldTimes, vipProto.buyTokenTimes));
									break;
								}
							}
						}
					}
                    
					if (resultCallBack != null) resultCallBack(vipList);
                });
			}

			return null;
        }
        #endregion
        #endregion
    }
}
