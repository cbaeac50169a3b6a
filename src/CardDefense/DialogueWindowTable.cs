/*
 * Loads the dialogue window definitions from Db_Message_frame and offers static helpers that open
 * a UIDialogueWindow by id. Every ShowDialogue overload ends in the int-and-handlers version. That
 * version initialises the table on first use, looks the row up with Find, creates the window,
 * registers the given click handlers as one-shot, attaches the window under the UI root and turns
 * on the scene mask. ShowUsingProps builds on it to report an item-use confirmation as true, false
 * or null. GetFrameType and GetCommand turn the table's integer columns into enums.
 */
using System;
using System.Collections.Generic;

using AlbeRex;
using Renmeto.UnityEngine.Extensions;

namespace CardDefense
{
    /// <summary>
    /// 对话窗口信息表
    /// </summary>
    public class DialogueWindowTable : DataTable<DialogueWindowTable, DialogueWindowTable.Item>
    {
        /// <summary>
        /// 命令枚举
        /// </summary>
        public enum Command
        {
            /// <summary>
            /// Values match the integers stored in the command1 and command2 columns; GetCommand
            /// does the conversion.
            /// </summary>
            None = 0,
            command_buy = 1,
            command_IAPLINK = 2,
            command_sell = 3,
        }
        /// <summary>
        /// 窗口类型枚举
        /// </summary>
        public enum FrameType
        {
            /// <summary>
            /// Values match a row's integer type column; the numbering jumps from 6 to 10.
            /// </summary>
            None = 0,
            Message = 1,    //主题（2个按钮）
            Materials = 2,     //卖出可重铸（只有关闭）
            Icon = 3,    //Icon info 卖出
            Confirm = 4, //(买拉霸的)按键1系统对话框
            ComplexIcon = 5, //图标Icon(1个)+对话框
            ComplexMaterial = 6, //图标(N个)+对话框
            AddFriend = 10, //好友添加功能的
        };
        /// <summary>
        /// 对话窗口ID枚举
        /// </summary>
        public enum Dialogue
        {
            /// <summary>
            /// Each value is a row id in the dialogue table, passed to ShowDialogue as its int; an
            /// id with no row makes ShowDialogue return null.
            /// </summary>
            None = 0,

            /// <summary>买拉霸</summary>
            BuyingTips = 1003,
            /// <summary>卖出随机召唤道具</summary>
            SellTips = 1004,
            /// <summary>进化确认窗口</summary>
            EvoluTips = 1006,
            /// <summary>存入</summary>
            DepositTips = 1007,
            /// <summary>卡片强化</summary>
            StrengthenTips = 1008,
            /// <summary>资源不足</summary>
            ResourceNotEnough = 1009,     //通用窗口
            /// <summary>获得道具</summary>
            GainingItemTips = 1010,
            /// <summary>卡片格位购买</summary>
            IncreaseDeckInterspace = 1011,
            /// <summary>背包格位购买</summary>
            IncreaseMaterialInterspace = 1012,
            /// <summary>通信错误</summary>
            SystemError = 1017,      //打开游戏的时候弹出
            /// <summary>材料不足</summary>
            MaterialTips = 1018,
            /// <summary>角色已经达到当前等级上限无法强化</summary>
            CardLvMaxTips = 1020,
            /// <summary>角色已经达到当前进化等级上限无法进化</summary>
            EvoluMaxTips = 1021,
            /// <summary>角色进化已经达到最大可进化等级无法进化</summary>
            EvoluOnLimit = 1022,
            /// <summary>SP已满</summary>
            EnergyOnLimit = 1027,

            /// <summary>倉庫擴充窗口 - 卡牌</summary>
            Purchase_Card_Warehouse = 1037,
            /// <summary>倉庫擴充窗口 - 道具</summary>
            Purchase_Props_Warehouse = 1038,

            ManufactureTip = 1040,
            InFormationOrLock = 1041,
            ContinueFightByItem = 1042,
            ContinueFightByGem = 1043,
            UsageTips = 1044,//功能指引气泡
            Formation_Not_Enough_Cost_Tip = 1047,
            Combine_Not_Enough_Resource = 1049,
            CharacterEquipNotInLv = 1050,
            CharacterSubNotMatchEquipSub = 1051,
            Evolu_Not_Enough_Level = 1053,
            Evolu_Not_Enough_Material = 1054,
            Formation_Has_Exist_Character = 1055,
            Warehouse_Over_Max = 1058,
            RegisterExistNickname = 1069,

            GainingItemAfterUse = 2001,
            RecoveryAfterUse = 2002,
            GainingFeatureAfterUse = 2003,
            BaseAffectAfterUse = 2004,

            /// <summary> 寶箱: 有鑰匙沒打開 </summary>
            TreasureOnLock = 2005,
            //宝箱: 开宝箱时物品确认
            TreasureOpen = 2007,
            /// <summary>
            /// 第一次登陆游戏
            /// </summary>
            FirstLogin = 7002,
            /// <summary> 引導玩家綁回 openId </summary>
            BindOpenId = 7004,
            BindOpenIdResult = 7005,
            Maintain = 7006,
            VerNotMatch = 7007,
            NotFoundAccount = 7008,
        };

        /// <summary>
        /// type, command1 and command2 stay raw integers here; callers map them with GetFrameType
        /// and GetCommand.
        /// </summary>
        public class Item : DataItem
        {
            /// <summary>
            /// 窗口标题
            /// </summary>
            public string title;
            /// <summary>
            /// 窗口信息
            /// </summary>
            public string message;
            /// <summary>
            /// 窗口类型 参照FrameType
            /// </summary>
            public int type;
            /// <summary>
            /// 窗口子类型
            /// </summary>
            public int subType;
            /// <summary>
            /// 窗口内容图
            /// </summary>
            public string picture;
            /// <summary>
            /// 窗口内容图的序号
            /// 通缉:复活的角色的索引
            /// </summary>
            public int indexPicture;
            /// <summary>
            /// 命令1
            /// </summary>
            public int command1;
            /// <summary>
            /// 命令2
            /// </summary>
            public int command2;
        }

        public DialogueWindowTable()
        {
            // The table is loaded as soon as an instance is constructed, which both Init and
            // CompilerHints do.
            Load("Db_Message_frame");
        }
        /// <summary>
        /// 默认消息触发器
        /// </summary>
        public static readonly Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> DefaultTriggerDic =
        new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>()
        {
            {UIDialogueWindow.EventUsage.Self,   (UIDialogueWindow __self) => { __self.Close(); } },
            {UIDialogueWindow.EventUsage.Cancel, (UIDialogueWindow __self) => { __self.Close(); } },
            {UIDialogueWindow.EventUsage.Confirm, (UIDialogueWindow __self) => { __self.Close(); } },
        };
        public static void CompilerHints()
        {
            // Builds and loads a separate table rather than reusing Instance.
            CompilerHints(new DialogueWindowTable().mDict.GetEnumerator());
        }

        /// <summary> 單純查詢物件 </summary>
        public Item Find(int id)
        {
            // Checking Contains first means a missing or non-positive id returns null without
            // GetData logging an error.
            if (Contains(id))
                return GetData(id);
            else
                return null;
        }

        #region 具備觸發對話窗口方法 static

        /// <summary>
        /// 執行對話窗口
        /// </summary>
        public static UIDialogueWindow ShowDialogue(Dialogue dialogue)
        {
            // The enum overloads only cast the enum to its row id.
            return ShowDialogue((int)dialogue);
        }

        /// <summary>
        /// 執行對話窗口
        /// </summary>
        public static UIDialogueWindow ShowDialogue(Dialogue dialogue, Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> onClickDic)
        {
            return ShowDialogue((int)dialogue, onClickDic);
        }
        /// <summary>
        /// 执行对话窗口
        /// </summary>
        public static UIDialogueWindow ShowDialogue(int id)
        {
            // No click handlers are registered in this case.
            return ShowDialogue(id, null);
        }
        /// <summary>
        /// 执行对话窗口
        /// </summary>
        public static UIDialogueWindow ShowDialogue(int id, Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> onClickDic)
        {
            #region 确保表已初始化

            // The first call anywhere loads the table, so callers need not run Init beforehand.
            if (!DialogueWindowTable.IsAwake)
                DialogueWindowTable.Init();

            #endregion

            // When there is no row, no window is created and the caller gets null.
            var data = DialogueWindowTable.Instance.Find(id);
            if (data != null)
            {
                var uiRoot = Utils.GetUIRoot();

                //實例化UI對話框
                var dWindow = UIDialogueWindow.Create(data);

                // Null delegates are skipped, and each handler for which AddEventClick returns a
                // delegate is flagged oneShot.
                if (onClickDic != null)
                {
                    foreach (var item in onClickDic)
                    {
                        if (item.Value != null)
                        {
                            var eventDelegate = dWindow.AddEventClick(item.Key, item.Value);
                            if (eventDelegate != null)
                                eventDelegate.oneShot = true;
                        }
                    }
                }

                //初始化UIRoot
                if (uiRoot != null && dWindow != null)
                {
                    dWindow.transform.AppendTo(uiRoot.transform);
                }

                // The mask is enabled whether or not the window was reparented.
                dWindow.UseMaskScene = true;

                return dWindow;
            }

            return null;
        }

        #endregion


        /// <summary>
        /// 顯示道具使用對話框
        /// </summary>
        /// <param name="onFilter">額外處裡UI顯示方法, 會回一個提示枚舉</param>
        /// <param name="onClose">物品使用是否確認</param>
        public static UIDialogueWindow ShowUsingProps(ItemTable.Item itemData, Action<Dialogue, UIDialogueWindow> onFilter, Action<bool?> onClose)
        {
            if (itemData != null)
            {
                // The item's hint field holds the dialogue id; zero or below means the item has no
                // dialogue, and onClose is never called.
                if (itemData.hint <= 0)
                    return null;
                // Each handler reports the outcome to onClose and then closes the window: Self
                // gives null, Cancel gives false and Confirm gives true.
                var result = DialogueWindowTable.ShowDialogue(itemData.hint, new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>()
                {
                    {UIDialogueWindow.EventUsage.Self, (UIDialogueWindow self) => {
                       if(onClose != null) onClose(null);
                       self.Close();
                    }},
                    {UIDialogueWindow.EventUsage.Cancel, (UIDialogueWindow self) => {
                        if(onClose != null) onClose(false);
                       self.Close();
                    }},
                    {UIDialogueWindow.EventUsage.Confirm, (UIDialogueWindow self) => {
                        if(onClose != null) onClose(true);
                       self.Close();
                    }},
                });

                // onFilter runs only when the window was created; it receives the hint as a
                // Dialogue value and the window, for extra UI setup.
                if (result != null)
                {
                    //額外處理 - 使用額外方式提示
                    if (onFilter != null)
                        onFilter(itemData.hint.GetEnumValue<DialogueWindowTable.Dialogue>(), result);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 轉換內容框類型
        /// </summary>
        /// <param name="frameTypeId">DB設定內容框類型的id</param>
        public static FrameType GetFrameType(int frameTypeId)
        {
            FrameType frameType;
            // If the integer cannot be converted, None is returned instead of an error.
            return (frameTypeId.TryGetEnumValue<FrameType>(out frameType)) ? frameType : FrameType.None;
        }

        /// <summary>
        /// 輸入command的enumId 返回對應的消息內容
        /// </summary>
        public static Command GetCommand(int commandEnumId)
        {
            Command command;
            // Same fallback as GetFrameType: an unconvertible id gives Command.None.
            return (commandEnumId.TryGetEnumValue<Command>(out command)) ? command : Command.None;
        }
    }
}
