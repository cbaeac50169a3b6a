/*
 * Builds dialogue windows from prefabs named after a frame type and a two-digit style number. Each
 * one is created either from a table row or directly, and raised to the top of the UI. Bind fills
 * the title, message and icon from a row. The text setters pass values through Utils.FixOffLine
 * and Utils.ChangeKeywordToColor before writing labels found by child name. The AddEventClick
 * overloads funnel into one that wires a delegate to the confirm button, the cancel button or the
 * window's own trigger. Start applies the sound-effect volume to the button sounds.
 */
using AlbeRex;
using System;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

/// <summary>
/// Describe 通用對話視窗
/// </summary>
[AddComponentMenu("CardDefense/Window/UI Dialogue Window %&d")]
public class UIDialogueWindow : UIWindow 
{
    #region - Const Fields -
    public const string DEFAULT_ATLAS = "DialogueAtlas";
    public const string RESOURCE_PREFABS_SECONDARY_NAME = "DialogueWindow";

    /// <summary>
    /// Callback that receives the dialogue itself. AddEventClick wraps it into a parameterless
    /// callback.
    /// </summary>
    public delegate void DialogueEventDelegate(UIDialogueWindow dialogue);

    /// <summary>
    /// 使用定義的事件種類
    /// </summary>
    public enum EventUsage
    {
        /// <summary>
        /// 確認事件
        /// </summary>
        Confirm,

        /// <summary>
        /// 取消事件
        /// </summary>
        Cancel,

        /// <summary>
        /// 視窗本身進行事件定義
        /// </summary>
        Self
    }
    #endregion // class Const

    #region - Static Methods -
    /// <summary>
    /// The style is clamped to 0..99 so two padded digits always suffice. For example, Message with
    /// style 7 gives "MessageDialogueWindow07". Style 150 becomes 99, and style -3 becomes 00.
    /// </summary>
    public static string GetResrouceNamed(DialogueWindowTable.FrameType DialogueType, int DialogueStyle)
    {
        // 視窗風格編號修正
        if (DialogueStyle < 0) DialogueStyle = 0;
        if (DialogueStyle >= 100) DialogueStyle = 99;

        // 組裝資源檔名
        return DialogueType.ToString() + RESOURCE_PREFABS_SECONDARY_NAME + DialogueStyle.ToString().PadLeft(2, '0');
    }
    #endregion // class Static Wrapper Usage

    #region - Methods -
    /// <summary>
    /// Applies the same 0..99 clamp to the serialized style, keeping PrefabsName consistent with
    /// GetResrouceNamed.
    /// </summary>
    public void CheckAndFixDialogueStyleValue()
    {
        // 視窗風格編號修正
        if (_DialogueStyle < 0) _DialogueStyle = 0;
        if (_DialogueStyle >= 100) _DialogueStyle = 99;
    }

    public bool IsDialogueDataConform(DialogueWindowTable.Item DialogueData)
    {
        bool result = false;
        if (DialogueData != null)
        {
            // Conforms only when the row's type maps to this frame type and its subType equals
            // this style. A null row never conforms.
            result = _DialogueType == DialogueWindowTable.GetFrameType(DialogueData.type) && _DialogueStyle == DialogueData.subType;
        }
        return result;
    }

    public override void Clear()
    {
        // Resets the three text labels through their setters. The base Clear is not called here.
        MessageText = null;
        Message2Text = null;
        TitleText = null;
    }

    /// <summary>
    /// 設置任何事件將會關閉 Dialogue
    /// </summary>
    public void SetAnyEventWillCloseIt()
    {
        // Adds a Close handler for each EventUsage value: Confirm, Cancel and Self. A usage whose
        // button is missing simply gets no handler.
        var eventUsages = EnumUtils.GetEnumValues<EventUsage>();
        foreach (var e in eventUsages)
        {
            this.AddEventClick(e, w => w.Close());
        }
    }

    public static UIDialogueWindow Create(DialogueWindowTable.Item dialogueItem)
    {
        if (dialogueItem != null)
        {
            // Resolves the prefab from the row's type and subType, then binds the row. A null row
            // or failed creation returns null.
            var ui = Create(DialogueWindowTable.GetFrameType(dialogueItem.type), dialogueItem.subType);
            if(ui != null)
            {
                ui.Bind(dialogueItem);
            }
            return ui;
        }
        return null;
    }

    public static UIDialogueWindow Create(DialogueWindowTable.FrameType DialogueType, int DialogueStyle)
    {
        // For example, the "DialoguePrefab" configuration value, then "/", then
        // "MessageDialogueWindow01".
        string renderFileName =  GetResrouceNamed(DialogueType, DialogueStyle);

        // 產生資源路徑
        string nameTarget = GameConfigDefined.PathConfig.FindValue("DialoguePrefab") + "/" + renderFileName;
        var uiWindow = UnityUtil.Create<UIDialogueWindow>(nameTarget);

        // 移動至 UI 最上層
        if (uiWindow != null)
        {
            // Raised above other UI only when the prefab loaded.
            NGUIUtil.ForceUIOnTop(uiWindow.gameObject);
        }
        return uiWindow;
    }

    protected void UpdatePlaySound(UIPlaySound playSound)
    {
        if (playSound != null)
        {
            // Copies the global sound-effect volume onto the button's sound player. A null player
            // is ignored.
            playSound.volume = Audio.SoundEffectVolume;
        }
    }

    public EventDelegate AddEventClick(EventUsage e, DialogueEventDelegate eDelegate)
    {
        // The lambda captures this window, so eDelegate always receives the dialogue it was added
        // to.
        return AddEventClick(e, () => eDelegate(this));
    }

    public EventDelegate AddEventClick(EventUsage e, EventDelegate.Callback action)
    {
        if (action != null)
        {
            // Returns the created EventDelegate only when attaching succeeded, so callers can keep
            // it for later removal. Otherwise it returns null.
            EventDelegate callback = new EventDelegate(action);
            if (AddEventClick(e, callback))
            {
                return callback;
            }
        }
        return null;
    }

    public bool AddEventClick(EventUsage e, EventDelegate eDelegate)
    {
        bool success = false;
        if(eDelegate != null)
        {
            UIButton uiButton = null;

            // Cancel and Confirm succeed only when the named button exists. Self always goes
            // through the window's own event trigger. Any other value is logged and fails.
            switch (e)
            {
                case EventUsage.Cancel:
                    uiButton = CancelBtn;
                    if (uiButton != null)
                    {
                        success = uiButton.AddClickEvent(eDelegate);
                    }
                    break;
                case EventUsage.Confirm:
                    uiButton = ConfirmBtn;
                    if (uiButton != null)
                    {
                        success = uiButton.AddClickEvent(eDelegate);
                    }
                    break;
                case EventUsage.Self:
                    success = GetEventTrigger().Add(EventTriggerBehavior.Click, eDelegate);
                    break;
                default:
                    Debug.LogError(string.Format("{0}::AddEventClick - unknow '{1}'", this, e));
                    break;
            }
        }
        return success;
    }

    public UISprite RenderNormalIcon(string fileName, bool makePixelPerfect = true)
    {
        // Returns null when the file name is empty or there is no "materialIcon" child. Otherwise
        // it returns that child's sprite, which may be null.
        if(!string.IsNullOrEmpty(fileName) && this.MaterialIcon != null )
        {
            // 取得圖片元件
            UISprite uiSprite = this.MaterialIcon.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                uiSprite.enabled = true;
                if (uiSprite.atlas == null)
                {
                    // The default dialogue atlas under AtlasDir is loaded only when the sprite has
                    // no atlas.
                    uiSprite.atlas = Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + DEFAULT_ATLAS);
                }

                // 渲染 Sprite
                if (uiSprite.atlas != null && uiSprite.atlas.GetListOfSprites().Contains(fileName))
                {
                    // Used only when the atlas contains this sprite name. Otherwise the sprite is
                    // disabled so no stale image remains.
                    uiSprite.spriteName = fileName;
                    
                    if(makePixelPerfect)
                    {
                        uiSprite.MakePixelPerfect();
                    }
                }
                else
                {
                    uiSprite.enabled = false;
                }
            }
            return uiSprite;
        }
        return null;
    }

    public UICardIcon RenderMaterialIcon(int itemId)
    {
        return RenderMaterialIcon(ItemTable.Find(itemId));
    }

    public UICardIcon RenderMaterialIcon(DataItem data)
    {
        if (data != null && this.MaterialIcon != null)
        {
            var uiSprite = this.MaterialIcon.GetComponent<UISprite>();
            // A card icon is built only when "materialIcon" has no UISprite. Sprite-based icons
            // are left to RenderNormalIcon, and this method returns null for them.
            if (uiSprite == null)
            {
                // 取得圖片元件
                UICardIcon uiCardIcon = NGUITools.AddMissingComponent<UICardIcon>(MaterialIcon);

                // 初始化
                uiCardIcon.CheckInitValid();

                // 關閉數量提示
                uiCardIcon.ActiveComposition(UICardIcon.Composition.Cost, false);

                // 如果是飾品卡就顯示它對應的卡牌，否則都顯示作物或卡牌
                var itemData = data as ItemTable.Item;
                if(itemData != null)
                {
                    // An ItemTable item with a cardType other than 30 shows its related card
                    // instead, when that card exists. Other data is bound as given.
                    if(itemData.cardType != 30)
                    {
                        var cardData = itemData.relateCardData;
                        if (cardData != null)
                        {
                            data = cardData;
                        }
                    }
                }

                // 綁定
                uiCardIcon.Bind(data);

                // 進行圖片更新
                uiCardIcon.RefreshImmediate();

                // 設置 UI 顯示深度
                var uiBackGround = GetBackgroundSprite();
                // Depth sits two above the background sprite, or at 2 when there is no background.
                uiCardIcon.depth = (uiBackGround != null ? uiBackGround.depth : 0) + 2;

                return uiCardIcon;
            }
        }
        return null;
    }

    public void SetPlayerName(string playerName)
    {
        var uiLabel = PlayerNameLabel;
        if (uiLabel == null) return;

        uiLabel.text = playerName;
    }

    public void SetPlayerRank(int rank)
    {
        var uiLabel = RankLabel;
        if (uiLabel == null) return;

        uiLabel.text = rank.ToString();
    }

    public void SetLastLoginTime(long hour, long minute)
    {
        // Hour and minute go to separate labels. Each is skipped when its label is missing.
        SetLastLoginHour(hour);
        SetLastLoginMinute(minute);
    }

    protected void SetLastLoginHour(long hour)
    {
        var uiLabel = LastLoginHourLabel;
        if (uiLabel == null) return;

        uiLabel.text = hour.ToString();
    }

    protected void SetLastLoginMinute(long minute)
    {
        var uiLabel = LastLoginMinuteLabel;
        if (uiLabel == null) return;

        uiLabel.text = minute.ToString();
    }

    /// <summary>
    /// 處理標題文字內容
    /// </summary>
    /// <param name="fields"></param>
    public void ReplaceSymbolOfTitleText(params string[] fields)
    {
        if (TitleLabel != null)
        {
            // Replaces symbols in the label's current text and writes it back through the setter.
            // The offline and keyword-colour processing then runs again on the already processed
            // text.
            TitleText = Utils.ReplaceTextSymbol(TitleText, fields);
        }
    }

    /// <summary>
    /// 處理訊息文字內容
    /// </summary>
    /// <param name="fields"></param>
    public void ReplaceSymbolOfMessageText(params string[] fields)
    {
        if (MessageLabel != null)
        {
            // Same read-replace-write cycle as the title, on the message label.
            MessageText = Utils.ReplaceTextSymbol(MessageText, fields);
        }
    }

    /// <summary>
    /// 處理訊息文字內容
    /// </summary>
    /// <param name="fields"></param>
    public void ReplaceSymbolOfMessage2Text(params string[] fields)
    {
        if (Message2Label != null)
        {
            // Same cycle on the second message label.
            Message2Text = Utils.ReplaceTextSymbol(Message2Text, fields);
        }
    }

    public void Bind(DialogueWindowTable.Item dialogueItem)
    {
        if (dialogueItem != null)
        {
            // Stores the row as Parameter before rendering, so handlers can read it later.
            this.Parameter = dialogueItem;

            // 素材圖示
            switch (dialogueItem.type)
            {
                case 2: // 2 - 強化界面
                case 6: // 6 - 素材購買
                    // indexPicture is looked up in ItemTable. RenderMaterialIcon accepts a null
                    // result, and the memo is written only when the item exists.
                    var itemData = ItemTable.Find(dialogueItem.indexPicture);
                    RenderMaterialIcon(itemData);
                    if (itemData != null)
                    {
                        Message2Text = itemData.itemMemo;
                    }
                    break;

                case 3: //	3 - 技能介紹
                case 5: //	5 - 成功轉生
                    RenderNormalIcon(dialogueItem.picture, false);
                    break;

                default:
                    break;
            }

            // 訊息
            if (dialogueItem.message != "0")
            {
                // A message of "0" leaves the label's current text unchanged.
                this.MessageText = dialogueItem.message;
            }

            // 標題
            if (dialogueItem.title != "0")
            {
                // A title of "0" likewise keeps the existing title.
                this.TitleText = dialogueItem.title;
            }
        }
    }

    public void RenderCost(ItemTable.Item costItem, int amount)
    {
        // The "cost" child is shown only when both it and costItem exist. This method never hides
        // it.
        var uiCostBg = base.transform.Find("cost");
        if (costItem != null && uiCostBg != null)
        {
            NGUITools.SetActive(uiCostBg.gameObject, true);
            var uiTimesLabel = uiCostBg.FindChildComponent<UILabel>("txt");
            if (uiTimesLabel != null)
            {
                uiTimesLabel.text = amount.ToString();
            }

            var uiIconTexture = uiCostBg.FindChildComponent<UITexture>("Texture");
            if (uiIconTexture != null)
            {
                string path = GameConfigDefined.IconDir + costItem.smallFile;
                // The icon is loaded from Resources first, then through FileLoader with the same
                // path when that fails.
                var tex2D = Resources.Load<Texture>(path);
                if (tex2D == null)
                {
                    tex2D = FileLoader.Load<Texture>(path);
                }
                uiIconTexture.Display(tex2D);
            }
        }
    }
    #endregion // class Methods

    #region - Fields -
    /// <summary>
    /// The serialized type and style identify which prefab this window is, as used by PrefabsName
    /// and IsDialogueDataConform.
    /// </summary>
    [SerializeField] DialogueWindowTable.FrameType _DialogueType;
    [SerializeField] int _DialogueStyle = 0;
    #endregion // class Fields

    #region - Fields Properties -
    protected UIButton ConfirmBtn
    {
        // Looked up by child name on every access, with no caching. The same holds for the other
        // button and label accessors below.
        get { return this.GetButton("confirm"); }
    }

    protected UIButton CancelBtn
    {
        get { return this.GetButton("cancel"); }
    }

    protected GameObject MaterialIcon
    {
        get { return this.gameObject.Fetch("materialIcon"); }
    }

    public UIPlaySound ConfirmSound
    {
        get
        {
            if (ConfirmBtn != null)
            {
                return ConfirmBtn.GetComponent<UIPlaySound>();
            }
            return null;
        }
    }

    public UIPlaySound CancelSound
    {
        get
        {
            if (CancelBtn != null)
            {
                return CancelBtn.GetComponent<UIPlaySound>();
            }
            return null;
        }
    }

    protected UILabel MessageLabel
    {
        get { return this.GetLabel("message"); }
    }

    public string MessageText
    {
        get { return MessageLabel != null ? MessageLabel.text : null; }
        set
        {
            if (MessageLabel != null)
            {
                // Text is fixed for offline display, then keywords are coloured. A missing label
                // drops the value silently.
                string result = Utils.FixOffLine(value);
                result = Utils.ChangeKeywordToColor(result);
                MessageLabel.text = result;
            }
        }
    }

    protected UILabel Message2Label
    {
        get { return this.GetLabel("message2"); }
    }

    public string Message2Text
    {
        get { return Message2Label != null ? Message2Label.text : null; }
        set
        {
            if (Message2Label != null)
            {
                string result = Utils.FixOffLine(value);
                result = Utils.ChangeKeywordToColor(result);
                Message2Label.text = result;
            }
        }
    }

    public UILabel TitleLabel
    {
        get { return this.GetLabel("title"); }
    }

    public string TitleText
    {
        get { return TitleLabel != null ? TitleLabel.text : null; }
        set
        {
            if (TitleLabel != null)
            {
                string result = Utils.FixOffLine(value);
                result = Utils.ChangeKeywordToColor(result);
                TitleLabel.text = result;
            }
        }
    }

    public UILabel PlayerNameLabel
    {
        get { return this.GetLabel("PlayerName"); }
    }

    public UILabel RankLabel
    {
        get { return this.GetLabel("Rank"); }
    }

    public UILabel LastLoginHourLabel
    {
        get { return this.GetLabel("HR"); }
    }

    public UILabel LastLoginMinuteLabel
    {
        get { return this.GetLabel("MIN"); }
    }

    public DialogueWindowTable.FrameType DialogueType
    {
        get { return _DialogueType; }
    }
    public int DialogueStyle
    {
        get { return _DialogueStyle; }
    }

    public string PrefabsName
    {
        // Rebuilt from the serialized fields on each access, with the same clamping as
        // GetResrouceNamed.
        get { return GetResrouceNamed(_DialogueType, _DialogueStyle); }
    }
    #endregion // class Fields Properties

    #region - Unity MonoBehaviour -
    protected override void Start()
    {
        // Base start-up runs first, then both button sounds take the current sound-effect volume.
        base.Start();

        UpdatePlaySound(ConfirmSound);
        UpdatePlaySound(CancelSound);
    }
    #endregion // class Unity MonoBehaviour
} // END UIDialogueWindow class
