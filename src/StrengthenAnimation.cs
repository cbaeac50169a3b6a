/*
 * Plays a card strengthening sequence on a panel. Bind stores the main and material card data. The
 * once-update plays a merge "begin" animation, and when it finishes the experience bar is shown.
 * Clicks on the panel either finish the bar early or fire OnLastFinished. When the bar's level
 * animation ends and some material counts as a limit-break material for the main card, an
 * extreme-breakthrough animator child is activated and played. Parts are child objects found by
 * Part enum name and created lazily from factories or the assigned Animator prefabs. Two private
 * flags, begin playing and begin finished, gate the click handler.
 */
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

/// <summary>
/// 強化動畫.
/// 強化時所播放的動畫，包含強化開始過程 和 之後按鍵直接進入的結束過程。
/// 
/// NOTE: 過程中會依情況檢查要進行什麼樣子的表現，所以特別注意本物件需要可正常顯示。
/// </summary>
[Renmeto.UnityEngine.PrefabAttribute("Animations/StrengthenAnimation")]
[UnityEngine.RequireComponent(typeof(BoxCollider))]
public class StrengthenAnimation : BaseGamePanel<StrengthenAnimation>
{
    #region Declaration

    public const string MAIN_NODE_NAME = "ui_merge_card";
    public const string MAIN_DECORATION_NODE_NAME = "ui_merge_card_mg_01";
    public const string MAIN_ELEMENTS_NODE_NAME = "ui_merge_element";
    /// <summary>
    /// Child name under which card icons are looked up or created in _InitMainCard and
    /// _InitElements.
    /// </summary>
    public const string SIMPLE_CARD_NAME = "CardView";

    /// <summary>
    /// Resource path Create loads from; it matches the Prefab attribute path.
    /// </summary>
    public const string RESOURCE_SELF = "Animations/StrengthenAnimation";

    /// <summary>
    /// 動畫對象。
    /// </summary>
    [SerializeField]
    CardDefense.MergeAnimateHelper _BeginAnim;
    /// <summary>
    /// Used to create the LevelUp child when no child of that name exists.
    /// </summary>
    public Animator LevelUpAnimPrefabs;
    /// <summary>
    /// Used to create the ExtremeBreakthrough child when none exists.
    /// </summary>
    public Animator ExtremeBreakthroughPrefabs;

    /// <summary>
    /// 進化過程 開始完畢 觸發動作關連Event。
    /// 在 BeginAnim 播放完畢時觸發事件。
    /// </summary>
    /// <see cref="EventDelegate.Callback"/>
    public EventDelegate.Callback OnForwardBeginAnimFinished;
    /// <summary>
    /// 當「ExpStatus」表現進行中，
    /// 直接跳過「ExpStatus」的表現時觸發事件。
    /// </summary>
    public EventDelegate.Callback OnSkipLevelUpWhenExpStatusRunning;
    /// <summary>
    /// 當強化動畫播放都完成後，觸發事件。
    /// </summary>
    public EventDelegate.Callback OnLastFinished;

    /// <summary>
    /// Set by Bind, cleared by Clear, and handed to BeginAnim when it plays.
    /// </summary>
    CardDefense.CardTable.Item mainCardData;
    CardDefense.CardTable.Item[] materialCardDatas;

    /// <summary>
    /// 「進化開始動畫」完畢時觸發的EventDelegate。
    /// </summary>
    EventDelegate _OnBeginFinishedEventDelegate;
    /// <summary>
    /// 玩家想要跳過「LevelUp」強化動畫時執行的EventDelegate。
    /// </summary>
    EventDelegate _OnSkipLevelUpDelegate;
    /// <summary>
    /// 進化開始動畫播放時
    /// 此時動畫物件存在。
    /// </summary>
    bool _BeginAnimIsPlaying = false;
    /// <summary>
    /// 進化開始動畫已播放完畢。
    /// </summary>
    bool _ForwardBeginAnimIsFinished = false;

    /// <summary>
    /// 主卡片預設尺寸。
    /// </summary>
    public Vector2 MainSize = new Vector2(266f, 360f);
    /// <summary>
    /// 素材卡片預設尺寸。
    /// </summary>
    public Vector2 MaterialSize = new Vector2(188f, 254f);

    #endregion

    /// <summary>
    /// 本動畫的結構部位，名稱即為子物件名稱。
    /// </summary>
    public enum Part
    {
        /// <summary>
        /// Each member's ToString() is the child object name used by AnimItem, so renaming a member
        /// stops existing children from being found.
        /// </summary>
        LevelUp,
        Begin,
        ExpStatus,
        ExtremeBreakthrough,
    }

    #region Property

    /// <summary>
    /// 升級表現控制。
    /// </summary>
    public UISimpleExpStatus ExpStatus
    {
        get
        {
            // On a miss the bar is created, parented and renamed "ExpStatus", so later reads find
            // it. Each read does a fresh Find.
            Part owner = Part.ExpStatus;
            Transform transform = AnimItem(owner);
            if (transform == null)
            {
                transform = UISimpleExpStatus.Create().transform;
                transform.AppendTo(this.transform);

                transform.name = owner.ToString();
            }
            if (transform != null)
            {
                return transform.GetComponent<UISimpleExpStatus>();
            }
            return null;
        }
    }

    /// <summary>
    /// 沒有極限突破，false。
    /// 有極限突破材料時為 true。
    /// </summary>
    public bool hasExtremeBreakthrough
    {
        get
        {
            return extremeBreakthrough > 0;
        }
    }

    /// <summary>
    /// 計算方式：
    /// 叫出來的是 所有素材 是極限突破材料的數量。
    /// 主卡已達極限突破上限時，回傳為零。
    /// </summary>
    public int extremeBreakthrough
    {
        get
        {
            int result = 0;
            // Stays 0 when nothing is bound or the main card is already at its maximum limit
            // break.
            if (mainCardData != null && materialCardDatas != null && !mainCardData.IsMaxLimitBreak)
            {
                for (int i = 0; i < materialCardDatas.Length; i++)
                {
                    CardDefense.CardTable.Item mData = materialCardDatas[i];
                    if (mData == null)
                    {
                        // Counting stops at the first null entry: for [limit material, null, limit
                        // material] the result is 1.
                        break;
                    }
                    if (mData.IsLimitBreakMaterial(mainCardData.GetCardType()))
                    {
                        result++;
                    }
                }
            }
            return result;
        }
    }

    #region Property Play Animation State

    /// <summary>
    /// 開始動畫播放中。
    /// </summary>
    public bool BeginAnimIsPlaying
    {
        get
        {
            return _BeginAnimIsPlaying;
        }
    }
    /// <summary>
    /// 「ExpStatus」表現是否播放中。
    /// </summary>
    public bool ExpStatusIsPlaying
    {
        get
        {
            // Reading this can create the ExpStatus child through its getter.
            return ExpStatus.IsPlaying;
        }
    }

    #endregion

    #region Property Components

    public UIPlayAnimation LevelUpPlayAnimation
    {
        get
        {
            return LevelUpAnim.GetComponent<UIPlayAnimation>();
        }
    }

    public CardDefense.MergeAnimateHelper BeginAnim
    {
        get
        {
            // Created lazily from the merge resource and parented under this panel.
            if (_BeginAnim == null)
            {
                _BeginAnim = CardDefense.MergeAnimateHelper.Create("Animations/ui_merge/ui_merge02");
                if (_BeginAnim != null)
                {
                    _BeginAnim.transform.AppendTo(this.transform);
                }
            }
            return _BeginAnim;
        }
        set
        {
            // Assigning null destroys the current helper's game object before the field is
            // cleared.
            if (value == null && _BeginAnim != null)
            {
                NGUITools.Destroy(_BeginAnim.gameObject);
            }
            _BeginAnim = value;

            if (_BeginAnim != null)
            {
                _BeginAnim.transform.AppendTo(this.transform);
            }
        }
    }

    #endregion

    #endregion

    #region Method - System

    /// <summary>
    /// 綁定Data。
    /// </summary>
    /// <param name="MainCardData">Main card data.</param>
    /// <param name="MaterialCardDataArray">Material card data.</param>
    public void Bind(CardDefense.CardTable.Item MainCardData, CardDefense.CardTable.Item[] MaterialCardDataArray)
    {
        // With either argument null, Bind changes nothing and keeps any previously bound data.
        if (MainCardData == null)
        {
            return;
        }
        if (MaterialCardDataArray == null)
        {
            return;
        }

        this.mainCardData = MainCardData;
        this.materialCardDatas = MaterialCardDataArray;

        // 默认關閉。
        if (ExtremeBreakthroughAnim != null)
        {
            // Reading ExtremeBreakthroughAnim can instantiate it from the prefab; it stays
            // inactive until the experience bar's level finish activates it.
            NGUITools.SetActiveSelf(ExtremeBreakthroughAnim.gameObject, false);
        }
        // Set only after both data fields are stored, because OnOnceUpdate hands them to
        // BeginAnim.
        this.allowUpdateOnce = true;
    }

    #endregion

    #region Method - Override

    public override void Clear()
    {
        mainCardData = null;
        materialCardDatas = null;

        // Clearing both flags makes clicks do nothing until a new begin animation finishes.
        _BeginAnimIsPlaying = false;
        _ForwardBeginAnimIsFinished = false;

        // 如果還在播放，趕快停止!!
        if (this.BeginAnim != null)
        {
            // The BeginAnim getter creates the helper when it is missing, so this check fails only
            // if creation returns null.
            this.BeginAnim.Clear();
        }

        base.Clear();
    }

    #endregion

    #region Method - Static

    public static StrengthenAnimation Create()
    {
        return UnityUtil.Create<StrengthenAnimation>(RESOURCE_SELF);
    }

    #endregion

    #region Method - Child

    protected Transform LevelUpAnim
    {
        get
        {
            // Reuses an existing LevelUp child; otherwise the child is built from
            // LevelUpAnimPrefabs, and it stays null when no prefab is set.
            Part owner = Part.LevelUp;
            Transform transform = AnimItem(owner);
            if (transform == null)
            {
                transform = AnimItem(owner, LevelUpAnimPrefabs);
            }
            if (transform != null)
            {
                // The AddMissingComponent calls make repeated reads idempotent: one
                // UIPlayAnimation that resets on play and drives the child's Animator, plus one
                // UIPanel.
                UIPlayAnimation anim = transform.gameObject.AddMissingComponent<UIPlayAnimation>();
                anim.resetOnPlay = true;
                if (anim.animator == null)
                {
                    anim.animator = transform.GetComponent<Animator>();
                }
                transform.gameObject.AddMissingComponent<UIPanel>();
            }
            return transform;
        }
    }
    protected Transform ExtremeBreakthroughAnim
    {
        get
        {
            // Resolved the same way as LevelUpAnim, from ExtremeBreakthroughPrefabs.
            Part owner = Part.ExtremeBreakthrough;
            Transform transform = AnimItem(owner);
            if (transform == null)
            {
                transform = AnimItem(owner, ExtremeBreakthroughPrefabs);
            }
            if (transform != null)
            {
                UIPlayAnimation anim = transform.gameObject.AddMissingComponent<UIPlayAnimation>();
                anim.resetOnPlay = true;
                if (anim.animator == null)
                {
                    anim.animator = transform.GetComponent<Animator>();
                }
                transform.gameObject.AddMissingComponent<UIPanel>();
            }
            return transform;
        }
    }

    UIEventTrigger mainEventTrigger
    {
        get
        {
            // Adds the trigger on first access; RealInit registers the click handler on it.
            return gameObject.AddMissingComponent<UIEventTrigger>();
        }
    }

    /// <summary>
    /// 依結構部名稱取得其部位項目。
    /// </summary>
    Transform AnimItem(Part part)
    {
        // A plain name makes Transform.Find search only direct children.
        Transform transform = this.transform.Find(part.ToString());
        return transform;
    }
    /// <summary>
    /// 依結構部名稱 取得動畫項目。
    /// 已有同名項目時先移除，再以所提供的動畫建立子物件並以部位名稱命名後傳回。
    /// 沒有提供動畫時傳回 null。
    /// </summary>
    Transform AnimItem(Part part, Animator anim)
    {
        Transform transform = AnimItem(part);
        if (transform != null)
        {
            // Any same-named child is destroyed first; both callers reach this only after the
            // lookup missed.
            transform.gameObject.Destroy();
        }
        if (anim != null)
        {
            Transform target = this.transform.AddChild(anim.transform);
            // Renamed so that AnimItem(part) finds it next time.
            target.name = part.ToString();
            return target;
        }
        return null;
    }

    #endregion

    #region Method - Logic

    /// <summary>
    /// 「進化開始動畫」完畢時調用
    /// </summary>
    void _EventWhenBeginIsFinished()
    {
        // 加入Collider體作為被點按事件查找
        gameObject.AddMissingComponent<BoxCollider>().enabled = true;
        
        // The bar was hidden when the begin animation started.
        ExpStatus.gameObject.Show();
        // 進化表現 播放完畢事件
        if (OnForwardBeginAnimFinished != null)
        {
            OnForwardBeginAnimFinished();
        }

        // 動畫 播放結束
        _BeginAnimIsPlaying = false;
        // Clicks are ignored until this is true, so they cannot skip ahead of the begin animation.
        _ForwardBeginAnimIsFinished = true;
    }

    /// <summary>
    /// 想要跳過「強化開始動畫」時執行。
    /// </summary>
    void _EventSkipLevelUpAnim()
    {
        // 如果已經播放「開始動畫」後
        if (_ForwardBeginAnimIsFinished)
        {
            // 如果經驗值條正在播放時
            if (ExpStatusIsPlaying)
            {
                // 經驗值條正在播放時，直接跳過。
                if (OnSkipLevelUpWhenExpStatusRunning != null)
                {
                    OnSkipLevelUpWhenExpStatusRunning();
                }

                // Runs after the skip callback, so the handler sees the bar still playing.
                ExpStatus.Finish();
            }
            else
            {
                // 此時播放的動畫結束了，執行OnLastFinished。
                if (OnLastFinished != null)
                {
                    // The flag is cleared only when a handler exists; without one, the flag stays
                    // true and later clicks keep reaching this branch.
                    OnLastFinished();
                    _ForwardBeginAnimIsFinished = false;
                }
            }
        }
    }

    /// <summary>
    /// 在主卡物件下建立並初始化卡片圖示。
    /// </summary>
    bool _InitMainCard(GameObject mainCard)
    {
        // 如果物件存在的話。
        if (mainCard != null)
        {
            //	拿掉UI模型的 UISprite 物件
            mainCard.ClearComponent<UISprite>(false);

            // Removes the model's UISprite, then reuses or adds a UICardIcon child named CardView
            // and validates and clears it. It returns false only for a null object.
            UICardIcon _icon = null;
            // 生成〈UI卡片元件〉
            _icon = mainCard.transform.FindChildComponent<UICardIcon>(StrengthenAnimation.SIMPLE_CARD_NAME);
            if (_icon == null)
            {
                _icon = mainCard.AddNewChild<UICardIcon>(StrengthenAnimation.SIMPLE_CARD_NAME, false);
            }
            _icon.CheckInitValid();
            _icon.Clear();

            // 成功初始化
            return true;
        }
        return false;
    }
    /// <summary>
    /// 在素材物件的每個子物件下建立並初始化卡片圖示。
    /// </summary>
    bool _InitElements(GameObject elements)
    {
        // 如果物件存在的話。
        if (elements != null)
        {
            // Every direct child gets a cleared UICardIcon; the count does not stop at five.
            UICardIcon _uiSimpleCard = null;

            // 設計上，素材(材料卡)卡片最多顯示排列為五。
            short _maxMaterialCount = 5;
            short _currMakeCount = 0;
            elements.ForEachChild(
                (GameObject _child) =>
                {
                    //	拿掉UI模型的 UISprite 物件
                    _child.ClearComponent<UISprite>(false);

                    // 生成〈UI卡片元件〉
                    _uiSimpleCard = _child.transform.FindChildComponent<UICardIcon>(StrengthenAnimation.SIMPLE_CARD_NAME);
                    if (_uiSimpleCard == null)
                    {
                        _uiSimpleCard = _child.AddNewChild<UICardIcon>(StrengthenAnimation.SIMPLE_CARD_NAME, false);
                    }
                    _uiSimpleCard.CheckInitValid();
                    _uiSimpleCard.Clear();

                    _currMakeCount++;
                });

            // True only when at least five children were processed: with three children all three
            // get icons but the result is false.
            if (_currMakeCount >= _maxMaterialCount)
            {
                // 成功初始化
                return true;
            }
        }
        return false;
    }

    #region Overrides by Unity

    void Awake()
    {
        // allowUpdateOnce starts false, so nothing plays before Bind sets it true.
        SkipCoroutineInit = true;
        this.allowUpdateOnce = false;
        NGUIUtil.MakePrettyColliderSize(this.gameObject);
    }

    #endregion

    #region Overrides of global BaseGamePanel

    protected override void OnOnceUpdate()
    {
        if (BeginAnim != null)
        {
            // Keeps the begin animation drawn above this panel: panel depth 10 and helper depth 5
            // gives 11, while a helper depth of 12 is left unchanged.
            if (panel.depth >= BeginAnim.gameObject.AddMissingComponent<UIPanel>().depth)
            {
                BeginAnim.gameObject.AddMissingComponent<UIPanel>().depth = panel.depth + 1;
            }
            // Prevents restarting a begin animation that is still playing.
            if (!_BeginAnimIsPlaying)
            {
                ExpStatus.gameObject.Hide();

                BeginAnim.target = mainCardData;
                BeginAnim.materials = materialCardDatas;
                // A non-positive wait time falls back to 6 seconds.
                if (BeginAnim.WaitTimeToFinish <= 0.0f)
                {
                    BeginAnim.WaitTimeToFinish = 6f;
                }
                BeginAnim.Play();
                _BeginAnimIsPlaying = true;
            }
        }

        if (ExtremeBreakthroughAnim != null)
        {
        }

        // Cleared so that clicks during the new begin animation are ignored.
        _ForwardBeginAnimIsFinished = false;
    }

    protected override void RealInit()
    {
        // 點擊時觸發跳過事件(玩家手動動作)
        if (_OnSkipLevelUpDelegate == null)
        {
            // Created once and reused across RealInit calls.
            _OnSkipLevelUpDelegate = new EventDelegate(_EventSkipLevelUpAnim);
        }
        mainEventTrigger.Add(EventTriggerBehavior.Click, _OnSkipLevelUpDelegate);

        if (BeginAnim != null)
        {
            // The finish handler shows the bar, enables the collider and sets the finished flag.
            BeginAnim.AddEventFinish(_EventWhenBeginIsFinished);
        }

        ExpStatus.gameObject.Hide();
        // 升級經驗值完畢表現，設計上，底下物件為「Prefabs:UISimpleExpStatus」.
        ExpStatus.onLevelFinish = () =>
        {
            // 判斷是否有極限突破材料，並執行
            if (hasExtremeBreakthrough)
            {
                // Reading the property can instantiate the child; Bind deactivated it, so it is
                // activated before Play.
                UIPlayAnimation extremeBreakthroughAnim = ExtremeBreakthroughAnim.GetComponent<UIPlayAnimation>();
                NGUITools.SetActiveSelf(extremeBreakthroughAnim.gameObject, true);
                extremeBreakthroughAnim.Play(true);
            }
        };
    }

    #endregion

    #endregion
}
