/*
 * Calls for the "pvp" endpoint: fetching rivals, starting and finishing a battle, and reading
 * battle records. GetRival and GetBattleRecord always hand their callbacks a list, empty when the
 * call fails, and keep only entries whose runtime type is exactly the expected proto. GetRival
 * also stores the reply's "piace" value in the static PanelPVP.piace before its callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
    public class PvpService : AService
    {
        public PvpService()
            : base()
        {
        }

        #region GetRival

        public NetworkFrame GetRival(Action<List<PvpProto>> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "get.rivals";
            Debug.Log("GetRivals..");
            return Send("pvp", requestModel, (responseModel) =>
            {
                int result = -1;
                // The list starts empty rather than null, so callers get an empty list for no
                // reply or a non-Ok result.
                List<PvpProto> pvpData = new List<PvpProto>();
                if (responseModel != null)
                {
                    UnityEngine.Debug.Log(string.Format("PvpService::GetRival - result: {0}", responseModel.CurrentResult));
                        result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                    if (result == 1)
                    {
                        for (int i = 0; i < responseModel.DataList.Count; i++)
                        {
                            // GetType() == typeof compares exact types, so an entry of a subclass
                            // of PvpProto is skipped, unlike with an is check. Non-matching
                            // entries are dropped without logging.
                            if (responseModel.DataList[i].GetType() == typeof(PvpProto))
                            {
                                pvpData.Add((PvpProto)responseModel.DataList[i]);
                            }
                           
                        }
                        // The value is parsed with Convert.ToInt64 and written to the static
                        // PanelPVP.piace before resultCallBack, so the field already holds the new
                        // value inside the callback.
                        string temps = responseModel.Parameters["piace"];
                        long piecetime = Convert.ToInt64(temps);
                        PanelPVP.piace = piecetime;

                    }
                }
                if (resultCallBack != null)
                {
                    resultCallBack(pvpData);
                }
            });
        }

        #endregion

        #region BattleStart

        /// <summary>
        /// Sends both ids as strings. The callback gets -1 for no reply, 0 when not Ok, and 1 when
        /// Ok.
        /// </summary>
        public NetworkFrame BattleStart(int teamId, long rivalId, Action<int> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "battle.start";
            requestModel.Parameters["teamId"] = teamId.ToString();
            requestModel.Parameters["rivalId"] = rivalId.ToString();
            Debug.Log("BattleStart Send");
            return Send("pvp", requestModel, (responseModel) =>
            {
                int result = -1;
                if (responseModel != null)
                {
                    UnityEngine.Debug.Log(string.Format("PvpService::BattleStart - result: {0}", responseModel.CurrentResult));
                    result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                }

                if (resultCallBack != null)
                {
                    resultCallBack(result);
                }
            });
        }

        #endregion

        #region BattleFinished

        public NetworkFrame BattleFinished(bool victory, Action<List<DataProto>> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "battle.finished";
            // bool.ToString sends "True" or "False".
            requestModel.Parameters["victory"] = victory.ToString();

            return Send("pvp", requestModel, (responseModel) =>
            {
                int result = -1;
                List<DataProto> rewardsResult = null;
                if (responseModel != null)
                {
                    UnityEngine.Debug.Log(string.Format("QuestService::BattleFinished - result: {0}", responseModel.CurrentResult));

                    result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;

                   // The conversion does not depend on the result code; the int result is
                   // computed, but the callback only receives the list, which is null when no
                   // reply came.
                   rewardsResult = responseModel.ConvertDataList<DataProto>();
                }

                if (resultCallBack != null)
                {
                    resultCallBack(rewardsResult);
                }
            });
        }
        #endregion
        #region GetBattleRecord

        /// <summary>
        /// Same pattern as GetRival with BattleRecordProto, and with no parameter read from the
        /// reply.
        /// </summary>
        public NetworkFrame GetBattleRecord(Action<List<BattleRecordProto>> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "get.battlerecord";
            Debug.Log("GetBattleRecord..");
            return Send("pvp", requestModel, (responseModel) =>
            {
                int result = -1;
                List<BattleRecordProto> pvpData = new List<BattleRecordProto>();
                if (responseModel != null)
                {
                    UnityEngine.Debug.Log(string.Format("PvpService::GetBattleRecord - result: {0}", responseModel.CurrentResult));
                    result = responseModel.CurrentResult == ClientResponseProto.Result.Ok ? 1 : 0;
                    if (result == 1)
                    {
                        for (int i = 0; i < responseModel.DataList.Count; i++)
                        {
                            // Exact-type match as in GetRival, so subclasses of BattleRecordProto
                            // are left out.
                            if (responseModel.DataList[i].GetType() == typeof(BattleRecordProto))
                            {
                                pvpData.Add((BattleRecordProto)responseModel.DataList[i]);
                            }

                        }
                    }
                }
                if (resultCallBack != null)
                {
                    resultCallBack(pvpData);
                }
            });
        }

        #endregion

    }
}
