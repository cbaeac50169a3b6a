using ProtoBuf;
namespace CardDefense
{

    /// <summary>
    /// 小宠物
    /// </summary>
    [ProtoChildMember(128)]
    [ProtoContract]
    public class PetProto : DataProto
    {

        /// <summary>
        /// Named colours start at 1; 0 is None, the unset colour.
        /// </summary>
        public enum PetColor
        {
            Red = 1,
            Black = 2,
            Green = 3,
            Blue = 4,
            White= 5,
            // The serializer's names (Yellow and Purple are its Black and White; the upper-case ones
            // by their wire numbers); None is the unset colour it leaves off.
            None = 0,
            Yellow = Black,
            Purple = White,
            WHITE = Red,
            GREEN = Black,
            BLUE = Green,
            PURPLE = Blue,
            YELLOW = White
        }

        /// <summary>
        /// 宠物类型
        /// </summary>
        public enum PetType
        {
            /// <summary>
            /// ======种子
            /// </summary>
            Seed = 0,
            /// <summary>
            /// ======小体形
            /// </summary>
            Young = 1,
            /// <summary>
            /// =====大体形
            /// </summary>
            Big = 2,
            /// <summary>
            /// 成熟
            /// </summary>
            Ripe = 3,
            /// <summary>
            /// ======死亡
            /// </summary>
            Dead = 4,
            // The serializer's names (by wire number) and the game's names for the same stages.
            Blue = Seed,
            White = Young,
            Purple = Big,
            Black = Ripe,
            Gold = Dead,
            REMAKE_TYPE_10 = Seed,
            ATTACK_CARD = Young,
            LIFE_CARD = Big,
            COST_CARD = Ripe,
            KEY_CARD = Dead,
            Immature = Seed,
            Baby = Young,
            Construct = Young,
            Adult = Big,
            Harvest = Ripe,
            Dying = Dead,
            Passive = Dead
        }
       

        /// <summary>
        /// Enum fields serialize as their integer values, so the existing numbers must not change.
        /// </summary>
        [ProtoMember(1)]
        public int petId;
        /// <summary>
        /// 宠物成熟时间
        /// </summary>
        [ProtoMember(2)]
        public long createTimeTicks;
        /// <summary>
        /// 宠物长大时间
        /// </summary>
        [ProtoMember(3)]
        public long bigTimeTicks;
        /// <summary>
        /// 当前快乐值
        /// </summary>
        [ProtoMember(4)]
        public float happinessCurrent;
        /// <summary>
        /// 成熟值
        /// </summary>
        [ProtoMember(5)]
        public float matureValue;
        /// <summary>
        /// 喂食cd时间
        /// </summary>
        [ProtoMember(6)]
        public long CdFoodTime;
        /// <summary>
        /// 领取成长奖励cd时间
        /// </summary>
        [ProtoMember(7)]
        public long CdMatureTime;
        /// <summary>
        /// 宠物颜色
        /// </summary>
        [ProtoMember(8)]
        public PetColor petColor;
        /// <summary>
        /// 宠物类型
        /// </summary>
        [ProtoMember(9)]
        public PetType petType;
        /// <summary>
        /// 刺绣Id
        /// </summary>
        [ProtoMember(10)]
        public int ItemId;
        /// <summary>
        /// 背景Id
        /// </summary>
        [ProtoMember(11)]
        public int backgroundItem;
        /// <summary>
        /// 容器Id
        /// </summary>
        [ProtoMember(12)]
        public int containerItem;
    }

}
