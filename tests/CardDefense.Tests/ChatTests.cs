/*
 * Sends one chat line and reads it back as a second player: the banned word is masked before
 * sending, and the random tag keeps the line distinct from others on the shared server. Reading
 * again from the line's own id must return nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class ChatTests
	{
		[Fact]
		public void ALineSentWithABannedWordMaskedReachesTheOtherPlayersInTheRoom()
		{
			var sender = Game.NewPlayer();
			var chat = Game.Collection<ChatCollection>();
			string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
			string text = ChatForBitTable.Instance.MaskNoUseName("hi badword " + tag);
			Assert.Equal("hi ******* " + tag, text);

			var sent = Game.Await<List<ChatProto>>(done => { chat.AddChat(0, text, done); return null; });
			var line = sent.Last();
			Assert.Equal(text, line.text);
			Assert.True(line.Id > 0);

			Game.NewPlayer();
			var read = Game.Await<List<ChatProto>>(done => { chat.GetChats(0, done); return null; });
			Assert.Contains(read, c => c.Id == line.Id && c.text == text && c.playerId == sender.Id);
			Assert.Empty(Game.Await<List<ChatProto>>(done => { chat.GetChats(line.Id, done); return null; }));
		}
	}
}
