/*
 * Shows a list of card and item entries with a held count for each, inside a single shared window
 * that is created on first use and placed under the UI root. Add and Remove keep a dictionary from
 * data objects to counts, matching entries by id. When the matching icon is already in the list,
 * they update its count or destroy it in place. Otherwise they set RepositionNow and leave the
 * rebuild to Reposition, which reuses or creates list elements in dictionary order. Play reopens
 * the window. Closing disables the component, which hides the collider and children, and can also
 * destroy the object.
 */
using AlbeRex;
using System.Collections.Generic;
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;

/// <summary>
/// Describe 簡易顯示牌面列表視窗
/// </summary>
[RequireComponent(typeof(UIEventTrigger))]
[RequireComponent(typeof(BoxCollider))]
public class ShowCardListWindow : AMonoBase
{
	#region - Const Fields -
	/// <summary>
	/// Resource path that Get passes to UnityUtil.Create the first time it builds the window.
	/// </summary>
	public const string PREFAB_NAME = "Prefabs/Windows/ShowCardListWindow";
	#endregion // class Const

	#region - Static Wrapper Usage -
	/// <summary>
	/// Shared instance returned by Get. It is built only when this is null.
	/// </summary>
	private static ShowCardListWindow _Instance = null;
	/// <summary>
	/// When true, EventOnClose destroys the whole GameObject instead of only disabling this
	/// component.
	/// </summary>
	public bool DestroyOnClose = false;
    /// <summary>
    /// Both accessors go through CloseButton, which looks up the "closeButton" child on first use.
    /// The setter changes only the button GameObject's own active flag.
    /// </summary>
    public bool UseCloseBtn
    {
        get
        {
            return NGUITools.GetActive(CloseButton);
        }
        set
        {
            NGUITools.SetActiveSelf(CloseButton.gameObject, value);
        }
    }
	/// <summary>
	/// 取得視窗實體
	/// </summary>
	/// <returns></returns>
	public static ShowCardListWindow Get()
	{
		// Unity's overloaded null check also treats a destroyed window as null. A later Get after
		// the object is destroyed therefore loads a fresh copy from PREFAB_NAME.
		if (_Instance == null)
		{
			_Instance = UnityUtil.Create<ShowCardListWindow>(PREFAB_NAME);
            if (_Instance != null)
            {
                // The new window is parented under the UI root when Utils finds one. Otherwise
                // this method leaves its parent unchanged.
                var uiRoot = Utils.GetUIRoot();
                if (uiRoot != null)
                {
                    _Instance.transform.AppendTo(uiRoot.transform);
                }
            }
		}
		return _Instance;
	}

	public static void Destroy()
	{
		if (_Instance != null)
		{
			// Destroys only the GameObject of the current instance. Nothing happens when no window
			// has been created.
			NGUITools.Destroy(_Instance.gameObject);
		}
	}
	#endregion // class Static Wrapper Usage

	#region - Methods -
	public void Add(DataItem data)
    {
        // Adding without a count is the same as adding one copy.
        Add(data, 1);
    }

    public void Add(DataItem data, int count)
    {
        if (data == null) return;

        // The lookup is by id, not by reference, so different DataItem objects with the same id
        // share one entry. For example, Add(a, 2) then Add(b, 3) with a.id == b.id keeps key a
        // with count 5.
        var existKey = _elementDic.FindDicKey(d => d.id == data.id);
        if (existKey != null)
        {
            _elementDic[existKey] += count;
            // If the icon is already listed, only its amount label changes. If it is not (for
            // example, before the first rebuild), a full rebuild is flagged instead.
            var uiIcon = Find(data);
            if (uiIcon != null)
            {
                SetAmount(uiIcon, _elementDic[existKey]);
            }
            else
            {
                RepositionNow = true;
            }
        }
        else
        {
            // A new id stores this object as the key. The flagged rebuild is what creates its
            // icon.
            _elementDic.Add(data, count);
            RepositionNow = true;
        }
    }

    /// <summary>
    /// Remove drops the whole entry rather than decrementing its count. It returns true only when
    /// an entry with this id existed. A matching icon is destroyed even when no entry existed.
    /// </summary>
    public bool Remove(DataItem data)
    {
        if (data == null) return false;

        var existKey = _elementDic.FindDicKey(d => d.id == data.id);
        bool isRemoved = false;
        if (existKey != null)
        {
            isRemoved = _elementDic.Remove(existKey);
        }

        var uiIcon = Find(data);
        if (uiIcon != null)
        {
            uiIcon.Destroy();
            uiIcon = null;

            if (ListBox != null)
            {
                // Refresh(false) lays out the remaining elements again after one has been
                // destroyed.
                ListBox.Refresh(false);
            }
        }

        return isRemoved;
    }

	public void Play()
	{
        // Clearing isClosed lets the next Reposition turn the collider and children back on.
        // Enabling the component runs OnEnable, which flags that rebuild.
        isClosed = false;

		enabled = true;

		NGUITools.SetActive(this.gameObject, true);

		Debug.Log(string.Format("{0}::Play", this));
	}

	public override void Clear()
	{
		// Empties the stored entries, then runs the base Clear. A null dictionary is skipped.
		if (_elementDic != null)
		{
			_elementDic.Clear();
		}
        base.Clear();
	}

	public bool IsEmpty
	{
		get
		{
			// A null dictionary counts as empty. Entries whose count is zero or below still make
			// the window non-empty.
			return _elementDic != null ? _elementDic.Count == 0 : true;
		}
	}
	#endregion // class Methods

	#region - Fields -
	/// <summary>
	/// 關閉按鈕
	/// </summary>
	private UIButton _CloseButton = null;
	/// <summary>
	/// 列表總管
	/// </summary>
	private ExampleScrollViewBox _ListBox = null;
	/// <summary>
	/// 是否允許點擊任何位置進行關閉視窗
	/// </summary>
	[SerializeField]
    bool _allowClickThenCloseOnWindow = false;

    /// <summary>
    /// 紀錄與管理所有添加的卡牌資訊
    /// </summary>
    Dictionary<DataItem, int> _elementDic = new Dictionary<DataItem, int>();

    /// <summary>
    /// Set by EventOnClose and cleared by Play. Reposition uses it to decide whether the collider
    /// and children are active.
    /// </summary>
    bool isClosed = false;
    /// <summary>
    /// Makes Reposition add or remove the click-anywhere close handler only on its first run. The
    /// handler therefore follows _allowClickThenCloseOnWindow as it was at that moment.
    /// </summary>
    bool updateCloseEventOnWindow = true;
    #endregion // class Fields

    #region - Fields Properties -
    /// <summary>
    /// 取得關閉視窗按鈕
    /// </summary>
    public UIButton CloseButton
	{
		get
		{
			if (_CloseButton == null)
			{
				// The lookup result is cached once found. A failed lookup is retried on the next
				// access.
				_CloseButton = transform.FindChildComponent<UIButton>("closeButton");
			}
			return _CloseButton;
		}
	}

	/// <summary>
	/// 取得列表總管
	/// </summary>
	public ExampleScrollViewBox ListBox
	{
		get
		{
			if (_ListBox == null)
			{
				// Same lazy lookup as CloseButton, using the "listBox" child.
				var componentName = "listBox";
				_ListBox = transform.FindChildComponent<ExampleScrollViewBox>(componentName);
			}
			return _ListBox;
		}
	}
	#endregion // class Fields Properties

	#region - Callbacks -
	private void EventOnClose()
	{
        // Sets the closed flag before disabling the component, so OnDisable and any later
        // Reposition keep the window hidden. Destruction follows only when DestroyOnClose is set.
        isClosed = true;

		// 關閉視窗
		enabled = false;

		if (DestroyOnClose)
		{
			// 移除物件
			NGUITools.Destroy(this.gameObject);
		}
	}

	protected void OnEnable()
	{
		// Every enable, including the one caused by Play, flags a rebuild of the list.
		RepositionNow = true;
	}

	protected void OnDisable()
	{
		// Disabling the collider stops the window from catching clicks. All children are
		// deactivated to hide the content.
		GetComponent<BoxCollider>().enabled = false;

		NGUITools.SetActiveChildren(gameObject, false);
	}

	public override void Reposition()
	{
		// The collider and children follow isClosed, so a rebuild on a closed window keeps it
		// hidden.
		GetComponent<BoxCollider>().enabled = !isClosed;

        NGUITools.SetActiveChildren(gameObject, !isClosed);

        // 更新觸發關閉視窗的事件
        if (updateCloseEventOnWindow)
        {
            // The window's own event trigger gets EventOnClose for clicks only when
            // _allowClickThenCloseOnWindow is set. Otherwise the handler is removed.
            var uiTrigger = GetComponent<UIEventTrigger>();
            if (_allowClickThenCloseOnWindow)
            {
                uiTrigger.Add(EventTriggerBehavior.Click, EventOnClose);
            }
            else
            {
                uiTrigger.Remove(EventTriggerBehavior.Click, EventOnClose);
            }

            updateCloseEventOnWindow = false;
        }

        if (ListBox == null) return;
		// All existing elements are switched off first. Only the slots reused below are turned
		// back on, so elements left over from a longer list stay hidden.
		ListBox.SetAllElementActive(false);

        if (_elementDic == null) return;
        int indexElement = 0;
        foreach (var kv in _elementDic) // 重拉佈置所有記錄的卡片資料
        {
            // Entries with a null key or a count of zero or below are skipped. They do not use a
            // slot, because indexElement counts only shown entries.
            if (kv.Key == null || kv.Value <= 0) continue;

            // Slots are reused by index. For example, three shown entries use elements 0, 1 and 2.
            // If the list holds only two elements, the third is created and named "2".
            Transform element = ListBox.GetElement(indexElement);
            UICardIcon uiCardIcon = null;
            if (element == null)
            {
				// 建立 Element 容器
				element = new GameObject(indexElement.ToString()).transform;
                uiCardIcon = NGUITools.AddMissingComponent<UICardIcon>(element.gameObject);

                // 初始化
                uiCardIcon.CheckInitValid();

                // 綁定
                uiCardIcon.eventListener.onClick = ((GameObject go) =>
                {
                    // The click handler reads the bound data from the clicked icon. It opens a
                    // message dialogue with that item's name and memo, set to close on any event
                    // and parented under this window. The handler is attached only to newly
                    // created elements.
                    var ui = go.GetComponent<UICardIcon>();
                    var data = ui != null ? (IResourceItem)ui.Parameter : null;
                    if (data != null)
                    {
                        var uiDialogue = UIDialogueWindow.Create(DialogueWindowTable.FrameType.Message, 1);
                        if (uiDialogue != null)
                        {
                            uiDialogue.TitleText = data.GetName();
                            uiDialogue.MessageText = data.GetMemo();
                            uiDialogue.SetAnyEventWillCloseIt();

                            uiDialogue.transform.AppendTo(this.transform);
                        }
                    }
                });
                uiCardIcon.Bind(kv.Key);

                // 進行圖片更新
                uiCardIcon.RefreshImmediate();
            }
            else // 已存在的情況下，
            {
                // 進行圖片更新
                uiCardIcon = NGUITools.AddMissingComponent<UICardIcon>(element.gameObject);
                // A reused slot is rebound to the current key, because dictionary order may put a
                // different item in this slot.
                uiCardIcon.Bind(kv.Key);
            }

            // Turns the icon back on, since all elements were deactivated at the start of the
            // rebuild.
            NGUITools.SetActive(uiCardIcon.gameObject, true);

            // 設置持有量
            SetAmount(uiCardIcon, kv.Value);

            // 添加至 Element
            ListBox.AddElement(uiCardIcon.transform);

            indexElement++;
        }
		// Count includes skipped entries. A dictionary holding only zero-count entries still
		// resets and refreshes the list.
		if (_elementDic.Count > 0)
		{
			ListBox.ResetPosition();
            ListBox.RefreshImmediate();
		}

        Debug.Log(string.Format("{0}::Reposition - finish", this));
	}

    /// <summary>
    /// A match needs the icon's parameter and the data to come from the same table, either
    /// CardTable.Item or ItemTable.Item, with equal ids. A card and an item that share an id do not
    /// match. Null data returns null.
    /// </summary>
    private UICardIcon Find(DataItem data)
    {
        if (ListBox == null) return null;

        if (data != null)
        {
            return ListBox.FindElement<UICardIcon>(icon =>
            {
                if (icon != null && icon.Parameter != null)
                {
                    if (icon.Parameter is CardTable.Item && data is CardTable.Item) // 判斷 CardTable
                    {
                        return ((CardTable.Item)icon.Parameter).id == data.id;
                    }
                    else if (icon.Parameter is ItemTable.Item && data is ItemTable.Item) // 判斷 ItemTable
                    {
                        return ((ItemTable.Item)icon.Parameter).id == data.id;
                    }
                }
                return false;
            });
        }
        return null;
    }

    /// <summary>
    /// Matches any icon whose parameter, as a DataItem, has this id, whatever its table. An id of
    /// zero or below returns null without searching.
    /// </summary>
    private UICardIcon Find(int id)
    {
        if (ListBox == null) return null;
        
        if (id > 0)
        {
            return ListBox.FindElement<UICardIcon>(icon =>
            {
                if (icon != null && icon.Parameter != null)
                {
                    var dataItem = ((DataItem)icon.Parameter);
                    if (dataItem != null)
                    {
                        return dataItem.id == id;
                    }
                }
                return false;
            });
        }
        return null;
    }

    private void SetAmount(UICardIcon uiCardIcon, int amount)
    {
        if (uiCardIcon != null)
        {
            // The count is written to slot 0 of the icon's first amount tip.
            AmountTip amountTip = uiCardIcon.GetAmountTip(0);
            amountTip[0] = amount;
        }
    }
    #endregion // class Callbacks

    #region - Unity MonoBehaviour -
    void Awake()
    {
        // Awake runs before OnEnable flags the first rebuild, so the list box is configured and
        // emptied before any element is placed.
        ListBox.NumericNamed = true;
        ListBox.Clear();
    }

	private System.Collections.IEnumerator Start()
	{
		// The close button handler is attached once, on the component's first Start. The coroutine
		// ends at once.
		CloseButton.AddClickEvent(EventOnClose);
        yield break;
	}
    #endregion // class Unity MonoBehaviour
}
