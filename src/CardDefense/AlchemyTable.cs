/*
 * Loads alchemy recipes from db_alchemy, each row naming a main item, an output item and eight
 * material slots of id, count and type. The constructor collects the slot fields by reflection
 * into three static arrays sorted by name, so index i in each array refers to the same slot. The
 * Item methods read slots through these arrays and resolve ids into resource data from ItemTable
 * or CardTable. An AlchemyTable must be constructed before the slot helpers are used, since the
 * arrays stay null until then. Table queries filter rows by main item or feature type and check a
 * player's rank against a recipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using AlbeRex;

namespace CardDefense {
    public class AlchemyTable : DataTable<AlchemyTable, AlchemyTable.Item> {
        
        // sorted by fieldInfo-name.
        private static FieldInfo [] materialNumberFields = null;
        
        // sorted by fieldInfo-name.
        private static FieldInfo [] materialIdFields = null;
        
        // sorted by fieldInfo-name.
        private static FieldInfo [] materialTypeFields = null;

		/// <summary>
		/// One recipe row; an Idcode of 0 or less marks a slot as unused, both when counting slots
		/// and when resolving items.
		/// </summary>
		public class Item : DataItem {

            #region mixobj class

            /// <summary>
            /// Pairs a resolved material with a count summed over every slot that uses it, as built
            /// by GetDistinctMaterialPacks.
            /// </summary>
            public class MaterialPack {
                
                public IResourceItem MaterialItem;
                public int Count;

                public MaterialPack() { }

                /// <summary>
                /// Reports 0 when no item is attached.
                /// </summary>
                public int MaterialId { 
                    get {

                        if (MaterialItem != null) return MaterialItem.GetId();
                        return 0;
                    }
                }
            }

            #endregion

            #region fields
            public int maincardId;
            public string maincardName;
            public int outcardId;
            public string outcardName;
            public int cardLevel;

            /// <summary>
            /// Slot N lines up with index N-1 of the static arrays because the names sort mixobj1
            /// to mixobj8; a two-digit slot such as mixobj10 would sort between slot 1 and slot 2.
            /// </summary>
            public int mixobj1Idcode;     public int mixobj1Number;     public MixobjType mixobj1Type;
            public int mixobj2Idcode;     public int mixobj2Number;     public MixobjType mixobj2Type;
            public int mixobj3Idcode;     public int mixobj3Number;     public MixobjType mixobj3Type;
            public int mixobj4Idcode;     public int mixobj4Number;     public MixobjType mixobj4Type;
            public int mixobj5Idcode;     public int mixobj5Number;     public MixobjType mixobj5Type;
            public int mixobj6Idcode;     public int mixobj6Number;     public MixobjType mixobj6Type;
            public int mixobj7Idcode;     public int mixobj7Number;     public MixobjType mixobj7Type;
            public int mixobj8Idcode;     public int mixobj8Number;     public MixobjType mixobj8Type;
            
            public int price;
            public int priceItemid;

            public int type;

            private int rankLevel;
            private int trainLevel;
            #endregion

            /// <summary>
            /// Lists every slot id, zeros for unused slots included; if joining throws, the
            /// exception is logged and the materials part comes out empty.
            /// </summary>
            public override string ToString() {
                
                string matStringTable = null;
                int [] iteActiveMatIds = GetMaterialKeys();
                try {
                    matStringTable = iteActiveMatIds.StringJoin();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
                return string.Format("{0}({1}), main({2}), out({3}), materials => {4}", this.GetType().FullName, this.id, this.maincardId, this.outcardId, matStringTable);
            }

            #region property shortcuts

            /// <summary>
            /// Looks the main id up in ItemTable first and falls back to CardTable; when both miss
            /// it logs an error and returns null.
            /// </summary>
            public IResourceItem GetRefMainItemData() {

                IResourceItem pResItem = ItemTable.Find(this.maincardId);
                if (null == pResItem) {
                    pResItem = CardTable.Find(this.maincardId);
                    if (null == pResItem) Debug.LogError(string.Format("{0}::GetRefMainItemData - missing '{1}'", this, this.maincardId));
                }
                return pResItem;
            }

            /// <summary>
            /// Same lookup order and error logging as GetRefMainItemData, using outcardId.
            /// </summary>
            public IResourceItem GetRefOutItemData() {

                IResourceItem pResItem = ItemTable.Find(this.outcardId);
                if (null == pResItem) {
                    pResItem = CardTable.Find(this.outcardId);
                    if (null == pResItem) Debug.LogError(string.Format("{0}::GetRefOutItemData - missing '{1}'", this, this.outcardId));
                }
                return pResItem;
            }

            /// <summary>
            /// A card result is returned as it is; any other result is cast to ItemTable.Item and
            /// its relateCardData is returned.
            /// </summary>
            public CardTable.Item GetRefOutCardData() {

                IResourceItem pResItem = GetRefOutItemData();
                if (null != pResItem){
                    if (pResItem is CardTable.Item) return (CardTable.Item)pResItem;
                    return ((ItemTable.Item)pResItem).relateCardData;
                }
                return null;
            }

            #endregion

            /// <summary>
            /// Reads each slot's Idcode by reflection and counts those above 0, so ids 12, 0, 7 and
            /// five zeros give 2; materialIdFields is iterated without a null check, so a table
            /// must exist first.
            /// </summary>
            public int GetTotalMaterials() {

                int totalMaterials = 0;
                foreach (FieldInfo pFieldInfo in materialIdFields) {

                    if (null == pFieldInfo) continue;
                    int iForcId = (int)pFieldInfo.GetValue(this);
                    if (iForcId <= 0) continue;

                    totalMaterials += 1;
                }
                return totalMaterials;
            }

            /// key为0时返回 null
            private IResourceItem GetItem(MixobjType t, int key) {

                // Negative keys are rejected as well as 0.
                if (key <= 0) return null;

                IResourceItem pResItem = null;
                // Card reads CardTable; item reads ItemTable and returns the row itself only when
                // its cardType is 30, otherwise its related card data; Unknow defers to
                // TableUtils.GetCorrectResourceItem.
                switch (t) {
                    case MixobjType.card:

                        pResItem = CardTable.Instance.GetData(key);
                        break;
                    
                    case MixobjType.item:

                        ItemTable.Item pItemData = null;
                        pItemData = ItemTable.Instance.GetData(key);
                        if (null != pItemData) {

                            if (pItemData.cardType != 30) pResItem = pItemData.relateCardData;
                            else pResItem = pItemData;
                        }
                        break;

                    case MixobjType.Unknow:
                        
                        pResItem = TableUtils.GetCorrectResourceItem(key);
                        break;
                }
                return pResItem;
            }

            /// 获取指定原料的物品数据
            /// 如果没有对应的数据则返回 空
            public IResourceItem GetMaterialData(int idx) {

                // idx is zero-based, so 0 is mixobj1; an idx past the arrays leaves type Unknow
                // and key 0, and key 0 makes GetItem return null instead of throwing.
                MixobjType mt = MixobjType.Unknow;
                if (null != materialTypeFields && materialTypeFields.Length > 0 && idx < materialTypeFields.Length) {
                    FieldInfo mtFieldInfo = materialTypeFields[idx];
                    mt = (MixobjType)mtFieldInfo.GetValue(this);
                }

                int keyId = 0;
                if (null != materialIdFields && materialIdFields.Length > 0 && idx < materialIdFields.Length) {
                    FieldInfo mkFieldInfo = materialIdFields[idx];
                    keyId = (int)mkFieldInfo.GetValue(this);
                }

                IResourceItem pResItem = GetItem(mt, keyId);
                return pResItem;
            }

            /// <summary>
            /// Sizes the array by the number of used slots and fills it from slots 0 to count-1 in
            /// order, so it matches the used slots when they fill from slot 1 without gaps; no used
            /// slot gives an empty array.
            /// </summary>
            public IResourceItem[] GetMaterialItems() {

                int totalMaterials = GetTotalMaterials();
                if (totalMaterials > 0) {

                    IResourceItem [] pResItems = new IResourceItem[totalMaterials];
                    for (int i=0; i<totalMaterials; i++) pResItems[i] = GetMaterialData(i);
                    return pResItems;
                }
                return new IResourceItem [0];
            }

            /// 获取有配置原料的keyId
            public int [] GetMaterialKeys() {

                // Returns one entry per slot in slot order, with 0 for unused slots; it is empty
                // only when the fields have not been collected yet.
                if (null != materialIdFields && materialIdFields.Length > 0) {

                    int [] keys = new int[materialIdFields.Length];
                    for (int i=0; i<keys.Length; i++) keys[i] = (int)materialIdFields[i].GetValue(this);
                    return keys;
                }
                return new int [0];
            }

            /// <summary>
            /// Walks every slot up to MaterialLimit, skips those resolving to no item, and merges
            /// slots sharing a material id by summing counts: id 501 with counts 2 and 3 gives one
            /// pack of 5, kept where that id first appeared.
            /// </summary>
            public MaterialPack[] GetDistinctMaterialPacks() {

                int matLimit = MaterialLimit;
                if (matLimit > 0) {

                    List<MaterialPack> materialPack = new List<MaterialPack>();
                    for (int i=0; i<matLimit; i++) {

                        IResourceItem item = GetMaterialData(i);
                        if (null == item) continue;
                        int iCost = GetMaterialCount(i);

                        MaterialPack pack = materialPack.Find(p => { return p.MaterialId == item.GetId(); });
                        if (pack != null) pack.Count += iCost;
                        else materialPack.Add(new MaterialPack() { MaterialItem = item, Count = iCost });
                    }
                    return materialPack.ToArray();
                }
                return new MaterialPack [0];
            }

            /// <summary>
            /// Returns the count for a zero-based idx; past the last slot, or before any table is
            /// built, it throws ArgumentNullException naming the index.
            /// </summary>
            public int GetMaterialCount(int idx) {

                if (null != materialNumberFields && materialNumberFields.Length > 0 && idx < materialNumberFields.Length) {

                    FieldInfo nFieldInfo = materialNumberFields[idx];
                    return (int)nFieldInfo.GetValue(this);
                }
                throw new ArgumentNullException(string.Format("{0}::GetMaterialCount -> overlimit '{1}'", this, idx));
            }

            /// <summary>
            /// Maps the raw type column to FeaturesType through EnumUtils.GetEnumValue.
            /// </summary>
            public FeaturesType GetFeaturesType() {

                FeaturesType fType = EnumUtils.GetEnumValue<FeaturesType>(this.type);
                return fType;
            }

            /// <summary>
            /// Read-only view of the private rankLevel column, the only limit ConformAlchemy
            /// checks.
            /// </summary>
            public int rankLevelLimit { 
                get { 

                    return rankLevel;
                }
            }

            public int trainLevelLimit { 
                get {

                    return trainLevel;
                }
            }
		}

        /// <summary>
        /// Unknow (0) comes from an unset type column or an out-of-range slot, and sends the lookup
        /// to TableUtils.
        /// </summary>
        public enum MixobjType : int {
            Unknow = 0,
            item = 1,
            card = 2,
        }

        public enum FeaturesType : int {
            None = 0,
            Strengthen = 1,
            Manufacture = 2,
            Evolution = 3,
        }

        /// <summary>
        /// Slot count found by reflection: 8 for the declared fields, or 0 before any table is
        /// constructed.
        /// </summary>
        public static int MaterialLimit { 
            get 
            {
                if (null != materialIdFields) return materialIdFields.Length;
                return 0;
            }
        }

		/// <summary>
		/// Every new table overwrites the shared static arrays before loading, so they describe
		/// Item's fields rather than one particular instance.
		/// </summary>
		public AlchemyTable() {

            Type objType = typeof(Item);

            materialNumberFields = FieldUtils.FindAllField(objType, (f) => { return f.Name.StartsWith("mixobj", StringComparison.OrdinalIgnoreCase) && f.Name.EndsWith("Number", StringComparison.OrdinalIgnoreCase); });
            // Sorting by name puts each array in slot order, so the same index reads the same slot
            // in all three.
            if (null != materialNumberFields && materialNumberFields.Length > 0) Array.Sort(materialNumberFields, (o1, o2) => { return o1.Name.CompareTo(o2.Name); });

            materialIdFields = FieldUtils.FindAllField(objType, (f) => { return f.Name.StartsWith("mixobj", StringComparison.OrdinalIgnoreCase) && f.Name.EndsWith("Idcode", StringComparison.OrdinalIgnoreCase); });
            if (null != materialIdFields && materialIdFields.Length > 0) Array.Sort(materialIdFields, (o1, o2) => { return o1.Name.CompareTo(o2.Name); });

            materialTypeFields = FieldUtils.FindAllField(objType, (f) => { return f.Name.StartsWith("mixobj", StringComparison.OrdinalIgnoreCase) && f.Name.EndsWith("Type", StringComparison.OrdinalIgnoreCase); });
            if (null != materialTypeFields && materialTypeFields.Length > 0) Array.Sort(materialTypeFields, (o1, o2) => { return o1.Name.CompareTo(o2.Name); });

            this.Load("db_alchemy");
		}
		
		/// <summary>
		/// Builds a fresh table, which reruns the reflection and loads db_alchemy again, and passes
		/// its dictionary enumerator to the base CompilerHints.
		/// </summary>
		public static void CompilerHints() {

			DataTable<AlchemyTable, AlchemyTable.Item>.CompilerHints(new AlchemyTable().mDict.GetEnumerator());
		}

        // 根据主要物品id查找相关配置
        public Item [] FindAllByMain(int itemId) {

            // Ids of 0 or less return an empty array without scanning; otherwise every row with
            // that main id is returned, which may be several.
            if (itemId > 0) {
                return Values.Cast<Item>().Where(d => { return d.maincardId == itemId; }).ToArray();
            }
            return new Item[] { };
        }

        /// <summary>
        /// Returns null, not an empty list, when type matches no FeaturesType value; a defined
        /// value with no rows gives an empty list.
        /// </summary>
        public List<Item> FindAllByFeaturesType(int type) {

            if (Enum.IsDefined(typeof(FeaturesType), type)) {

                return Values.Cast<Item>().Where(__data => { return __data.type == type; }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Skips the defined-value check and always returns a list, empty when no row matches.
        /// </summary>
        public List<Item> FindAllByFeaturesType(FeaturesType type) {

            return Values.Cast<Item>().Where(__data => { return __data.type == (int)type; }).ToList();
        }
        /// <summary>
        /// For each row of the feature, requests from cache the small icons of the output and of
        /// material slots 1 to 3, each only when its id is found in ItemTable; slots 4 to 8 are not
        /// requested.
        /// </summary>
        public void RequestAllSmallIconResource(FeaturesType type) {

            List<Item> alchemyInfo = FindAllByFeaturesType(type);
            for (int i=0; i<alchemyInfo.Count; i++) {

                Item alchemyData = alchemyInfo[i];

                ItemTable.Item outItemData = ItemTable.Instance.GetData(alchemyData.outcardId);
                if (null != outItemData) FileLoader.CheckAndRequest(GameConfigDefined.IconDir + outItemData.smallFile, LoadType.FromCache);

                ItemTable.Item mat1Item = ItemTable.Instance.GetData(alchemyData.mixobj1Idcode);
                if (null != mat1Item) FileLoader.CheckAndRequest(GameConfigDefined.IconDir + mat1Item.smallFile, LoadType.FromCache);
                
                mat1Item = ItemTable.Instance.GetData(alchemyData.mixobj2Idcode);
                if (null != mat1Item) FileLoader.CheckAndRequest(GameConfigDefined.IconDir + mat1Item.smallFile, LoadType.FromCache);
                
                mat1Item = ItemTable.Instance.GetData(alchemyData.mixobj3Idcode);
                if (null != mat1Item) FileLoader.CheckAndRequest(GameConfigDefined.IconDir + mat1Item.smallFile, LoadType.FromCache);
            }
        }

        // 是否符合配置的炼金需求
        public static bool ConformAlchemy(PlayerData playerData, Item alchemyData) {

            // A null player or recipe gives false; otherwise it is true when CurrentRank is at
            // least rankLevelLimit.
            if (null != playerData && null != alchemyData) {

                return playerData.CurrentRank >= alchemyData.rankLevelLimit;
            }
            return false;
        }

        /// <summary>
        /// Uses the shared Instance rather than this object, and returns true as soon as one
        /// Manufacture recipe passes ConformAlchemy.
        /// </summary>
        public static bool AnyConformManufacture(PlayerData playerData) {

            if (null == playerData) return false;

            List<Item> manufactureList = DataTable<AlchemyTable, Item>.Instance.FindAllByFeaturesType(FeaturesType.Manufacture);
            if (null != manufactureList) {

                return null != manufactureList.Find(o => { return ConformAlchemy(playerData, o); });
            }
            return false;
        }
	}
}
