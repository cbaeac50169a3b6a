/*
 * Calls for the "player" endpoint. Each method fills a request and hands Send a callback that
 * reports the outcome. Most outcomes come from CurrentResult, but SaveOpenId reads a "result"
 * parameter from the reply instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CardDefense
{
    public class PlayerService : AService
    {
        public PlayerService() : base()
        {
        }

        #region SaveNickname

        /// <summary>
        /// A null or empty name returns null without sending. The callback gets -1 with no reply, 0
        /// when not Ok, and 1 when Ok.
        /// </summary>
        public NetworkFrame SaveNickname(string playerName, Action<int> resultCallBack)
        {
            if (!string.IsNullOrEmpty(playerName))
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "save.nickname";
                requestModel.Parameters["playerName"] = playerName;

                return Send("player", requestModel, (responseModel) =>
                {
                    int result = -1;
                    if (responseModel != null)
                    {
                        UnityEngine.Debug.Log(string.Format("PlayerService::SaveNickname - result: {0}", responseModel.CurrentResult));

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

        /// <summary>
        /// The outcome code comes from the reply's "result" parameter via ParseParameterToInt, not
        /// from CurrentResult. resultCallBack is called only when a reply arrived, so a missing
        /// reply produces no callback at all.
        /// </summary>
        public NetworkFrame SaveOpenId(string openId, OpenIdType openIdType, Action<int> resultCallBack)
        {
            if (!string.IsNullOrEmpty(openId))
            {
                var requestModel = NewRequestModel();
                requestModel.Command = "save.openId";
                
                // Parameters are written through GetMissingParameters here, while the other
                // requests use Parameters directly.
                var parameters = requestModel.GetMissingParameters();
                parameters["openId"] = openId;
                // The enum is sent as its integer value, not its name.
                parameters["openIdType"] = ((int)openIdType).ToString();

                return Send("player", requestModel, (responseModel) =>
                {
                    if (responseModel != null)
                    {
                        int result = responseModel.ParseParameterToInt("result");
                        if (resultCallBack != null)
                        {
                            resultCallBack(result);
                        }
                    }
                });
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// No guard, so the request is always sent. On Ok the callback gets one OwnCardData per
        /// data entry, in reply order; an Ok reply with no data gives an empty array, and anything
        /// else gives null.
        /// </summary>
        public NetworkFrame RecordGuild(int CsvTableMainCharacterId, Action<OwnCardData[]> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "record.guild";
            requestModel.Parameters["mainCharacterId"] = CsvTableMainCharacterId.ToString();

            return Send("player", requestModel, (responseModel) =>
            {
                OwnCardData[] guildCardsResult = null;
                if (responseModel != null)
                {
                    List<DataProto> missingDataList = responseModel.GetMissingDataList();
                    UnityEngine.Debug.Log(string.Format("PlayerService::RecordGuild - result: {0}", responseModel.CurrentResult));

                    if (responseModel.CurrentResult == ClientResponseProto.Result.Ok)
                    {
                        guildCardsResult = new OwnCardData[missingDataList.Count];
                        for (int i = 0; i < missingDataList.Count; i++)
                        {
                            // Every entry is mapped with no type or null check, unlike the
                            // filtering loops used for item lists.
                            guildCardsResult[i] = missingDataList[i].MappingGet<OwnCardData>();
                        }
                    }
                }
                if (resultCallBack != null)
                {
                    resultCallBack(guildCardsResult);
                }
            });
        }

        /// <summary>
        /// The callback gets true only for an Ok reply; no reply or any other result gives false.
        /// </summary>
        public NetworkFrame RecordPassTutorial1(Action<bool> resultCallBack)
        {
            var requestModel = NewRequestModel();
            requestModel.Command = "record.passTutorial1";

            return Send("player", requestModel, (responseModel) =>
            {
                bool result = false;
                if (responseModel != null)
                {
                    UnityEngine.Debug.Log(string.Format("PlayerService::RecordPassTutorial1 - result: {0}", responseModel.CurrentResult));

                    result = responseModel.CurrentResult == ClientResponseProto.Result.Ok;
                }
                if (resultCallBack != null)
                {
                    resultCallBack(result);
                }
            });
        }
    }
}
