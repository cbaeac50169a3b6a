/*
 * Loads the attendance-gift table from db_loggift. Each row carries a month, a cumulative-day
 * count, a title, three consecutive-reward slots and thirty item slots. Nothing here derives or
 * indexes the data: the constructor only calls Load and logs, and each slot is a flat group of
 * fields that share one number suffix.
 */
using System;
using UnityEngine;

namespace CardDefense
{
	[Serializable()]
	public class GiftTable : DataTable<GiftTable, GiftTable.Item>
	{
		public GiftTable()
		{
			Load("db_loggift");

			Debug.Log("GiftTable : LoadFromResource Completed");
		}

		public static void CompilerHints()
		{
			// A throwaway instance is built only so that the enumerator of its mDict can be passed
			// to the base CompilerHints; building it runs Load and the log line again.
			DataTable<GiftTable, GiftTable.Item>.CompilerHints(new GiftTable().mDict.GetEnumerator());
		}
	
		/// <summary>
		/// Fields with the same number suffix belong to one slot. Changing the layout of a slot
		/// means editing every numbered copy the same way.
		/// </summary>
		[Serializable()]
		public class Item : DataItem
		{
			//월
			public int month;
			//누적출석일
			public int totalDay;
			//타이틀
			public string title;
			//연속출석 일
			public int dayNum1; //1
			/// <summary>
			/// Consecutive slot 1 spans consecutiveItemId1, Day1, Quantity1 and Color1. dayNum1
			/// above has no numbered twins for slots 2 and 3.
			/// </summary>
			public int consecutiveItemId1;
			public int consecutiveItemDay1;
			public int consecutiveItemQuantity1;
			//자연출첵.
			public int consecutiveItemColor1;
			//연속출석 일
			public int consecutiveItemId2;
			/// <summary>
			/// Slot 2 repeats the id, day, quantity and color layout of slot 1, and slot 3 below
			/// does the same.
			/// </summary>
			public int consecutiveItemDay2;
			public int consecutiveItemQuantity2;
			//자연출첵.
			public int consecutiveItemColor2;
			//연속출석 일
			public int consecutiveItemId3;
			public int consecutiveItemDay3;
			public int consecutiveItemQuantity3;
			//자연출첵.
			public int consecutiveItemColor3;
			/// <summary>
			/// Item slots 1 through 30 each hold an id, a vip value, a quantity and a color, in
			/// that field order; the suffix is the slot index.
			/// </summary>
			public int itemId1;
			public int itemVip1;
			public int itemQuantity1;
			//자연출첵.
			public int itemColor1;
			public int itemId2;
			public int itemVip2;
			public int itemQuantity2;
			//자연출첵.
			public int itemColor2;
			public int itemId3;
			public int itemVip3;
			public int itemQuantity3;
			//자연출첵.
			public int itemColor3;
			public int itemId4;
			public int itemVip4;
			public int itemQuantity4;
			//자연출첵.
			public int itemColor4;
			public int itemId5;
			public int itemVip5;
			public int itemQuantity5;
			//자연출첵.
			public int itemColor5;
			public int itemId6;
			public int itemVip6;
			public int itemQuantity6;
			//자연출첵.
			public int itemColor6;
			public int itemId7;
			public int itemVip7;
			public int itemQuantity7;
			//자연출첵.
			public int itemColor7;
			public int itemId8;
			public int itemVip8;
			public int itemQuantity8;
			//자연출첵.
			public int itemColor8;
			public int itemId9;
			public int itemVip9;
			public int itemQuantity9;
			//자연출첵.
			public int itemColor9;
			public int itemId10;
			public int itemVip10;
			public int itemQuantity10;
			//자연출첵.
			public int itemColor10;
			public int itemId11;
			public int itemVip11;
			public int itemQuantity11;
			//자연출첵.
			public int itemColor11;
			public int itemId12;
			public int itemVip12;
			public int itemQuantity12;
			//자연출첵.
			public int itemColor12;
			public int itemId13;
			public int itemVip13;
			public int itemQuantity13;
			//자연출첵.
			public int itemColor13;
			public int itemId14;
			public int itemVip14;
			public int itemQuantity14;
			//자연출첵.
			public int itemColor14;
			public int itemId15;
			public int itemVip15;
			public int itemQuantity15;
			//자연출첵.
			public int itemColor15;
			public int itemId16;
			public int itemVip16;
			public int itemQuantity16;
			//자연출첵.
			public int itemColor16;
			public int itemId17;
			public int itemVip17;
			public int itemQuantity17;
			//자연출첵.
			public int itemColor17;
			public int itemId18;
			public int itemVip18;
			public int itemQuantity18;
			//자연출첵.
			public int itemColor18;
			public int itemId19;
			public int itemVip19;
			public int itemQuantity19;
			//자연출첵.
			public int itemColor19;
			public int itemId20;
			public int itemVip20;
			public int itemQuantity20;
			//자연출첵.
			public int itemColor20;
			public int itemId21;
			public int itemVip21;
			public int itemQuantity21;
			//자연출첵.
			public int itemColor21;
			public int itemId22;
			public int itemVip22;
			public int itemQuantity22;
			//자연출첵.
			public int itemColor22;
			public int itemId23;
			public int itemVip23;
			public int itemQuantity23;
			//자연출첵.
			public int itemColor23;
			public int itemId24;
			public int itemVip24;
			public int itemQuantity24;
			//자연출첵.
			public int itemColor24;
			public int itemId25;
			public int itemVip25;
			public int itemQuantity25;
			//자연출첵.
			public int itemColor25;
			public int itemId26;
			public int itemVip26;
			public int itemQuantity26;
			//자연출첵.
			public int itemColor26;
			public int itemId27;
			public int itemVip27;
			public int itemQuantity27;
			//자연출첵.
			public int itemColor27;
			public int itemId28;
			public int itemVip28;
			public int itemQuantity28;
			//자연출첵.
			public int itemColor28;
			public int itemId29;
			public int itemVip29;
			public int itemQuantity29;
			//자연출첵.
			public int itemColor29;
			/// <summary>
			/// Slot 30 is the highest item slot this row type has fields for.
			/// </summary>
			public int itemId30;
			public int itemVip30;
			public int itemQuantity30;
			//자연출첵.
			public int itemColor30;
		}
	}
}
