/*
 * Drives a two-tab info panel. Tab_01 holds a confirm button plus cost and amount labels, and
 * Tab_02 holds a comment label; clicking a tab shows its children and hides the other tab's.
 * RealStart builds or finds both tab nodes and records them in _TabDic, and the public accessors
 * call Init first when the component is not yet initialized. Once initialized, the cost and amount
 * setters write straight to their labels; before that they only store the value and set
 * RefreshNow, and RealRefresh later copies the stored values in. Clear restores the starting
 * state, with Tab_01 selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Renmeto.UnityEngine.Extensions;

public class UIManufactureStatus : ExampleBaseComponent
{
	public const string DEFAULT_DECORATION_ATLAS = "Game/Combine/Atlases/MakingAtlas";
	public const string DEFAULT_BACKGROUND_SPRITENAME = "ui_make_data";

	public enum Tab {
		Tab_01,
		Tab_02,
	}

	#region
	private int _amount = 0;
	private int _cost = 0;
	private GameObject _ConfirmBtn = null;
	private UILabel _FeaturesComment = null;
	private GameObject _SelectTab = null;
	#endregion

	/// <summary>
	/// Index 0 of each pair is the selected sprite and index 1 the unselected one. _EventClickTab,
	/// RealStart and Clear all rely on this order.
	/// </summary>
	private Dictionary<Tab, string[]> _TabSpriteNamesDic = new Dictionary<Tab, string[]>()
	{
		{Tab.Tab_01, new string[]{"ui_make_special_01", "ui_make_special_00"}},
		{Tab.Tab_02, new string[]{"ui_make_comment_01", "ui_make_comment_00"}},
	};
	/// <summary>
	/// Seeded with both keys so that indexing by Tab never throws. The values stay null until
	/// RealStart assigns the tab nodes.
	/// </summary>
	private Dictionary<Tab, GameObject> _TabDic = new Dictionary<Tab, GameObject>()
	{
		{Tab.Tab_01, null},
		{Tab.Tab_02, null},
	};

	/// <summary>
	/// 供給用。
	/// </summary>
	protected override UIAtlas InnerDefaultUIAtlas
	{
		get
		{
			return Resources.Load<UIAtlas>(DEFAULT_DECORATION_ATLAS);
		}
	}

	/// <summary>
	/// 供給用。
	/// </summary>
	public GameObject Tab01
	{
		get
		{
			if (!IsInitialized)
			{
				Init();
			}

			return _TabDic[Tab.Tab_01];
		}
	}
	
	public GameObject Tab02
	{
		get
		{
			if (!IsInitialized)
			{
				Init();
			}

			return _TabDic[Tab.Tab_02];
		}
	}

	public GameObject ConfirmBtn
	{
		get
		{
			if (!IsInitialized)
			{
				Init();
			}

			// Attaches a UIEventTrigger on first read so callers can hook the confirm click.
			// Returns null if no button has been created.
			if (_ConfirmBtn != null)
			{
				var __button = _ConfirmBtn.GetComponent<UIEventTrigger>();
				if (__button == null)
				{
					__button = _ConfirmBtn.AddComponent<UIEventTrigger>();
				}
			}

			return _ConfirmBtn;
		}
	}

	public UILabel FeaturesComment
	{
		get
		{
			if (!IsInitialized)
			{
				Init();
			}

			return _FeaturesComment;
		}
	}

	public Dictionary<Tab, GameObject> TabDic
	{
		get
		{
			if (!IsInitialized)
			{
				Init();
			}

			return _TabDic;
		}
	}

	public int cost
	{
		get
		{
			return _cost;
		}
		set
		{
			// Before initialization the label may not exist, so only RefreshNow is set and the
			// value waits in _cost for RealRefresh.
			if (IsInitialized)
			{
				costLabel.text = value.ToString();
			}
			else
			{
				RefreshNow = true;
			}
			_cost = value;
		}
	}

	public int amount
	{
		get
		{
			return _amount;
		}
		set
		{
			if (IsInitialized)
			{
				amountLabel.text = value.ToString();
			}
			else
			{
				RefreshNow = true;
			}
			_amount = value;
		}
	}

	private UILabel costLabel
	{
		get
		{
			// The label is found by path under Tab_01 on every read and is not created here; the
			// result is null when that node is absent.
			const string NodePath = "Tab_01/Label_Value02";
			var __label = this.transform.FindChildComponent<UILabel>(NodePath);

			return __label;
		}
	}

	private UILabel amountLabel
	{
		get
		{
			const string NodePath = "Tab_01/Label_Value03";
			var __label = this.transform.FindChildComponent<UILabel>(NodePath);

			return __label;
		}
	}

	private void _EventClickTab(GameObject target)
	{
		// Clicking the tab that is already selected does nothing. Clear resets _SelectTab to null,
		// so the next click on either tab is processed.
		if (_SelectTab == target)
		{
			return;
		}

		// Enum.GetValues yields Tab_01 and then Tab_02. Each tab's node name equals its enum name.
		var __enumArr = Enum.GetValues(typeof(Tab));
		for (int ii = 0; ii < __enumArr.Length; ii++)
		{
			var __tabClass = (Tab)__enumArr.GetValue(ii);
			var __name = __tabClass.ToString();
			var __node = this.transform.Find(__name);

			var __targetSprite = __node.GetComponent<UISprite>();

			var __spriteNameArr = _TabSpriteNamesDic[__tabClass];

			// The clicked tab takes its selected sprite and shows its children. Every other
			// tab is forced to the unselected sprite and hidden.
			if (target.transform == __node)
			{
				// ! 自身的切換狀態。
				__targetSprite.spriteName = __spriteNameArr[0];
				
				// ! 暫時開啟所屬的對應節點內容的顯示狀態。
				__node.gameObject.ForEachChild((__child) => {__child.Show();});
			}
			else
			{
				__targetSprite.spriteName = __spriteNameArr[1];

				// ! 暫時關閉掉所屬的對應節點的顯示狀態。
				__node.gameObject.ForEachChild((__child) => {__child.Hide();});
			}
		}

		_SelectTab = target;
	}

	protected override void RealStart()
	{
		string __name = null;
		Transform __nodeTemp = null;
		UISprite __usprite = null;
		UIEventListener __uevent = null;
		UIButton __ubtn = null;
		UILabel __ulbl = null;

		if (BGUISprite != null)
		{
			BGUISprite.atlas = DefaultUIAtlas;
			BGUISprite.spriteName = DEFAULT_BACKGROUND_SPRITENAME;
		}
		
		var __enumArr = Enum.GetValues(typeof(Tab));
		for (int ii = 0; ii < __enumArr.Length; ii++)
		{
			var __tabClass = (Tab)__enumArr.GetValue(ii);
			__name = __tabClass.ToString();

			__nodeTemp = this.transform.Find(__name);
			if (__nodeTemp == null)
			{
				__nodeTemp = this.transform.AddNewChild(__name, true);
			}

			__usprite = __nodeTemp.gameObject.AddMissingComponent<UISprite>();
			__nodeTemp.gameObject.AddMissingComponent<BoxCollider>();
			__uevent = __nodeTemp.gameObject.AddMissingComponent<UIEventListener>();
			// The handler is assigned rather than added, so running RealStart again replaces it
			// instead of stacking a second handler.
			__uevent.onClick = this._EventClickTab;
			CheckAtlasOnAttach(__usprite);
			__usprite.autoResizeBoxCollider = true;

			// Tab_01 starts with its selected sprite and Tab_02 with its unselected one. Child
			// visibility is not set here; Clear sets it.
			if (__tabClass == Tab.Tab_01)
			{
				__usprite.spriteName = _TabSpriteNamesDic[__tabClass][0];
			}
			else
			{
				__usprite.spriteName = _TabSpriteNamesDic[__tabClass][1];
			}

			// 物件的添加。
			switch (__tabClass)
			{
				case Tab.Tab_01:
					__ubtn = __nodeTemp.AddNewChild<UIButton>("Button_Confirm", true);
					// The button component starts disabled; Clear later sets isEnabled to false on
					// the same UIButton.
					__ubtn.enabled = false;
					_ConfirmBtn = __ubtn.gameObject;
					break;
				case Tab.Tab_02:
					__ulbl = __nodeTemp.AddNewChild<UILabel>("Label_Comment", true);
					_FeaturesComment = __ulbl;
					CheckFontTypeOnAttach(_FeaturesComment);
					break;
			}

			if (_TabDic.ContainsKey(__tabClass))
			{
				_TabDic[__tabClass] = __nodeTemp.gameObject;
			}
			else
			{
				_TabDic.Add(__tabClass, __nodeTemp.gameObject);
			}
		}
	}

	protected override void RealRefresh()
	{
		// Resizes each tab sprite and its collider, then writes the stored cost and amount, which
		// covers values the setters deferred before initialization.
		var __arr = _TabDic.Values.ToArray();
		for (int ii = 0; ii < __arr.Length; ii++)
		{
			var __sprite = __arr[ii].GetComponent<UISprite>();
			__sprite.MakePixelPerfect();
			__sprite.ResizeCollider();
		}
		costLabel.text = _cost.ToString();
		amountLabel.text = _amount.ToString();
	}

	/// <summary>
	/// 清除。
	/// </summary>
	public override void Clear()
	{
		_SelectTab = null;
		if (_FeaturesComment != null)
		{
			_FeaturesComment.text = null;
		}

		if (_ConfirmBtn != null)
		{
			var __button = _ConfirmBtn.GetComponent<UIButton>();
			if (__button != null)
			{
				__button.isEnabled = false;
			}
		}

		// ! 回復物件的各般自身的對應圖片以及開關的狀態。
		var __arr = _TabDic.Values.ToArray();
		for (int ii = 0; ii < __arr.Length; ii++)
		{
			var __hitObj = __arr[ii];
			var __sprite = __hitObj.GetComponent<UISprite>();

			bool __exec = false;

			// Tab_01 gets its selected sprite and visible children; Tab_02 gets its unselected
			// sprite and hidden children, matching the state right after a click on Tab_01.
			if (__hitObj == _TabDic[Tab.Tab_01])
			{
				__sprite.spriteName = _TabSpriteNamesDic[Tab.Tab_01][0];
				__exec = true;
			}
			else if (__hitObj == _TabDic[Tab.Tab_02])
			{
				__sprite.spriteName = _TabSpriteNamesDic[Tab.Tab_02][1];
			}

			if (__exec)
			{
				__hitObj.ForEachChild((__child) => {__child.Show();});
			}
			else
			{
				__hitObj.ForEachChild((__child) => {__child.Hide();});
			}
		}

		#region 強制後續處理。
		// Going through the setters updates the labels when the component is initialized, and
		// otherwise flags RefreshNow.
		cost = 0;
		amount = 0;
		#endregion
	}
}
