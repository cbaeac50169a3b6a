/*
 * Static helpers classify item types and look up fixed items and resource locations.
 * ItemTypeExtensions checks an ItemType, a raw int or a DataItem against the ItemType values. For
 * a DataItem it reads cardType from ItemTable.Item or CardTable.Item, and any other DataItem
 * subtype counts as no match. GameDefines holds Resources-relative folder names, atlas loaders and
 * getters that read fixed ids from the ItemTable singleton. The Resources.Load and ItemTable
 * lookups run again on every call; no result is cached.
 */
using Welbetia;
using UnityEngine;
using AlbeRex;

namespace CardDefense
{
	public static class ItemTypeExtensions
	{
		public static bool IsCharacter(this ItemType t) { return t == ItemType.Character; }
		public static bool IsEquip(this ItemType t) { return t == ItemType.Equip; }
		public static bool IsProps(this ItemType t) { return t == ItemType.Props; }

		/// <summary>
		/// True only for the seven ItemType values listed, so any other int, including 0 or a
		/// negative, gives false; GameDefines.ContainItemType checks the same seven cases.
		/// </summary>
		public static bool Contains(int id)
		{
			switch (id)
			{
				case (int)ItemType.Character:
				case (int)ItemType.Equip:
				case (int)ItemType.Weapon:
				case (int)ItemType.Armor:
				case (int)ItemType.MiscItem:
				case (int)ItemType.GameItem:
				case (int)ItemType.Props:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A call written as t.Equals(item) binds to the enum's inherited Equals(object), not to
		/// this extension, so this body runs only when called as ItemTypeExtensions.Equals(t,
		/// item); a null item or any other DataItem subtype gives false.
		/// </summary>
		public static bool Equals(this ItemType t, DataItem dataItem)
		{
			if (dataItem != null)
			{
				if (dataItem is ItemTable.Item)
				{
					return ((ItemTable.Item)dataItem).cardType == ((int)t);
				}
				else if (dataItem is CardTable.Item)
				{
					return ((CardTable.Item)dataItem).cardType == ((int)t);
				}

			}

			return false;
		}

		/// <summary>
		/// Returns a three-state result: true or false for ItemTable.Item and CardTable.Item, and
		/// null both for a null item and for any other DataItem subtype, so callers must handle
		/// null as well as false.
		/// </summary>
		public static bool? IsProps(this DataItem item)
		{
			if (item != null)
			{
				if (item is ItemTable.Item)
				{
					return (((ItemTable.Item)item).cardType == (int)ItemType.Props);
				}
				else if (item is CardTable.Item)
				{
					return (((CardTable.Item)item).cardType == (int)ItemType.Props);
				}
			}

			return null;
		}
	}

	public static class GameDefines
	{
		/// <summary>
		/// Static and not initialized here, so it is null until some code assigns it.
		/// </summary>
		public static string ProjectName = null;
		public const string AtlasDir = "Atlases/";
		public const string PrefabDir = "Prefabs/";
		public const string CardPrefabDir = "Prefabs/Cards/";
		public const string CardIconDir = "Textures/Icons/";
		public const string CardArtworkDir = "Textures/Artworks/";
		public const string TrainSceneDir = "Textures/TrainScene/";
		public const string BackgroundDir = "Textures/Backgrounds/";
		public const string AudioDir = "Audios/";
		public const string VoiceDir = "Audios/voices/";
		public const string FontDir = "Font/";
		public const string MapDir = "Map/";
		public const string GameDir = "Game/";

		// 發佈者名稱路徑前綴
		public const string PublisherRootTexturePath = "textures/";

		public const string DecorationAtlasName = "DecorationAtlas";
		public const string CardDecorationAtlasName = "CardDecorationAtlas";

		/// <summary>
		/// These static fields have no initializer, so they stay null until assigned.
		/// </summary>
		public static PickupRatio<bool> StrengthenSuccessRatio;
		public static PickupRatio<bool> ShopAppearCommodityRatio;
		public static FastRandom PetRandom;

		/// <summary>
		/// Both path properties pass Unity's path through NormalizePath, which returns it
		/// unchanged.
		/// </summary>
		public static string PersistentDataPath
		{
			get
			{
				return NormalizePath(Application.persistentDataPath);
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				return NormalizePath(Application.temporaryCachePath);
			}
		}

		private static string NormalizePath(string path)
		{
			return path;
		}

		/// <summary>
		/// Concatenates AtlasDir and the atlas name, e.g. "Atlases/DecorationAtlas", and loads it
		/// with Resources.Load.
		/// </summary>
		public static UIAtlas GetDecorationAtlas() { return Resources.Load<UIAtlas>(AtlasDir + DecorationAtlasName); }
		public static UIAtlas GetCardDecorationAtlas() { return Resources.Load<UIAtlas>(AtlasDir + CardDecorationAtlasName); }

		public static bool ContainItemType(int t)
		{
			switch(t)
			{
			case (int)ItemType.Character:
			case (int)ItemType.Equip:
			case (int)ItemType.Weapon:
			case (int)ItemType.Armor:
			case (int)ItemType.MiscItem:
			case (int)ItemType.GameItem:
			case (int)ItemType.Props:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// A zero or negative id returns false without any enum lookup; a positive id is checked
		/// against CommonItems through EnumUtils.TryGetEnumValue, and its parsed value is
		/// discarded.
		/// </summary>
		public static bool ContainCommonItems(int itemId)
		{
			if(itemId > 0)
			{
				CommonItems outVal;
				return EnumUtils.TryGetEnumValue(itemId, out outVal);
			}
			return false;
		}

		/// <summary>
		/// Each getter looks up one fixed id in the ItemTable singleton on every call.
		/// </summary>
		public static ItemTable.Item GetGoldItem() { return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300004); }
		public static ItemTable.Item GetActionPointItem() { return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300010); }
		public static ItemTable.Item GetRuneItem() { return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300002); }
		public static ItemTable.Item GetSoulGemItem() { return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300001); }
		public static ItemTable.Item GetTokenItem() { return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300003); }

		/// <summary>
		/// Repeats the checks of the IsProps(DataItem) extension, including null for a null item or
		/// an unrecognised subtype.
		/// </summary>
		public static bool? IsProps(DataItem item)
		{
			if (item != null)
			{
				if (item is ItemTable.Item)
				{
					return (((ItemTable.Item)item).cardType == (int)ItemType.Props);
				}
				else if (item is CardTable.Item)
				{
					return (((CardTable.Item)item).cardType == (int)ItemType.Props);
				}
			}

			return null;
		}
	}
}
