/*
 * Talks to the "awardsCalendar" endpoint to save and load calendar records, claim a reward and
 * read the current month. SaveAll sends the caller's list and copies server ids back into entries
 * that had none, matching response data by position. GetAll and GetMonth hand back parsed protos.
 * GetReward also sets DropTreasure.DropSeed from the "ticks" parameter, so later treasure drops
 * use the value from the last claim. A null response leaves each callback's null or default
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CardDefense
{
	public class AwardsCalendarService : AService
	{
		public AwardsCalendarService() { }


		#region SaveAll
		/// <summary>
		/// The callback code is -1 for no response, 0 for failure and 1 for success. playerId is
		/// only checked to be positive and is not sent; the list must be non-empty.
		/// </summary>
		public NetworkFrame SaveAll(long playerId, List<AwardsCalendarProto> awardsCalList, Action<int> resultCallBack)
		{
			if (playerId > 0 && awardsCalList != null && awardsCalList.Count > 0) {
				var req = NewRequestModel();
				req.Command = "save.all";
				req.DataList.AddRange(awardsCalList.ToArray());

				return Send("awardsCalendar", req, response => {
					int result = -1;
					if (response != null) {
						Debug.Log(string.Format("AwardsCalendarService::AddAll - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.success? 1 : 0;
						if (result == 1) {
							for (int i = 0; i < awardsCalList.Count; i++) {
								// Ids are matched by position, and ElementAtOrDefault gives null
								// past the end. If 3 entries are sent and 2 come back, the third
								// keeps its id. Entries whose Id is already positive are never
								// overwritten.
								var data = response.DataList.ElementAtOrDefault(i);
								var awardsCal = awardsCalList[i];
								if (data != null && awardsCal.Id <= 0) {
									awardsCal.Id = data.Id;
									Debug.Log(string.Format("DataList : RewardStep - {0} , ConsecutiveDays - {1} , isGotGift0 - {2}", ((AwardsCalendarProto)data).rewardStep, ((AwardsCalendarProto)data).consecutiveDays, ((AwardsCalendarProto)data).isGotGift0));
								}
							}
						}
					}

					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
		#endregion

		#region GetAll
		public NetworkFrame GetAll(long playerId, Action<List<AwardsCalendarProto>> resultCallBack)
		{
			if (playerId > 0) {
				var req = NewRequestModel();
				req.Command = "get.all";

				return Send("awardsCalendar", req, response => {
					List<AwardsCalendarProto> awardsCalList = null;
					if (response != null) {
						Debug.Log(string.Format("AwardsCalendarService::GetAll - result: {0}", response.CurrentResult));
						var protos = response.ConvertDataArray<AwardsCalendarProto>();
						// A null or empty array leaves the list null, so the callback cannot tell
						// an empty calendar from a failure.
						if (protos != null && protos.Length > 0) {
							awardsCalList = new List<AwardsCalendarProto>(protos);
							var proto = awardsCalList[0];
							Debug.Log(string.Format("DataList : RewardStep - {0} , ConsecutiveDays - {1} , isGotGift0 - {2}", proto.rewardStep, proto.consecutiveDays, proto.isGotGift0));
						}
					}

					if (resultCallBack != null)
						resultCallBack(awardsCalList);
				});
			}
			return null;
		}
		#endregion

		#region GetReward
		public NetworkFrame GetReward(int type, Action<List<DataProto>> resultCallBack)
		{
			var req = NewRequestModel();
			var missingParams = req.GetMissingParameters();
			req.Command = "update.getReward";
			// The reward type travels as text; the callback gets the response DataList on success
			// and null otherwise.
			missingParams["type"] = type.ToString();

			return Send("awardsCalendar", req, response => {
				int result = -1;
				List<DataProto> dataList = null;
				if (response != null) {
					Debug.Log(string.Format("AwardsCalendarService::GetReward - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.success? 1 : 0;
					if (result == 1)
					{
						dataList = response.DataList;

						missingParams = response.GetMissingParameters();
						var ticks = missingParams["ticks"];
						// The ticks string becomes the drop seed and is also read as DateTime
						// ticks, which count 100-nanosecond intervals. The logged month, day and
						// time only trace that value.
						var dropSeed = Convert.ToInt64(ticks);
						DropTreasure.DropSeed = dropSeed;
						Debug.Log("ticks : " + dropSeed);
						var dropTime = new DateTime(dropSeed);
						Debug.Log(string.Format("Month : {0}, Day : {1}, Hour : {2}, Minute : {3}", dropTime.Month, dropTime.Day, dropTime.Hour, dropTime.Minute));
					}
				}
				
				if (resultCallBack != null)
					resultCallBack(dataList);
			});
		}
		#endregion

		#region GetMonth
		public NetworkFrame GetMonth(Action<AwardsCalendarProto, int> resultCallBack)
		{
			var req = NewRequestModel();
			req.Command = "update.getMonth";

			return Send("awardsCalendar", req, response => {
				int result = -1;
				AwardsCalendarProto awardsCal = null;
				int month = 0;
				if (response != null) {
					Debug.Log(string.Format("AwardsCalendarService::GetMonth - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.success? 1 : 0;
					if (result == 1)
					{
						// The proto may still be null on success, while month is parsed from the
						// "month" parameter, so "7" gives 7. Without success, month stays 0.
						awardsCal = response.FirstOrDefault<AwardsCalendarProto>();

						var missingParams = response.GetMissingParameters();
						var monthStr = missingParams["month"];
						month = Convert.ToInt32(monthStr);
						Debug.Log("month : " + month);
					}
				}
				
				if (resultCallBack != null)
					resultCallBack(awardsCal, month);
			});
		}
		#endregion

	}
}
