/*
 * Checks that the ProtoBufSerializer model writes and reads request and response messages without
 * loss. This covers data items of several subtypes held in one list and the result enum's
 * alternate names. RoundTrip makes the whole trip in memory with a fresh model, so each check
 * depends only on the value passed in.
 */
using System.IO;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class ProtoBufSerializerTests
	{
		/// <summary>
		/// Serializes with a new model, rewinds and deserializes as T.
		/// </summary>
		static T RoundTrip<T>(T value)
		{
			var model = new ProtoBufSerializer();
			using (var stream = new MemoryStream())
			{
				model.Serialize(stream, value);
				// Rewinding is needed because Serialize leaves the position at the end, where
				// Deserialize would find no data.
				stream.Position = 0;
				return (T)model.Deserialize(stream, null, typeof(T));
			}
		}

		[Fact]
		public void RequestWithSubtypesReadsBackUnchanged()
		{
			var request = new ClientRequestProto { Command = "battle.start" };
			request.GetMissingParameters()["teamId"] = "1";
			request.AddMissingData(new QuestProto { Id = 7, questId = 1001, Current = 2, fighted = true });
			request.AddMissingData(new OwnCardProto { Id = 9, CardId = 11, Lv = 3, Locked = true });

			var back = RoundTrip(request);

			Assert.Equal("battle.start", back.Command);
			Assert.Equal("1", back.Parameters["teamId"]);
			// Each list entry must come back as its own subtype, not as the base data type, and in
			// the order it was added.
			var quest = Assert.IsType<QuestProto>(back.DataList[0]);
			Assert.Equal(7, quest.Id);
			Assert.Equal(1001, quest.questId);
			Assert.True(quest.fighted);
			var card = Assert.IsType<OwnCardProto>(back.DataList[1]);
			Assert.Equal(11, card.CardId);
			Assert.Equal(3, card.Lv);
			Assert.True(card.Locked);
		}

		[Fact]
		public void SuccessReadsBackUnderEverySuccessNameAndFailureDoesNot()
		{
			var response = new ClientResponseProto { CurrentResult = ClientResponseProto.Result.Success };
			response.GetMissingDataList().Add(new PlayerProto { Id = 5, NickName = "p1", HasPassTutorial1 = true });
			response.GetMissingParameters()["error"] = "0";

			var back = RoundTrip(response);

			// Enum equality compares values, so these five checks pass only if every success name
			// shares the number of Success.
			Assert.Equal(ClientResponseProto.Result.SUCCESS, back.CurrentResult);
			Assert.Equal(ClientResponseProto.Result.Ok, back.CurrentResult);
			Assert.Equal(ClientResponseProto.Result.success, back.CurrentResult);
			Assert.Equal(ClientResponseProto.Result.Sucess, back.CurrentResult);
			Assert.Equal(ClientResponseProto.Result.Result_Success, back.CurrentResult);
			var player = back.FirstOrDefault<PlayerProto>();
			Assert.Equal("p1", player.NickName);
			Assert.True(player.HasPassTutorial1);
			Assert.Equal("0", back.Parameters["error"]);

			foreach (var failure in new[] { ClientResponseProto.Result.Fail, ClientResponseProto.Result.Failed })
			{
				var failed = RoundTrip(new ClientResponseProto { CurrentResult = failure });
				Assert.Equal(failure, failed.CurrentResult);
				Assert.NotEqual(ClientResponseProto.Result.Success, failed.CurrentResult);
			}
		}
	}
}
