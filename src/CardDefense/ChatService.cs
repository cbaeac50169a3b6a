/*
 * Fetches and posts chat messages through the "chat" endpoint. Both methods send nothing and
 * return null when their input check fails, and both hand the callback a ChatProto list or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
	public class ChatService : AService
	{
		public ChatService() { }

		#region GetAll
		/// <summary>
		/// playerId only gates the call and is not sent. chatId goes out as text, so the default
		/// sends "0". Unlike AddChat, the list is converted whatever the result code.
		/// </summary>
		public NetworkFrame GetChats(long playerId, long chatId = 0, Action<List<ChatProto>> resultCallBack = null)
		{
			if (playerId > 0) {
				var req = NewRequestModel();
				req.Command = "get.chat";
				req.Parameters["chatId"] = chatId.ToString();

				return Send("chat", req, response => {
					List<ChatProto> chatList = null;
					if (response != null) {
						Debug.Log(string.Format("ChatService::GetChats - result: {0}", response.CurrentResult));
						chatList = response.ConvertDataList<ChatProto>();
					}
					if (resultCallBack != null)
						resultCallBack(chatList);
				});
			}
			return null;
		}
		#endregion

		#region AddChat
		public NetworkFrame AddChat(ChatProto chat, Action<List<ChatProto>> resultCallBack)
		{
			if (chat != null) {
				var req = NewRequestModel();
				req.Command = "add.chat";
				// The message is attached as request data rather than as a parameter. The returned
				// list reaches the callback only on success.
				req.AddMissingData(chat);
				
				return Send("chat", req, response => {
					int result = -1;
					List<ChatProto> chatList = null;
					if (response != null) {
						Debug.Log(string.Format("ChatService::AddChat - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.success? 1 : 0;
						if (result == 1) {
							chatList = response.ConvertDataList<ChatProto>();
						}
					}
					if (resultCallBack != null)
						resultCallBack(chatList);
				});
			}
			return null;
		}
		#endregion
	}
}
