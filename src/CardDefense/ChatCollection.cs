/*
 * Sends and fetches chat messages for the current player through ChatService. Each result list
 * goes straight to the caller's callback and is not stored in the collection. It implements
 * neither ISaveRecord nor ILoadRecord, so the factory's bulk save and load passes skip it.
 */
using System;
using System.Collections.Generic;

using AlbeRex;
using AlbeRex.Extensions;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// 별도의 interface class를 add 해야 사용할 수 있는 manager class.
    /// </summary>
    public class ChatCollection : ABaseDataCollection<ChatProto>
    {
        public ChatCollection() : base()
        {
        }

        /// <summary>
        /// chatId is passed to the service unchanged and defaults to 0. Nothing is requested when
        /// no current player is set.
        /// </summary>
        public void GetChats(long chatId = 0, Action<List<ChatProto>> callback = null)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<ChatService>();
                service.GetChats(playerData.Id, chatId,
                    (List<ChatProto> list) =>
                    {
                        if (callback != null)
                        {
                            callback(list);
                        }
                    });
            }
        }

        public void AddChat(int channel, string text, Action<List<ChatProto>> callback = null)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<ChatService>();
                // Null or empty text sends nothing, and the callback is not called.
                if (!string.IsNullOrEmpty(text) && text != string.Empty)
                {
                    // Only the channel and text are set here.
                    ChatProto proto = new ChatProto();
                    proto.channelId = channel;
                    proto.text = text;

                    service.AddChat(proto,
                        (List<ChatProto> list) =>
                    {
                        if (callback != null)
                        {
                            callback(list);
                        }
                    });
                }
            }
        }
    }
}
