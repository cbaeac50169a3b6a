/*
 * Loads item rows from db_item and adds lookups over them: a sell-price map built once in the
 * constructor, and static finders by id, card id and sell price that call Init first when the
 * table is not awake. It also keeps a fixed array of allowed subtypes. Item implements
 * IResourceItem by turning its own fields into a name, icon paths and enum values, and links to
 * CardTable through cardId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRex;

namespace CardDefense
{
	[Serializable()]
	public partial class ItemTable : DataTable<ItemTable, ItemTable.Item>
	{
		/// <summary>
		/// Maps item id to sellPrice and is filled only in the constructor.
		/// </summary>
		private Dictionary<int, int> mItemSellPriceDic = new Dictionary<int, int>();
		public ItemTable()
		{
			Load("db_item");

			var tmpColl = this.Values.Cast<ItemTable.Item>();

			if( tmpColl != null && tmpColl.Count() > 0 )
			{
				for( int i = 0 ; i < tmpColl.Count() ; i++ )
				{
					var tmpItem = tmpColl.ElementAtOrDefault(i);

					if( tmpItem != null )
					{
						// A new id is added and a repeated id is overwritten, so duplicates never
						// throw here and the row enumerated last wins.
						if( !mItemSellPriceDic.ContainsKey(tmpItem.id) )
						{
							mItemSellPriceDic.Add(tmpItem.id, tmpItem.sellPrice);
						}
						else
						{
							mItemSellPriceDic[tmpItem.id] = tmpItem.sellPrice;
						}
					}
				}
			}
		}

		/// <summary>
		/// Cached backing array for AvailablePropsSubtypes; it stays null until the first read.
		/// </summary>
		private static int[] _AvailableMaterialSubtypes = null;

		public static int[] AvailablePropsSubtypes
		{
			get
			{
				// Built on first read: from 41 to 59 inclusive gives 59 - 41 + 1 = 19 entries. The
				// same array object is returned every time, so writes to it change later results.
				if( _AvailableMaterialSubtypes == null )
				{
					int from = 41;
					int to = 59;

					_AvailableMaterialSubtypes = new int[to - from + 1];

					for( int i = 0 ; i < _AvailableMaterialSubtypes.Length ; i++ )
					{
						_AvailableMaterialSubtypes[i] = from + i;
					}
				}

				return _AvailableMaterialSubtypes;
			}
		}

		public static bool ContainAvailableItem(int v)
		{
			// Linear scan of the 19 values: 41 and 59 give true, while 40 and 60 give false.
			for( int i = 0 ; i < AvailablePropsSubtypes.Length ; i++ )
			{
				if( AvailablePropsSubtypes[i] == v )
				{
					return true;
				}
			}

			return false;
		}

		public Dictionary<int, int> ItemSellPriceDic
		{
			get
			{
				return mItemSellPriceDic;
			}
		}

		public static int? GetSellPrice(int itemId)
		{
			// An id of zero or below returns null without touching the table. A positive id
			// missing from the map also gives null, so null means no price, not a price of 0.
			if( itemId > 0 )
			{
				if( !ItemTable.IsAwake )
				{
					ItemTable.Init();
				}

				if( ItemTable.Instance
					.ItemSellPriceDic
					.ContainsKey(itemId) )
				{
					return ItemTable.Instance
						.ItemSellPriceDic[itemId];
				}
			}

			return null;
		}

		public static Item Find(int id)
		{
			if( id > 0 )
			{
				if( !ItemTable.IsAwake )
				{
					ItemTable.Init();
				}

				// Contains is checked first, so an unknown id returns null.
				if( ItemTable.Instance.Contains(id) )
				{
					return ItemTable.Instance.GetData(id);
				}
			}

			return null;
		}

		public static Item FindByCardId(int cardId)
		{
			if( cardId > 0 )
			{
				if( !ItemTable.IsAwake )
				{
					ItemTable.Init();
				}

				// Returns the first row with this cardId in Values order, or null when no row
				// matches.
				return ItemTable.Instance.Values.Cast<Item>().FirstOrDefault((Item __data) =>
				{
					return __data.cardId == cardId;
				});
			}

			return null;
		}

		/// <summary>
		/// Instance method, so it does no Init. It returns null for a typeId of zero or below;
		/// otherwise it returns a new list, which is empty when no row's subType matches.
		/// </summary>
		public List<Item> FindAllBySubType(int typeId)
		{
			if( typeId > 0 )
			{
				return this.Values.Cast<Item>().Where((Item __data) =>
				{
					return __data.subType == typeId;
				}).ToList();
			}

			return null;
		}

		public static int[] GetDistinctGuildArr(IEnumerable<Item> coll)
		{
			if( coll != null )
			{
				// Drops null rows and colors of 0 or less, removes duplicates and sorts ascending,
				// so colors 3, 0, 1, 3 give [1, 3]. A null collection gives an empty array.
				return coll.Where((Item o) =>
				{
					return o != null && o.color > 0;
				}).Select((Item o) =>
				{
					return o.color;
				}).Distinct().OrderBy((int i) =>
				{
					return i;
				}).ToArray();
			}

			return new int[] { };
		}

		[Serializable()]
		public class Item : DataItem, IResourceItem
		{
			public int keyRefItemId
			{
				get
				{
					return this.keyId;
				}
			}

			public int cardId;
			public string name;
			public short rarity;
			public int spiritType;
			public int color;
			public int cardType;
			public short subType;
			public string itemMemo;
			public string cardFile;
			public string smallFile;
			public int sellPrice;
			public int dropId;
			public float value;
			public float timeValue;
			public int hint;
			private int keyId;

			public string GetName()
			{
				return this.name;
			}

			public string GetMemo()
			{
				return this.itemMemo;
			}

			public int GetId()
			{
				return this.id;
			}

			public string GetSmallIconFileName()
			{
				// Prefixes a folder, so smallFile "x" gives "Textures/Icons/x";
				// GetLargeIconFileName does the same with cardFile under "Textures/Artworks/".
				return "Textures/Icons/" + this.smallFile;
			}

			public string GetLargeIconFileName()
			{
				return "Textures/Artworks/" + this.cardFile;
			}

			public ItemType GetResourceItemType()
			{
				return EnumUtils.GetEnumValue<ItemType>(this.cardType);
			}

			public bool IsItem()
			{
				return this.cardType == 30;
			}

			public CardTable.Item relateCardData
			{
				get
				{
					// A cardId of zero or below returns null without consulting CardTable.
					if( this.cardId > 0 )
					{
						return CardTable.Find(this.cardId);
					}

					return null;
				}
			}

			/// <summary>
			/// A subType of zero or below returns 0. Otherwise subType goes to SubCutNumeric with 0
			/// and 2, and a missing result also becomes 0.
			/// </summary>
			public int GetMainSubType()
			{
				if( this.subType > 0 )
				{
					return StringUtils.SubCutNumeric(this.subType, 0, 2).GetValueOrDefault();
				}

				return 0;
			}

			public ItemBaffType? GetItemBaffType()
			{
				if( this.subType > 0 )
				{
					return EnumUtils.GetEnumValue<ItemBaffType>(this.subType);
				}

				return null;
			}

			public ItemConsumeType? GetItemConsumeType()
			{
				if( this.subType > 0 )
				{
					return EnumUtils.GetEnumValue<ItemConsumeType>(this.subType);
				}

				return null;
			}

			public UseItemCategory? GetUseItemCategory()
			{
				// Built on GetMainSubType, so a subType of zero or below ends in null here and in
				// false from IsUseItemCategory.
				int __mainSubType = GetMainSubType();

				if( __mainSubType > 0 )
				{
					return EnumUtils.GetEnumValue<UseItemCategory>(__mainSubType);
				}

				return null;
			}

			public bool IsUseItemCategory()
			{
				return GetUseItemCategory().HasValue;
			}
		}
	}
}
