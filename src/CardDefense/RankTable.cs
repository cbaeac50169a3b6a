/*
 * Loads rank rows from db_rankexp, keyed by rank. Find looks up one rank and initialises the table
 * when Instance is null, and Upgrade copies that rank's limits onto a PlayerData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
	[Serializable()]
	public class RankTable : DataTable<RankTable, RankTable.Item>
	{
		public RankTable()
		{
			mDict.Clear();
			Load("db_rankexp");
		}

		public static Item Find(int playerRank)
		{
			if( Instance == null )
			{
				RankTable.Init();
			}

			Dictionary<int, Item> TableConverter = Instance.mDict;
			// A rank of zero or below returns null silently; a positive rank missing from the
			// table logs an error and returns null.
			if( playerRank > 0 )
			{
				if( TableConverter.ContainsKey(playerRank) )
				{
					return TableConverter[playerRank];
				}
				else
				{
					Debug.LogError(string.Format("RankTable::Find - rank {0} is limit.", playerRank));
				}
			}
			return null;
		}

		/// <summary>
		/// 순위 업그레이드.
		/// </summary>
		/// <returns><c>true</c>, if upgrade was ranked, <c>false</c> otherwise.</returns>
		/// <param name="d">The player data.</param>
		/// <param name="levels">Levels.</param>
		public static bool Upgrade(PlayerData d, int levels)
		{
			// levels is the rank key passed to Find. A null player, levels of zero or below, or an
			// unknown rank leave d unchanged and return false.
			if( d != null && levels > 0 )
			{
				Item rankItem = Find(levels);
				if( rankItem != null )
				{
					d.FormationMaxCost = rankItem.cost;
					d.MaxActionPoint = rankItem.maxAp;
					// Action points are only raised: with maxAp 50, 20 becomes 50 while 60 stays
					// 60.
					if( d.ActionPoint < rankItem.maxAp )
					{
						d.ActionPoint = rankItem.maxAp;
					}
					d.MaxFriends = rankItem.friendLimit;
					return true;
				}
			}
			return false;
		}

		[Serializable()]
		public class Item : DataItem
		{
			public int level;
			public int cost;
			public int maxAp;
			public int friendLimit;
			public int totalExp;
			public int maxExp;
		}
	}
}
