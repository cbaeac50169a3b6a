/*
 * Shows one mail row and drives reading and claiming that mail. Setting ItemData fills the read
 * icon, attachment icon, title and date, and clears the selection highlight. Pressing toggles the
 * highlight. Clicking first refuses card or item mails while the matching warehouse is over its
 * limit; then, for an unread mail, it asks the server to mark the mail read through a
 * MailListItemSQLService on the same object. The mail's dialogue opens next, and its confirm
 * button sends the claim request. A successful claim updates the mail count on MailPanel, disables
 * this row and adds any returned resource to the player data.
 */
using UnityEngine;

using System;

using AlbeRex.Extensions;

using Renmeto.UnityEngine;

using CardDefense;

namespace CardDefense
{
    /// <summary>
    /// 单个邮件条目脚本
    /// </summary>
    public class MailListItem : MonoBehaviour
    {
        /// <summary>
        /// Sprite names for the read-state icon; SetHaveReadSprite picks one by the mail's HaveRead
        /// flag.
        /// </summary>
        private const string HaveNotReadSpriteName = "MailReadIcon00";
        private const string HaveReadSpriteName    = "MailReadIcon01";

        private const string CreateDateTimeFormat = "yyyy/MM/dd";

        /// <summary>
        /// 是否已经读取过
        /// </summary>
        public UISprite HaveReadSprite;

        /// <summary>
        /// 选择
        /// </summary>
        public UISprite OnSelectedMailSprite;

        /// <summary>
        /// 内容标题中包含的图标
        /// </summary>
        public UITexture MailIconTexture;

        /// <summary>
        /// 内容标题
        /// </summary>
        public UILabel MailTitleLabel;

        /// <summary>
        /// 发生日期（通常就是邮件生成日期）
        /// </summary>
        public UILabel CreateDateTimeLabel;

        private MailListItemSQLService mListItemSQLService;
        private MailProto.MailItem mItemData;


        void Start()
        {
            // Assigning replaces any earlier onPress and onClick delegates on this object's
            // listener.
            UIEventListener.Get(gameObject).onPress = OnSelectedMail;
            UIEventListener.Get(gameObject).onClick = OnMailClick;
        }

        /// <summary>
        /// Adds the service component on first use and reuses it afterwards, so every request from
        /// this row goes through one instance.
        /// </summary>
        private MailListItemSQLService ListItemSQLService
        {
            get
            {
                if (mListItemSQLService == null)
                {
                    mListItemSQLService = gameObject.AddComponent<MailListItemSQLService>();
                }
                return mListItemSQLService;
            }
        }

        /// <summary>
        /// Each Set method returns early when its widget is not assigned, so a row prefab may leave
        /// any of them out.
        /// </summary>
        void SetHaveReadSprite(bool haveRead)
        {
            if (HaveReadSprite == null)
            {
                return;
            }
            if (haveRead)
            {
                HaveReadSprite.spriteName = HaveReadSpriteName;
            }
            else
            {
                HaveReadSprite.spriteName = HaveNotReadSpriteName;
            }
        }

        void SetOnSelectedMailSprite(bool isSelected)
        {
            if (OnSelectedMailSprite == null)
            {
                return;
            }
            OnSelectedMailSprite.gameObject.SetActive(isSelected);
        }

        void SetMailIconTexture(int itemId)
        {
            if (MailIconTexture == null)
            {
                return;
            }
            // An item id with no table entry leaves the texture as it was.
            ItemTable.Item itemInfo = ItemTable.Instance.GetData(itemId);
            if (itemInfo == null)
            {
                return;
            }
            string iconFile = GameConfigDefined.IconDir + itemInfo.smallFile;
            MailIconTexture.AsyncLoad(iconFile, LoadType.FromCache);
        }

        void SetMailTitleLabel(int messageId)
        {
            if (MailTitleLabel == null)
            {
                return;
            }
            DialogueWindowTable.Item dialogueInfo = DialogueWindowTable.Instance.GetData(messageId);
            if (dialogueInfo == null)
            {
                return;
            }
            // The title's symbols are replaced with the mail's OverrideTitle, so ItemData must
            // already be stored when this runs.
            MailTitleLabel.text = dialogueInfo.title.ReplaceTextSymbol(new string[] { ItemData.OverrideTitle }).ChangeKeywordToColor();
        }

        void SetCreateDateTimeLabel(long unixTime)
        {
            if (CreateDateTimeLabel == null)
            {
                return;
            }
            // The mail stores milliseconds since the Unix epoch; the converted date is shown in
            // yyyy/MM/dd form.
            CreateDateTimeLabel.text = unixTime.ToDateTimeFromEpochMilliSecond().ToString(CreateDateTimeFormat);
        }

        /// <summary>
        /// Gets or sets the item data.
        /// </summary>
        /// <value>The item data.</value>
        public MailProto.MailItem ItemData
        {
            get
            {
                return mItemData;
            }
            set
            {
                // Stored before the setters run, because SetMailTitleLabel reads ItemData.
                mItemData = value;

                SetHaveReadSprite(value.HaveRead);
                // A row that is given new data always starts unselected.
                SetOnSelectedMailSprite(false);

                SetMailIconTexture(value.ItemId);
                SetMailTitleLabel(value.MessageId);
                SetCreateDateTimeLabel(value.CreateDateTime);
            }
        }

        void OnSelectedMail(GameObject go, bool isPressed)
        {
            SetOnSelectedMailSprite(isPressed);
        }

        void OnMailClick(GameObject go)
        {
            // 仓库满的时候无法领取对应类型的邮件附件
            if (ItemData.MailType.Equals(MailSQLService.MailType.GetCard.ToString()))
            {
                OwnCardCollection ownCardCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
                if (ownCardCollection.isCardsWarehouseOverLimit)
                {
                    // 仓库达到上限时
                    Messenger.Broadcast<EventArgs>("WareHouseNotEnoughHandler",
                                                   new WarehouseParameter() { option = WarehouseParameter.Option.Card });
                    return;
                }
            }
            if (ItemData.MailType.Equals(MailSQLService.MailType.GetItem.ToString()))
            {
                OwnItemCollection ownCardCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
                if (ownCardCollection.isItemWarehouseOverLimit)
                {
                    // 仓库达到上限时
                    Messenger.Broadcast<EventArgs>("WareHouseNotEnoughHandler", 
                                                   new WarehouseParameter() { option = WarehouseParameter.Option.Props });
                    return;
                }
            }

            // 进行弹框提醒玩家
            if (ItemData.HaveRead)
            {
                OnReadMailFinished(true);
            }
            else
            {
                // 对邮件进行读取
                AMonoSingleton<MailPanel>.Instance.ShowFullScreenLoading();
                // OnReadMailFinished is later called with the server's success flag.
                ListItemSQLService.ReadMail(ItemData.MailId, OnReadMailFinished);
            }
        }

        void OnReadMailFinished(bool readSuccess)
        {
            // On a failed read, the flag and icon stay unread, but the dialogue is still shown.
            if (readSuccess)
            {
                ItemData.HaveRead = true;
                SetHaveReadSprite(ItemData.HaveRead);
            }

            UIDialogueWindow dialogue = DialogueWindowTable.ShowDialogue(ItemData.MessageId);
            // A message id with no dialogue ends here, so the mail cannot be claimed from this
            // click.
            if (dialogue == null)
            {
                return;
            }

            // 按下确认时的点击回调
            UIDialogueWindow.DialogueEventDelegate confirmClickHandler = 
            (self) =>
            {
                self.Close();

                // 此处进行网络请求领取邮件到游戏内
                AMonoSingleton<MailPanel>.Instance.ShowFullScreenLoading();
                ListItemSQLService.AcceptSingleMail(ItemData.MailId, OnAcceptSingleMailFinished);
            };
            // 按下确认
            dialogue.AddEventClick(UIDialogueWindow.EventUsage.Confirm, confirmClickHandler);
            // 按下取消
            dialogue.AddEventClick(UIDialogueWindow.EventUsage.Cancel, (self) => { self.Close(); });
            // 按下对话框本身
            dialogue.AddEventClick(UIDialogueWindow.EventUsage.Self, (self) => { self.Close(); });

            // Title and message symbols are filled from the mail's override texts before any item
            // text is applied.
            dialogue.ReplaceSymbolOfTitleText(new string[] { ItemData.OverrideTitle });
            dialogue.ReplaceSymbolOfMessageText(new string[] { ItemData.OverrideContent });

            ItemTable.Item item = ItemTable.Instance.GetData(ItemData.ItemId);
            // Without an item entry, the dialogue keeps its handlers and texts but shows no item
            // icon or memo.
            if (item == null)
            {
                return;
            }
            dialogue.ReplaceSymbolOfMessageText(new string[] { item.itemMemo });
            dialogue.RenderMaterialIcon(item);

            dialogue.Message2Text = item.itemMemo;
        }

        void OnAcceptSingleMailFinished(MailListItemSQLService.AcceptSingleMailResult result)
        {
            // 领取成功
            if (result.ResultState != ClientResponseProto.Result.Success)
            {
                return;
            }

            // The count comes from the server reply; it is 0 if the reply had no MailCount that
            // could be parsed.
            AMonoSingleton<MailPanel>.Instance.UpdateCurrentMailCount(result.CurrentMailCount);

            // 删除当前下条目
            AMonoSingleton<MailPanel>.Instance.DisableMailListItem(this);

            // 因为是单个领取所以这里没有道具给出才会为null
            if (result.IncrementResource == null)
            {
                return;
            }
            // 将通过网络协议传回来的通过数据集合里的方法添加到原始数据表中
            PlayerCollection pc = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
            pc.AddItem(result.IncrementResource as IPlayerResource);
        }
    }
}
