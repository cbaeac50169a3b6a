/*
 * Shows a card or item icon in a list, with optional "Num" label and "Select" sprite child parts.
 * Bind turns the data into a table item, loads its small texture into the "Icon" texture and sets
 * RefreshNow. On its first play-mode run, RealRefresh builds the background prefab, takes its part
 * children in place of this object's own, then calls Set to apply the number, selection and
 * disabled state. Until then the property setters only store their values, so Set is what makes
 * the stored state visible. RealRefresh reads IconTexture, which RealStart assigns.
 */
using UnityEngine;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

using AlbeRex;

/// <summary>
/// Util ICON
/// </summary>
[Prefab("Prefabs/Cards/ui_list_exchange_box")]
public class UIRunaIcon : ExampleBaseComponent
{
	/// <summary>
	/// Each value's name is also the child object name that GetComposition looks up through
	/// ToString; for example Num finds the child "Num".
	/// </summary>
	public enum Composition
	{
		Num,
		Select,
	}

	public const string BACKGROUND_ICON_PATH = "ui_list_exchange_box";

	public const string MAIN_ICON_NAME = "Icon";

	/// <summary>
	/// True only when the base component is initialized and RealRefresh has already moved the
	/// prefab parts in.
	/// </summary>
	public bool isLoaded
	{
		get
		{
			return IsInitialized && _isLoaded;
		}
	}
	private bool _isLoaded = false;

	private int _number = 0;
	/// <summary>
	/// Unlike selected and disabled, setting number before loading does not set RefreshNow; the
	/// value waits for the next load to call Set.
	/// </summary>
	public int number
	{
		get
		{
			return _number;
		}
		set
		{
			if (isLoaded)
				setNum(value);
			_number = value;
		}
	}

	private bool _selected = false;
	public bool selected
	{
		get
		{
			return _selected;
		}
		// When loaded, the sprite changes at once; otherwise RefreshNow is set and Set applies the
		// stored value after loading.
		set
		{
			if (isLoaded)
				setSelect(value);
			else
				RefreshNow = true;
			_selected = value;
		}
	}

	private bool _disabled = false;
	public bool disabled
	{
		get
		{
			return _disabled;
		}
		set
		{
			// While the icon is not loaded, the value is only stored and RefreshNow is set. Set()
			// applies the stored disabled look once RealRefresh finishes loading.
			if (isLoaded)
				setDisable(value);
			else
				RefreshNow = true;
			_disabled = value;
		}
	}
	
	/// <summary>
	/// The result of Display is not checked, so a missing texture still requests a refresh.
	/// </summary>
	private void BindCardItem(CardDefense.CardTable.Item o)
	{
		if (!IconTexture.Display(loadMainTexture(o)))
		{
		}
		
		RefreshNow = true;
	}
	
	private void BindItem(CardDefense.ItemTable.Item o)
	{
		if (!IconTexture.Display(loadMainTexture(o)))
		{
		}
		
		RefreshNow = true;
	}

	/// <summary>
	/// Only the selection is reset; the number and disabled flag stay as they are. The select
	/// sprite is hidden only once the parts exist.
	/// </summary>
	public override void Clear()
	{
		this._selected = false;
		if (isLoaded && SelectSprite != null)
		{
			SelectSprite.enabled = false;
			NGUITools.SetActive(SelectSprite.gameObject, false);
		}
		
		RefreshNow = false;
		
		base.Clear();
	}

	/// <summary>
	/// Parameter is stored before the null check, so Rebind can repeat a null or unknown bind.
	/// Wrapper types are unwrapped to their table items before binding.
	/// </summary>
	public void Bind(object data)
	{
		Parameter = data;
		if (data == null)
			return ;

		if (data is CardDefense.OwnCardData)
			BindCardItem((data as CardDefense.OwnCardData).CardItem);
		else if (data is CardDefense.OwnItemData)
			BindItem((data as CardDefense.OwnItemData).GetItem());
		else if (data is CardDefense.CardTable.Item)
		{
			var o = data as CardDefense.CardTable.Item;
			BindCardItem(o);
		}
		else if (data is CardDefense.ItemTable.Item)
		{
			var o1 = data as CardDefense.ItemTable.Item;
			BindItem(o1);
		}
		else
		{
			Debug.LogError(string.Format("{0}::Bind - unknow '{1}' ", this.ToString(), data));
		}
	}

	public void Rebind()
	{
		Bind(Parameter);
	}

	/// <summary>
	/// 讀取主要大IMAGE
	/// </summary>
	/// <param name="data"></param>
	private Texture loadMainTexture(object data)
	{
		// Both wrapper and table types are resolved here as well, so the method works with any
		// value Bind accepts. If no type matches, path stays null and is still passed to
		// LoadTexture.
		if (data != null)
		{
			string path = null;
			
			//ICON存放在 GameConfigDefined.IconDir下
			
			CardDefense.CardTable.Item cardIcon = null;
			CardDefense.ItemTable.Item itemIcon = null;

			if (data is CardDefense.OwnCardData)
				cardIcon = (data as CardDefense.OwnCardData).CardItem;
			else if (data is CardDefense.OwnItemData)
				itemIcon = (data as CardDefense.OwnItemData).GetItem();
			else if (data is CardDefense.CardTable.Item)
				cardIcon = data as CardDefense.CardTable.Item;
			else if (data is CardDefense.ItemTable.Item)
				itemIcon = data as CardDefense.ItemTable.Item;

			if (cardIcon != null)
			{
				// The path is the icon directory joined directly to smallFile, with no separator
				// added.
				path = GameConfigDefined.IconDir+cardIcon.smallFile;
			}
			else if (itemIcon != null)
			{
				path = GameConfigDefined.IconDir+itemIcon.smallFile;
			}

			return LoadTexture(path);
		}
		
		return null;
	}

	/// <summary>
	/// Returns the part's active state as NGUITools.GetActive reports it, or false when no child of
	/// that name exists.
	/// </summary>
	public bool ActiveComposition(Composition composition)
	{
		var go = GetComposition(this.gameObject, composition);
		if (go != null)
			return NGUITools.GetActive(go);
		return false;
	}

	public void ActiveComposition(Composition composition, bool state)
	{
		realActiveComposition(composition, state);
	}

	protected void realActiveComposition(Composition composition, bool state)
	{
		var go = GetComposition(this.gameObject, composition);
		if (go != null)
			NGUITools.SetActiveSelf(go, state);
	}

	/// <summary>
	/// With force, a new child named after the part is always added. Without it, an existing child
	/// is fetched by name.
	/// </summary>
	protected GameObject GetComposition(GameObject go, Composition comp, bool force=false)
	{
		if (go == null)
			return null;
		if (force)
			return go.AddNewChild(comp.ToString());
		else
			return go.Fetch(comp.ToString());
	}

	/// <summary>
	/// Tints every sprite, including inactive ones, and then sets the select sprite back to white
	/// so the selection mark is never greyed. The default disable colours are dark grey for sprites
	/// and a translucent top gradient for labels.
	/// </summary>
	private void setDisable(bool disabled)
	{
		var texs = base.GetComponentsInChildren<UIBasicSprite>(true);
		foreach(var sp in texs)
		{
			if (disabled)
				sp.color = _TextureDisableColor;
			else
				sp.color = Color.white;
		}
		

		if (SelectSprite != null)
			SelectSprite.color = Color.white;
		var lables = base.GetComponentsInChildren<UILabel>(true);
		foreach(var lbl in lables)
		{
			if (disabled)
				lbl.gradientTop = _LabelDisableColor;
			else
				lbl.gradientTop = Color.white;
		}
	}

	/// <summary>
	/// Every read fetches the child again and adds a UISprite if it has none, so each use of this
	/// property repeats the lookup.
	/// </summary>
	protected UISprite SelectSprite
	{
		get
		{
			var go = GetComposition(this.gameObject, Composition.Select);
			if (go != null)
				return go.AddMissingComponent<UISprite>();
			return null;
		}
	}

	private void setSelect(bool s)
	{
		if (SelectSprite == null)
			return ;
		SelectSprite.enabled = s;
		// A selected mark always activates the object; otherwise it keeps its current active
		// state. Here the sprite's enabled flag is what carries the selection.
		NGUITools.SetActiveSelf(SelectSprite.gameObject, s || ActiveComposition(Composition.Select));
	}


	protected  UILabel NumLabel
	{
		get
		{
			var go = GetComposition(this.gameObject, Composition.Num);
			if (go != null)
				return go.AddMissingComponent<UILabel>();
			return null;
		}
	}

	/// <summary>
	/// The enabled flag follows the argument, while the active state is set to the one the Num part
	/// already has, which leaves it unchanged.
	/// </summary>
	private void setNumShow(bool s)
	{
		if (NumLabel == null)
			return ;
		NumLabel.enabled = s;
		NGUITools.SetActiveSelf(NumLabel.gameObject, ActiveComposition(Composition.Num));
	}

	/// <summary>
	/// Only the text changes. The active state is written back as read, so the label's visibility
	/// stays the same.
	/// </summary>
	private void setNum(int num)
	{
		if (NumLabel == null)
			return ;

		NumLabel.text = num.ToString();
		bool s = ActiveComposition(Composition.Num);

		NGUITools.SetActiveSelf(NumLabel.gameObject, s);
	}

	[SerializeField]
	private UnityEngine.Color32 _TextureDisableColor = new Color32(100, 100, 100, 255);
	[SerializeField]
	private UnityEngine.Color32 _LabelDisableColor = new Color32(255, 255, 255, 100);

	private UITexture IconTexture = null;

	/// <summary>
	/// Disabled is applied only when true; false leaves the colours of the copied parts untouched.
	/// </summary>
	private void Set()
	{
		setSelect(_selected);
		setNum(_number);
		if (_disabled)
			setDisable(true);
	}

	/// <summary>
	/// Needs a child named "Icon" that has a UITexture.
	/// </summary>
	protected override void RealStart()
	{
		IconTexture = transform.Find(MAIN_ICON_NAME).GetComponent<UITexture>();
	}
	
	/// <summary>
	/// The load runs only in play mode and only once. If creating the prefab fails, _isLoaded stays
	/// false, so a later refresh tries again, and the collider step is skipped on that run.
	/// </summary>
	protected override void RealRefresh()
	{
		if (Application.isPlaying && !_isLoaded)
		{
			string prefabName = GameConfigDefined.CardPrefabDir+BACKGROUND_ICON_PATH;
			
			var kbItem = UnityUtil.Create(prefabName);
			if (kbItem == null)
			{
				return ;
			}
			NGUITools.SetActiveSelf(kbItem, false);

			UIRunaIcon.Composition[] values = EnumUtils.GetEnumValues<UIRunaIcon.Composition>();

			// The prefab copy was deactivated right after creation, so its IconTexture is looked
			// up here directly and its size is copied to this icon.
			var kbIcon = kbItem.GetComponent<UIRunaIcon>();
			if (kbIcon != null)
			{
				kbIcon.IconTexture = kbIcon.transform.Find(MAIN_ICON_NAME).GetComponent<UITexture>();
				this.IconTexture.width = kbIcon.IconTexture.width;
				this.IconTexture.height = kbIcon.IconTexture.height;
			}
			// For each part, this object's child of that name is destroyed first, and then the
			// prefab's child is moved under this transform. A part the prefab lacks ends up
			// missing.
			for (int j = 0; j < values.Length; j++) 
			{
				UIRunaIcon.Composition com = values [j];

				var go = GetComposition(this.gameObject, com);
				if (go != null)
					NGUITools.Destroy(go);
				
				var go1 = GetComposition(kbItem, com);
				if (go1 != null)
				{
					go1.transform.AppendTo(this.transform);
				}
			}
			
			// The rest of the prefab copy is destroyed once its parts have been moved.
			NGUITools.Destroy(kbItem);
			kbItem = null;
			
			_isLoaded = true;

			// Applies the values that the setters stored while the icon was not loaded.
			Set();
		}

		if (IconTexture.hasBoxCollider && 
		    IconTexture.collider is BoxCollider)
		{
			var bc = (BoxCollider)IconTexture.collider;
			// A box size of one or zero counts as not yet sized, so the collider is resized to the
			// widget. A collider set to exactly one unit on purpose would also be resized.
			if (bc.size == Vector3.one || bc.size == Vector3.zero)
			{
				IconTexture.ResizeCollider();
			}
		}
	}

}
