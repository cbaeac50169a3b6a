/*
 * Extends the player record with derived values: a cached login DateTime kept in sync with
 * LastLoginUnixTime and LastLoginString, rank-based limits, and base life. The action point count
 * and maximum are not stored here but forwarded to OwnItemCollection, whose maximum is static and
 * therefore shared. PostMapping calls AfterDeserialization, which rebuilds the login cache and
 * applies the current rank's limits from RankTable.
 */
using System;
using CardDefense;
using UnityEngine;

namespace CardDefense
{
public class PlayerData : PlayerProto
{
	/// <summary>
	/// Taken from the millisecond part of the creation time, so it falls between 0 and 999.
	/// </summary>
	public int Seed = DateTime.Now.Millisecond;    
    private DateTime? _LastLoginDateTime;
    private int _FormationMaxCost;
    private int _MaxFriends;
    private int _BaseExpandLife;

	public DateTime? LastVisitStoreTime;
	public long ResetLongBattleTime;

	public PlayerData()
	{
	}

	/// <summary>
	/// 最後一次登入時間。
	/// 讀取時若沒設定值則自動使用 LastLoginUnixTime 解析
	/// 存檔要用 UnixTime
	/// </summary>
	/// <value>The last login date time.</value>
	public DateTime? LastLoginDateTime
	{
		get
		{
            // A non-positive LastLoginUnixTime leaves the result null; a positive one is converted
            // once and then cached.
            if (_LastLoginDateTime == null || !_LastLoginDateTime.HasValue)
            {
                if (LastLoginUnixTime > 0)
                {
                    _LastLoginDateTime = AlbeRex.Extensions.DateTimeExtension.ToDateTimeFromEpoch(LastLoginUnixTime, true, ex => Debug.LogException(ex));
				}
			}
			return _LastLoginDateTime;
		}
		set
		{
            // A value updates the Unix time, the general string and the cache together; null
            // clears all three.
            if (value != null || value.HasValue)
            {
                LastLoginUnixTime = AlbeRex.Extensions.DateTimeExtension.ToEpochTime(value.Value);
                LastLoginString = AlbeRex.Extensions.DateTimeExtension.ToGeneralString(value.Value);
			}
			else
			{
				LastLoginUnixTime = 0;
				LastLoginString = null;
			}
			_LastLoginDateTime = value;
		}
	}

	/// <summary>
	/// 登入時間 General String
	/// </summary>
	/// <value>The last login string.</value>
	public string LastLoginString
	{
		get;
		protected set;
	}
    //---

    #region 行動力相關

	/// <summary>
	/// 最後一次行動時間。
	/// </summary>
	/// <value>The last actionpoint date time.</value>
	public DateTime? LastActionPointDateTime
	{
		get
		{
			// The timestamp lives on the owned item entry with the same item id that
			// GetActionPoint counts. If that entry or its table row is missing, get returns null
			// and set does nothing.
			var data = DataCollectionFactory.GetCollection<OwnItemCollection>().FindFromItem(30300010);
			return (data != null) ? data.LastUseDateTime : null;
		}
		set
		{
			var data = DataCollectionFactory.GetCollection<OwnItemCollection>().FindFromItem(30300010);
			if (data != null) data.LastUseDateTime = value;
		}
	}

	//行動力
	public int ActionPoint
	{
		get { return OwnItemCollection.ActionPoint; }
		set { OwnItemCollection.ActionPoint = value; }
	}
    #endregion

    #region 等級
    /// <summary>
    /// 等級
    /// </summary>
    /// <value>The rank level.</value>
	public int CurrentRank
	{
		get
		{
			return Rank;
		}
		set
		{
			// Non-positive ranks become 1, and Rank changes only when RankTable.Upgrade accepts
			// the new value.
			if(value <= 0) value = 1;
			if(RankTable.Upgrade(this, value))
			{
				Rank = value;
			}
		}
	}
    #endregion
    //--- 等級

    #region 可保有行動力上限相關
	/// <summary>
	/// 可保有的最大行動力，由 OwnItemCollection 管控
	/// </summary>
    /// <returns>The max limit AP.</returns>
    public int MaxActionPoint
	{
		get { return OwnItemCollection.MaxActionPoint; }
		set { OwnItemCollection.MaxActionPoint = value; }
	}
    #endregion

    #region 組隊上限
    /// <summary>
    /// 玩家能夠攜帶上場的卡費用總和上限
    /// </summary>
    /// <returns>The formation max cost.</returns>
	public int FormationMaxCost
	{
		get
		{
			return _FormationMaxCost;
		}
		set
		{
			if(value <= 0) value = 0;
			_FormationMaxCost = value;
		}
	}
    #endregion

    #region 基地生命
    /// <summary>
	/// 玩家基地生命
	/// </summary>
	/// <returns>The base life.</returns>
	public int BaseLife {
        get {
            // VariableTable is initialized before baseLife is read; the result is that base plus
            // ExpandBaseLife.
            if (!DataTable<VariableTable, VariableTable.Item>.IsAwake)
                DataTable<VariableTable, VariableTable.Item>.Init();
            return VariableTable.baseLife + _BaseExpandLife;
        }
	}

	/// <summary>
	/// 額外增加玩家基地生命
	/// </summary>
	/// <returns>The base life.</returns>
	public int ExpandBaseLife {
		get {
			return _BaseExpandLife;
		}
		set {
			if(value < 0) value = 0;
			_BaseExpandLife = value;
		}
	}
    #endregion

    #region 玩家好友上限

    /// <summary>
    /// 玩家避風港上限相關，好友上限
    /// </summary>
    /// <returns>The max friend point.</returns>
	public int MaxFriends
	{
		get
		{
			return _MaxFriends;
		}
		set
		{
			if (value <= 0) value = 0;
			_MaxFriends = value;
		}
    }
    #endregion
    //---

    #region 其他

    /// <summary>
    /// 資料對應完成後的動作
    /// </summary>
	public override void PostMapping()
	{
		AfterDeserialization();
	}

    /// <summary>
    /// 反序列化後的動作
    /// </summary>
	public override void AfterDeserialization()
	{
		if(LastLoginUnixTime > 0)
		{
            _LastLoginDateTime = AlbeRex.Extensions.DateTimeExtension.ToDateTimeFromEpoch(LastLoginUnixTime, true, ex => Debug.LogException(ex));
		}
		// If RankTable has no row for the current rank, the previous limits stay. MaxActionPoint
		// passes through OwnItemCollection's clamp.
		var level = RankTable.Find(CurrentRank);
		if(level != null)
		{
			MaxActionPoint = level.maxAp;
			FormationMaxCost = level.cost;
			MaxFriends = level.friendLimit;
		}
	}
    #endregion
    //---
}
}
