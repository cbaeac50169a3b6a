/*
 * Displays one crafting recipe: the end-product icon on the left, an "=" label, then a horizontal
 * row of up to MAX_MANUFACTURE_MATERIALS material slots, all on a background sprite that switches
 * between a normal and a selected look. Bind copies an AlchemyRelate into the end-product
 * dictionary and the material data list, then flags RepositionNow. _Reposition binds the icon and
 * the slots from that stored data. _Init has to run before _Reposition or Clear, because both use
 * the _EndProduct node and the slot list that _Init fills. RefreshStatus separately writes the
 * owner's held count of each material into the slot amount tips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CardDefense;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// 物品資訊試算單位。
/// </summary>
[RequireComponent(typeof(UISprite))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIEventListener))]
public class UIManufactureItem : UIBaseComponent
{
	#region Public 常數
	/// <summary>
	/// 單位的資源路徑名稱。
	/// </summary>
	public const string RESOURCE_SELF = "Game/Combine/Prefabs/ExampleManufactureUnit";

	/// <summary>
	/// 預設裝飾用圖集路徑。
	/// </summary>
	public const string DEFAULT_DECORATION_ATLAS = "Game/Combine/Atlases/MakingAtlas";

	/// <summary>
	/// 預設背景圖示名稱。
	/// </summary>
	public const string DEFAULT_BACKGROUND_SPRITENAME = "ui_make_glassbg2";

	/// <summary>
	/// 預設選取背景圖示名稱。
	/// </summary>
	public const string DEFAULT_BACKGROUND_SELECT_SPRITENAME = "ui_make_select";

	/// <summary>
	/// 最大製作物品所需材料數量。
	/// </summary>
	public const int MAX_MANUFACTURE_MATERIALS = 3;
	#endregion

	#region Protected 運作變數
	/// <summary>
	/// 選擇狀態。
	/// </summary>
	protected bool _Selected = false;

	/// <summary>
	/// 記錄成品的物件。
	/// </summary>
	protected GameObject _EndProduct;

	/// <summary>
	/// 記錄材料集合的物件。
	/// </summary>
	protected GameObject _Materials;

	/// <summary>
	/// 材料的資料清單。
	/// </summary>
	protected List<object> _MaterialDataList = new List<object>();

	/// <summary>
	/// 材料單位的物件。
	/// </summary>
	protected List<UIMaterialSculpture> _MaterialList = new List<UIMaterialSculpture>();

	/// <summary>
	/// 成品資料。
	/// </summary>
	protected Dictionary<string, DataItem> _EndProductDataDic = new Dictionary<string, DataItem>()
	{
		{ "item", null },
		{ "card", null },
	};
	#endregion

	#region Public @Inspector 屬性
	/// <summary>
	/// Tint used for both the value colour and the max-value colour of each amount tip created in
	/// _Init. Changing it later does not recolour tips that already exist.
	/// </summary>
	[SerializeField]
	private Color32 _AmountValueColor = new Color32(255, 164, 99, 255);
	#endregion

	#region Protected 屬性
	/// <summary>
	/// 預設的裝飾用圖集，當附加式圖集為空時使用。
	/// </summary>
	protected override UIAtlas DefaultDecorationAtlas
	{
		get
		{
			var __path = DEFAULT_DECORATION_ATLAS;
			return Resources.Load<UIAtlas>(__path);
		}
	}

	/// <summary>
	/// 作為內部背景的 UI 貼圖。
	/// </summary>
	public UISprite Background
	{
		get
		{
			// RequireComponent already puts a UISprite on this object, so this normally returns
			// the existing one.
			var __sprite01 = gameObject.AddMissingComponent<UISprite>();
			return __sprite01;
		}
	}

	/// <summary>
	/// 記錄成品的資料清單。
	/// </summary>
	public Dictionary<string, DataItem> EndProductDataDic
	{
		get
		{
			return _EndProductDataDic;
		}
	}

	/// <summary>
	/// 儲存材料單位的清單。
	/// </summary>
	public List<UIMaterialSculpture> MaterialList
	{
		get
		{
			return _MaterialList;
		}
	}

	/// <summary>
	/// 材料資料清單。
	/// </summary>
	public List<object> MaterialDataList
	{
		get
		{
			return _MaterialDataList;
		}
	}

	/// <summary>
	/// 選取狀態。
	/// </summary>
	public bool Selected
	{
		get
		{
			return _Selected;
		}
		set
		{
			// Any assignment flags a reposition, even one that does not change the value. The
			// background sprite actually switches only in _Reposition.
			_Selected = value;
			RepositionNow = true;
		}
	}

	/// <summary>
	/// 成品確認。
	/// </summary>
	public UIIcon EndProduct
	{
		get
		{
			UIIcon __temp = null;
			if (UIIcon.TryGetWorkinUI(_EndProduct, out __temp))
			{
				return __temp;
			}

			return __temp;
		}
	}

	/// <summary>
	/// 外部事件監聽。
	/// </summary>
	public UIEventListener eventListener
	{
		get
		{
			var __listener = gameObject.AddMissingComponent<UIEventListener>();
			return __listener;
		}
	}

	/// <summary>
	/// 主判定框架。
	/// </summary>
	public BoxCollider MainCollider
	{
		get
		{
			var __collider = gameObject.AddMissingComponent<BoxCollider>();
			return __collider;
		}
	}

	private OwnItemCollection ownItemCollection
	{
		get
		{
			// Fetched through the factory on every read; nothing is cached on this component.
			return Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
		}
	}
	
	private PlayerCollection playerCollection
	{
		get
		{
			return Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
		}
	}
	#endregion

	#region Protected 方法
	/// <summary>
	/// 主要初始。
	/// </summary>
	protected override void _Init()
	{
		string __name = null;
		Transform __nodeTemp = null;

		UILabel __tempLbl = null;

		UIGrid __temp = null;

		// DecorationAtlas is applied only when no atlas has been assigned yet.
		if (Background.atlas == null)
		{
			Background.atlas = DecorationAtlas;
		}

		// 記錄。
		__name = "EndProduct";
		// The end-product node is reused if it exists, otherwise created from the UIIcon prefab.
		// It is moved back to x = -130 on every _Init.
		__nodeTemp = this.transform.Find(__name);
		if (__nodeTemp == null)
		{
			__nodeTemp = gameObject.AddChild(UIIcon.RESOURCE_SELF).transform;
			__nodeTemp.name = __name;
		}
		_EndProduct = __nodeTemp.gameObject;
		_EndProduct.transform.localPosition = new Vector3(-130, 0, 0);

		// 籤。
		__name = "=";
		__nodeTemp = this.transform.Find(__name);
		if (__nodeTemp == null)
		{
			__nodeTemp = gameObject.AddChild(RESOURCE_BASE_LABEL).transform;
			__nodeTemp.name = __name;
		}
		// The "=" label is restyled on every _Init, so any edits to its font, size or position
		// made elsewhere are overwritten.
		__tempLbl = __nodeTemp.GetComponent<UILabel>();
		if (__tempLbl != null)
		{
			__tempLbl.effectStyle = UILabel.Effect.Outline;
			__tempLbl.fontSize = 20;
			__tempLbl.trueTypeFont = DefaultFont;
			__tempLbl.width = 26;
			__tempLbl.height = 88;
			__tempLbl.transform.localPosition = new Vector3(-75, 0, 0);
			__tempLbl.text = "=";
		}

		// 父容器。
		__name = "Materials";
		__nodeTemp = this.transform.Find(__name);
		if (__nodeTemp == null)
		{
			__nodeTemp = new GameObject(__name).transform;
			__nodeTemp.AppendTo(this.transform);
		}
		__nodeTemp.localPosition = new Vector3(-20, 0, 0);
		_Materials = __nodeTemp.gameObject;

		// Slots are children named "0", "1" and "2" under Materials, so an existing slot is reused
		// by its index. The Contains check keeps _MaterialList free of duplicates when _Init runs
		// again.
		for (int ii = 0; ii < MAX_MANUFACTURE_MATERIALS; ii++)
		{
			UIMaterialSculpture __newMat = null;

			__nodeTemp = _Materials.transform.Find(ii.ToString());
			if (__nodeTemp == null)
			{
				__newMat = UIMaterialSculpture.Create();
				__newMat.name = ii.ToString();
				__newMat.transform.AppendTo(_Materials.transform);
			}
			else
			{
				__newMat = __nodeTemp.GetComponent<UIMaterialSculpture>();
			}
			
			// ! 這個要主動開啟。
			__newMat.ApplyRenderAmountTip = true;
			__newMat.UseAdjustMainScaleFollowCustomPixel = true;
			__newMat.UseDecorationBackground = true;
			// A ComplexAmountTip is attached only to a slot that has no amount tip, so running
			// _Init again does not stack tips.
			if (!__newMat.hasAmountTip)
			{
				var __staffAmount = new GameObject("Amount").AddMissingComponent<ComplexAmountTip>();
				__staffAmount.BackgroundName = "ui_make_x00";
				__staffAmount.valueColor = _AmountValueColor;
				__staffAmount.maxValueColor = _AmountValueColor;
				__staffAmount.Append(__newMat, AppendStyle.Spec01);
			}

			if(!_MaterialList.Contains(__newMat)) _MaterialList.Add(__newMat);
		}

		__temp = _Materials.GetComponent<UIGrid>();
		if (__temp == null)
		{
			__temp = _Materials.AddComponent<UIGrid>();
		}
		// Lays the slots out in one row, 90 units apart, and asks the grid to re-lay them.
		__temp.cellWidth = 90;
		__temp.cellHeight = 0;
		__temp.arrangement = UIGrid.Arrangement.Horizontal;
		__temp.repositionNow = true;
	}

	/// <summary>
	/// 主要調整。
	/// </summary>
	protected override void _Reposition()
	{
		if (EndProductDataDic != null)
		{
			// The "item" key is always present because the dictionary is seeded with it, so this
			// read does not throw. Until Bind stores an item the value is null, and the end
			// product is skipped.
			var __item = (ItemTable.Item)EndProductDataDic["item"];
			if (__item != null)
			{
				// The icon component type depends on cardType. An ENCHANTING item is drawn as a
				// material sculpture bound to the item itself. Any other item is looked up in
				// CardTable by cardId, and the icon is bound only if the table contains that id.
				var __icon = UIIcon.AddIconComponentByType(_EndProduct, __item.cardType);
				__icon.UseDecorationBackground = true;

				if (__item.cardType == ItemTable.eType.ENCHANTING)
				{
					var __material = (UIMaterialSculpture)__icon;
					if (__material != null)
					{
						__material.ApplyRenderAmountTip = false;
						__material.UseDecorationBackground = true;
						__material.FileDirectory = UIIcon.DEFAULT_FILE_DIRECTORY;
						__material.Bind(__item);
					}
				}
				else
				{
					var __table = BaseEntities.Table<CardTable>();
					if (__table.Contains(__item.cardId))
					{
						__icon.Bind(__table.GetData(__item.cardId));
					}
				}

				// Keeps the icon drawn above the background, using the same one-step lift as the
				// material slots.
				if (__icon.depth <= Background.depth)
				{
					__icon.depth = Background.depth + 1;
				}
				__icon.LocalPixelSize2D = UIMaterialSculpture.CustomSize;
				__icon.UseAdjustMainScaleFollowCustomPixel = true;
				__icon.RepositionNow = true;
			}
		}

		// 刷新材料。
		for (int ii = 0; ii < _MaterialList.Count; ii++)
		{
			var __mat = _MaterialList[ii];
			// ElementAtOrDefault returns null past the end of the data list. With two materials
			// bound, for example, slot 2 is not rebound and only has its depth and size updated.
			var __data = (AlchemyRelate.Material)_MaterialDataList.ElementAtOrDefault(ii);

			if (__mat.depth <= Background.depth)
			{
				__mat.depth = Background.depth + 1;
				__mat.RepositionNow = true;
			}

			__mat.LocalPixelSize2D = UIMaterialSculpture.CustomSize;
			if (__data != null)
			{
				__mat.Bind(__data);
			}
		}

		// 刷新選取狀態。
		if (_Selected)
		{
			// The background sprite follows _Selected, which the Selected setter changes before
			// flagging a reposition.
			Background.spriteName = DEFAULT_BACKGROUND_SELECT_SPRITENAME;
		}
		else
		{
			Background.spriteName = DEFAULT_BACKGROUND_SPRITENAME;
		}

		// ! 實際上只有點擊這個區塊才有用，下面其他的物件是多餘的。
		Background.autoResizeBoxCollider = true;
		Background.ResizeCollider();
		Background.MakePixelPerfect();
	}
	#endregion
	
	#region Public 方法
	/// <summary>
	/// 快速綁定基礎資資料。
	/// </summary>
	/// <param name="data"></param>
	public void Bind(AlchemyRelate data)
	{
		// A null argument is ignored, and the previous binding stays in place.
		if (data != null)
		{
			// The data is stored as Parameter, which RefreshStatus reads, and on the event
			// listener, so a click handler receives the same object.
			Parameter = data;
			eventListener.parameter = data;

			EndProductDataDic["item"] = data.AfterItem;
			EndProductDataDic["card"] = data.AfterCard;

			// An entry equal to one already added is skipped, so a later material moves into its
			// slot and the row ends up shorter.
			_MaterialDataList.Clear();
			for (int ii = 0; ii < data.MaterialList.Count; ii++)
			{
				
				var __data = data.MaterialList[ii];
				if (!_MaterialDataList.Contains(__data))
				{
					_MaterialDataList.Add(__data);
				}
			}

			RepositionNow = true;
		}
	}

	/// <summary>
	/// 刷新狀態內容。
	/// </summary>
	public void RefreshStatus()
	{
		// ! 檢查庫存現況。
		if (Parameter != null && Parameter is AlchemyRelate)
		{
			// Material i of the bound data is paired with slot i of MaterialList. A null material
			// leaves its slot's tip unchanged.
			var __data = (AlchemyRelate)Parameter;
			for (int ii = 0; ii < __data.MaterialList.Count; ii++)
			{
				var __material = __data.MaterialList[ii];
				if (__material != null)
				{
					var __rendUI = MaterialList[ii];
					var __amountTip = __rendUI.AmountTip;
					
					if (__amountTip != null && __amountTip.GetComponent<ComplexAmountTip>() != null)
					{
						// ! 這邊要顯示的是持有者的擁有數量，而不是總數量。
						var __amount = ownItemCollection.Count(__material.MaterialItem.id);

						// Only tips that carry a ComplexAmountTip are updated. They get the number
						// of that material item the owner holds, looked up by the item's id.
						__amountTip.GetComponent<ComplexAmountTip>().Amount = __amount;
					}
				}
			}
		}
	}

	/// <summary>
	/// 清除。
	/// </summary>
	public override void Clear()
	{
		// Clear does not flag RepositionNow and does not reset _Selected. The end-product icon and
		// every slot are cleared directly instead.
		Parameter = null;
		eventListener.parameter = null;
		
		_MaterialDataList.Clear();

		EndProductDataDic["item"] = null;
		EndProductDataDic["card"] = null;
		var __icon = _EndProduct.GetComponent<UIIcon>();
		__icon.Clear();

		for (int ii = 0; ii < _MaterialList.Count; ii++)
		{
			_MaterialList[ii].Clear();
		}
	}
	#endregion

	#region Public 靜態方法
	/// <summary>
	/// 由外部呼叫生成新引導單位。
	/// </summary>
	/// <returns></returns>
	public static UIManufactureItem Create()
	{
		// Instantiates the unit from the RESOURCE_SELF prefab.
		return Renmeto.UnityEngine.UnityUtil.Create<UIManufactureItem>(UIManufactureItem.RESOURCE_SELF);
	}
	#endregion
}
