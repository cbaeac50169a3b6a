/*
 * Reads and writes the player's special switches through the "specialSwitch" endpoint. Both
 * methods need a positive playerId, and SaveAll also needs a non-empty list; otherwise they return
 * null without sending. The callback gets the reply converted to SpecialSwitchProto only on
 * SUCCESS, and null on failure or no reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardDefense
{
    public class SpecialSwitchService : AService
    {

        public SpecialSwitchService()
        {
        }

        //更新 or 增加 特殊開關
        public NetworkFrame SaveAll(long playerId, List<SpecialSwitchProto> spSwitchList, Action<List<SpecialSwitchProto>> resultCallBack)
        {
            if (playerId > 0 && spSwitchList != null && spSwitchList.Count > 0)
            {

                var request = NewRequestModel();
                request.Command = "save.all";
                // Unlike the quest and road SaveAll, the protos go into request.DataList instead
                // of the missing-data list, and nothing is written back into the caller's objects;
                // the callback gets the server's list instead.
                request.DataList.AddRange(spSwitchList.ToArray());

                return Send("specialSwitch", request, (response) =>
                {
                    // Used only to gate the conversion; the callback never sees the code.
                    int result = -1;
                    List<SpecialSwitchProto> newSpSwitchList = null;
                    if (response != null)
                    {
                        Debug.Log(string.Format("SpecialSwitchService::AddAll - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            newSpSwitchList = response.ConvertDataList<SpecialSwitchProto>();
                        }
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(newSpSwitchList);
                    }
                });
            }
            return null;
        }

        //取得所有特殊開關狀態
        public NetworkFrame GetAll(long playerId, Action<List<SpecialSwitchProto>> resultCallBack)
        {
            if (playerId > 0)
            {
                var request = NewRequestModel();
                request.Command = "get.all";

                return Send("specialSwitch", request, (response) =>
                {
                    int result = -1;
                    List<SpecialSwitchProto> newSpSwitchList = null;
                    if (response != null)
                    {
                        Debug.Log(string.Format("SpecialSwitchService::GetAll - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            // Same rule as SaveAll: a list only on SUCCESS.
                            newSpSwitchList = response.ConvertDataList<SpecialSwitchProto>();
                        }

                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(newSpSwitchList);
                    }
                });

            }
            return null;
        }

    }
}
