/*
 * Tracks the player's owned items, one OwnItemData entry per item id, and derives currency, action
 * point and warehouse figures from those entries. Reads go through Count, which looks up an entry
 * by ItemId. Writes go through Set, Increment, Add and Merge, which check the item table and clamp
 * counts before changing or creating entries. The static currency properties resolve the
 * collection registered with DataCollectionFactory, so they act on that shared instance rather
 * than on any other OwnItemCollection. Load replaces all entries when the service callback runs,
 * and warehouse usage is recomputed from the current entries on every read.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// One owned item entry: it adds a cached DateTime view of LastUseUnixTime, plus helpers that
    /// look up the item's table row and request its icon files.
    /// </summary>
    public class OwnItemData : OwnItemProto
    {
        /// <summary>
        /// Cache behind LastUseDateTime; null means not yet converted or unset.
        /// </summary>
        private DateTime? _LastUseDateTime;

		public OwnItemData()
		{
		}

		public override object GetResource()
		{
			return GetItem();
		}

		/// <summary>
		/// 最後一次使用時間。
		/// </summary>
		public DateTime? LastUseDateTime
		{
			get
			{
				// A zero or negative LastUseUnixTime counts as unset, so the getter returns null
				// and caches nothing. A positive value is converted once and reused on later
				// reads, and conversion errors go to Debug.LogException.
				if((_LastUseDateTime.HasValue == false) 
				   && (LastUseUnixTime > 0))
				{
                    _LastUseDateTime = AlbeRex.Extensions.DateTimeExtension.ToDateTimeFromEpoch(LastUseUnixTime, true, ex => Debug.LogException(ex));                    
				}
				return _LastUseDateTime;
			}
			set
			{
				// Null writes 0 to LastUseUnixTime so the getter keeps reporting unset. A value is
				// stored as epoch time. The cache is updated in both cases so the two views agree.
				if(value != null)
				{
                    LastUseUnixTime = AlbeRex.Extensions.DateTimeExtension.ToEpochTime(value.Value);                    
				}
				else
				{
					LastUseUnixTime = 0;
				}
				_LastUseDateTime = value;
			}
		}

		/// <summary>
		/// Looks up the ItemTable row for ItemId; GetResource and both icon requests depend on this
		/// lookup.
		/// </summary>
		public ItemTable.Item GetItem()
		{
			var data = ItemTable.Find(ItemId);
			return data;
		}
		
		public void RequestSmallIconResources()
		{
			ItemTable.Item itemData = GetItem();
			// Skips entries with no table row or an empty file name; otherwise the path is the
			// icon directory followed by smallFile, requested from cache.
			if (itemData != null && !string.IsNullOrEmpty(itemData.smallFile))
				FileLoader.CheckAndRequest(GameConfigDefined.IconDir + itemData.smallFile, LoadType.FromCache);
		}

		public void RequestLargeIconResources()
		{
			ItemTable.Item itemData = GetItem();
            // Same check as the small icon, but the path is built from the artwork directory and
            // cardFile.
            if (itemData != null && !string.IsNullOrEmpty(itemData.cardFile))
                FileLoader.CheckAndRequest(GameConfigDefined.ArtworkDir + itemData.cardFile, LoadType.FromCache);
		}

        public override void PostMapping() { }
    }

    public class OwnItemCollection : ABaseDataCollection<OwnItemData>, ILoadRecord
    {
		public OwnItemCollection()
        {
        }

		#region 資料庫與遊戲連線

		/// <summary>
		/// The returned frame stands for the request. The entries are replaced by ResetAll only
		/// when the service invokes the callback, so counts read before then still reflect the old
		/// list.
		/// </summary>
		public NetworkFrame Load()
		{
			var self = this;
			OwnItemService srv = GetService<OwnItemService>();
			return srv.GetAll((returnList) => 
			{
				self.ResetAll(returnList);
			});
		}
		#endregion

		#region 其他
		public void RequestAllResource()
		{
			// Null slots in dataList are skipped; every other entry gets both its small and large
			// icon requested.
			for(int i = 0; i < dataList.Count; i++)
			{
				if(dataList[i] != null)
				{
					dataList[i].RequestSmallIconResources();
					dataList[i].RequestLargeIconResources();
				}
			}
		}
		#endregion

		#region 童話幣

		/// <summary>
		/// Gets or sets the gold.
		/// </summary>
		/// <value>The gold.</value>
		public static Int32 Gold
		{
			get
			{
				// Each access resolves the factory-registered collection again, so the static
				// currency properties below always read and write that instance.
				return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().GetGold();
			}
			set
			{
				DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().SetGold(value);
			}
		}

		public Int32 GetGold()
		{
			return Count(30300004);
		}

		public void SetGold(Int32 value)
		{
			Set(30300004, value);
		}
		#endregion

		#region 貝殼幣
		/// <summary>
		/// Gets or sets the token.
		/// </summary>
		/// <value>The token.</value>
		public static Int32 Token
		{
			get
			{
				return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().GetToken();
			}
			set
			{
				DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().SetToken(value);
			}
		}

		public Int32 GetToken()
		{
			return Count(30300003);
		}

		public void SetToken(Int32 value)
		{
			Set(30300003, value);
		}
		#endregion

		#region 魔法石
		/// <summary>
		/// Gets or sets the rune.
		/// </summary>
		/// <value>The rune.</value>
		public static Int32 Rune
		{
			get
			{
				return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().GetRune();
			}
			set
			{
				DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().SetRune(value);
			}
		}

		public Int32 GetRune()
		{
			return Count(30300002);
		}

		public void SetRune(Int32 value)
		{
			Set(30300002, value);
		}
		#endregion

		#region 靈魂石
		/// <summary>
		/// Gets or sets the soul gem.
		/// </summary>
		/// <value>The soul gem.</value>
		public static Int32 SoulGem
		{
			get
			{
				return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().GetSoulGem();
			}
			set
			{
				DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().SetSoulGem(value);
			}
		}

		public Int32 GetSoulGem()
		{
			return Count(30300001);
		}

		public void SetSoulGem(Int32 value)
		{
			Set(30300001, value);
		}
		#endregion

		#region 行動力
		/// <summary>
		/// 行動力，一律透過 Get/SetActionPoint() 存取。
		/// </summary>
		/// <value>The actionpoint.</value>
		public static Int32 ActionPoint
		{
			get
			{
				return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().GetActionPoint();
			}
			set
			{
				DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>().SetActionPoint(value);
			}
		}

		public Int32 GetActionPoint()
		{
			return Count(30300010);
		}

		public void SetActionPoint(Int32 value)
		{
			Set(30300010, value);
		}

		/// <summary>
		/// 可保有的行動力的最大值（使用者最大值+使用者購買的行動力上限數量）
		/// </summary>
		static int _MaxActionPoint;
		public static int MaxActionPoint
		{
			get
			{
				return _MaxActionPoint;
			}
			set
			{
				// Clamped to the range 0 to VariableTable.RealMaxAPLimit; with a limit of 120,
				// setting 150 stores 120 and setting -5 stores 0. The field is static, so every
				// PlayerData shares this value.
				int limitValue = VariableTable.RealMaxAPLimit;
				if(value > limitValue)
				{
					value = limitValue;
				}
				if(value < 0)
				{
					value = 0;
				}
				
				_MaxActionPoint = value;
			}
		}
		#endregion

		//繼承相關
		#region Is Count
		public int Count(int itemId)
		{
			// Non-positive ids and ids with no entry both report 0.
			if (itemId > 0)
			{
				var itemData = Find((d) => d.ItemId == itemId);
				if (itemData != null)
					return itemData.Count;
			}
			return 0;
		}

		public int Count(ItemTable.Item item)
		{
			if (item != null)
				return Count(item.id);
			return 0;
		}

		public override bool Add(OwnItemData data)
		{
			// Rejects null data, a non-positive ItemId, an entry already in the list by reference,
			// and a second entry for an ItemId already held; the last case logs a warning. Returns
			// true only when the entry was appended.
			if (data != null && data.ItemId > 0 && !dataList.Contains(data))
			{
                var item = Find((o) => o.ItemId == data.ItemId);
				if (item == null)
				{
					dataList.Add(data);
					return true;
				}
				else
				{
					Debug.LogWarning(string.Format("{0}::Add - itemId: {1} exist.", this, data.ItemId));
				}
			}
			return false;
		}

		public bool AddProto(OwnItemProto ownItemProto)
		{
			if (ownItemProto != null)
			{
				// The proto is mapped into an OwnItemData before Add, so the same duplicate-ItemId
				// rule applies; a null proto returns false.
				var ownItemData = ownItemProto.MappingGet<OwnItemData>();
                var result = Add(ownItemData);
				return result;
			}
			return false;
		}

		public OwnItemData FindFromItem(int itemId)
		{
			// Matches only entries whose item id also has an ItemTable row, so a held id missing
			// from the table yields null.
			if (itemId > 0)
				return Find((oid) => (oid.ItemId == itemId && oid.GetItem() != null));
			return null;
		}

		public override OwnItemData Merge(OwnItemData data)
		{
			// Data already present by reference returns null. A non-positive Id only logs a
			// warning and merging continues.
			if (data != null && !dataList.Contains(data))
			{
				if (data.Id <= 0)
					Debug.LogWarning(string.Format("{0}::Merge - the main id should not less equal 0.", ToString()));
				
				// An existing entry matches on the same positive Id or on the same ItemId. On a
				// match its Count grows by data.Count with no limit check, so 5 held plus 3
				// incoming gives 8, and an entry with no Id adopts the incoming one. With no
				// match, data is added and returned if Add accepted it.
				var item = dataList.Find(o => (o.Id > 0 && o.Id == data.Id) || o.ItemId == data.ItemId);
				if (item != null)
				{
					if (item.Id <= 0)
						item.Id = data.Id;
					item.Count += data.Count;
					Debug.Log(string.Format("{0}::Merge - found '{1}' then increase {2} and total {3}.", this, item, data.Count, item.Count));
					return item;
				}
				else
				{
					Debug.Log(string.Format("{0}::Merge - add item data '{1}' count {2}.", ToString(), data.Id, data.Count));
					var result = Add(data);
					if (result)
						return data;
				}
			}
			return null;
		}

		public OwnItemProto MergeProto(OwnItemProto ownItemProto)
		{
			if (ownItemProto != null)
			{
				// Maps the proto to OwnItemData, merges it, then maps the resulting entry back;
				// returns null when Merge returned null.
				var ownItemData = Merge(ownItemProto.MappingGet<OwnItemData>());
                return (ownItemData != null) ?
                    ownItemData.MappingGet<OwnItemProto>() : null;
			}
			return null;
		}

		/// <summary>
		/// 直接設定某物品數量，有上限設定（由 VariableTable 設定）
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="count">Count.</param>
		public void Set(int itemId, int count)
		{
			if (itemId > 0)
			{
				// ItemTable is initialized on first use. Ids not in the table are ignored without
				// any change.
				if (!DataTable<ItemTable, ItemTable.Item>.IsAwake)
					DataTable<ItemTable, ItemTable.Item>.Init();
				if (!DataTable<ItemTable, ItemTable.Item>.Instance.Contains(itemId))
				{
					return;
				}
				// Count is clamped below at 0 and, when the limit exists and is positive, above at
				// that limit; with a limit of 999, a count of 1200 stores 999. A null or
				// non-positive limit means no upper bound.
				var floatValueLimit = VariableTable.GetCommonItemLimitAmount(itemId);
                if (count < 0) 
                    count = 0;
				if (floatValueLimit != null && (int)floatValueLimit > 0 && count > (int)floatValueLimit)
				{
					count = (int)floatValueLimit;
				}
				var data = Find((d) => d.ItemId == itemId);

				if (data != null)
				{
					data.Count = count;
				}
				else
				{
					// A missing entry is created under the current player's Id, so setting an
					// unheld item needs CurrentPlayerData.
					var playerId = CurrentPlayerData.Id;
					Add(new OwnItemData() { ItemId = itemId, Count = count, PlayerId = playerId });
				}
			}
		}

		/// <summary>
		/// 增減一定量
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="count">Count.</param>
		public OwnItemData Increment(int itemId, int count)
		{
			if (itemId > 0)
			{
				if (!DataTable<ItemTable, ItemTable.Item>.IsAwake)
					DataTable<ItemTable, ItemTable.Item>.Init();
				// Returns null for an id outside ItemTable, otherwise the updated or newly created
				// entry.
				if (!DataTable<ItemTable, ItemTable.Item>.Instance.Contains(itemId))
				{
					return null;
				}
				var valueLimit = VariableTable.GetCommonItemLimitAmount(itemId);
				var data = Find((d) => d.ItemId == itemId);
				var bOverflow = false;
				// The count after adding is compared with the limit. If it would exceed it, the
				// count is set to the limit. For example, with a limit of 999 and 900 held, +500
				// gives 999, while +50 gives 950.
				if (valueLimit != null && (int)valueLimit > 0 && (data != null ? data.Count : 0) + count > (int)valueLimit)
				{
					count = (int)valueLimit;
					bOverflow = true;
				}
				if (data != null)
				{
					if(bOverflow) data.Count = count;
					else data.Count += count;
					// A decrement that would go below zero leaves 0; 10 held plus -15 gives 0.
					if (data.Count < 0) data.Count = 0;
				}
				else
				{
                    // A new entry never starts negative; a decrement on an unheld item creates it
                    // with count 0.
                    if (count < 0)
                        count = 0;
                    data = new OwnItemData() { ItemId = itemId, Count = count, PlayerId = CurrentPlayerData.Id };
					Add(data);
				}
				return data;
			}
			return null;
		}
		#endregion
		//--- 繼承相關

		#region 倉庫
		/// <summary>
		/// 物品倉庫最大裝載量,能堆幾堆
		/// </summary>
		/// <value>The max item warehouse.</value>
		public int maxItemStacks
		{
			get
			{
				// Total units the warehouse can hold, as slots times units per stack; 20 slots at
				// 99 per stack gives 1980.
				return maxItemWarehouse * VariableTable.StackPerMaterial;
			}
		}

		/// <summary>
		/// 物品倉庫一般物品類型可以裝的數量
		/// </summary>
		/// <value>The max item warehouse.</value>
		public int maxItemWarehouse
		{
			get
			{
                // Base slot count plus the current player's purchased expansion.
                return VariableTable.DefaultItemWarehouse + DataCollectionFactory.CurrentPlayerData.ExpandItemWarehouse;
			}
		}

		public bool ExpandMaxItemWarehouse(int amount)
		{
			if (amount > 0)
			{
				// The request is trimmed so the warehouse reaches at most
				// VariableTable.MaxItemWarehouse; with 45 current slots, a cap of 50 and a request
				// of 10, it adds 5. Any positive request returns true, even when trimmed.
				var max = maxItemWarehouse;
				if (max + amount > VariableTable.MaxItemWarehouse)
				{
					amount = VariableTable.MaxItemWarehouse - max;
				}
				DataCollectionFactory.CurrentPlayerData.ExpandItemWarehouse += amount;
				return true;
			}
			return false;
		}

        /// <summary>
        /// 取得玩家當下所有可堆疊的物品總合（注意，這不是倉庫格數）
        /// </summary>
        /// <value>The item totals.</value>
        public int itemTotals
        {
            get
            {
                if (dataList != null)
                {
                    int result = 0;
                    for(int i = 0; i < dataList.Count; i++)
                    {
                        var data = dataList[i];
                        // Items reported by GameDefines.ContainCommonItems are left out, the same
                        // set that the slot count skips.
                        if (GameDefines.ContainCommonItems(data.ItemId))
                            continue;
                        result += data.Count;
                    }
                    return result;
                }
                return 0;
            }
        }

		/// <summary>
		/// 物品倉庫目前使用量
		/// </summary>
		/// <value>The item warehouse.</value>
		public int itemWarehouse
		{
			get
			{
				return CurrentTotalItemWarehouse();
			}
		}

		/// <summary>
		/// Each item's stacks are rounded up separately. For example, with 99 per stack, counts of
		/// 100 and 1 use 2 + 1 = 3 slots. The forecast arguments add a hypothetical count to one
		/// ItemId before rounding, to preview whether a gain would fit. An ItemId not already held
		/// takes its own slots.
		/// </summary>
		public int CurrentTotalItemWarehouse(int? forecastItemId = null, int ?forecastItemCount = null)
		{
			var sum = 0;
			if (forecastItemId != null && Find((d) => d.ItemId == forecastItemId) == null)
				sum = (int)Mathf.Ceil(forecastItemCount.GetValueOrDefault() / (float)VariableTable.StackPerMaterial);
			if(dataList != null)
			{
				for(int i = 0; i < dataList.Count; i++)
				{
					var data = dataList[i];
					if (GameDefines.ContainCommonItems(data.ItemId))
						continue;
					if (forecastItemId != null && forecastItemId == data.ItemId)
					{
						sum += (int)Mathf.Ceil((data.Count + forecastItemCount.GetValueOrDefault()) / (float)VariableTable.StackPerMaterial);
						continue;
					}
					sum += (int)Mathf.Ceil(data.Count / (float)VariableTable.StackPerMaterial);
				}
			}
			return sum;
		}

		/// <summary>
		/// 確認倉庫是否暴量（提供 UI 選用顯示）
		/// </summary>
		/// <value><c>true</c> if is item warehouse over limit; otherwise, <c>false</c>.</value>
		public Boolean isItemWarehouseOverLimit
		{
			get
			{
				// A full warehouse counts as over the limit: 20 used of 20 returns true.
				return itemWarehouse >= maxItemWarehouse;
			}
		}

		public bool ContainItem(ItemTable.Item item)
		{
			if (item != null)
				return ContainItem(item.id);
			return false;
		}

		public bool ContainItem(int itemID)
		{
			// Non-positive ids return false without a lookup.
			if (itemID > 0) {
				return Find (d => d.ItemId == itemID) != null;
			}

			return false;
		}
		#endregion
		//--- 倉庫  

		#region 其他
		public override void PrintInfo()
		{
			// Logs only when Get() returns non-null. The printed warehouse total is
			// maxItemWarehouse, not current usage.
			var item = Get();
			if(item != null)
			{
				Debug.Log(string.Format("{0}::PrintInfo - items : {1}, warehouse total {2}", this, dataCount, maxItemWarehouse));
				for(int i = 0; i < dataList.Count; i++)
				{
					var data = dataList[i];
					Debug.Log(string.Format("{0}::PrintInfo - item => id:{1}, itemId:{2}, count:{3}", this, data.Id, data.ItemId, data.Count));
				}
			}
		}
		#endregion
		//--- 其他
    }
}
