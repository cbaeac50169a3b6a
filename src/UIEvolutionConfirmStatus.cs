/*
 * Shows a small status panel of three titled value rows (level, total cost and total amount) over
 * a background sprite, with a confirm button and two separator marks. Each child node is found by
 * name under this transform and created only when missing, so the accessors and _Init can run
 * again without duplicating nodes. _Init fills in the fixed parts. The public Lv, TotalCost and
 * TotalAmount fields reach their labels only in _Reposition. Clear zeroes them, disables the
 * button and then flags RepositionNow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CardDefense;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// 演化物剛確認時的屬性說明副式窗口。
/// </summary>
public class UIEvolutionConfirmStatus : UIBaseComponent
{
	#region Public 常數
	/// <summary>
	/// 預設背景圖示名稱。
	/// </summary>
	public const string DEFAULT_BACKGROUND_SPRITENAME = "ui_upgrade_data";

	/// <summary>
	/// 確認按鈕所使用的對應節點的名稱。
	/// </summary>
	public const string CONFIRM_BUTTON_FLAGNAME = "Button_Confirm";

	/// <summary>
	/// 分隔標記的資源名稱。
	/// </summary>
	public const string RESOURCE_PRICEMARK = "Game/Combine/Prefabs/Label_Mark";

	/// <summary>
	/// "等級"字串資訊。
	/// </summary>
	public const string DEFAULT_TITLE01 = "等級";

	/// <summary>
	/// "費用"字串資訊。
	/// </summary>
	public const string DEFAULT_TITLE02 = "費用";

	/// <summary>
	/// "持有"字串資訊。
	/// </summary>
	public const string DEFAULT_TITLE03 = "持有";
	#endregion

	#region Public 列舉
	#region Title
	/// <summary>
	/// 標題項目鍵值。
	/// </summary>
	public enum Title
	{
		/// <summary>
		/// Each key maps to a child node name through _TitleNamedDic, so a new key needs a matching
		/// dictionary entry or LabelTitle throws on the lookup.
		/// </summary>
		T01,
		T02,
		T03,
	}
	#endregion
	#region Value
	/// <summary>
	/// 顯示數值項目鍵值。
	/// </summary>
	public enum Value
	{
		/// <summary>
		/// Each key maps to a child node name through _ValueNamedDic; a key without an entry makes
		/// LabelValue throw.
		/// </summary>
		V01,
		V02,
		V03,
	}
	#endregion
	#endregion

	#region Public 屬性
	/// <summary>
	/// 等級。
	/// </summary>
	public int Lv = 0;

	/// <summary>
	/// 費用總和。
	/// </summary>
	public int TotalCost = 0;

	/// <summary>
	/// 數量綜合。
	/// </summary>
	public int TotalAmount = 0;

	/// <summary>
	/// 標題 - 1。
	/// </summary>
	public UILabel Title01
	{
		get
		{
			// Every read repeats the name lookup in LabelTitle and creates the label on first use,
			// so callers can hold the result instead of reading the property again.
			return LabelTitle(Title.T01);
		}
	}

	/// <summary>
	/// 標題 - 2。
	/// </summary>
	public UILabel Title02
	{
		get
		{
			return LabelTitle(Title.T02);
		}
	}

	/// <summary>
	/// 標題 - 3。
	/// </summary>
	public UILabel Title03
	{
		get
		{
			return LabelTitle(Title.T03);
		}
	}

	/// <summary>
	/// 數值 - 1。
	/// </summary>
	public UILabel Value01
	{
		get
		{
			return LabelValue(Value.V01);
		}
	}

	/// <summary>
	/// 數值 - 2。
	/// </summary>
	public UILabel Value02
	{
		get
		{
			return LabelValue(Value.V02);
		}
	}

	/// <summary>
	/// 數值 - 3。
	/// </summary>
	public UILabel Value03
	{
		get
		{
			return LabelValue(Value.V03);
		}
	}

	#endregion
	
	#region Protected 屬性
	/// <summary>
	/// 預設的裝飾用圖集。
	/// </summary>
	protected override UIAtlas DefaultDecorationAtlas
	{
		get
		{
			return Resources.Load<UIAtlas>("Game/Combine/Atlases/EvolutionAtlas");
		}
	}

	/// <summary>
	/// 背景圖示。
	/// </summary>
	public UISprite Background
	{
		get
		{
			// Reuses the sprite already on this object when there is one, so the panel never gets
			// a second UISprite.
			var __temp = GetComponent<UISprite>();
			if (__temp == null)
			{
				__temp = gameObject.AddComponent<UISprite>();
			}

			return __temp;
		}
	}

	/// <summary>
	/// 確認按鈕，實際作用為 UIButton。
	/// </summary>
	public UIButton ConfirmBtn
	{
		get
		{
			var __name = CONFIRM_BUTTON_FLAGNAME;
			// Button_Confirm is shared with ConfirmTrigger: whichever accessor runs first creates
			// the node, and the other finds it by the same name.
			var __temp = this.transform.Find(__name);
			if (__temp == null)
			{
				__temp = new GameObject(__name).transform;
				__temp.AppendTo(this.transform);
			}

			return NGUITools.AddMissingComponent<UIButton>(__temp.gameObject);
		}
	}

	/// <summary>
	/// 確認按鈕事件觸發。
	/// </summary>
	public UIEventTrigger ConfirmTrigger
	{
		get
		{
			var __name = CONFIRM_BUTTON_FLAGNAME;
			var __temp = this.transform.Find(__name);
			if (__temp == null)
			{
				__temp = new GameObject(__name).transform;
				__temp.AppendTo(this.transform);
			}

			var __trigger = __temp.GetComponent<UIEventTrigger>();
			if (__trigger == null)
			{
				__trigger = __temp.gameObject.AddComponent<UIEventTrigger>();
			}
			
			return __trigger;
		}
	}
	#endregion

	#region Protected 方法
	//<summary>
	// 主要初始。
	//</summary>
	protected override void _Init()
	{
		string __name = null;
		Transform __nodeTemp = null;

		// The inherited DecorationAtlas is used only when no atlas was assigned. The default
		// sprite is applied only if that atlas contains it; otherwise the current sprite name is
		// left in place.
		if (Background.atlas == null)
		{
			Background.atlas = DecorationAtlas;
		}

		if (Background.atlas.GetListOfSprites().Contains(DEFAULT_BACKGROUND_SPRITENAME))
		{
			Background.spriteName = DEFAULT_BACKGROUND_SPRITENAME;
			Background.MakePixelPerfect();
		}

		// The button starts disabled, and Clear disables it again.
		ConfirmBtn.isEnabled = false;
		Title01.text = DEFAULT_TITLE01;
		Title02.text = DEFAULT_TITLE02;
		Title03.text = DEFAULT_TITLE03;

		// 分隔線們。
		__name = "Mark01";
		// A mark is created from the RESOURCE_PRICEMARK prefab only when no child of that name
		// exists. It is then renamed so that the next _Init finds it.
		__nodeTemp = this.transform.Find(__name);
		if (__nodeTemp == null)
		{
			__nodeTemp = this.transform.AddChild(RESOURCE_PRICEMARK);
			__nodeTemp.name = __name;
		}

		// 分隔線們。
		__name = "Mark02";
		__nodeTemp = this.transform.Find(__name);
		if (__nodeTemp == null)
		{
			__nodeTemp = this.transform.AddChild(RESOURCE_PRICEMARK);
			__nodeTemp.name = __name;
		}
	}

	/// <summary>
	/// 主要調整。
	/// </summary>
	protected override void _Reposition()
	{
		Value01.text = Lv.ToString();
		Value02.text = TotalCost.ToString();
		Value03.text = TotalAmount.ToString();

		// 後置。
		var __widgets = GetComponentsInChildren<UIWidget>();
		foreach (var __widget in __widgets)
		{
			if (__widget.transform != this.transform)
			{
				if (__widget.depth <= Background.depth)
				{
					__widget.depth = Background.depth + 1;
				}
			}
		}
	}
	#endregion
	
	#region Public 方法
	/// <summary>
	/// 清除。
	/// </summary>
	public override void Clear()
	{
		Lv = 0;
		TotalCost = 0;
		TotalAmount = 0;

		ConfirmBtn.isEnabled = false;

		// The zeroed fields and the disabled button are set here, but the zeros reach the value
		// labels only when _Reposition next runs.
		RepositionNow = true;
	}

	/// <summary>
	/// 標題。
	/// </summary>
	public UILabel LabelTitle(Title key)
	{
		// Throws for a key missing from _TitleNamedDic. A missing node is created from
		// RESOURCE_BASE_LABEL and given the mapped name, so later calls find it instead of
		// creating another.
		var __name = _TitleNamedDic[key];
		var __label = this.transform.FindChildComponent<UILabel>(__name);
		if (__label == null)
		{
			__label = gameObject.AddChild<UILabel>(RESOURCE_BASE_LABEL);
			__label.name = __name;
		}

		return __label;
	}

	/// <summary>
	/// 數字。
	/// </summary>
	public UILabel LabelValue(Value key)
	{
		// Works like LabelTitle but uses _ValueNamedDic and the Label_Value node names.
		var __name = _ValueNamedDic[key];
		var __label = this.transform.FindChildComponent<UILabel>(__name);
		if (__label == null)
		{
			__label = gameObject.AddChild<UILabel>(RESOURCE_BASE_LABEL);
			__label.name = __name;
		}

		return __label;
	}
	#endregion
	
	#region Private 運作變數
	/// <summary>
	/// 標題所對應的節點的名稱。
	/// </summary>
	private Dictionary<Title, string> _TitleNamedDic = new Dictionary<Title, string>()
	{
		{ Title.T01, "Label_Title01" },
		{ Title.T02, "Label_Title02" },
		{ Title.T03, "Label_Title03" },
	};

	/// <summary>
	/// 數字所對應的節點的名稱。
	/// </summary>
	private Dictionary<Value, string> _ValueNamedDic = new Dictionary<Value, string>()
	{
		{ Value.V01, "Label_Value01" },
		{ Value.V02, "Label_Value02" },
		{ Value.V03, "Label_Value03" },
	};
	#endregion
}
