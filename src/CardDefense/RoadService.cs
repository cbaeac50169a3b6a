/*
 * Wraps the "road" endpoint with the same pattern as the quest service: build a request, set
 * Command and Parameters, send, and turn the reply into a value for a callback. SaveAll writes
 * server-assigned ids back into the caller's RoadProto objects by position, while GetAll and
 * UpdateValue hand over lists. Each method checks its inputs and returns null without sending when
 * the check fails.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Assertions;
using Renmeto;
using System.Linq;

namespace CardDefense
{
    public class RoadService : AService
    {

        public RoadService()
        {
        }

        //更新 or 增加 節點
        public NetworkFrame SaveAll(long playerId, List<RoadProto> roadList, Action<int> resultCallBack)
        {
            // Needs a positive playerId and a non-empty list; otherwise nothing is sent and null
            // is returned.
            if (playerId > 0 && roadList != null && roadList.Count > 0)
            {
                var request = NewRequestModel();
                request.Command = "save.all";
                // Unlike the quest SaveAll, the player id is also sent, as a decimal string under
                // "id".
                request.Parameters["id"] = playerId.ToString();
                request.GetMissingDataList().AddRange(roadList.ToArray());

                return Send("road", request, (response) =>
                {
                    int result = -1;
                    if (response != null)
                    {
                        Debug.Log(string.Format("RoadService::AddAll - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            // Pairs rows by index over the caller's list; if the reply has fewer
                            // rows, ElementAtOrDefault yields null and those roads are skipped.
                            for (int i = 0; i < roadList.Count; ++i)
                            {
                                var data = response.DataList.ElementAtOrDefault(i);
                                var renew = roadList[i];
                                // Only roads without an id (Id <= 0) take the server id, changed
                                // in place on the caller's objects.
                                if (data != null && renew.Id <= 0)
                                {
                                    renew.Id = data.Id;
                                }
                            }
                        }
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(result);
                    }
                });
            }
            return null;
        }

        //取得所有節點狀態
        public NetworkFrame GetAll(long playerId, Action<List<RoadProto>> resultCallBack)
        {
            // Needs a positive playerId; otherwise nothing is sent and null is returned.
            if (playerId > 0)
            {
                var request = NewRequestModel();
                request.Command = "get.all";

                return Send("road", request, (response) =>
                {
                    List<RoadProto> result = null;
                    if (response != null)
                    {
                        Debug.Log(string.Format("RoadService::GetAll - result: {0}", response.CurrentResult));
                        // The result code is only logged; the converted list is passed on either
                        // way.
                        result = response.ConvertDataList<RoadProto>();
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(result);
                    }
                });

            }
            return null;
        }

        //更新 數值
        public NetworkFrame UpdateValue(string cmd1, RoadProto road, Action<List<DataProto>> resultCallBack)
        {
            if (road != null)
            {
                var request = NewRequestModel();
                request.Command = "update.value";
                // cmd1 is forwarded untouched.
                request.Parameters["cmd1"] = cmd1;
                request.AddMissingData(road);

                return Send("road", request, (response) =>
                {
                    int result = -1;
                    List<DataProto> dataList = null;
                    if (response != null)
                    {
                        Debug.Log(string.Format("RoadService::UpdateValue - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            for (int i = 0; i < response.DataList.Count; ++i)
                            {
                                var data = response.DataList.ElementAtOrDefault(i);
                                // Exact type test, so only rows whose runtime type is RoadProto
                                // are logged.
                                if (data != null && data.GetType() == typeof(RoadProto))
                                {
                                    Debug.Log(string.Format("RoadData - DataList : roadId - {0} , ShowType - {1} , CurrentDoc - {2}", ((RoadProto)data).roadId, ((RoadProto)data).ShowType, ((RoadProto)data).CurrentDoc));
                                }
                            }
                            // Set only on SUCCESS, so the callback gets null on failure or no
                            // reply, otherwise the reply's own list.
                            dataList = response.DataList;
                        }
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(dataList);
                    }
                });
            }
            return null;
        }


    }
}
