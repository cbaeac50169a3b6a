/*
 * Checks small shared helpers one at a time: string matching by alignment, list rotation, type
 * lookup by name and enum lookup by number, saving and loading a file through a formatter,
 * weighted random picks and the clipboard binding. Each test builds its own inputs. The only scene
 * state is the game object the clipboard test creates and then destroys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlbeRex;
using CardDefense;
using UnityEngine;
using Welbetia;
using Xunit;

namespace CardDefense.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void AlbeRexMatchesByAlignmentShiftsThePrimaryFirstAndFindsTypesByNameAndEnumsByValue()
		{
			string[] sprites = { "icon_a", "Icon_B", "big_icon", "icon" };
			// The default alignment matches at the start of a name and ignores case. So "ICON"
			// takes three names and leaves out "big_icon", where the text sits at the end.
			Assert.Equal(new[] { "icon_a", "Icon_B", "icon" }, StringUtils.MatchAllString(sprites, "ICON"));
			Assert.Equal(new[] { "big_icon", "icon" }, StringUtils.MatchAllString(sprites, "icon", ContainAlignment.EndsWith));
			Assert.Equal(sprites, StringUtils.MatchAllString(sprites, "con", ContainAlignment.AnyContains));

			// ShiftPrimary rotates the list so that the first element equal to the value comes
			// first. 3 sits at index 2 of {1,2,3,4}, which gives {3,4,1,2}. An absent value (9)
			// leaves the list as it is. With duplicates only the first match counts, so {1,2,1}
			// shifted by 2 gives {2,1,1}.
			Assert.Equal(new List<int> { 3, 4, 1, 2 }, GenericUtils.ShiftPrimary(new List<int> { 1, 2, 3, 4 }, 3));
			Assert.Equal(new[] { 3, 4, 1, 2 }, new[] { 1, 2, 3, 4 }.ShiftPrimary(3));
			Assert.Equal(new List<int> { 1, 2 }, GenericUtils.ShiftPrimary(new List<int> { 1, 2 }, 9));
			Assert.Equal(new List<int> { 1, 2, 2 }, GenericUtils.ShiftPrimary(new List<int> { 2, 1, 2 }, 1));
			Assert.Equal(new[] { 2, 1, 1 }, new[] { 1, 2, 1 }.ShiftPrimary(2));
			Assert.Equal("http://ftpserver.com", StringUtils.CorrectedAbsoluteUri("ftpserver.com"));

			Assert.Equal(typeof(OwnCardProto), ClassUtils.GetType("CardDefense.OwnCardProto"));
			// Lookup by full type name ignores case, and an unknown name throws instead of giving
			// null.
			Assert.Equal(typeof(OwnCardProto), ClassUtils.GetType("carddefense.owncardproto"));
			Assert.ThrowsAny<Exception>(() => ClassUtils.GetType("CardDefense.NoSuchProto"));

			Assert.Equal(ServerListTable.ServState.Normal, EnumUtils.GetEnumValue(typeof(ServerListTable.ServState), 1));
		}

		[Fact]
		public void StreamUtilsSavesAnObjectToAFileAndLoadsItBack()
		{
			string file = Path.GetTempFileName();
			Assert.True(StreamUtils.SerializeOfSave(file, new List<string> { "a", "b" }, null));
			List<string> back;
			Assert.True(StreamUtils.DeserializeOfLoad(file, out back, null));
			Assert.Equal(new List<string> { "a", "b" }, back);
			// A file holding another type is refused before the formatter builds it.
			Assert.True(StreamUtils.SerializeOfSave(file, new Dictionary<string, int> { { "a", 1 } }, null));
			Exception refused = null;
			Assert.False(StreamUtils.DeserializeOfLoad(file, out back, e => refused = e));
			Assert.IsType<System.Runtime.Serialization.SerializationException>(refused);
			File.Delete(file);
		}

		[Fact]
		public void PickupRatioPicksByItsPartsOfTheTotalAndRepeatsForASeed()
		{
			var always = new PickupRatio<bool>(100, 7);
			always.Set(true, 100);
			var never = new PickupRatio<bool>(100, 7);
			// Setting the same key again replaces its weight, so "never" ends with true at weight
			// 0 and answers false.
			never.Set(true, 100);
			never.Set(true, 0);
			var quarter = new PickupRatio<int>(100, 7);
			quarter.Set(1, 25);
			quarter.Set(2, 75);
			var again = new PickupRatio<int>(100, 7);
			again.Set(1, 25);
			again.Set(2, 75);

			int ones = 0;
			for (int i = 0; i < 2000; i++)
			{
				Assert.True(always.Generate());
				Assert.False(never.Generate());
				int pick = quarter.Generate();
				// Two generators built with the same arguments and weights must give the same
				// sequence of picks.
				Assert.Equal(again.Generate(), pick);
				if (pick == 1) ones++;
			}
			// With 25 of 100 for the value 1, 2000 picks expect about 500 ones. The range 400 to
			// 600 allows for chance.
			Assert.InRange(ones, 400, 600);
		}

		[Fact]
		public void TextClipboardFactoryAddsTheAndroidBindingOnTheAndroidDeviceAndItGetsWhatWasSet()
		{
			var go = new GameObject("Clipboard");
			ITextClipboard clipboard = new TextClipboardBindingFactory().CreateInstance(go);
			string got = null;
			clipboard.SetClipboard("invite 1234");
			clipboard.GetClipboard(text => got = text);

			Assert.IsType<TextClipboardAndroidBinding>(clipboard);
			Assert.Same(clipboard, go.GetComponent<TextClipboardAndroidBinding>());
			Assert.Equal("invite 1234", got);
			UnityEngine.Object.Destroy(go);
		}
	}
}
