/*
 * A singleton MonoBehaviour, loaded from the prefab named in its attribute, holds inspector-set
 * settings that static properties read through Instance. It also builds arrays of resource paths
 * for groups of game data: icons, artwork and backgrounds under folders taken from PathDefined.
 * Every path builder shares one scratch list. It is cleared at the start of each builder, filled
 * through addStringCollection, which drops empty strings and duplicates, and copied out with
 * ToArray. The returned arrays are therefore independent, but two builds must not overlap, since
 * each clears the other's entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CardDefense;
using AlbeRex;
using Renmeto.UnityEngine;

/// <summary>
/// The attribute names the prefab the singleton is created from.
/// </summary>
[Prefab("Prefabs/GameConfigDefined")]
public class GameConfigDefined : AMonoSingleton<GameConfigDefined>
{
	public const string SELFNAME = "GameConfigDefined";
	
	#region base define
	[SerializeField]
	private Region _region;
	public Region region {
		get { return _region; }
		protected set {
			_region = value;
		}
	}
	
	public enum Region
	{
		Default = 0,
		HK = 1,
	}
	
	/// <summary>
	/// Appends the region name after an underscore when a region is set: "title" with Region.HK
	/// gives "title_HK", and with Region.Default "title" comes back unchanged.
	/// </summary>
	public string RegionFormat(string original)
	{
		if(region != Region.Default)
		{
			return original + "_" + region;
		}
		return original;
	}
	
	
	
	void Awake()
	{
	}
	
	/// <summary>
	/// Init is empty, so Start currently has no effect.
	/// </summary>
	void Start()
	{
		Init();
	}
	
	
	public void Init()
	{
	}
	#endregion
	
	#region  Static Defined
	
	public const string FILE_SOURCE_KEY = "file";
	public const string APP_SOURCE_KEY = "app";
	public static readonly string DEFAULT_FONT = "msjhbd";
	public static readonly string DEFAULT_UIFONT = "msjhbd";
	public static readonly string DEFAULT_ATLAS = "DecorationAtlas";
	
	
	[SerializeField]
	public bool useLocalTables;
	
	[SerializeField]
	public bool SkipVerMatch = true;
	
	[SerializeField]
	public bool AllowDownloadAppParameters = true;
	
	/// <summary>
	/// Loads the texture again on every access.
	/// </summary>
	public static Texture MaterialNullIcon { get{return Resources.Load<Texture>(PathDefined.Value("CommonTexture")+"/ui_upgrade_bg");} }
	
	private List<string> mTmpStringList = new List<string>();
	
	/// <summary>
	/// This value and the ones below are serialized, so the inspector value on the prefab overrides
	/// the default written here.
	/// </summary>
	[SerializeField]
	private string _ResourceRoot = "Resources/Bdls";
	public static string ResourceRoot {
		get {
			return Instance._ResourceRoot;
		}
	}
	
	[SerializeField]
	private int _RequestOnFailTryInTime = 3;
	public static int RequestOnFailTryInTime {
		get { return Instance._RequestOnFailTryInTime; }
	}
	
	[SerializeField]
	private float _IfRequestFailThenContinueTryIntervalPerSec = 5;
	public static float IfRequestFailThenContinueTryIntervalPerSec {
		get { return Instance._IfRequestFailThenContinueTryIntervalPerSec; }
	}
	
	/// <summary>
	/// Returns the Root of the server source registered under "app", or null when none is
	/// registered; FileDomain does the same for "file".
	/// </summary>
	public static string AppDomain{
		get{
			ServerSourceManager.ServerSource appSource = ServerSourceManager.Instance.Find(APP_SOURCE_KEY);
			if (appSource != null)
			{
				return appSource.Root;
			}
			else
			{
				return null;
			}
		}
	}
	
	public static string FileDomain{
		get{
			ServerSourceManager.ServerSource fileSource = ServerSourceManager.Instance.Find(FILE_SOURCE_KEY);
			if (fileSource != null)
			{
				return fileSource.Root;
			}
			else
			{
				return null;
			}
		}
	}
	
	/// <summary>
	/// Maps category ids 21 through 25 to one-character labels; any other id returns null.
	/// </summary>
	public static string GetWeaponCategoryName(int weaponCategoryId)
	{
		string weaponCategoryName = null;
		switch (weaponCategoryId) {
			case 21: weaponCategoryName = "斬"; break;
			case 22: weaponCategoryName = "刺"; break;
			case 23: weaponCategoryName = "射"; break;
			case 24: weaponCategoryName = "魔"; break;
			case 25: weaponCategoryName = "長"; break;
		}
		return weaponCategoryName;
	}
	
	public static Font DefaultFont{get{return Resources.Load<Font>(PathDefined.Value("Font")+"/"+DEFAULT_FONT);}}
	
	public static UIFont DefaultUIFont{get{return Resources.Load<UIFont>(PathDefined.Value("Font")+"/"+DEFAULT_UIFONT);}}
	
	public virtual UIAtlas DefaultUIAtlas{get{return Resources.Load<UIAtlas>(PathDefined.Value("Atlas")+"/"+DEFAULT_ATLAS);}}
	
	/// <summary>
	/// Each directory getter appends "/" so a file name can be concatenated directly after it.
	/// </summary>
	public static string TextureRoot{get{return PathDefined.Value("CommonTexture")+"/";}}
	public static string IconDir{get{return PathDefined.Value("Icon")+"/";}}
	public static string ArtworkDir{get{return PathDefined.Value("Artwork")+"/";}}
	public static string AudioDir{get{return PathDefined.Value("Audio")+"/";}}
	
	public static string BgDir{ get{ return PathDefined.Value("Bg")+"/"; } }
	public static string AtlasDir{get{return PathDefined.Value("Atlas")+"/";}}
	public static string FontDir{get{return PathDefined.Value("Font")+"/";}}
	public static string PrefabDir{get{return PathDefined.Value("Prefab")+"/";}}
	public static string WindowPrefabDir{get{return PathDefined.Value("WindowPrefab")+"/";}}
	public static string CardPrefabDir{get{return PathDefined.Value("CardPrefab")+"/";}}
	public static string AnimDir{ get{ return PathDefined.Value("Anim")+"/"; } }
	public static string GameDir{ get{ return PathDefined.Value("game")+"/"; } }
	//-----------
	public static string[] SelectRoleOnNewPaths{
		// The background path always comes first, followed by each leader's icon and artwork
		// across every list in BeginLeaderDic; null lists and null leaders are skipped.
		get{
			TmpStringCollection.Clear();
			
			TmpStringCollection.Add(BgDir+"background04");
			
			Dictionary<int, List<BeginLeaderRelate> > dic = CardEntities.Instance.BeginLeaderDic;
			if(dic != null)
			{
				foreach(KeyValuePair<int, List<BeginLeaderRelate> > kv in dic)
				{
					if(kv.Value != null)
					{
						List<BeginLeaderRelate> relateList = kv.Value;
						for(int i=0;i<relateList.Count;i++)
						{
							BeginLeaderRelate relateData = relateList[i];
							if(relateData.Leader != null )
							{
								string small = IconDir + relateData.Leader.smallFile;
								string card = ArtworkDir + relateData.Leader.cardFile;
								addStringCollection(small);
								addStringCollection(card);
							}
						}
					}
				}
			}
			
			return TmpStringCollection.ToArray();
		}
	}
	
	public static string[] PlayerAllMaterialPaths{
		// Adds an icon path only for owned items with a non-empty smallFile; GetItem is
		// dereferenced without a null check, so every owned item needs a table row.
		get {
			OwnItemData[] ownItemDatas = 
				AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>().ToArray();
			
			TmpStringCollection.Clear();
			
			if (ownItemDatas != null) {
				for (int i = 0; i < ownItemDatas.Length; i++) {
					OwnItemData ownItemData = ownItemDatas[i];
					ItemTable.Item itemData = ownItemData.GetItem();
					
					if (!string.IsNullOrEmpty(itemData.smallFile)) {
						var smallPath = IconDir + itemData.smallFile;
						addStringCollection(smallPath);
					}
				}
			}
			return TmpStringCollection.ToArray();
		}
	}
	
	public static string[] PlayerAllResourceCardPaths{
		// Collecting paths here also calls Load(0) on every owned card and, for characters, on
		// each equip, or on the weapon found by weaponCardid when the equip list is empty and the
		// weapon id is nonzero. EquipList is read before the card's own Load(0) runs.
		get {
			OwnCardCollection OwnItemDatas = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
			CardTable.Item[] items = OwnItemDatas.ToCardItemList().ToArray();
			TmpStringCollection.Clear();
			
			for (int i=0;i<items.Length;i++){
				CardTable.Item item=items[i];
				CardTable.Item[] soldierData = item.soldiers;
				
				string small = IconDir + item.smallFile;
				string card = ArtworkDir + item.cardFile;
				
				var EquipList =item.EquipList;
				
				addStringCollection(small);
				addStringCollection(card);
				//....加入攻擊力
                item.Load(0);
				
				if(item.cardType == (int)ItemType.Character)
				{
					if (EquipList != null && 0 < EquipList.Count) {
						for (int k = 0; k < EquipList.Count; k++) {
							(EquipList[k]).Load(0);
						}
					} else if(item.weaponCardid != 0) {
						CardTable.Item weapon = CardTable.Find(item.weaponCardid);
						weapon.Load(0);
					}
				}
				
				// Soldier icons are added after the card's own icon and artwork, and duplicates
				// across cards collapse in addStringCollection.
				if (soldierData != null) {
					for (int j = 0; j < soldierData.Length; j++) {
						var soldiersSmallPath = IconDir + soldierData[j].smallFile;
						addStringCollection(soldiersSmallPath);
					}
				}
			}
			
			
			return TmpStringCollection.ToArray();
		}
	}
	
	/// <summary>
	/// Gets all resource paths of common props.
	/// </summary>
	/// <value>The common props resource paths.</value>
	public static string[] CommonPropsResourcePaths
	{
		get
		{
			// Makes sure VariableTable is initialized before reading CommonPropsIDs; ids with no
			// ItemTable row are skipped.
			if(!VariableTable.IsAwake)
				VariableTable.Init();
			
			TmpStringCollection.Clear();
			
			int[] commonPropsIDs = VariableTable.CommonPropsIDs;
			for(int i=0;i<commonPropsIDs.Length;i++)
			{
				ItemTable.Item itemData = ItemTable.Find( commonPropsIDs[i] );
				if(itemData != null)
				{
					string small = IconDir + itemData.smallFile;
					addStringCollection(small);
				}
			}
			
			return TmpStringCollection.ToArray();
		}
	}
	
	/// <summary>
	/// Gets all player's own equip card resource paths.
	/// </summary>
	/// <value>The player all resource equip card paths.</value>
	public static string[] PlayerAllEquipResourcePaths{
		// A null result from FindAllCardItemByType yields an empty array.
		get {
			OwnCardCollection OwnItemDatas = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
			var cardItemList = OwnItemDatas.FindAllCardItemByType(ItemType.Equip);
			TmpStringCollection.Clear();
			
			if(cardItemList != null)
			{
				for (int i=0;i<cardItemList.Count;i++)
				{
					CardTable.Item item = cardItemList[i];
					string small = IconDir + item.smallFile;
					string card = ArtworkDir + item.cardFile;
					addStringCollection(small);
					addStringCollection(card);
				}
			}
			
			return TmpStringCollection.ToArray();
		}
	}
	
	/// <summary>
	/// Gets the player all resource character card paths.
	///  only for CharacterCard!! ignore other type cards.
	/// </summary>
	/// <value>The player all resource character card paths.</value>
	public static string[] PlayerAllResourceCharacterCardPaths
	{
		// Takes only Character cards, adding each one's icon, its artwork and then its soldiers'
		// icons.
		get
		{
			OwnCardCollection ownCardCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
			CardTable.Item[] items = ownCardCollection.FindAllCardItemByType(ItemType.Character).ToArray();
			TmpStringCollection.Clear();
			
			for (int i=0;i<items.Length;i++){
				CardTable.Item item = items[i];
				var EquipList =item.EquipList;
				string small = IconDir + item.smallFile;
				string card = ArtworkDir + item.cardFile;
				
				addStringCollection(small);
				addStringCollection(card);
				
				//這個角色的士兵資料
				CardTable.Item[] soldierData = item.soldiers;
				if (soldierData != null) {
					for (int j = 0; j < soldierData.Length; j++) {
						var soldiersSmallPath = IconDir + soldierData[j].smallFile;
						addStringCollection(soldiersSmallPath);
					}
				}
			}

			return TmpStringCollection.ToArray();
		}
	}
	
	public static string[] AllShoppingResourcePaths{
		// Initializes ShopTable if needed, then adds each commodity's icon when its ItemTable row
		// exists, plus the cost item's icon when there is a cost item.
		get {
			if(!ShopTable.IsAwake)	ShopTable.Init();
			ShopTable.Item[] items = AlbeRex.GenericUtils.CastArray<ShopTable.Item>(ShopTable.Instance.GetValueList());
			TmpStringCollection.Clear();
			
			for (int i = 0; i < items.Length; i++) {
				ShopTable.Item shopData = items[i];
				var itemTable = ItemTable.Find(shopData.CommodityId);
				if(itemTable != null)
				{
					string small = IconDir + itemTable.smallFile;
					addStringCollection(small);
				}
				/// 預先抓取花費商品的圖片 
				if(shopData.costItem != null)
					addStringCollection(IconDir+shopData.costItem.smallFile);
			}
			
			// The list is already free of duplicates from addStringCollection, so DistinctArray
			// changes no entries here.
			return AlbeRex.GenericUtils.DistinctArray<string>(TmpStringCollection);
		}
	}
	
	//当前所有合成资源的路径
	public static string[] GetAlchemyResourcePaths(List<AlchemyRelate> relateList)
	{
		// A null list returns null rather than an empty array.
		if(relateList != null)
		{
			TmpStringCollection.Clear();

			for(int i=0;i<relateList.Count;i++)
			{
				AlchemyRelate relateData = relateList[i];
				// Both branches add the result item's artwork and icon; when the result item has
				// card data, the default weapon's non-empty icon and artwork are added as well.
				CardTable.Item cardData = relateData.AfterItem.relateCardData;
				if(cardData != null)
				{
					addStringCollection(ArtworkDir + relateData.AfterItem.cardFile);
					addStringCollection(IconDir + relateData.AfterItem.smallFile);

					CardTable.Item cardWeaponData = cardData.GetDefaultWeaponCardItem();
					if(cardWeaponData != null)
					{
						if(!string.IsNullOrEmpty(cardWeaponData.smallFile))
							addStringCollection(IconDir + cardWeaponData.smallFile);
						if(!string.IsNullOrEmpty(cardWeaponData.cardFile))
							addStringCollection(ArtworkDir + cardWeaponData.cardFile);
					}
				}
				else
				{
					addStringCollection(ArtworkDir + relateData.AfterItem.cardFile);
					addStringCollection(IconDir + relateData.AfterItem.smallFile);
				}

				// Each material adds its icon and then its artwork, skipping empty file names.
				for(int j=0;j<relateData.MaterialList.Count;j++)
				{
					ItemTable.Item itemData = relateData.MaterialList[j].MaterialItem;
					if(!string.IsNullOrEmpty(itemData.smallFile))
						addStringCollection(IconDir + itemData.smallFile);
					if(!string.IsNullOrEmpty(itemData.cardFile))
						addStringCollection(ArtworkDir + itemData.cardFile);
				}
			}
			
			return TmpStringCollection.ToArray();
		}
		
		return null;
	}
	
	/// <summary>
	/// The one scratch list that every path builder clears and fills.
	/// </summary>
	private static List<string> TmpStringCollection{get{return Instance.mTmpStringList;}}
	
	/// <summary>
	/// Skips null or empty strings and ones already present; the linear Contains makes a build
	/// quadratic in the number of paths.
	/// </summary>
	private static void addStringCollection(string s) {
		List<string> list = Instance.mTmpStringList;
		
		if (!string.IsNullOrEmpty(s) && !list.Contains(s)) {
			list.Add(s);
		}
	}
	
	/// <summary>
	/// Rounds up to whole stacks: a=25 with StackPerMaterial 10 gives ceil(2.5) = 3, and a=0 gives
	/// 0. The division is done in float, so it is exact only for counts up to 2^24.
	/// </summary>
	public static int calculateItemStack(int a) {
		return (int)Mathf.Ceil((float)a / (float)VariableTable.StackPerMaterial);
	}
	public static PathDefined PathConfig {
		get { return PathDefined.Instance; }
	}
	
	public static ServerSourceManager ServerConfig {
		get { return ServerSourceManager.Instance; }
	}
	
	/// <summary>
	/// Serialized with a default of one, and read through the static waitEventInterval.
	/// </summary>
	[SerializeField]
	private float _waitEventInterval = 1f;

	public static float waitEventInterval {
		get
		{
			return Instance._waitEventInterval;
		}
	}
	
	#endregion
}
