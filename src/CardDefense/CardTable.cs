/*
 * Holds the card rows loaded from db_card and adds card behaviour on top of the generic table:
 * lookup by id, random character picks by rarity, and per-card copies that carry equipment,
 * limit-break level and cached skill state. Create or CloneItem copies a row and, for characters,
 * prepares empty equipment slots; AttachEquip then accepts only equipment cards that are not among
 * the table's stored rows. Skill, soldier and evolution lists are built lazily from fields named
 * skillN, passiveSkillN and armN and cached on the instance. Asset loading runs per stage through
 * DataItem.Load and recurses into the weapon card, and Unload releases what Load filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRex;
using UnityEngine;

namespace CardDefense
{

    public partial class CardTable : DataTable<CardTable, CardTable.Item>
    {
        /// <summary>
        /// Folder placed in front of texture1 and texture2 when their model textures are loaded.
        /// </summary>
        private const string CharacterTexture = "characters_textures";
        /// <summary>
        /// Divisor in GetLimitBreakProgress: every five limit-break levels count as one step of
        /// progress.
        /// </summary>
        public const int INCREASE_MAX_LV_PER_EXTREME_BREAK_THROUGH = 5;
        /// <summary>
        /// Upper bound that the LimitBreakLevel setter clamps to; reaching it makes IsMaxLimitBreak
        /// true and lets passiveSkills append passiveSkill5.
        /// </summary>
        public const int MAX_LIMIT_BREAK_LEVEL = 20;    //最大的脱殻次数
        public const int PASSIVE_SKILLS = 5;    //角色卡牌内置被动技能数量

        /// <summary>
        /// Source of the index in RandomByRarity; it is public, so another IRandom can be assigned.
        /// </summary>
        public IRandom randomGenerator = new FastRandom();

        public enum Move
        {
            Null = 0,
            Normal = 1,
            Sneak = 2,
            Siege = 3,
            Dodge = 4,
            PlayerDodge = 5,
            PlayerShooter = 6
        }

        public CardTable()
        {
            Load("db_card");
        }

        /// <summary>
        /// The base parser handles ordinary field types first. A Move field it leaves unhandled is
        /// filled from the column text parsed as an integer, so "2" becomes Move.Sneak, and text
        /// that is not an integer makes int.Parse throw. Any other unhandled type returns false.
        /// </summary>
        protected override bool SetValue(Item pItem, System.Reflection.FieldInfo pField, string strValue)
        {
            if (base.SetValue(pItem, pField, strValue))
                return true;
            if (pField.FieldType == typeof(Move))
            {
                pField.SetValue(pItem, int.Parse(strValue));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes the singleton on first use, then returns the row for a positive id that the
        /// table contains; zero, negative or unknown ids give null.
        /// </summary>
        public static Item Find(int id)
        {
            if (!IsAwake)
                Init();

            if (id > 0 && Instance.Contains(id))
                return Instance.GetData(id);
            return null;
        }

        /// <summary>
        /// Copies a row with Clone and, for character cards, resets the copy's equipment slots so
        /// it can carry its own gear; a null source gives null.
        /// </summary>
        public static Item Create(Item originData)
        {
            if (originData != null)
            {
                Item newItem = (Item)originData.Clone();
                if (originData.cardType == (int)ItemType.Character)
                {
                    newItem.IfCharacterThenPrepareEquip();
                }
                return newItem;
            }
            return null;
        }

        /// <summary>
        /// Collects every character card of exactly the given rarity, in dictionary enumeration
        /// order, and returns the one at randomGenerator.NextInt(count); with no match it returns
        /// null.
        /// </summary>
        public Item RandomByRarity(int rarity)
        {
            List<Item> candidates = new List<Item>();
            foreach (KeyValuePair<int, Item> pair in mDict)
            {
                Item data = pair.Value;
                if (data.rarity == rarity && data.cardType == (int)ItemType.Character)
                {
                    candidates.Add(data);
                }
            }
            if (candidates.Count == 0)
            {
                return null;
            }
            int index = randomGenerator.NextInt(candidates.Count);
            Debug.Log(string.Format("rarity {0} i {1}/{2}", rarity, index, candidates.Count));
            return candidates[index];
        }

        /// <summary>
        /// Counts completed five-level blocks with integer division, e.g. 12 gives 12 / 5 = 2 and 4
        /// gives 0; zero or negative levels give 0.
        /// </summary>
        public static int GetLimitBreakProgress(int limitBreakLevel)
        {
            if (limitBreakLevel > 0)
            {
                return limitBreakLevel / INCREASE_MAX_LV_PER_EXTREME_BREAK_THROUGH;
            }
            return 0;
        }

        /// <summary>
        /// Returns the distinct positive color values of the non-null cards in ascending order,
        /// e.g. colors 3, 0, 1, 3 give [1, 3]; a null collection gives an empty array.
        /// </summary>
        public static int[] GetDistinctGuildArr(IEnumerable<Item> coll)
        {
            if (coll != null)
            {
                return coll.Where(o => o != null && o.color > 0)
                    .Select(o => o.color)
                    .Distinct()
                    .OrderBy(i => i)
                    .ToArray();
            }
            return new int[0];
        }

        /// <summary>
        /// One card. Public fields are set from table text through SetValue; the private and
        /// NonSerialized members hold runtime state: equipment slots and back-reference,
        /// limit-break level, cached skill and soldier lists, and loaded assets.
        /// </summary>
        public class Item : DataItem, ICard, IResourceItem, IComparable<Item>
        {
            public int lv;//lv
            public int rarity;//rarity
            public int spiritType;//spiritType
            public int classType;//classType
            public int subType;//subType
            public int color;//color
            public int cardType;//cardType
            public int command;//command
            public float aggro;//aggro
            public int maxHp;//maxHp
            public int maxMp;//maxMp
            public int cost;//cost
            public int summonCost;//summonCost
            public int summonCd;//summonCd
            public int attackPower;//attackPower
            public float critical;//critical
            public float attackSpeed;//attackSpeed
            public int def;	//角色基础防御力
            public int mdf;	//角色基础法术防御力
            public int movement;//movement
            public Move move;	//角色行为类型(大部分为NORMAL)
            public int condition11;//条件技能1开启条件1
            public int value11;//条件技能1开启数值1
            public int condition21;//条件技能1开启条件2
            public int value21;//条件技能1开启数值2
            public int condition31;//条件技能1开启条件3
            public int value31;//条件技能1开启数值3
            public int lvUpgrade;//精灵化后等级上限
            public int weaponCardid;//角色的武器ID
            public int recycleExp;//成为素材时,能给与吃卡者的exp值
            public float manaregen;//角色魔法力回复
            public string memo;//栏位入手方法
            public int stayTime;//停留时间

            public string texture1;//贴图1(用于模型切换)
            public string texture2;//贴图2(用于模型切换)
            public string voice;//声音
            public string name;//姓名
            public int humanoid;//人间化，0:no;1:yes
            public string title;//title
            public int basicSkill;//角色基础攻击技能ID
            public int skill1;//技能1
            public int skill2;//技能2
            public int conditionSkill;//精灵技能
            public int passiveSkill1;//角色内置被动技能1(在AI的判断中机会自动使用)
            public int passiveSkill2;//角色内置被动技能2
            public int passiveSkill3;//角色内置被动技能3
            public int passiveSkill4;//角色内置被动技能4
            public int passiveSkill5;//角色内置被动技能5(极限突破开放后，目前有效角色被动技能有4个，pssivenSkill为空)

            public int arm1;//角色配置的default召唤卡牌
            public int arm2;//角色配置的default召唤卡牌
            public int arm3;//角色配置的default召唤卡牌
            public bool lockUp;//锁定上阵,不允许上阵技和战斗技的切换
            
            /// <summary>
            /// Drops any folder and extension from voice and places the bare name under
            /// Audios/voices, e.g. "vo/hero.mp3" becomes "Audios/voices/hero".
            /// </summary>
            public string GetRealVoiceFileName()
            {
                return "Audios/voices/" + System.IO.Path.GetFileNameWithoutExtension(voice);
            }

            public Item()
            {
            }

            /// <summary>
            /// Finds the ItemTable entry tied to this card's id; EvoluArr uses that entry's id to
            /// look up alchemy entries.
            /// </summary>
            public ItemTable.Item GetRelateItem()
            {
                return ItemTable.FindByCardId(id);
            }

            /// <summary>
            /// Looks up the configured weapon card through Find; a weaponCardid of zero or below
            /// gives null.
            /// </summary>
            public Item GetDefaultWeaponCardItem()
            {
                if(weaponCardid > 0)
                {
                    return CardTable.Find(weaponCardid);
                }
                return null;
            }

            public String WeaponCategoryName
            {
                get
                {
                    return GameConfigDefined.GetWeaponCategoryName(this.subType);
                }
            }

            public string GetName()
            {
                return name;
            }

            public string GetMemo()
            {
                return memo;
            }

            public int GetId()
            {
                return id;
            }

            public string GetSmallIconFileName()
            {
                return "Textures/Icons/" + this.smallFile;
            }

            public string GetLargeIconFileName()
            {
                return "Textures/Artworks/" + this.cardFile;
            }

            public ItemType GetResourceItemType()
            {
                return AlbeRex.EnumUtils.GetEnumValue<ItemType>(this.cardType);
            }

            public bool IsItem()
            {
                return cardType == (int)ItemType.Item;
            }


            /// <summary>
            /// Orders cards by lv ascending and, at equal lv, by exp ascending.
            /// </summary>
            public int CompareTo(Item other)
            {
                return this.lv == other.lv ? this.exp.CompareTo(other.exp) : this.lv.CompareTo(other.lv);
            }

            /// <summary>
            /// True when lv has reached the cardLevel of at least one alchemy entry in EvoluArr;
            /// false when EvoluArr is null or empty.
            /// </summary>
            public bool HasEvolu()
            {
                if (EvoluArr != null)
                {
                    for (int i = 0; i < EvoluArr.Length; i++)
                    {
                        AlchemyTable.Item evolu = EvoluArr[i];
                        if (this.lv >= evolu.cardLevel)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            private AlchemyTable.Item[] _EvoluArr;
            public AlchemyTable.Item[] EvoluArr
            {
                get
                {
                    // Computed only for character cards and only once AlchemyTable is awake; until
                    // a lookup yields an array the field stays null and the next get tries again.
                    if (this._EvoluArr == null && AlchemyTable.IsAwake && this.cardType == (int)ItemType.Character)
                    {
                        var item = GetRelateItem();
                        if (item != null)
                        {
                            this._EvoluArr = AlchemyTable.Instance.FindAllByMain(item.id);
                        }
                    }
                    return this._EvoluArr;
                }
            }

            /// <summary>
            /// 选择卡牌时使用，如果类型对上了但卡牌负载脱壳物品，返回false；
            /// </summary>
            /// <param name="t"></param>
            /// <returns></returns>
            public bool IsLimitBreakMaterial(ItemType t)
            {
                // Compares the id with the configured limit-break material for the given type, key
                // 1 for characters and 2 for equipment; any other type throws instead of returning
                // false.
                if(t == ItemType.Character)
                {
                    return id == VariableTable.GetLimitBreakMaterialId(1);  //英雄脱壳
                }else if (t == ItemType.Equip) {
                    return id == VariableTable.GetLimitBreakMaterialId(2);  //装备脱壳
                }
                throw new NullReferenceException(string.Format("{0}::IsLimitBreakMaterial - unknow ItemType '{1}'.", this, t));
                
            }

            /// <summary>
            /// 从卡牌ID上判断是否是脱壳材料，不检查类型
            /// </summary>
            /// <returns></returns>
            public bool IsLimitBreakMaterial()
            {
                // Same test driven by the card's own cardType; cards of other types return false.
                if (this.cardType == (int)ItemType.Character)
                {
                    return id == VariableTable.GetLimitBreakMaterialId(1);  //英雄脱壳
                }
                else if (this.cardType == (int)ItemType.Equip)
                {
                    return id == VariableTable.GetLimitBreakMaterialId(2);  //装备脱壳
                }

                return false;
            }

            /// <summary>
            /// 是否已经最大化了脱壳（无法在继续强化哪怕就只有一级）
            /// </summary>
            public bool IsMaxLimitBreak
            {
                get
                {
                    return this._limitBreakLevel >= MAX_LIMIT_BREAK_LEVEL;
                }
            }

            private int _limitBreakLevel;

            /// <summary>
            /// 用于计算 最高的等级强化（通过脱壳）
            /// </summary>
            public int LimitBreakLevel
            {
                get
                {
                    return this._limitBreakLevel;
                }
                set
                {
                    // Clamps into 0..MAX_LIMIT_BREAK_LEVEL, e.g. 25 is stored as 20 and -3 as 0,
                    // so lvMax can grow by at most 20.
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (value > MAX_LIMIT_BREAK_LEVEL)
                    {
                        value = MAX_LIMIT_BREAK_LEVEL;
                    }
                    this._limitBreakLevel = value;
                }
            }


            /// <summary>
            /// 取得角色卡牌中 skill + idx 字段对应的技能
            /// </summary>
            /// <param name="idx">技能序号，大于 0 时取角色卡牌中 skill + idx 的ID　值</param>
            /// <returns></returns>
            public SkillTable.Item GetActiveSkill(int idx)
            {
                // Builds the field name by reflection, e.g. idx 2 reads skill2; an idx with no
                // matching field, such as 3, or an idx of zero or below gives null.
                if (idx > 0)
                {
                    System.Reflection.FieldInfo fi = this.GetType().GetField(string.Format("skill{0}", idx));
                    if (fi != null)
                    {
                        return SkillTable.Instance.GetData((int)fi.GetValue(this));
                    }
                }
                return null;
            }

            private SkillTable.Item _baseSkillData;
            public SkillTable.Item baseSkillData
            {
                get
                {
                    // The first read clones the basicSkill row and caches the clone; every later
                    // read returns that same clone.
                    if (_baseSkillData == null)
                    {
                        SkillTable.Item item = SkillTable.Instance.GetData(basicSkill);
                        _baseSkillData = (SkillTable.Item)item.Clone();
                    }
            
                    return _baseSkillData;
                }
            }

            private List<SkillTable.Item> _slaySkills;
            public SkillTable.Item[] slaySkills
            {
                get
                {
                    // Built once: each field found by the "skill" prefix search whose remaining
                    // name parses as an integer adds a clone of its skill row, and ids with no row
                    // are skipped. Every read returns a new array over the cached list.
                    if (this._slaySkills == null)
                    {
                        this._slaySkills = new List<SkillTable.Item>();
                        var skillFields = FieldUtils.FindAllField(this.GetType(), "skill", ContainAlignment.HeadStart);
                        if(skillFields != null)
                        {
                            for(int i = 0; i < skillFields.Length; ++i)
                            {
                                // Substring(5) removes the five letters of "skill", so skill2
                                // leaves "2", while a name such as skillRes leaves text that fails
                                // TryParse and is ignored.
                                string subIndex = skillFields[i].Name.Substring(5);
                                int skillIdx = 0;
                                if (int.TryParse(subIndex, out skillIdx))
                                {
                                    //只取技能1和技能2的内容
                                    int skill_id = (int)skillFields[i].GetValue(this);
                                    SkillTable.Item skillData = SkillTable.Instance.GetData(skill_id);
                                    if(skillData != null)
                                    {
                                        this._slaySkills.Add((SkillTable.Item)skillData.Clone());
                                    }
                                }
                            }
                        }
                    }

                    return this._slaySkills.ToArray();
                }
            }

            /// <summary>
            /// 卡牌使用的技能，
            /// 如果角色处于已经脱壳（卡牌强化了脱壳次数至满），则passiveSkills　会包含第五个技能（passiveSkill5）。
            /// </summary>
            public SkillTable.Item[] passiveSkills
            {
                get
                {
                    // The first read caches clones of every passive skill row except
                    // passiveSkill5, which is held back for the limit-break unlock below.
                    if (this._passiveSkills == null)
                    {
                        this._passiveSkills = new List<SkillTable.Item>();

                        var skillFields = FieldUtils.FindAllField(this.GetType(), "passiveSkill", ContainAlignment.HeadStart);
                        if (skillFields != null)
                        {
                            for (int i = 0; i < skillFields.Length; ++i)
                            {
                                var field = skillFields[i];
                                int skill_id = (int)field.GetValue(this);
                                SkillTable.Item skillData = SkillTable.Instance.GetData(skill_id);
                                if(field.Name != "passiveSkill5" && skillData != null)
                                {
                                    this._passiveSkills.Add((SkillTable.Item)skillData.Clone());
                                }
                            }
                        }
                    }

                    // On the first read with LimitBreakLevel at MAX_LIMIT_BREAK_LEVEL,
                    // passiveSkill5 is cloned and appended; the
                    // extremeBreakThroughPassiveSkillData check stops a second append, and the
                    // skill stays in the cached list afterwards.
                    if(LimitBreakLevel == MAX_LIMIT_BREAK_LEVEL && this.extremeBreakThroughPassiveSkillData == null)
                    {
                        SkillTable.Item skill_data = SkillTable.Instance.GetData(passiveSkill5);
                        if (skill_data != null)
                        {
                            this.extremeBreakThroughPassiveSkillData = (SkillTable.Item)skill_data.Clone();
                            this._passiveSkills.Add(this.extremeBreakThroughPassiveSkillData);
                        }
                    }

                    return _passiveSkills.ToArray();
                }
            }

            /// <summary>
            /// Set once passiveSkill5 has been appended to _passiveSkills; marks the unlock as
            /// done.
            /// </summary>
            private SkillTable.Item extremeBreakThroughPassiveSkillData;
            private List<SkillTable.Item> _passiveSkills;

            private List<Item> _SummonSoldiersList;

            public Item[] soldiers
            {
                get
                {
                    // Built once from every public field whose name starts with "arm" (arm1 to
                    // arm3 here); each id with a table row adds a clone of that card, and the
                    // others are skipped.
                    if (this._SummonSoldiersList == null)
                    {
                        var cardColation = this.GetType().GetFields();
                        var sign = "arm";
                        this._SummonSoldiersList = new List<Item>();

                        for (int k = 0; k < cardColation.Length; ++k)
                        {
                            var field = cardColation[k];
                            if (field.Name.StartsWith(sign))
                            {
                                Item card = CardTable.Instance.GetData((int)field.GetValue(this));
                                if(card != null)
                                {
                                    Item new_card = (Item)card.Clone();
                                    this._SummonSoldiersList.Add(new_card);
                                }
                            }
                        }
                    }

                    return this._SummonSoldiersList.ToArray();
                }
            }

            public ItemType GetCardType()
            {
                return AlbeRex.EnumUtils.GetEnumValue<ItemType>(cardType);
            }

            /// <summary>
            /// 卡牌可以拥有的最大等级，为了脱壳系统，这个值不是固定的
            /// </summary>
            public int lvMax
            {
                get
                {
                    // Base maximum plus limit-break level, e.g. lvMax set to 60 with
                    // LimitBreakLevel 5 reads back as 65; the setter stores only the base.
                    return defaultLvmax + _limitBreakLevel;
                }

                set
                {
                    defaultLvmax = value;
                }
            }

            private int defaultLvmax;

            /// <summary>
            /// 角色已经装备的卡牌，如武器系统加装备。如果本身不是角色或角色卡牌没有装备中的卡牌，循该值为空;
            /// </summary>
            private DataItem equippedCharacter;

            /// <summary>
            /// Takes the first character of classType's decimal text and converts it with
            /// ParseNumberToInt, e.g. classType 312 passes '3'.
            /// </summary>
            public int MainClassType
            {
                get
                {
                    return AlbeRex.Extensions.charExtension.ParseNumberToInt(classType.ToString()[0]);
                }
            }

            public List<Item> EquipList
            {
                get
                {
                    // Returns a new list of the non-null cards in the slots, or null when the
                    // slots were never prepared.
                    if (this._EquipDic != null)
                    {
                        return this._EquipDic.Values.Cast<Item>().ToList().FindAll(
                            (Item  __data) => {
                                return __data != null;
                            }
                        );
                    }

                    return null;
                }
            }

            public int exp;//我有的经验值
            public int expTotals;//总经验值

            public bool HasLvMax
            {
                get
                {
                    return lv >= lvMax;
                }
            }

            public bool EvoluOnLimit	
            {
                get
                {
                    return lv < lvUpgrade;
                }
            }

            public bool isEquipped
            {
                get
                {
                    // A character counts as equipped only when its Weapon slot holds a card; an
                    // equipment card counts as equipped while its back-reference to a character is
                    // set.
                    switch (cardType)
                    {
                        case (int)ItemType.Character:
                            return GetEquip(CharacterEquip.Weapon) != null;
                        case (int)ItemType.Equip:
                            return equippedCharacter != null;
                    }
                    return false;
                }

            }

            /// <summary>
            /// Keys are CharacterEquip slots and a null value means an empty slot; the dictionary
            /// stays null until IfCharacterThenPrepareEquip runs on a character card.
            /// </summary>
            protected Dictionary<CharacterEquip, Item> _EquipDic;     //当　cardType=10　时，使用它，为角色卡牌可以装备的卡牌。

            public Item CloneItem()
            {
                // Clones this card and, when a distinct copy comes back, prepares that copy's
                // equipment slots if it is a character.
                Item newItem = (Item)Clone();
                if(newItem != null && newItem != this)
                {
                    newItem.IfCharacterThenPrepareEquip();
                }
                return newItem;
            }

            //////////////////////////////////Load资源,开始///////////////////////////////////

            public override string ToString()
            {
                return string.Format("[{0}({1}): rarity={2}, class={3}, sub={4}]", this.name, id, rarity, classType,  subType);
            }

            public void IfCharacterThenPrepareEquip()
            {
                // Only character cards get slots. Every CharacterEquip value is set to an empty
                // slot, which fills a new dictionary and also empties an existing one.
                if (cardType == (int)ItemType.Character)
                {
                    if (this._EquipDic == null)
                    {
                        this._EquipDic = new Dictionary<CharacterEquip, Item>();
                    }

                    System.Array enumArr = System.Enum.GetValues(typeof(CharacterEquip));

                    for (int i = 0; i < enumArr.Length; ++i)
                    {
                        CharacterEquip equipKey = (CharacterEquip)(int)enumArr.GetValue(i);
                        if (this._EquipDic.ContainsKey(equipKey))
                        {
                            this._EquipDic[equipKey] = null;
                        }
                        else
                        {
                            this._EquipDic.Add(equipKey, null);
                        }
                    }
                }
            }

            /// <summary>
            /// 装备背包中装备
            /// </summary>
            /// <param name="equipCardData"></param>
            /// <param name="equipPart"></param>
            /// <returns></returns>
            public bool AttachEquip(Item equipCardData, CharacterEquip equipPart)
            {
                // Refuses null cards, a holder that is not a character, cards that are not
                // equipment, and any card that is one of the table's stored rows; the holder also
                // needs prepared slots.
                if (equipCardData == null)
                {
                    return false;
                }
                    
                if (cardType != (int)ItemType.Character)
                {
                    return false;
                }

                if (equipCardData.cardType == (int)ItemType.Equip)
                {
                    // Reference check against the table's rows, so equippedCharacter is never set
                    // on a stored row.
                    if (CardTable.Instance.Values.Cast<Item>().Contains(equipCardData))
                    {
                        return false;
                    }

                    if (this._EquipDic == null)
                    {
                        return false;
                    }

                    if (this._EquipDic.ContainsKey(equipPart))
                    {
                        // The replaced card loses its back-reference before the new card takes the
                        // slot; a slot key not yet present is added.
                        Item oldEquip = this._EquipDic[equipPart];
                        if (oldEquip != null)
                            oldEquip.equippedCharacter = null;
                        this._EquipDic[equipPart] = equipCardData;
                    }
                    else
                    {
                        this._EquipDic.Add(equipPart, equipCardData);
                    }
                    // Back-reference read by isEquipped and cleared by AttachEquip on replacement,
                    // DetachEquip and DetachAllEquip.
                    equipCardData.equippedCharacter = this;

                    return true;
                }
                return false;
            }

            /// <summary>
            /// 脱下身上的装备
            /// </summary>
            /// <param name="equipPart"></param>
            public void DetachEquip(CharacterEquip equipPart)
            {
                // Empties one slot and clears its card's back-reference; a slot key not yet
                // present is added empty, and a holder without prepared slots is left unchanged.
                if (this._EquipDic == null)
                {
                    return;
                }

                if (this._EquipDic.ContainsKey(equipPart))
                {
                    var oldEquip = this._EquipDic[equipPart];
                    if (oldEquip != null)
                        oldEquip.equippedCharacter = null;
                    this._EquipDic[equipPart] = null;
                }
                else
                {
                    this._EquipDic.Add(equipPart, null);
                }
            }

            /// <summary>
            /// 得到这个角色卡牌的装备
            /// </summary>
            /// <param name="equipPart"></param>
            /// <returns></returns>
            public Item GetEquip(CharacterEquip equipPart)
            {
                // Gives null for unprepared slots, unknown keys and empty slots alike.
                if (this._EquipDic == null)
                {
                    return null;
                }

                if (this._EquipDic.ContainsKey(equipPart))
                {
                    return this._EquipDic[equipPart];
                }
                return null;
            }

            /// <summary>
            /// 将背包中的装备统一脱下来
            /// </summary>
            public void DetachAllEquip()
            {
                // Clears the back-reference of every held card, then removes all keys, so the
                // dictionary stays non-null but empty until IfCharacterThenPrepareEquip adds the
                // keys again.
                if (this._EquipDic != null)
                {
                    Item[] equipAttached = this._EquipDic.Values.ToArray<Item>();
                    for (int i = 0; i < equipAttached.Length; ++i)
                    {
                        if (equipAttached[i] != null)
                            equipAttached[i].equippedCharacter = null;
                    }
                    this._EquipDic.Clear();
                }
            }


            public String modelFile1;//模型1的barbax包名
            public String modelFile2;//模型2的barbax包名
            public String cardFile;//卡牌的barbax包名
            public String fightFile;//战斗时卡片图片
            public String smallFile;//头像的barbax包名
            public String chatFile;//聊天立绘

            /// <summary>
            /// Runtime asset references filled by Load and released by Unload; NonSerialized keeps
            /// them out of serialization.
            /// </summary>
            [NonSerialized] public GameObject modelPrefab1;
            [NonSerialized] public GameObject modelPrefab2;
            [NonSerialized] public Texture modelTexture1;
            [NonSerialized] public Texture modelTexture2;
            [NonSerialized] public Texture fightTex;
            [NonSerialized] public SkillTable.Item[] skillRes;
            [NonSerialized] public CardTable.Item weaponRes;

            /// <summary>
            /// Shorthand for stage 0 by default, with no fight texture and the weapon taken from
            /// weaponCardid.
            /// </summary>
            public void Load(int stage = 0)
            {
                Load(stage, false, null);
            }


            /// <summary>
            /// Checks or loads every asset of the card for one stage through DataItem.Load, which
            /// skips fields already filled, so a later stage fills only what is still missing.
            /// </summary>
            public void Load(int iStage, bool useFightFile, Item realWeaponData)
            {
                if (MonoSingleton<Logger>.Instance.debugLoading)
                {
                    UnityEngine.Debug.Log(string.Format("Load card {0} {1}", iStage, this));
                }
                // The fight texture is handled only when the caller asks for it.
                if (useFightFile)
                    Load(iStage, "fightFile", ref this.fightTex, fightFile);

                Load(iStage, "modelFile1", ref this.modelPrefab1, this.modelFile1);
                Load(iStage, "modelFile2", ref this.modelPrefab2, this.modelFile2);
                // Model textures are optional and live under characters_textures, e.g. texture1
                // "hero_a" loads "characters_textures/hero_a".
                if (!Utils.IsBlank(this.texture1))
                    Load(iStage, "texture1", ref this.modelTexture1, CharacterTexture + "/" + this.texture1);
                if (!Utils.IsBlank(this.texture2))
                    Load(iStage, "texture2", ref this.modelTexture2, CharacterTexture + "/" + this.texture2);

                // A fresh nine-slot array on every call: slot 0 takes the fixed skill id 119001,
                // slots 1 to 3 the basic skill and skill1 and skill2, slots 4 to 8 the five
                // passive skills; ids without a row leave their slot null.
                skillRes = new SkillTable.Item[9];
                LoadSkill(iStage, useFightFile, 0, 119001);
                LoadSkill(iStage, useFightFile, 1, this.basicSkill);
                LoadSkill(iStage, useFightFile, 2, this.skill1);
                LoadSkill(iStage, useFightFile, 3, this.skill2);
                LoadSkill(iStage, useFightFile, 4, this.passiveSkill1);
                LoadSkill(iStage, useFightFile, 5, this.passiveSkill2);
                LoadSkill(iStage, useFightFile, 6, this.passiveSkill3);
                LoadSkill(iStage, useFightFile, 7, this.passiveSkill4);
                LoadSkill(iStage, useFightFile, 8, this.passiveSkill5);

                // An explicit weapon overrides weaponCardid; with neither, weaponRes keeps
                // whatever it held before.
                if(realWeaponData != null)
                {
                    this.weaponRes = realWeaponData;
                }else if (this.weaponCardid > 0)
                {
                    this.weaponRes = CardTable.Instance.GetData(this.weaponCardid);
                }

                if (this.weaponRes != null)
                {
                    // A card listed as its own weapon would recurse without end, so this logs an
                    // error and stops.
                    if (this.weaponRes.id == this.id)
                    {
                        Debug.LogError(string.Format("{0}: A weapon has a weapon", this));
                        return;
                    }

                    // Passing null means the weapon's own weapon comes only from its weaponCardid.
                    this.weaponRes.Load(iStage, useFightFile, null);
                }

            }

            /// <summary>
            /// Stores the skill row in its slot and forwards the stage to the skill's own Load; an
            /// unknown id returns before touching the slot.
            /// </summary>
            private void LoadSkill(int iStage, bool useFightFile, int iIndex, int iSkillId)
            {
                SkillTable.Item pItem = SkillTable.Instance.GetData(iSkillId);
                if (pItem == null) return;

                if (MonoSingleton<Logger>.Instance.debugLoading)
                {
                    UnityEngine.Debug.Log(string.Format("LoadSkill {0} {1}", iStage, pItem));
                }
                this.skillRes[iIndex] = pItem;

                pItem.Load(iStage, useFightFile);
            }

            public void LoadChatFile(int iStage, ref Texture pTex)
            {
                // The chat portrait path is the configured Kanban folder plus chatFile, and the
                // result goes to the caller's texture reference.
                string strResName = GameConfigDefined.PathConfig.FindValue("Kanban") + "/" + this.chatFile;
                Load(iStage, "chatFile", ref pTex, strResName);
            }

            public void LoadSmallFile(int iStage, ref Texture pTex)
            {
                // Prefixes smallFile with GameConfigDefined.IconDir, while GetSmallIconFileName
                // uses Textures/Icons/.
                string strResName = GameConfigDefined.IconDir + smallFile;
                Load(iStage, "smallFile", ref pTex, strResName);
            }


            /// <summary>
            /// Releases textures with Resources.UnloadAsset but only drops the prefab references,
            /// then unloads each stored skill and the weapon card and nulls those fields so the
            /// next Load starts over.
            /// </summary>
            public void Unload()
            {
                if (this.modelTexture1 != null)
                {
                    Resources.UnloadAsset(this.modelTexture1);
                    this.modelTexture1 = null;
                }
                if (this.modelTexture2 != null)
                {
                    Resources.UnloadAsset(this.modelTexture2);
                    this.modelTexture2 = null;
                }
                this.modelPrefab1 = null;
                this.modelPrefab2 = null;
                if (this.fightTex != null)
                {
                    Resources.UnloadAsset(this.fightTex);
                    this.fightTex = null;
                }

                if (this.skillRes != null)
                {
                    for (int i = 0; i < this.skillRes.Length; i++)
                    {
                        SkillTable.Item s = skillRes[i];
                        if (s != null)
                        {
                            s.Unload();
                        }
                    }
                    this.skillRes = null;
                }

                if (this.weaponRes != null)
                {
                    this.weaponRes.Unload();
                    this.weaponRes = null;
                }
            }

            //////////////////////////////////Load资源,结束///////////////////////////////////

        }
    }
}
