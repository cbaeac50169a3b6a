/*
 * Client calls for the "pet" endpoint. Each method checks its arguments, builds a request with a
 * command and either string parameters or the PetProto objects of a given list, and passes Send a
 * callback that reads the reply. A failed guard returns null without sending and without calling
 * back. Most callbacks reduce the reply to an int code (-1 for no reply, 0 when the result is not
 * Ok, 1 when it is Ok) or to data that stays null unless the result is Ok. Some callbacks also
 * write shared state before the caller's callback runs: SaveAll fills ids into the caller's pets,
 * Harvesting sets the current player's ActionPoint, and GetFarm sets DropTreasure.DropSeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CardDefense
{
    public class PetService : AService
    {
        public PetService() : base()
        {
        }
        #region SaveAll

        /// <summary>
        /// Needs a positive playerId and a non-empty list, otherwise it returns null. The callback
        /// gets -1 with no reply, 0 when not Ok, and 1 when Ok.
        /// </summary>
        public NetworkFrame SaveAll(long playerId, List<PetProto> clanList, Action<int> resultCallBack)
        {
            if (playerId > 0 && clanList != null && clanList.Count > 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "save.all";
                // ToArray fixes which pets are sent, but the PetProto objects themselves are
                // shared with clanList, which the callback later updates in place.
                requestModel.GetMissingDataList().AddRange(clanList.ToArray());

                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::AddAll - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                            if (result == 1)
                            {
                                // Ids are paired by position: the i-th reply entry belongs to the
                                // i-th sent pet, so the reply must follow request order. Only pets
                                // without an id (Id <= 0) take the returned one. For example,
                                // sending [A(Id 0), B(Id 7)] and receiving ids [11, 12] sets A.Id
                                // to 11 and leaves B at 7. Past the end of a shorter reply,
                                // ElementAtOrDefault gives null, so those pets stay unchanged.
                                for (int i = 0; i < clanList.Count; i++)
                                {
                                    DataProto data = responseModel.DataList.ElementAtOrDefault(i);
                                    PetProto own = clanList[i];
                                    if (data != null && own.Id <= 0)
                                    {
                                        own.Id = data.Id;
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
            else
            {
                return null;
            }
        }

        #endregion

        #region GetAll

        /// <summary>
        /// A non-positive playerId returns null without sending; the request itself carries only
        /// the command.
        /// </summary>
        public NetworkFrame GetAll(long playerId, Action<List<PetProto>> resultCallBack)
        {
            if (playerId > 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "get.all";

                return Send("pet", requestModel, (responseModel) =>
                    {
                        List<PetProto> result = null;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::GetAll - result: {0}", responseModel.CurrentResult));
                            // CurrentResult is logged but not checked here, so whatever
                            // ConvertDataList yields goes straight to the callback; only a missing
                            // reply guarantees null.
                            result = responseModel.ConvertDataList<PetProto>();
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(result);
                        }

                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region CreateAll

        /// <summary>
        /// Same flow as GetAll under the "create.all" command, again passing the conversion on
        /// without a result check.
        /// </summary>
        public NetworkFrame CreateAll(long playerId, Action<List<PetProto>> resultCallBack)
        {
            if (playerId > 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "create.all";

                return Send("pet", requestModel, (responseModel) =>
                    {
                        List<PetProto> result = null;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::CreateAll - result: {0}", responseModel.CurrentResult));
                            result = responseModel.ConvertDataList<PetProto>();
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(result);
                        }

                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region CreatePet

        /// <summary>
        /// Only a null petList stops the call, so an empty list is still sent. The callback gets
        /// the converted pets when the result is Ok, else null.
        /// </summary>
        public NetworkFrame CreatePet(long playerId, List<PetProto> petList, Action<List<PetProto>> resultCallBack)
        {
            if (petList != null)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "create.pet";
                requestModel.GetMissingDataList().AddRange(petList.ToArray());

                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        List<PetProto> petResult = null;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::CreatePet - result: {0}", responseModel.CurrentResult));

                            // The int code only gates the conversion; the callback never sees it.
                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                            if (result == 1)
                            {
                                petResult = responseModel.ConvertDataList<PetProto>();
                            }
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(petResult);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region FeedFood

        /// <summary>
        /// Sends the given pets under "update.feedFood". The callback gets the reply's DataList
        /// when Ok, else null.
        /// </summary>
        public NetworkFrame FeedFood(long playerId, List<PetProto> petList, Action<List<DataProto>> resultCallBack)
        {
            if (petList != null)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "update.feedFood";
                requestModel.GetMissingDataList().AddRange(petList.ToArray());

                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        List<DataProto> petResult = null;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::FeedFood - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                            if (result == 1)
                            {
                                petResult = responseModel.DataList;
                            }
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(petResult);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Harvesting

        /// <summary>
        /// Same request shape as FeedFood under "update.harvesting", with an extra player update on
        /// success.
        /// </summary>
        public NetworkFrame Harvesting(long playerId, List<PetProto> petList, Action<List<DataProto>> resultCallBack)
        {
            if (petList != null)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "update.harvesting";
                requestModel.GetMissingDataList().AddRange(petList.ToArray());

                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        List<DataProto> petResult = null;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::Harvesting - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                            if (result == 1)
                            {
                                petResult = responseModel.DataList;
                                // On Ok the "addAP" parameter is parsed and written into the
                                // current player's ActionPoint, replacing the stored value rather
                                // than adding to it; for example, "35" sets ActionPoint to 35
                                // whatever it was before. Convert.ToInt32 throws on text that is
                                // not a whole number, and then the callback does not run.
                                string ap = responseModel.Parameters["addAP"];
                                int nowAp = Convert.ToInt32(ap);

                                // This write happens before resultCallBack, so the callback
                                // already sees the new ActionPoint.
                                PlayerData nowPlayer = DataCollectionFactory.CurrentPlayerData;
                                nowPlayer.ActionPoint = nowAp;
                            }
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(petResult);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region BuyPetItem

        /// <summary>
        /// Any non-zero seedItemId is sent, negative ones included, and playerId is not checked.
        /// The callback receives -1, 0 or 1 as in SaveAll.
        /// </summary>
        public NetworkFrame BuyPetItem(long playerId, int seedItemId, Action<int> resultCallBack)
        {
            if (seedItemId != 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "update.buyPetItem";
                requestModel.Parameters.Add("seedItemId", seedItemId.ToString());

                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::BuyPetItem - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                            
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(result);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region GetFarm

        /// <summary>
        /// Requires a non-zero playerId. The callback gets the first FarmProto of an Ok reply, or
        /// null.
        /// </summary>
        public NetworkFrame GetFarm(long playerId, Action<FarmProto> resultCallBack)
        {
            if (playerId != 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "get.farm";

                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        FarmProto petResult = null;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::CreatePet - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                            if (result == 1)
                            {
                                petResult = responseModel.FirstOrDefault<FarmProto>();
                                // The "ticks" parameter is parsed as a long and stored in the
                                // static DropTreasure.DropSeed before the callback runs, so
                                // readers of that field see the value from the latest Ok reply.
                                string ticks = responseModel.Parameters["ticks"];
                                long ticksTime = Convert.ToInt64(ticks);
                                DropTreasure.DropSeed = ticksTime;
                                UnityEngine.Debug.Log("ticks : " + ticksTime);
                            }
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(petResult);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region SetBackground

        /// <summary>
        /// Requires a non-zero playerId and sends backgroundId as a string parameter. The callback
        /// gets -1, 0 or 1.
        /// </summary>
        public NetworkFrame SetBackground(long playerId, int backgroundId, Action<int> resultCallBack)
        {
            if (playerId != 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "set.background";
                requestModel.Parameters.Add("backgroundId", backgroundId.ToString());
                
                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::SetBackground - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(result);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region SetContainner

        /// <summary>
        /// Same as SetBackground but sends the container id under the "set.containerId" command.
        /// </summary>
        public NetworkFrame SetContainner(long playerId, int containerId, Action<int> resultCallBack)
        {
            if (playerId != 0)
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "set.containerId";
                requestModel.Parameters.Add("containerId", containerId.ToString());
                
                return Send("pet", requestModel, (responseModel) =>
                    {
                        int result = -1;
                        if (responseModel != null)
                        {
                            UnityEngine.Debug.Log(string.Format("PetService::SetContainner - result: {0}", responseModel.CurrentResult));

                            result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                        }
                        if (resultCallBack != null)
                        {
                            resultCallBack(result);
                        }
                    });
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
