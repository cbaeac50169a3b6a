/*
 * Runs a slide-out menu: a trigger button plays a tween that opens or closes the menu panel, and
 * the button sprite switches between its open and closed images. The state can change two ways:
 * code sets the open property, or a user click finishes the tween and its callback fires. The
 * three flags stop these two paths from toggling each other. Start must run first so the finish
 * callback is registered. Update applies code-driven changes on the next frame.
 */
using UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

[Renmeto.UnityEngine.Prefab("Game/Player/MainMenu")]
public class MainMenu : Renmeto.UnityEngine.AMonoSingleton<MainMenu>
{
    public const string BACKGROUND = "ui_menu_dum_box";
    public const string RESOURCE_DECORATION_ATLAS = "Atlases/MenuAtlas";
    public const string BUTTON_OPEN_STATUS = "ui_menu_aw_01";
    public const string BUTTON_CLOSE_STATUS = "ui_menu_aw_00";

    #region State

    private bool _open;
    private bool _refreshOnce;
    /// <summary>
    /// True means the next tween-finish callback follows a user click and should toggle _open. The
    /// open setter clears it so a tween started by code does not flip the state back.
    /// </summary>
    private bool _dischargeEventTrigger = true;

    public bool open
    {
        get { return _open; }
        // A real change queues exactly one refresh for Update and suppresses the next EventTrigger
        // toggle. Assigning the current value again only rewrites the field.
        set
        {
            if (_open != value)
            {
                _refreshOnce = true;

                _dischargeEventTrigger = false;
            }

            _open = value;
        }
    }

    #endregion

    #region CachingFields

    /// <summary>
    /// None of these properties cache: each access runs a new Find or GetComponent, and
    /// decorationAtlas calls Resources.Load every time.
    /// </summary>
    private UIPlayTween triggerTween
    {
        get { return trigger.GetComponent<UIPlayTween>(); }
    }

    private UISprite triggerSprite
    {
        get { return trigger.GetComponent<UISprite>(); }
    }

    private Transform trigger
    {
        get { return transform.Find("Anchor/Menu/triggerPanel/triggerBtn"); }
    }

    private TweenPosition tween
    {
        get { return transform.FindChildComponent<TweenPosition>("Anchor/Menu"); }
    }

    private UIAtlas decorationAtlas
    {
        get { return Resources.Load<UIAtlas>(RESOURCE_DECORATION_ATLAS); }
    }

    #endregion

    void Start()
    {
        // Sprites are filled in only when the prefab left the atlas empty, so an atlas already
        // assigned in the prefab is kept.
        Transform backGround = transform.Find("Anchor/Menu/Background");
        if (backGround != null)
        {
            UISprite sBackGround = backGround.GetComponent<UISprite>();
            if (sBackGround.atlas == null)
            {
                sBackGround.atlas = decorationAtlas;
                sBackGround.spriteName = BACKGROUND;
            }
        }

        if (triggerSprite.atlas == null)
        {
            triggerSprite.atlas = decorationAtlas;
            triggerSprite.spriteName = BUTTON_CLOSE_STATUS;
        }

        // Hooks EventTrigger to the end of the trigger tween. Without it, user clicks would move
        // the menu but never update _open or the button sprite.
        triggerTween.AddEventFinish(EventTrigger, false);
    }

    void Update()
    {
        if (_refreshOnce)
        {
            Debug.Log(string.Format("{0}::Update - open:{1}", this.ToString(), _open));

            // Plays forward when opening and in reverse when closing, then swaps the sprite to
            // match.
            triggerTween.Play(_open);

            triggerSprite.Display(_open ? BUTTON_OPEN_STATUS : BUTTON_CLOSE_STATUS, true);

            _refreshOnce = false;
        }
    }

    private void EventTrigger()
    {
        // After a setter change the flag is false, so this call only re-arms it. After a user
        // click it toggles _open: an open menu becomes closed and its scroll view snaps back to
        // the start.
        if (_dischargeEventTrigger)
        {
            Debug.Log(string.Format("{0}::EventTrigger", this.ToString()));

            if (_open)
            {
                _open = false;
                ResetMenuPosition();
            }
            else
            {
                _open = true;
            }

            triggerSprite.Display(_open ? BUTTON_OPEN_STATUS : BUTTON_CLOSE_STATUS, true);
        }

        // Re-armed on every call, so only the single callback that follows a setter change is
        // skipped.
        _dischargeEventTrigger = true;
    }

    public void ResetMenuPosition()
    {
        UIScrollView scrollView = transform.Find("Anchor/Menu/Scroll View").GetComponent<UIScrollView>();
        scrollView.ResetPosition();
    }

    public void LockMenuPosition()
    {
        UIScrollView scrollView = transform.Find("Anchor/Menu/Scroll View").GetComponent<UIScrollView>();
        // Disabling every UIDragScrollView under the scroll view stops drag input from moving the
        // list. UnLockMenuPosition turns the same components back on.
        UIDragScrollView[] uiDragScrollViews = scrollView.GetComponentsInChildren<UIDragScrollView>();
        foreach (UIDragScrollView uiDragScroll in uiDragScrollViews)
        {
            uiDragScroll.enabled = false;
        }
    }

    public void UnLockMenuPosition()
    {
        UIScrollView scrollView = transform.Find("Anchor/Menu/Scroll View").GetComponent<UIScrollView>();
        UIDragScrollView[] uiDragScrollViews = scrollView.GetComponentsInChildren<UIDragScrollView>();
        foreach (UIDragScrollView uiDragScroll in uiDragScrollViews)
        {
            uiDragScroll.enabled = true;
        }
    }
}
