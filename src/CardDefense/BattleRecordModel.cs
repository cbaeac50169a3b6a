/*
 * Holds a list of battle records. Each record stores the opponent's rank, leader, result, name and
 * time, plus the number of rank places gained or lost, measured against the player's current
 * FightRank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense{
	[Serializable]
	public class BattleRecordModel
	{
		[Serializable]
		public class BattleRecordInfo
		{
			public int rank;
			public int leaderId;
			public bool IsWin;
			public int rankUp;
			public string Name;
			public long battleTimeTick;
		}

		private List<BattleRecordInfo> BattleRecordList = new List<BattleRecordInfo>();

		public BattleRecordModel ()
		{
		}

		public void AddBattleInfo(int rank,int fight_rank, int leaderId, bool IsWin, string Name, long battleTimeTick)
		{
			BattleRecordInfo battleInfo = new BattleRecordInfo();
			battleInfo.rank = rank;
			battleInfo.leaderId = leaderId;
			battleInfo.IsWin = IsWin;
			battleInfo.Name = Name;
			battleInfo.battleTimeTick = battleTimeTick;
			// A win only counts as a rise when the given rank is below the current FightRank, for
			// example 1480 against 1500 gives rankUp 20. A loss only counts when the given rank is
			// above it, for example 1520 against 1500 gives 20. Otherwise rankUp stays 0, and the
			// result depends on FightRank at the time of this call.
			if(IsWin){
				if(fight_rank < AMonoSingleton<Player>.Instance.Data.FightRank)
					battleInfo.rankUp = AMonoSingleton<Player>.Instance.Data.FightRank - fight_rank;
			}else{
				if(fight_rank > AMonoSingleton<Player>.Instance.Data.FightRank)
					battleInfo.rankUp = fight_rank - AMonoSingleton<Player>.Instance.Data.FightRank;
			}
			BattleRecordList.Add (battleInfo);
		}//End AddBattleInfo()
		
		public List<BattleRecordInfo> GetBattleRecordList()
		{
			// Returns the model's own list, so changes made by callers affect the stored records.
			return BattleRecordList;
		}

	}
}
