/*
 * Describes shop offers loaded from db_shop. The raw columns are private and are exposed through
 * read-only properties. costAmount applies the onSale multiplier when it is positive, and the two
 * query methods filter offers by store category and item id.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Runtime.InteropServices;

using AlbeRex;

namespace CardDefense
{
	public class ShopTable : DataTable<ShopTable, ShopTable.Item>
	{
		//	게임 내에서 상점으로는 Rank, CashInItem 두 곳.
		public enum StoreCategory {
			None = 0,
			General = 1,	//	스테미나(에너지)/자유코인 구매
			Tour = 2,	//	토벌코인 구매
			Cultivation = 99,	//	도감 -  증정품열전에 사용 되는 레벨업재료아이템 전용 상점.
		}

		[Serializable]
		[StructLayout(LayoutKind.Auto)]
		public class Item : DataItem
		{
			int itemId;
			int shopId;
			int itemCount;
			short itemLimit;
			float percentage;
			int cashType;
			int cashValue;
			int levelLimit;
			public DateTime? saleDateS;
			public DateTime? saleDateE;
			int status;
			float onSale;

			public Item() { }

			public int CommodityId {get{ return itemId;}}
			public ItemTable.Item Commodity {get { return ItemTable.Find(itemId); }}
			public int categoryId {get { return shopId; }}
			/// <summary>
			/// Converts shopId through the GetEnumValue extension, while categoryId keeps the raw
			/// number for comparisons.
			/// </summary>
			public StoreCategory category { get { return shopId.GetEnumValue<StoreCategory>(); }}
			public int stackPerPackage { get { return itemCount; } }
			public short limit {get{ return itemLimit;}}
			public float AppearRatio { get { return percentage; } }
			public int costId {get { return cashType; }}
			public ItemTable.Item costItem { get { return ItemTable.Find(cashType); }}
			public int costAmount { get { 
				if(hasDiscount) {
					// onSale works as a price multiplier, not a percent off: 1000 at 0.8 costs
					// 800, and 999 at 0.5 floors 499.5 to 499.
					return (int)Mathf.Floor( (float)cashValue * Discount ); 
				} else {
					return cashValue;
				}
			} }
			public int playerLevelLimit {get{ return levelLimit;}}
			public CommodityStatus Status { get { return status.GetEnumValue<CommodityStatus>();}}
			public float Discount { get { return onSale; }}
			public bool hasDiscount { get { return Discount > 0f; }}
		};

		public ShopTable() {
			Load("db_shop");
		}

		public Item[] GetShopRelates(StoreCategory category) {
			// Compares the raw shopId with the enum's number, so Cultivation matches shopId 99.
			return Values.Cast<Item>().Where(i => i.categoryId == (int)category).ToArray();
		}

		public Item GetShopRelate(StoreCategory category, int itemId) {
			// Returns the first offer for that item in the category, or null.
			return Values.Cast<Item>().FirstOrDefault(i => i.categoryId == (int)category && i.CommodityId == itemId);
		}
	}
}
