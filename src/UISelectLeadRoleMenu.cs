/*
 * Builds and drives a leader-selection panel. _Init finds or creates the background, the
 * decoration with its comment label, the item-list container and the confirm button under fixed
 * child names, so children already present in the prefab are reused. _Reposition sizes the
 * background and fills one UISelectRoleItem per entry of BeginLeaderRelateDic, wiring every role
 * icon and role item click to _EventSelectRole. Selecting a role stores SelectLeaderRelate, binds
 * the card into FormalCardView, shows its memo and enables the confirm button that _Init left
 * disabled. Clicking confirm passes the selection to OnConfirmPlayerRole, and Clear drops the data
 * and the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.Extensions;
using CardDefense;

[RequireComponent(typeof(UIPanel))]
public class UISelectLeadRoleMenu : UIBaseComponent
{
    /// <summary>
    /// Member names double as child object names through ToString, and Comment lives under
    /// Decoration as the path "Decoration/Comment".
    /// </summary>
    public enum Part
    {
        Background,
        Decoration,
        FormalCardView,
        SelectItemList,
        BtnColumns,
        Comment,
    }

    /// <summary>
    /// Resource path that Create instantiates the menu from.
    /// </summary>
    public const string RESOURCE_SELF = "Prefabs/SelectLeadRoleMenu";
    /// <summary>
    /// Child name of the confirm button under BtnColumns, used both to find it in ConfirmBtn and to
    /// name it when _Init has to create it.
    /// </summary>
    public const string BTN_CONFIRM = "Btn_01";
    public const string DEFAULT_RESOURCE_BG = "background04";
    public const string DECORATION_SPRITENAME = "ui_start_Select_bg";

    // 選完角色的回呼
    public DelegateConfirmPlayerRole OnConfirmPlayerRole;
    /// <summary>
    /// Receives the chosen leader data together with the menu that raised it.
    /// </summary>
    public delegate void DelegateConfirmPlayerRole(BeginLeaderRelate ConfirmData, UISelectLeadRoleMenu menu);

    /// <summary>
    /// Zero keeps the background at its pixel-perfect size in _Reposition; any other value is
    /// truncated to whole pixels, e.g. (640.7, 480) gives 640 by 480.
    /// </summary>
    public Vector2 BackgroundSize = Vector2.zero;
    public bool UseDefaultAnchorAndPosition = true;

    /// <summary>
    /// Created once and kept, so the Contains check in _Init sees the same instance on a later init
    /// and does not register a second click handler.
    /// </summary>
    private EventDelegate _EventDelegateConfirmPlayerRole;
    private string[] _confirmSpriteNames = new string[]{"ui_start_00","ui_start_00", "ui_start_01"/* 這一個是警戒色！*/, "ui_start_00", };
    
    /// <summary>
    /// Remembers which icon is drawn as selected so its Status can be set back to true when another
    /// role is chosen.
    /// </summary>
    private GameObject _SelectedRoleItem = null;

    /// <summary>
    /// AddMissingComponent returns the existing UIPanel or adds one, so this never yields null.
    /// </summary>
    public UIPanel Panel { get { return gameObject.AddMissingComponent<UIPanel>(); } }
    public Texture DefaultBackgroundTexture
    {
        get
        {
            // Tries Resources first and falls back to FileLoader with the same path; the result is
            // null if neither source has the texture.
            var __path = GameConfigDefined.BgDir + DEFAULT_RESOURCE_BG;
            var __tex = Resources.Load<Texture>(__path);
            if (__tex == null)
            {               
                __tex = (Texture)CardDefense.FileLoader.Load<Texture>(__path);
            }
            return __tex;
        }
    }

    public UITexture Background
    {
        get
        {
            // Every part accessor initializes on demand, so it can be read before anything else
            // has set the menu up.
            if (!_IsInitialized) Init();
            var __child = this[Part.Background];
            if (__child != null)
                return __child.GetComponent<UITexture>();
            return null;
        }
    }
    public GameObject Decoration
    {
        get
        {
            if (!_IsInitialized) Init();
            var __child = transform.Find(Part.Decoration.ToString());
            if (__child != null)
                return __child.gameObject;
            return null;
        }
    }
    public UILabel Comment
    {
        get
        {
            if (!_IsInitialized) Init();
            // The comment label is nested in the decoration, giving the path "Decoration/Comment".
            var __conatinerName = string.Format("{0}/{1}", Part.Decoration.ToString(), Part.Comment.ToString());
            return transform.FindChildComponent<UILabel>(__conatinerName);
        }
    }
    public UICardIcon FormalCardView
    {
        get
        {
            if (!_IsInitialized) Init();
            return transform.FindChildComponent<UICardIcon>(Part.FormalCardView.ToString());
        }
    }
    public GameObject SelectItemList
    {
        get
        {
            if (!_IsInitialized) Init();
            var __child = transform.Find(Part.SelectItemList.ToString());
            if (__child != null)
                return __child.gameObject;
            return null;
        }
    }

    public UIButton ConfirmBtn
    {
        get
        {
            if (!_IsInitialized) Init();
            // Resolves to "BtnColumns/Btn_01" under this menu.
            var __pathName = string.Format("{0}/{1}", Part.BtnColumns.ToString(), BTN_CONFIRM);
            var __child = transform.Find(__pathName);
            if (__child != null)
                return __child.GetComponent<UIButton>();
            return null;
        }
    }
    public UIEventTrigger ConfirmTrigger
    {
        get
        {
            // Adds a UIEventTrigger to the button when it lacks one; returns null only when the
            // button itself cannot be found.
            var __btn = ConfirmBtn;
            if (__btn != null)
            {
                var __result = __btn.GetComponent<UIEventTrigger>();
                if (__result == null)
                    __result =  __btn.gameObject.AddComponent<UIEventTrigger>();
                return __result;
            }
            return null;
        }
    }

    public GameObject BtnGridColumns
    {
        get
        {
            if (!_IsInitialized) Init();
            var __child = transform.Find(Part.BtnColumns.ToString());
            if (__child != null)
                return __child.gameObject;
            return null;
        }
    }

    public List<UISelectRoleItem> SelectRoleItemList
    {
        get
        {
            // Builds a new list on every read from the current children of SelectItemList,
            // skipping any child without a UISelectRoleItem.
            var __resultList = new List<UISelectRoleItem>();
            SelectItemList.ForEachChild((__child) => 
            {
                var roleitem = __child.GetComponent<UISelectRoleItem>();
                if (roleitem != null)
                    __resultList.Add(roleitem);
            });
            return __resultList;
        }
    }

    public Dictionary<int, List<BeginLeaderRelate>> BeginLeaderRelateDic { get; set; }

    public BeginLeaderRelate SelectLeaderRelate { get; set; }

    /// <summary>
    /// Runs for each icon of a role list during _Reposition: copies id and name from the icon's
    /// CardTable.Item into the UIItem, draws it as unselected, and reselects it when its Relate.id
    /// matches SelectLeaderRelate, so a selection survives a rebuild of the list.
    /// </summary>
    private void _EventForeachRoleSetting(UIItem uitem)
    {
        var data = uitem.GetItemValue<BeginLeaderRelate>();
        var icon = uitem.GetComponent<UIIcon>();

        if (icon == null)
            return;

        var parameter = (CardTable.Item)icon.Parameter;
        if (parameter == null)
            return;

        uitem.ItemId = parameter.id;
        uitem.ItemName = parameter.name;
        icon.Status = true;

        if (SelectLeaderRelate != null
            && data != null
            && SelectLeaderRelate.Relate.id == data.Relate.id)
        {
            _EventSelectRole(uitem);
        }

        // The check keeps repeated _Reposition calls from stacking duplicate click handlers on the
        // same item.
        if (!uitem.ContainActions(UIItem.Trigger.OnClick, _EventSelectRole))
            uitem.AddAction(UIItem.Trigger.OnClick, _EventSelectRole);
    }

    /// <summary>
    /// Icon Status false marks the chosen role and true marks the others; the previous icon is
    /// restored before the new one is marked, then the data, card view, confirm button and memo are
    /// updated.
    /// </summary>
    private void _EventSelectRole(UIItem uiItem)
    {
        if (uiItem == null)
            return;

        var data = uiItem.GetItemValue<BeginLeaderRelate>();
        var icon = uiItem.GetComponent<UIIcon>();

        if (icon == null)
            return;

        var parameter = (CardTable.Item)icon.Parameter;
        if (parameter == null)
            return;

        // Clicking the already selected icon sets it true here and false again below, so it stays
        // selected.
        if (_SelectedRoleItem != null)
            _SelectedRoleItem.GetComponent<UIIcon>().Status = true;

        _SelectedRoleItem = icon.gameObject;
        icon.Status = false;

        SelectLeaderRelate = data;

        FormalCardView.Bind(parameter);
        ConfirmBtn.isEnabled = true;

        Comment.text = CardDefense.Utils.FixOffLine(data.LeaderMemo);
    }

    private void _EventConfirmPlayerRole()
    {
        // Does nothing until a role has been selected and a handler has been attached.
        if (SelectLeaderRelate != null && OnConfirmPlayerRole != null)
        {
            OnConfirmPlayerRole(SelectLeaderRelate, this);
        }
    }

    protected override void _Init()
    {
        // Step1
        #region  
        string __name;
        Transform __container;
        UISprite __sprite;
        UIButton __button;
        UIEventTrigger __uievent;
        UILabel __label;
        UITexture __texture;

        // Lifts the menu panel above the UIRoot panel: with both at depth 0 the menu becomes 1,
        // while a menu already at 3 keeps 3. A UIRoot carrying a UIPanel must exist in the scene.
        if (Panel.depth <= FindObjectOfType<UIRoot>().GetComponent<UIPanel>().depth)
            Panel.depth = FindObjectOfType<UIRoot>().GetComponent<UIPanel>().depth + 1;
        if (_EventDelegateConfirmPlayerRole == null)
            _EventDelegateConfirmPlayerRole = new EventDelegate(_EventConfirmPlayerRole);
        #endregion

        // Step2 - 元件取得與設置
        #region 
        // Background
        __name = Part.Background.ToString();
        // Each part is looked up first and created only when missing, so settings made in a prefab
        // are kept.
        __container = this[__name];
        if (__container == null)
             __container = gameObject.AddNewChild<UITexture>(__name).transform;
        __container.gameObject.AddMissingComponent<BoxCollider>();
        __texture = __container.gameObject.AddMissingComponent<UITexture>();
        if (__texture.mainTexture == null)
            __texture.mainTexture = DefaultBackgroundTexture;
        __texture.autoResizeBoxCollider = true;
        // Fits the collider to the texture's current size now, and autoResizeBoxCollider keeps it
        // matched when _Reposition resizes the texture.
        __texture.ResizeCollider();

        // Decoration
        __name = Part.Decoration.ToString();
        __container = transform.Find(__name);
        if (__container == null)
        {
            __container = transform.AddChild(RESOURCE_BASE_DECORATION);
            __container.name = __name;
        }
        __sprite = __container.GetComponent<UISprite>();
        if (__sprite.atlas == null)
        {
            __sprite.atlas = this.DefaultDecorationAtlas;
        }
        // The atlas is filled in only when empty, but the sprite name is always overwritten.
        __sprite.spriteName = DECORATION_SPRITENAME;
        __sprite.MakePixelPerfect();

        // Decoration - Comment 
        __name = Part.Comment.ToString();
        __container = transform.Find(Part.Decoration.ToString() + "/" + __name);
        if (__container == null)
        {
            // The comment label is attached under Decoration, so the decoration step above must
            // run first.
            __container = transform.Find(Part.Decoration.ToString()).AddChild(RESOURCE_BASE_LABEL);
            __container.name = __name;
        }
        __label = __container.GetComponent<UILabel>();
        if (__label.trueTypeFont == null)
        {
            __label.trueTypeFont = this.DefaultFont;
        }



        // SelectItemList
        __name = Part.SelectItemList.ToString();
        __container = transform.Find(__name);
        if (__container == null)
        {
            __container = new GameObject(__name).transform;
            __container.AppendTo(transform);
        }
        if (__container.GetComponent<UIWidget>() == null)
            __container.gameObject.AddComponent<UIWidget>();

        // BtnGridColumns
        __name = Part.BtnColumns.ToString();
        __container = transform.Find(__name);
        if (__container == null)
        {
            __container = new GameObject(__name).transform;
            __container.AppendTo(transform);
        }

        // ConfirmBtn
        Transform __btnConfirm = __container.Find(BTN_CONFIRM);
        if (__btnConfirm == null)
        {
            __btnConfirm = __container.AddChild(RESOURCE_BASE_IMAGEBTN);
            __btnConfirm.name = BTN_CONFIRM;
        }
        __button = __btnConfirm.GetComponent<UIButton>();
        // The button starts disabled and only _EventSelectRole enables it, so confirm cannot fire
        // before a role is chosen.
        __button.isEnabled = false;
        if (__button.tweenTarget != null)
        {
            __sprite = __button.tweenTarget.GetComponent<UISprite>();
            if (__sprite.atlas == null)
            {
                __sprite.atlas = this.DefaultDecorationAtlas;
            }
            __sprite.MakePixelPerfect();
        }
        
        // ConfirmBtn.EventTrigger
        __uievent = __btnConfirm.GetComponent<UIEventTrigger>();
        if (__uievent == null)
        {
            __uievent = __btnConfirm.gameObject.AddComponent<UIEventTrigger>();
        }
        // Contains keeps a second init from adding the same click delegate twice.
        if (!__uievent.onClick.Contains(_EventDelegateConfirmPlayerRole))
            __uievent.onClick.Add(_EventDelegateConfirmPlayerRole);
#endregion
    }

    /// <summary>
    /// Rebuilds the panel, sizes the background, then syncs one role item per dictionary entry and
    /// makes sure a role ends up selected.
    /// </summary>
    protected override void _Reposition()
    {
        var __cnt = 0;
        UISelectRoleItem roleListItem = null;

        Panel.RebuildAllDrawCalls();
        Panel.Refresh();

        // Background
        if (BackgroundSize == Vector2.zero)
            Background.MakePixelPerfect();
        else
        {
            Background.width = (int)BackgroundSize.x;
            Background.height = (int)BackgroundSize.y;
        }


        // SelectItemList
        if (BeginLeaderRelateDic != null)
        {
            // Existing children are reused by position and new items are created only past the
            // end: with 2 children and 3 entries, children 0 and 1 are rebound and a third item is
            // created.
            var __idx = -1;
            foreach(var keyAndValue in BeginLeaderRelateDic)
            {
                __cnt++;
                __idx++;
                if (__idx < SelectItemList.transform.childCount)    
                {
                    roleListItem = SelectItemList.transform.GetChild(__idx).GetComponent<UISelectRoleItem>();
                }
                else
                {
                    roleListItem = UISelectRoleItem.Create();
                    roleListItem.transform.AppendTo(SelectItemList.transform);
                }

                if (!roleListItem.IsInitialized)
                    roleListItem.Init();

                // The item's scroll view panel sits one depth above this menu's panel so the list
                // draws over it.
                roleListItem.RoleList.ScrollView.GetComponent<UIPanel>().depth = Panel.depth + 1;

                // Names items by key padded to two digits, e.g. 3 becomes "03" and 12 stays "12".
                roleListItem.name = keyAndValue.Key.ToString().PadLeft(2, '0');
                roleListItem.Bind(keyAndValue);
                roleListItem.Reposition();
                roleListItem.RoleList.ForeachItem(_EventForeachRoleSetting);
                // Clicking a role item selects the first role in its list; the assignment replaces
                // any handler from an earlier _Reposition.
                roleListItem.onClick = (self) =>
                {
                    var __firstChild = self.RoleList.ItemList.ElementAtOrDefault(0);
                    _EventSelectRole(__firstChild.GetComponent<UIItem>());
                };
            }

            // With no previous selection the first list item gets the highlight sprite and its
            // first role is selected; an existing selection was already restored by
            // _EventForeachRoleSetting.
            if (SelectLeaderRelate == null)
            {
                var __child = SelectItemList.transform.FirstOrDefault();
                if (__child != null)
                {
                    roleListItem = __child.GetComponent<UISelectRoleItem>();
                }
                if (roleListItem != null)
                {
                    roleListItem.Background.spriteName = "ui_guild_glassbg2_c";
                    var __first = roleListItem.RoleList.ItemList.FirstOrDefault();
                    if (__first != null)
                        _EventSelectRole(__first.GetComponent<UIItem>());
                }

            }
        }
    }

    /// <summary>
    /// Clears the dictionary object in place, so a caller holding the same reference sees it
    /// emptied, then clears each role item, the selection and the memo text.
    /// </summary>
    public override void Clear()
    {
        if (BeginLeaderRelateDic != null)
            BeginLeaderRelateDic.Clear();
        if (SelectRoleItemList != null)
            SelectRoleItemList.ForEach(__roleItem => __roleItem.Clear());
        SelectLeaderRelate = null;
        Comment.text = null;
    }

    /// <summary>
    /// Instantiates the menu from RESOURCE_SELF.
    /// </summary>
    public static UISelectLeadRoleMenu Create()
    {
        return UnityUtil.Create<UISelectLeadRoleMenu>(RESOURCE_SELF);
    }
}
