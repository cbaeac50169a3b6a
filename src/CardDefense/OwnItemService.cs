/*
 * Wraps the server's "ownItem" endpoint. Each public method builds a request through
 * NewRequestModel, sets a command string and any parameters, and hands it to Send together with a
 * callback that turns the reply into client-side results. The three callback-handling methods scan
 * the reply's data list, keep entries of the expected types, and log every other entry with its
 * row index. Each of them delivers null instead of a list unless the reply is Ok and carries data.
 * Results reach the caller only through these callbacks; the method itself returns whatever
 * NetworkFrame Send gives back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CardDefense
{
    public class OwnItemService : AService
    {
        public OwnItemService() : base()
        {
        }

        #region ShowUsingItems

        /// <summary>
        /// Passes no callback to Send, so nothing here reads the reply, and the caller only gets
        /// the NetworkFrame.
        /// </summary>
        public NetworkFrame ShowUsingItems()
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "show.using.items";

            return Send("ownItem", requestModel, null);
        }

        #endregion

        #region UseItem

        /// <summary>
        /// A non-positive ownItemId sends nothing, returns null and never calls back; otherwise
        /// resultCallBack later receives the success flag and the accepted entries.
        /// </summary>
        public NetworkFrame UseItem(long ownItemId, Action<bool, List<object>> resultCallBack)
        {
            if (ownItemId > 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "use.item";
                requestModel.Parameters["item"] = ownItemId.ToString();

                return Send("ownItem", requestModel, (responseModel) =>
                    {
                        bool isSuccess = false;
                        int count = 0;
                        List<object> resultList = null;
                        if (responseModel != null)
                        {
                            List<DataProto> missingDataList = responseModel.GetMissingDataList();
                            // count is taken before the result check, so the log below reports the
                            // data size even for a failed reply.
                            count = missingDataList.Count;
                            isSuccess = responseModel.CurrentResult == ClientResponseProto.Result.Ok;
                            // An Ok reply with no data still reports isSuccess true, but with a
                            // null list, so callers must handle that pairing.
                            if (isSuccess && count > 0)
                            {
                                resultList = new List<object>();
                                for (int i = 0; i < count; i++)
                                {
                                    // Only IPlayerResource and ItemBaffAbilityProto entries are
                                    // passed on, unconverted. For example, an Ok reply with three
                                    // entries, one of another type, gives isSuccess true, a
                                    // two-element list and one error log naming that row.
                                    if (missingDataList[i] is IPlayerResource || missingDataList[i] is ItemBaffAbilityProto)
                                    {
                                        resultList.Add(missingDataList[i]);
                                    }
                                    else
                                    {
                                        UnityEngine.Debug.LogError(string.Format("OwnItemService::UseItem - can't define '{0}' at row {1}.", missingDataList[i], i));
                                    }
                                }
                            }
                        }
                        
                        UnityEngine.Debug.Log(string.Format("OwnItemService::UseItem - result: {0}, datas:{1}", isSuccess, count));
                        if (resultCallBack != null)
                        {
                            resultCallBack(isSuccess, resultList);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region GetAllItemBaffAbility

        /// <summary>
        /// The callback gets ItemBaffAbilityData mapped from the reply, or null when no reply came,
        /// the result was not Ok, or the data list was empty.
        /// </summary>
        public NetworkFrame GetAllItemBaffAbility(Action<List<ItemBaffAbilityData>> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "get.all.item.baff.ability";
            requestModel.Parameters["s"] = "b";

            return Send("ownItem", requestModel, (responseModel) =>
                {
                    List<ItemBaffAbilityData> result = null;
                    if (responseModel != null)
                    {
                        List<DataProto> missingDataList = responseModel.GetMissingDataList();
                        UnityEngine.Debug.Log(string.Format("OwnItemService::GetAllItemBaffAbility - result: {0}, datas:{1}", responseModel.CurrentResult, missingDataList.Count));
                        if (responseModel.CurrentResult == ClientResponseProto.Result.Ok && missingDataList.Count > 0)
                        {
                            // Capacity matches the incoming count, though skipped rows leave the
                            // list shorter.
                            result = new List<ItemBaffAbilityData>(missingDataList.Count);
                            for (int i = 0; i < missingDataList.Count; i++)
                            {
                                // A null row fails this test and goes to the error log rather than
                                // reaching the cast.
                                if (missingDataList[i] != null && missingDataList[i] is ItemBaffAbilityProto)
                                {
                                    ItemBaffAbilityProto data = (ItemBaffAbilityProto)missingDataList[i];
                                    result.Add(data.MappingGet<ItemBaffAbilityData>());
                                }
                                else
                                {
                                    UnityEngine.Debug.LogError(string.Format("OwnItemService::GetAllItemBaffAbility - can't define '{0}' at row {1}.", missingDataList[i], i));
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
        #endregion

        #region GetAll

        /// <summary>
        /// Same flow as GetAllItemBaffAbility but yields OwnItemData, and again null unless the
        /// reply is Ok with data.
        /// </summary>
        public NetworkFrame GetAll(Action<List<OwnItemData>> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "get.all";
            requestModel.Parameters["s"] = "a";

            return Send("ownItem", requestModel, (responseModel) =>
                {
                    List<OwnItemData> result = null;
                    if (responseModel != null)
                    {
                        List<DataProto> missingDataList = responseModel.GetMissingDataList();
                        UnityEngine.Debug.Log(string.Format("OwnItemService::GetAll - result: {0}, datas:{1}", responseModel.CurrentResult, missingDataList.Count));
                        if (responseModel.CurrentResult == ClientResponseProto.Result.Ok && missingDataList.Count > 0)
                        {
                            result = new List<OwnItemData>(missingDataList.Count);
                            for (int i = 0; i < missingDataList.Count; i++)
                            {
                                // Entries that already are OwnItemData are added as they are, and
                                // only OwnItemProto entries go through MappingGet. Rows matching
                                // neither are logged and dropped, so the list can be shorter than
                                // the reply.
                                if (missingDataList[i] is OwnItemData)
                                {
                                    result.Add((OwnItemData)missingDataList[i]);
                                }
                                else if (missingDataList[i] is OwnItemProto)
                                {
                                    OwnItemProto data = (OwnItemProto)missingDataList[i];
                                    result.Add(data.MappingGet<OwnItemData>());
                                }
                                else
                                {
                                    UnityEngine.Debug.LogError(string.Format("OwnItemService::GetAll - can't define '{0}' at row {1}.", missingDataList[i], i));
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
        #endregion
        
    }
}
