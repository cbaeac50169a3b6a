/*
 * Loads KachaSub rows and, in one pass over mDict, groups the row ids into mGroupDict by each
 * row's group field. A new list starts whenever the group value differs from that of the previous
 * row, so the rows of one group must come out of mDict next to each other. GetGroup returns the
 * stored list for a group key, or null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	[Serializable()]
	public class KachaSubTable : DataTable<KachaSubTable, KachaSubTable.Item>
	{
		private Dictionary<int, List<int>> mGroupDict = new Dictionary<int, List<int>>();

		public KachaSubTable()
		{
			mDict.Clear();
			Load("db_KachaSub");
			// Marks that no group has been seen yet; the first row whose group differs from it
			// opens the first list.
			int mGroup = -1;
			Dictionary<int, Item>.Enumerator e = mDict.GetEnumerator();
			List<int> carIds = null;
			while( e.MoveNext() )
			{
				Item item = e.Current.Value;
				if( mGroup != item.group )
				{
					carIds = new List<int>();
					mGroup = item.group;
					// Each change of group adds a key. Groups 1, 1, 2 build {1: [a, b], 2: [c]},
					// but 1, 2, 1 makes Add throw ArgumentException on the second 1.
					mGroupDict.Add(mGroup, carIds);
				}
				// Stores row ids in enumeration order, not the card field values.
				carIds.Add(item.id);
			}
			Debug.Log("KachaSubTable : LoadFromResource Completed");
		}

		/// <summary>
		/// The key is a group value taken from the rows. Returns the stored list itself, or null
		/// when that group is absent.
		/// </summary>
		public List<int> GetGroup(int star)
		{
			if( !mGroupDict.ContainsKey(star) )
			{
				return null;
			}
			return mGroupDict[star];
		}


		/// <summary>
		/// card1 to card50 hold one value per numbered column; the grouping above uses only group
		/// and id.
		/// </summary>
		[Serializable()]
		public class Item : DataItem
		{
			//01 : Table Key
			public int group;

			//02  : 별등급
			public int star;

			//03 : 획득자 1~50
			public int card1; //1
			public int card2; //2
			public int card3; //3
			public int card4; //4
			public int card5; //5
			public int card6; //6
			public int card7; //7
			public int card8; //8
			public int card9; //9
			public int card10; //10
			public int card11; //11
			public int card12; //12
			public int card13; //13
			public int card14; //14
			public int card15; //15
			public int card16; //16
			public int card17; //17
			public int card18; //18
			public int card19; //19
			public int card20; //20
			public int card21; //21
			public int card22; //22
			public int card23; //23
			public int card24; //24
			public int card25; //25
			public int card26; //26
			public int card27; //27
			public int card28; //28
			public int card29; //29	
			public int card30; //30
			public int card31; //31
			public int card32; //32
			public int card33; //33
			public int card34; //34
			public int card35; //35
			public int card36; //36
			public int card37; //37
			public int card38; //38
			public int card39; //39
			public int card40; //40
			public int card41; //41
			public int card42; //42
			public int card43; //43
			public int card44; //44
			public int card45; //45
			public int card46; //46
			public int card47; //47
			public int card48; //48
			public int card49; //49
			public int card50; //50
		}
	}
}
