/*
 * Shows a card or item icon on an NGUI UITexture and manages optional child widgets around it:
 * guild, class, rarity, prompt tab, selection sprite, title label, decoration, amount tip, rarity
 * sprites and a large rarity frame. Each optional child is tied to a Use flag. Reading its
 * property, or running _UpdateComponent, creates it (under the Composition name, so later
 * transform.Find calls locate it again) when the flag is on, or destroys it when the flag is off.
 * Bind, Clear and the property setters change shared state and raise RepositionNow. _Reposition
 * then fixes the background texture, tint, collider and amount tip, and calls _UpdateComponent
 * last to lay out the children. Static helpers choose, add or instantiate the UIIcon subclass that
 * matches a card-type number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using AlbeRex.Extensions;
using Renmeto.UnityEngine.Extensions;
using CardDefense;

/// <summary>
/// The Background and eventListener properties also add these components when they are missing, so
/// a component removed at runtime is re-added on the next read.
/// </summary>
[RequireComponent(typeof(UIEventListener))]
[RequireComponent(typeof(UITexture))]
public class UIIcon : UIBaseComponent, IAddon, IAmountTipAddon
{
	/// <summary>
	/// 預設檔案目錄 - 沒資源則使用預設物件
	/// </summary>
	public static readonly string DEFAULT_FILE_DIRECTORY = "Textures/Icons/";

	/// <summary>
	/// Used as the initial DefaultBackgroundTextureName, which IsDefault compares against the
	/// loaded texture's name.
	/// </summary>
	public const string DEFAULT_EMPTY_SPRITENAME = "ui_list_bg";
	public const string DEFAULT_DECORATION_SPRITENAME = "ui_list_bg";
	public const string DEFAULT_SELECT_SPRITENAME = "ui_addition_select";
	public const string RESOURCE_STAR_SPRITE = "Prefabs/StarSprite";
	public const string RESOURCE_PROMPT = "Prefabs/Prompt";
	/// <summary>
	/// The prefab paths below are instantiated through AddChild by _GetGuild, _GetClass and
	/// _GetRarity, and through UnityUtil.Create by Create().
	/// </summary>
	public static readonly string RESOURCE_GUILDICON = "Prefabs/Cards/GuildIcon";
	public static readonly string RESOURCE_CLASSICON = "Prefabs/Cards/ClassIcon";
	public static readonly string RESOURCE_RARITYICON = "Prefabs/Cards/RarityIcon";
	public static readonly string RESOURCE_SELF = "Prefabs/Cards/Icon";
	/// <summary>
	/// RenderLargeRarityFrame appends a two-digit rarity to this prefix, so rarity 3 becomes
	/// "CardArtworkFrame03".
	/// </summary>
	public const string LARGE_RARITYFRAME_PREFIX_FORMAT = "CardArtworkFrame";

	/// <summary>
	/// Each value's ToString() is the exact child GameObject name used in transform.Find, so
	/// renaming a member orphans any existing child created under the old name.
	/// </summary>
	public enum Composition
	{
		[System.ComponentModel.Description("框選狀態圖")]SelectSprite,
		[System.ComponentModel.Description("提示")]Prompt,
		[System.ComponentModel.Description("公會")]Guild,
		[System.ComponentModel.Description("戰鬥類型")]Class,
		[System.ComponentModel.Description("稀有度")]Rare,
		Decoration,
		TitleLabel
	}

	/// <summary>
	/// _UpdateComponent casts the value to int for promptTab.Value (Locking becomes 2), and None
	/// deactivates the tab.
	/// </summary>
	public enum Prompt{None,Choosing,Locking,Formation,Unable}

	/// <summary>
	/// Awake sets this to true. While it is true, _Reposition loads DefaultBackground whenever
	/// mainTexture is null.
	/// </summary>
	public bool renderDefaultBGIfMainBGNotExist { get; set; }

	/// <summary>
	/// 框閃烁狀態顏色表示(原）
	/// </summary>
	public
		Color32 StatusColor = new Color32(0x73, 0x73, 0x73, 0xFF);

	/// <summary>
	///  當框內標誌有文字內容時用來改變上層顏色
	/// </summary>
	public
		Color32 StatusLabelGradientTopColor = new Color32(0xFF, 0xFF, 0xFF, 0x64);

	/// <summary>
	/// 選取圖的活動框
	/// </summary>
	public GameObject StatusItem;

	/// <summary>
	/// When this is assigned from outside, _GetSelected reparents it under this icon and renames it
	/// SelectSprite. _RenderSelected then shows or hides it but leaves its sprite settings alone.
	/// </summary>
	public GameObject SelectItem;

	/// <summary>
	/// When true and a texture exists, _Reposition adds a BoxCollider if none exists and resizes it
	/// to the background. The collider is never removed here.
	/// </summary>
	public bool checkAndAppendCollider;


    /// <summary>
    /// The select sprite name.
    /// </summary>
	public string SelectSpriteName = DEFAULT_SELECT_SPRITENAME;

	/// <summary>
	/// The default empty sprite name.
	/// 在選擇太陽石編制介面會用到
	/// </summary>
	public string DefaultBackgroundTextureName = DEFAULT_EMPTY_SPRITENAME;

	/// <summary>
	/// Decoration atlas sprite name
	/// </summary>
	public string DecorationSpriteName = DEFAULT_DECORATION_SPRITENAME;

	/// <summary>
	/// 檔案目錄
	/// </summary>
	public string FileDirectory = DEFAULT_FILE_DIRECTORY;

	/// <summary>
	/// 預設使用的組件位置
	/// </summary>
	public bool DefaultComponentPosition = true;

	/// <summary>
	/// This and the next Use flags are read by their lazy properties and by _UpdateComponent.
	/// Turning one off destroys the matching child on the next access.
	/// </summary>
	public bool UsePromptComponent;

	public bool UseSelectedComponent;

	public bool UseGuildComponent;

	public bool UseClassComponent;

	public bool UseRareComponent;

	/// <summary>
	/// 顯示名稱
	/// </summary>	
	public bool UseTitleLabel;
    /// <summary>
    /// AmountTip and _Reposition create, keep or destroy the SimpleAmountTip child according to
    /// this flag.
    /// </summary>
    public bool ApplyRenderAmountTip;
	/// <summary>
	/// Read by RenderDecorationBackground, and by the depth setter, which then keeps Background
	/// above the decoration.
	/// </summary>
	public bool UseDecorationBackground;
	/// <summary>
	/// Enables the ui_list_box rarity sprite that _UpdateComponent builds from NewRarity.
	/// </summary>
	public bool UseNewRareComponent;
	/// <summary>
	/// Bind sets this from the card or item rarity. Only values above zero produce a sprite, for
	/// example 4 gives prefab "Prefabs/Cards/ui_list_box04".
	/// </summary>
	private int NewRarity; 
	/// <summary>
	/// The instantiated sprite is cached here and compared by name prefix to decide whether it must
	/// be replaced.
	/// </summary>
	private UISprite NewRaritySprite; 
	/// <summary>
	/// Bind sets this to true and Clear sets it to false. _UpdateComponent applies it as the active
	/// state of NewRaritySprite even when UseNewRareComponent is off.
	/// </summary>
	private bool ViewNewRarity;

	/// <summary>
	/// _Reposition resizes the background to its texture only when this is true and the background
	/// has no anchor.
	/// </summary>
	public bool makePixelPerfect =true;

	/// <summary>
	/// 秀哪一個類型的卡片類型(ET_XXX)
	/// </summary>
	public short Category =-1;

	/// <summary>
	/// Both colours are applied only by _DataLabelInitAndAnchor, to the cost and lv labels
	/// respectively.
	/// </summary>
	private UnityEngine.Color32 _LabelCostColor = new Color32(64,255,69,255);
	private UnityEngine.Color32 _LabelLvColor = new Color32(255,184,255,255);

    /// <summary>
    /// Each read calls AddMissingComponent, so this property never returns null for a live
    /// GameObject.
    /// </summary>
    public UIEventListener eventListener { get { return NGUITools.AddMissingComponent<UIEventListener>(this.gameObject); } }

	/// <summary>
	/// Assigning a texture, including null, flags a reposition so _Reposition can apply the default
	/// background, tint and collider.
	/// </summary>
	public Texture mainTexture{
		get{ return Background.mainTexture; }
		set{
			Background.mainTexture = value;
			RepositionNow = true;
		}
	}

	public UITexture Background { get { return NGUITools.AddMissingComponent<UITexture>(this.gameObject); } }

	public bool HasBackgroundTexture{ get { return Background.mainTexture != null; } }

	/// <summary>
	/// The getter falls back to 0 when NGUIUtil.ComponentDepth has no value. The setter adjusts the
	/// whole hierarchy, then lifts Background just above the decoration; for example, decoration 5
	/// and background 5 makes the background 6. Reading Decoration here runs
	/// RenderDecorationBackground, which also resets the decoration depth to one below Background.
	/// </summary>
	public int depth
	{
		get { return NGUIUtil.ComponentDepth(this.gameObject).GetValueOrDefault(); }
		set
		{
			NGUIUtil.AdjustDepth(this.gameObject, value);
			if (this.UseDecorationBackground &&
			    this.Decoration.depth >= this.Background.depth)
			{
				this.Background.depth = this.Decoration.depth + 1;
			}
		}
	}

	private UIIcon.Prompt _prompt = UIIcon.Prompt.None;
	public UIIcon.Prompt prompt
	{
		get { return _prompt; }
		set
		{
			_prompt = value;
			RepositionNow = true;
		}
	}

	/// <summary>
	/// A null texture counts as not default. _RenderRarity and _Reposition use this to hide rarity
	/// content and the amount tip on placeholder icons.
	/// </summary>
	public virtual bool IsDefault
	{
		get {
			if(Background.mainTexture != null) 
				return Background.mainTexture.name == DefaultBackgroundTextureName;
			return false;
		}
	}

	/// <summary>
	/// This getter has side effects. With the flag on, it returns the SimpleTab from AddNewChild
	/// under the Prompt name. With the flag off, it destroys any Prompt child and returns null, so
	/// callers must check the flag before using the result.
	/// </summary>
	protected SimpleTab promptTab
	{
		get {
			string name = Composition.Prompt.ToString();
			if (UsePromptComponent)
			{
				return base.transform.AddNewChild<SimpleTab>(name, addCollider: true);
			}
			else 
			{
				Transform trans = base.transform.Find(name);
				if (trans != null)			
					trans.gameObject.Destroy();
				return null;
			}
		}
	}

	/// <summary>
	/// The atlas is loaded from Resources on every read. A missing atlas logs a warning and yields
	/// null, which RenderDecorationBackground then assigns.
	/// </summary>
	protected override UIAtlas DefaultDecorationAtlas
	{
		get{
			string path = GameConfigDefined.AtlasDir+"CardDecorationAtlas";
			UIAtlas res = Resources.Load<UIAtlas>(path);
			if(res == null){
				Debug.LogWarning(string.Format("{0}::DefaultDecorationAtlas - atlas isn`t exist at '{1}'",this.ToString(),path));
			}
			return res;
		}
	}

	public bool Selected{
		get{ return _Selected; }
		set{ 
			_Selected = value;
			RepositionNow = true;
		}
	}
	private bool _Selected = false;

	/// <summary>
	/// The object is resolved lazily through _GetSelected. With the flag off, both the cached
	/// SelectItem and its GameObject are destroyed and null is returned.
	/// </summary>
	public GameObject Select{
		get{ 
			if(UseSelectedComponent){
				if(SelectItem == null){
					SelectItem = _GetSelected();
				}
			}else{
				if(SelectItem != null) 
					SelectItem.Destroy();
				SelectItem = null;
			}
			return SelectItem; 
		}
	}

	/// <summary>
	/// 該卡片目前的狀態(技能不足；體力不足...等狀態）
	/// </summary>
	public bool Status{
		get{ return _Status; }
		// _Reposition uses this flag to tint the background and sub-icons with StatusColor.
		set{_Status = value; RepositionNow = true;}
	}
	private bool _Status = false;

	/// <summary>
	/// The GuildIcon, ClassIcon and RarityIcon properties share one pattern: the child is cached
	/// after the first successful _Get call and destroyed once its Use flag is false. The result
	/// can still be null when the prefab fails to load.
	/// </summary>
	public UIGuildIcon GuildIcon
	{
		get
		{
			if (UseGuildComponent)
			{
				if (_GuildIcon == null)
				{
					_GuildIcon = _GetGuild();
				}
			}
			else 
			{
				if (_GuildIcon != null) 
				{
					_GuildIcon.gameObject.Destroy ();
				}
				_GuildIcon = null;
			}
			return _GuildIcon;
		}
	}
	private UIGuildIcon _GuildIcon;

	public UIClassIcon ClassIcon
	{
		get
		{
			if (UseClassComponent)
			{
				if (_ClassIcon == null)
				{
					_ClassIcon = _GetClass();
				}
			}
			else 
			{
				if (_ClassIcon != null) 
				{
					_ClassIcon.gameObject.Destroy ();
				}
				_ClassIcon = null;
			}
			return _ClassIcon;
		}
	}
	private UIClassIcon _ClassIcon;

	public UIRarityIcon RarityIcon
	{
		get
		{
			if (UseRareComponent)
			{
				if (_RarityIcon == null)
				{
					_RarityIcon = _GetRarity();
				}
			}
			else 
			{
				if (_RarityIcon != null) 
				{
					_RarityIcon.gameObject.Destroy ();
				}
				_RarityIcon = null;
			}
			return _RarityIcon;
		}
	}
	private UIRarityIcon _RarityIcon = null;

	/// <summary>
	/// No instance is cached, so each read finds or creates the TitleLabel child. With the flag
	/// off, each read destroys any existing label and returns null.
	/// </summary>
	public UILabel TitleLabel
	{
		get
		{
            UILabel titleLabel = null;
			if (UseTitleLabel)
			{
				titleLabel = _GetTitleLabel();
			}
            else{
                Transform src = base.transform.Find(Composition.TitleLabel.ToString());
				if (src != null) 
					src.gameObject.Destroy (); 
            }
            return titleLabel;
		}
	}

	/// <summary>
	/// This is not a plain getter. Every read runs RenderDecorationBackground, which may create the
	/// child, reset its depth or destroy it.
	/// </summary>
	public UISprite Decoration{
		get {
			return RenderDecorationBackground(); 
		}
	}

    /// <summary>
    /// The decoration is kept one depth below Background (background 10 gives decoration 9), so it
    /// draws behind the texture. An atlas is only assigned when the sprite has none, which leaves
    /// an atlas set in the prefab unchanged.
    /// </summary>
    public virtual UISprite RenderDecorationBackground(){
        string decorationName = Composition.Decoration.ToString ();
        Transform decoration = base.transform.Find (decorationName);
        if (UseDecorationBackground){
            if (decoration == null) {
                decoration = base.transform.AddNewChild(decorationName, addCollider: true);
            }
            var decoration_icon = NGUITools.AddMissingComponent<UISprite>(decoration.gameObject);
            decoration_icon.depth = Background.depth - 1;
            if (decoration_icon != null && decoration_icon.atlas == null)
            {
                decoration_icon.atlas = DefaultDecorationAtlas;
            }
            return decoration_icon;

        }else{
            if (decoration != null)
            {
                decoration.gameObject.Destroy();
            }
            return null;
        }
    }

	/// <summary>
	/// An empty name returns null and leaves the current texture alone. Otherwise the path is tried
	/// through Resources first and then FileLoader. The result is assigned even when both loads
	/// fail, which leaves mainTexture null for _Reposition to replace with the default.
	/// </summary>
	public virtual Texture BackgroundResource(string spriteName)
	{
		if (!string.IsNullOrEmpty (spriteName)) 
		{
            // Appending the slash changes FileDirectory permanently, so later loads reuse the
            // corrected directory.
            if(!FileDirectory.LastContains("/").Value)
				FileDirectory += "/";

			string filePath = FileDirectory + spriteName;
            Texture2D texture2D = Resources.Load<Texture2D>(filePath);
            if(texture2D == null) 
                texture2D = FileLoader.Load<Texture2D>(filePath);

            mainTexture = texture2D;
			return mainTexture;
		}
		return null;
	}

	/// <summary>
	/// 設定作為預設空白卡片
	/// </summary>
	public virtual Texture DefaultBackground()
	{
		// The lookup order is Resources at FileDirectory plus the name, then Resources at
		// GameConfigDefined.TextureRoot plus the name, then FileLoader at that second path. The
		// name is concatenated as-is, with no slash added.
		Texture res = Resources.Load<Texture>(this.FileDirectory + this.DefaultBackgroundTextureName);
        if (res == null){
            var filePath = GameConfigDefined.TextureRoot + this.DefaultBackgroundTextureName;
            res = Resources.Load<Texture>(filePath);
            if(res == null) 
                res = FileLoader.Load<Texture>(filePath);
        }
		mainTexture = res;
		return mainTexture;
	}

	/// <summary>
	/// Only per-binding state is reset. The Use flags, NewRarity and existing child widgets stay,
	/// and the raised RepositionNow makes _Reposition reload the default background when
	/// renderDefaultBGIfMainBGNotExist is set.
	/// </summary>
	public override void Clear()
	{
		_Selected = false;
		_Status = false;
		ClearNow = false;
		Parameter = null;
		Background.mainTexture = null;
		ViewNewRarity = false;
		RepositionNow = true;
	}

	/// <summary>
	/// A null argument does nothing. The type checks use exact GetType equality, so subclasses of
	/// CardTable.Item or ItemTable.Item, and any other DataItem, get no icon name. Such data falls
	/// back to DefaultBackground with a null title, and NewRarity and ViewNewRarity are left
	/// unchanged.
	/// </summary>
	public virtual void Bind(DataItem data)
	{
		if (data != null) 
		{
			string iconName = null;
			string name = null;
			Parameter = (data);
			if (data.GetType () == typeof(CardTable.Item)) 
			{
				var card = (CardTable.Item)data;
				iconName = card.smallFile;
				name = card.name;
				NewRarity = card.rarity;
				ViewNewRarity = true;
			} else if (data.GetType () == typeof(ItemTable.Item)) {
				var item = (ItemTable.Item)data;
				iconName = item.smallFile;
				name = item.name;
				NewRarity = item.rarity;
				ViewNewRarity = true;
			}
	
			if (!string.IsNullOrEmpty(iconName)) 
			{
				BackgroundResource (iconName);
			} 
			else
			{
				DefaultBackground (); 
			}

			//if card show title visible
			if (UseTitleLabel && TitleLabel != null)
			{
				TitleLabel.text = name;
			}			
			RepositionNow = true;
		}
	}

	/// <summary>
	/// Setting UseGuildComponent first makes the GuildIcon getter create the child before it is
	/// shown and given its value. Reposition then applies the new value immediately instead of
	/// waiting for the next frame.
	/// </summary>
	public void ShowGuild(int guild)
	{ 
		UseGuildComponent = true;
		GuildIcon.enabled = true;
		GuildIcon.gameObject.Show ();
		GuildIcon.PresentValueTypeNow = guild;
		if (!GuildIcon.gameObject.activeSelf) 
		{
			GuildIcon.gameObject.Show ();
		}
		GuildIcon.Reposition ();
	}

	/// <summary>
	/// Mirrors ShowGuild for the class icon.
	/// </summary>
	public void ShowClass(int classType)
	{ 
		UseClassComponent = true;
		ClassIcon.enabled = true;
		ClassIcon.gameObject.Show ();
		ClassIcon.PresentValueTypeNow = classType;
		if (!ClassIcon.gameObject.activeSelf) 
		{
			ClassIcon.gameObject.Show ();
		}
		ClassIcon.Reposition ();
	}

	/// <summary>
	/// Values rejected by GameDefines.ContainItemType return null. Accepted values with no case
	/// here map to plain UIIcon. These cases must stay in step with CreateByType, which uses the
	/// same numbers.
	/// </summary>
	public static Type GetTypeByCardType(int cardType)
	{
		if (GameDefines.ContainItemType (cardType)) 
		{
			Type t = null;
			switch (cardType) {
			case 10:
				t = typeof(UIHeadSculpture);
				break;
			case 20:
				t = typeof(UIEquipSculpture);
				break;
			case 21:
				t = typeof(UIForgingSculpture);
				break;
			case 11:
				t = typeof(UIExperienceSculpture);
				break;
			case 12:
				t = typeof(UISpiritSculpture);
				break;
			case 13:
				t = typeof(UISkillSculpture);
				break;
			case 30:
				t = typeof(UIMaterialSculpture);
				break;
			default:
				t = typeof(UIIcon);
				break;
			}
			return t;
		}
		return null;
	}

	/// <summary>
	/// Returns the first enabled UIIcon, in GetComponents order, including subclasses. Null or
	/// fully disabled objects return false with a null out value.
	/// </summary>
	public static bool TryGetWorkinUI(GameObject gameObject ,out UIIcon WorkinComponent)
	{
		WorkinComponent = null;

		if (gameObject != null)
		{
			var icons = gameObject.GetComponents<UIIcon> ();
			for (int i = 0; i < icons.Length; i++) 
			{
				if(icons[i].enabled){
					WorkinComponent = icons[i];
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Looks for a component whose runtime type is exactly the mapped type, so a base UIIcon does
	/// not satisfy a request for a subclass. A missing one is added. Values rejected by
	/// ContainItemType, and a null object, return null.
	/// </summary>
	public static UIIcon AddIconComponentByType(GameObject gameObject, int cardType)
	{
		if (gameObject != null) 
		{
			UIIcon comp = null;
			if (GameDefines.ContainItemType (cardType)) {
				bool found = false;
				var components = gameObject.GetComponents<UIIcon> ();
				Type t = GetTypeByCardType (cardType);
				for (int i = 0; i < components.Length; i++) {
					var component = components[i];
					if (component.GetType () == t) {
						found = true;
						comp = component;
						break;
					}
				}
				if (!found) 
				{
					return gameObject.AddComponent(t) as UIIcon;
				}
				else
				{
					return comp;
				}
			}
		}
		return null;
	}

	public static UIIcon Create()
	{
		return UnityUtil.Create<UIIcon> (RESOURCE_SELF);
	}


	/// <summary>
	/// Unlike GetTypeByCardType, there is no ContainItemType check, so any unmatched value yields a
	/// plain UIIcon. The short cast wraps values outside the short range, so 40000 becomes -25536.
	/// </summary>
	public static UIIcon CreateByType(int __CardType)
	{
		UIIcon comp = null;
		switch (__CardType) 
		{
		case 10:
			comp = UIHeadSculpture.Create();
			break;

		case 20:
			comp = UIEquipSculpture.Create();
			break;

		case 21:
			comp = UIForgingSculpture.Create();
			break;

		case 11:
			comp = UIExperienceSculpture.Create();
			break;

		case 12:
			comp = UISpiritSculpture.Create();
			break;

		case 13:
			comp = UISkillSculpture.Create();
			break;

		case 30:
			comp = UIMaterialSculpture.Create();
			break;

		default:
			comp = UIIcon.Create ();
			break;
		}

		if (comp != null) 
		{
			comp.Category = (short)__CardType;
		}
		return comp;
	}

	private GameObject _lastFrame;

	/// <summary>
	/// Returns null until RenderLargeRarityFrame has instantiated a frame.
	/// </summary>
	protected UIWidget rarityFrameWidget{ get{ return _lastFrame!=null ? _lastFrame.GetComponent<UIWidget>() : null; }}

	/// <summary>
	/// Only lv and cost labels receive a colour and anchors. For both kinds, and for any other
	/// composition, the label gets an outline, depth Background plus 99 (background 10 gives 109),
	/// cleared text and active state. Anchor offsets are relative to this transform: lv spans from
	/// left+20 to horizontal middle+15, and from bottom+22 to vertical middle−25.
	/// </summary>
	protected virtual void _DataLabelInitAndAnchor(UIDataView data, UIDataView.Composition composition)
	{
		if (data == null) 
			return;
		
		var label = data.GetComposition<UILabel> (composition);
		
		if (label == null) 
			return;
		
		if (composition == UIDataView.Composition.lv) 
		{
			label.alignment = NGUIText.Alignment.Left;
			label.color = _LabelLvColor;

			if(DefaultComponentPosition)
			{
				label.SetAnchor (transform);
				label.topAnchor.Set (0.5f, -25f);
				label.bottomAnchor.Set (0f, 22f);
				label.leftAnchor.Set (0f, 20f);
				label.rightAnchor.Set (0.5f, 15f);
			}
		} 
		else if (composition == UIDataView.Composition.cost) 
		{ 
			label.pivot = UIWidget.Pivot.Center;
			label.fontSize = 26;
			label.color = this._LabelCostColor;
			
			if(DefaultComponentPosition)
			{
				label.SetAnchor (transform);
				// Cost spans from top−2 down to vertical middle+45, inset 45 pixels from each
				// side.
				label.topAnchor.Set (1f, -2f);
				label.bottomAnchor.Set (0.5f, 45f);
				label.leftAnchor.Set (0, 45f);
				label.rightAnchor.Set (1, -45f);
			}
		}
		
		// Anchors set above are cancelled for every composition when default positioning is off.
		if(!DefaultComponentPosition)
			label.CancelAnchor ();
		
		label.effectStyle = UILabel.Effect.Outline;
		label.depth = Background.depth + 99;
		label.text = null;
		label.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Sub-components are synced in a fixed order: guild, class, prompt, select, rare, new-rarity
	/// sprite, title, decoration. _RenderGuild and _RenderClass compare against NewRaritySprite
	/// before it is refreshed later in this pass, so a rarity sprite created now only affects their
	/// depth on the next pass.
	/// </summary>
	void _UpdateComponent()
	{
		string name = null;
		Transform composition = null;


		name = Composition.Guild.ToString ();
		composition = base.transform.Find (name);
		if (UseGuildComponent) 
		{
			_GuildIcon = _RenderGuild ();
		}
		else
		{
			if (composition != null) 
			{
				composition.gameObject.Destroy ();
			}
			_GuildIcon = null;
		}

		name = Composition.Class.ToString ();
		composition = base.transform.Find (name);
		if (UseClassComponent) 
		{
			_ClassIcon = _RenderClass ();
		}
		else
		{
			if (composition != null) 
			{
				composition.gameObject.Destroy ();
			}
			_ClassIcon = null;
		}


		name = Composition.Prompt.ToString ();
		composition = base.transform.Find (name);
		if (UsePromptComponent) 
		{
			// The atlas is reloaded on every pass and the depth is fixed at 10. The "StatusA_"
			// prefix is only a fallback when the tab has none.
			promptTab.atlas = Resources.Load<UIAtlas> (GameConfigDefined.AtlasDir + "CardDecorationAtlas");
			promptTab.depth = 10;
			promptTab.AllowAttachSwitchOnClick = false;
			if (string.IsNullOrEmpty(promptTab.Prefix)) {
				promptTab.Prefix = "StatusA_";
			}
			if (_prompt != UIIcon.Prompt.None) {
				promptTab.Value = (int)this._prompt;
                promptTab.CheckInitValid ();
				promptTab.RefreshImmediate ();
                promptTab.gameObject.SetActive (true);
				// The tab background is anchored to the bottom-right corner of Background and
				// sized to its atlas sprite. A 30×20 sprite spans right−30 to right and bottom to
				// bottom+20.
				UISpriteData sprite = promptTab.BGUISprite.GetAtlasSprite ();
                float y_tmp = (float)sprite.height;
                float x_tmp = -sprite.width;
                promptTab.BGUISprite.SetAnchor(this.Background.transform);
                promptTab.BGUISprite.topAnchor.Set(0,y_tmp);
                promptTab.BGUISprite.bottomAnchor.Set(0,0);
                promptTab.BGUISprite.leftAnchor.Set(1,x_tmp);
                promptTab.BGUISprite.rightAnchor.Set(1,0);
			}else{
				promptTab.gameObject.SetActive(false);
			}
		}else if (composition != null) 
		{
			composition.gameObject.Destroy ();
		}

		name = Composition.SelectSprite.ToString ();
		composition = base.transform.Find (name);
		if (UseSelectedComponent) 
		{
			_RenderSelected ();
		}
		else
		{
			if (composition != null) 
			{
				composition.gameObject.Destroy ();
			}
			this.SelectItem = null;
		}

		name = Composition.Rare.ToString ();
		composition = base.transform.Find (name);
		if (UseRareComponent) 
		{
			_RarityIcon = _RenderRarity ();
		}
		else
		{
			if (composition != null) 
			{
				composition.gameObject.Destroy ();
			}
			_RarityIcon = null;
		}

		if (UseNewRareComponent) 
		{
			string newrarity = null;

			if(NewRarity > 0)
			{
				// Rarity 3 gives "ui_list_box03" and rarity 12 gives "ui_list_box012". Zero or
				// below produces no sprite and leaves any existing one in place.
				newrarity = "ui_list_box0" + NewRarity;
			}
				
			if (newrarity != null) 
			{	
				// A cached sprite whose object name does not start with the wanted prefab name
				// (ordinal comparison) is destroyed, so a rarity change swaps the prefab.
				if (NewRaritySprite != null && !NewRaritySprite.name.StartsWith(newrarity,
			                              StringComparison.Ordinal)) {
					GameObject.Destroy (NewRaritySprite.gameObject); 
					NewRaritySprite = null; 
				}

				if (NewRaritySprite == null) { 
					var go = this.transform.AddChild("Prefabs/Cards/"+newrarity); 
					NewRaritySprite = go.gameObject.GetComponent<UISprite>(); 
				} 

				// The sprite sits at Background plus 1 and its first child at Background plus 2,
				// which keeps both above the icon texture.
				if (NewRaritySprite != null && Background != null) { 
					NewRaritySprite.depth = Background.depth+1; 
					var sub_go = NewRaritySprite.transform.GetChild (0);
					if(sub_go!=null)
					{
						var nr_sub = sub_go.GetComponent<UISprite> ();
						nr_sub.depth = Background.depth + 2; 
					}
				} 
			}
		}

		if (NewRaritySprite!=null) 
		{
			NewRaritySprite.gameObject.SetActive (ViewNewRarity); 
		}

		name = Composition.TitleLabel.ToString ();
		composition = base.transform.Find (name);
		if (UseTitleLabel) 
		{
			_RenderTitleLabel ();
		}
		else if (composition != null) 
		{
			composition.gameObject.Destroy ();
		}

		// Each Decoration read reruns RenderDecorationBackground. The decoration is only shown
		// when DecorationSpriteName exists in its atlas, and is disabled otherwise.
		if(Decoration != null) 
		{
			Decoration.enabled = true;
			if(Decoration.atlas != null && Decoration.atlas.GetListOfSprites().Contains(DecorationSpriteName)){
				Decoration.spriteName = DecorationSpriteName;
				Decoration.MakePixelPerfect();
			}else{
                Decoration.enabled = false;
			}
		}
	}

	/// <summary>
	/// Unlike the other sub-components, the title label child is created without a collider.
	/// </summary>
	protected UILabel _GetTitleLabel()
	{
		string name = Composition.TitleLabel.ToString ();
		Transform srcTrans = base.transform.Find (name);
        if (srcTrans == null)
        {
            srcTrans = base.transform.AddNewChild(name, addCollider: false);
        }
		return NGUITools.AddMissingComponent<UILabel>(srcTrans.gameObject);
	}

    /// <summary>
    /// The prefab instance is renamed to the Composition name so later Find calls reuse it instead
    /// of instantiating again. Init runs only while IsInitialized is false. A failed load logs an
    /// error and returns null.
    /// </summary>
    protected UIRarityIcon _GetRarity()
	{
		string name = null;
		Transform src = null;

		name = Composition.Rare.ToString ();
		src = base.transform.Find (name);
		if(src == null)
        {
            src = base.transform.AddChild(RESOURCE_RARITYICON);
            if (src == null)
            {
                Debug.LogError(string.Format("{0}::{1} - lost prefabs in '{2}'", this.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name,RESOURCE_RARITYICON));
				return null;
			}
			src.name = name;
		}

		var rarityIconComponent = src.GetComponent<UIRarityIcon>();
		if(!rarityIconComponent.IsInitialized)
		{
			rarityIconComponent.Init();
		}
		return rarityIconComponent;
	}

	/// <summary>
	/// Same find-or-instantiate-then-Init flow as _GetRarity, for the guild prefab.
	/// </summary>
	protected UIGuildIcon _GetGuild()
	{		
		string name = null;
		Transform src = null;

		name = Composition.Guild.ToString ();
		src = base.transform.Find (name);
		if(src == null)
		{
            src = base.transform.AddChild(RESOURCE_GUILDICON);
            if (src == null)
            {
                Debug.LogError(string.Format("{0}::{1} - lost prefabs in '{2}'", this.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, RESOURCE_GUILDICON));
				return null;
			}
			src.name = name;
		}

		var guildIconComponent = src.GetComponent<UIGuildIcon>();
		if(!guildIconComponent.IsInitialized)
		{
			guildIconComponent.Init();
		}
		return guildIconComponent;
	}

	/// <summary>
	/// Same find-or-instantiate-then-Init flow as _GetRarity, for the class prefab.
	/// </summary>
	protected UIClassIcon _GetClass()
	{
		string name = null;
		Transform src = null;

		name = Composition.Class.ToString ();
		src = base.transform.Find (name);
		if(src == null)
		{
            src = base.transform.AddChild(RESOURCE_CLASSICON);
            if (src == null)
            {
				Debug.LogError(string.Format("{0}::{1} - lost prefabs in '{2}'", this.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, RESOURCE_CLASSICON));
				return null;
			}
			src.name = name;
		}

		var classIconComponent = src.GetComponent<UIClassIcon>();
		if(!classIconComponent.IsInitialized)
		{
			classIconComponent.Init();
		}
		return classIconComponent;
	}
	
	/// <summary>
	/// Uses an empty AddNewChild object with a collider rather than a prefab, then adds UIPrompt if
	/// it is missing.
	/// </summary>
	protected UIPrompt _GetPrompt()
	{
		string name = null;
		Transform src = null;
		
		name = Composition.Prompt.ToString ();
		src = base.transform.Find (name);
		if(src == null)
		{
            src = base.transform.AddNewChild(name,addCollider: true);
            if (src == null)
            {
				Debug.LogError(string.Format("{0}::{1} - lost prefabs in '{2}'", this.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, RESOURCE_PROMPT));
				return null;
			}
		}
		
		var promptComponent = NGUITools.AddMissingComponent<UIPrompt>(src.gameObject);
		if(!promptComponent.IsInitialized)
		{
			promptComponent.Init();
		}
		return promptComponent;
	}
	
	/// <summary>
	/// Only active children are searched here, so an inactive tip is not found. With the flag on, a
	/// new tip is created in that case. With the flag off, an active tip is destroyed and null is
	/// returned.
	/// </summary>
	public GameObject AmountTip
	{
        get { 
            SimpleAmountTip tip = base.GetComponentInChildren<SimpleAmountTip>();
            if(ApplyRenderAmountTip)
            {
                if(tip == null)
                {
                    tip = new GameObject("Amount").AddComponent<SimpleAmountTip>();
                    tip.Append(this);
                }
                return tip.gameObject;
            }
            else
            {
                if (tip != null) tip.gameObject.Destroy();
            }
            return null;
        }
    }

    /// <summary>
    /// Passing true includes inactive children, so this can report a tip that AmountTip itself
    /// cannot find.
    /// </summary>
    public bool hasAmountTip{
        get{ return base.gameObject.GetComponentInChildren<SimpleAmountTip>(true) != null; }
    }

	/// <summary>
	/// There are three cases. An external SelectItem replaces any other SelectSprite child and is
	/// reparented and renamed. With no SelectItem, an existing SelectSprite child is reused.
	/// Otherwise a new child with a collider and a UISprite is created.
	/// </summary>
	protected GameObject _GetSelected()
	{		
		string name = null;
		Transform composition = null;
		name = Composition.SelectSprite.ToString();
		composition = base.transform.Find(name);

		if(SelectItem != null)
		{
			if(composition == null || SelectItem != composition.gameObject){
				if(composition != null)
					composition.gameObject.Destroy();
				composition = SelectItem.transform;
                composition.AppendTo(this.transform);
				composition.name = name;
			}
		}else{
			if(composition == null)
			{
                composition = this.transform.AddNewChild(name, addCollider: true);
                NGUITools.AddMissingComponent<UISprite>(composition.gameObject);
			}
		}
		return composition.gameObject;
	}

	/// <summary>
	/// The label depth is raised to at least Background plus 2, and DefaultFont is used only when
	/// no font is set. With default positioning, the label occupies a 22-pixel strip directly below
	/// the icon's bottom edge, because the top anchor is set to the bottom edge with offset 0.
	/// </summary>
	protected virtual UILabel _RenderTitleLabel()
	{
		var label = _GetTitleLabel(); 
		if(label != null)
		{
			label.fontSize = 20;
			label.effectStyle = UILabel.Effect.Outline;
			if(label.depth <= Background.depth){
				label.depth = Background.depth + 2;
			}
			if(label.trueTypeFont == null && label.bitmapFont == null){
				label.trueTypeFont = DefaultFont;
			}
			if(DefaultComponentPosition)
			{
				label.SetAnchor(this.gameObject, 0, -22, 0, 0);
				label.topAnchor.Set(0,0);
				label.Update();
			}
			else
			{
				label.CancelAnchor();
			}
		}
		return label;
	}

	/// <summary>
	/// Applies the status tint, depth and placement. The guild sprite is lifted two above
	/// NewRaritySprite when one exists (rarity depth 11 makes the guild sprite 13), or otherwise
	/// two above Background. It is anchored as a 40×40 box in the top-right corner.
	/// </summary>
	protected virtual UIGuildIcon _RenderGuild()
	{
		var component = _GetGuild(); 
		if (component != null) 
		{
			if(_Status)
			{
				component.BackgroundSprite.color = StatusColor;
			}
			else
			{
				//使用現有Prefab就OK
				component.BackgroundSprite.color = Color.white;
			}
			if(NewRaritySprite !=null && component.BackgroundSprite.depth <= NewRaritySprite.depth){
				component.BackgroundSprite.depth = NewRaritySprite.depth + 2;
			}else if(component.BackgroundSprite.depth <= Background.depth){
				component.BackgroundSprite.depth = Background.depth + 2;
			}

			if(DefaultComponentPosition)
			{
				component.BackgroundSprite.SetAnchor(Background.transform);
				component.BackgroundSprite.topAnchor.Set(1, 0);
				component.BackgroundSprite.bottomAnchor.Set(1, - 40);
				component.BackgroundSprite.leftAnchor.Set(1, - 40);
				component.BackgroundSprite.rightAnchor.Set(1, 0);
				component.BackgroundSprite.Update();
			}
			else
			{
				component.BackgroundSprite.CancelAnchor();
			}
			component.RepositionNow = true;
		}
		return component;
	}

	/// <summary>
	/// Uses the same tint and depth rules as _RenderGuild, but anchors a 40×40 box in the top-left
	/// corner of Background.
	/// </summary>
	protected virtual UIClassIcon _RenderClass()
	{
		var component = _GetClass(); 
		if (component != null)
		{
			if(_Status)
			{
				component.BackgroundSprite.color = StatusColor;
			}
			else
			{
				//使用現有Prefab就OK
				component.BackgroundSprite.color = Color.white;
			}

			if(NewRaritySprite !=null && component.BackgroundSprite.depth <= NewRaritySprite.depth){
				component.BackgroundSprite.depth = NewRaritySprite.depth + 2;
			}else if(component.BackgroundSprite.depth <= Background.depth){
				component.BackgroundSprite.depth = Background.depth + 2;
			}

            if (DefaultComponentPosition)
            {
				component.BackgroundSprite.SetAnchor(Background.transform);
                component.BackgroundSprite.topAnchor.Set(1,0);
                component.BackgroundSprite.bottomAnchor.Set(1,-40);
                component.BackgroundSprite.leftAnchor.Set(0,0);
                component.BackgroundSprite.rightAnchor.Set(0,40);
                component.BackgroundSprite.Update();
            }
            else
            {
                component.BackgroundSprite.CancelAnchor();
            }
			component.RepositionNow = true;
		}
		return component;
	}
	
	/// <summary>
	/// The selection object always sits at Background plus 2. Sprite setup runs only when no
	/// external SelectItem exists. A SelectSpriteName missing from DecorationAtlas clears the
	/// sprite's atlas and logs a warning.
	/// </summary>
	protected virtual GameObject _RenderSelected()
	{
		var gameObject = _GetSelected ();
		NGUIUtil.AdjustDepth (gameObject, this.Background.depth + 2);
		if (_Selected) 
		{
			gameObject.Show();
			if(SelectItem == null) 
			{
				var sprite = gameObject.GetComponent<UISprite> ();
				if (sprite != null)
				{
					if(DecorationAtlas.GetListOfSprites().Contains(SelectSpriteName))
					{
						sprite.atlas = DecorationAtlas;
						sprite.spriteName = SelectSpriteName;
						sprite.MakePixelPerfect();

						if (DefaultComponentPosition)
						{
							sprite.SetPerfectAnchor(Background.transform);
							sprite.Update();
						}
						else
						{
							sprite.CancelAnchor();
						}
					}
					else
					{
						sprite.atlas = null;
						Debug.LogWarning(string.Format("{0}::{1} - select sprite name '{2}' isn`t in atlas '{3}'",
							this.ToString(),System.Reflection.MethodBase.GetCurrentMethod().Name,SelectSpriteName,DecorationAtlas.name));
					}
				}
			}
		} 
		else 
		{
			gameObject.Hide ();
		}
		return gameObject;
	}

	protected virtual UIRarityIcon _RenderRarity()
	{
		var component = _GetRarity(); 
		if (component != null)
		{
			// Passing true includes inactive child sprites, so every sprite in the rarity icon
			// gets the tint.
			UISprite[] sprites = component.gameObject.GetComponentsInChildren<UISprite>(true);
			if(_Status)
			{
				for(int i = 0;i < sprites.Length;i++){
					sprites[i].color = StatusColor;
				}
				if(component.ContentLabel != null){
					component.ContentLabel.gradientTop = StatusLabelGradientTopColor;
				}
			}
			else
			{
				for(int i = 0;i < sprites.Length;i++){
					//使用現有Prefab就OK
					sprites[i].color = Color.white;
				}

				if(component.ContentLabel != null){
					component.ContentLabel.gradientTop = Color.white;
				}
			}

            // Placeholder icons hide the rarity content, so an empty slot shows no rarity value.
            if (this.IsDefault)
            {
                component.ContentActive = false;
            }
            else
                component.ContentActive = true;


			if(component.Depth <= Background.depth){
				component.Depth = Background.depth + 1;
			}
			
			if(DefaultComponentPosition)
			{
				// With default positioning, the widget spans from Background's left edge to its
				// horizontal middle−26, and from bottom+40 to its vertical middle.
				component.Widget.SetAnchor(Background.transform);
				component.Widget.topAnchor.Set(0.5f, 0);
				component.Widget.bottomAnchor.Set(0, 40);
				component.Widget.leftAnchor.Set(0, 0);
				component.Widget.rightAnchor.Set(0.5f, -26);
				component.Widget.Update();
			}
			else
			{
				component.Widget.CancelAnchor();
			}
			component.RepositionNow = true;
		}
		return component;
	}

	/// <summary>
	/// Zero or negative rarity does nothing and leaves any existing frame visible. The number is
	/// zero-padded to two digits, so 7 gives "CardArtworkFrame07". A missing prefab logs an error
	/// and leaves _lastFrame null, so the next call tries again.
	/// </summary>
	protected void RenderLargeRarityFrame(int rarity)
	{
		if (rarity > 0) 
		{
			var subPath = string.Format("{0}{1}", LARGE_RARITYFRAME_PREFIX_FORMAT, rarity.ToString().PadLeft(2,'0'));
			if (_lastFrame != null && _lastFrame.name != subPath) {
				GameObject.Destroy(_lastFrame);
				_lastFrame = null;
			}
			if (_lastFrame == null) {
				var fullPath = GameConfigDefined.CardPrefabDir+subPath;
                var result_frame = this.gameObject.AddChild(fullPath);
				if (result_frame == null) {
					Debug.LogError (string.Format ("{0}::RenderLargeRarityFrame - lost prefab '{1}'", this.ToString (), fullPath));
				} else {
					result_frame.name = subPath;
				}
				_lastFrame = result_frame;
			}

			if (_lastFrame != null) {
				var widget = _lastFrame.GetComponent<UIWidget> ();
				widget.enabled = true;
				if (widget.depth <= Background.depth) {
					widget.depth = Background.depth + 1;
				}
			}
		}
	}

    /// <summary>
    /// When several UIIcon components share this GameObject, enabling is skipped so one of them
    /// does not toggle children that another owns. Otherwise Background and every child are
    /// reactivated before the base handler runs.
    /// </summary>
    protected override void OnEnable()
    {
        var components = base.gameObject.GetComponents<UIIcon>();
        if (components != null && components.Length > 1)
        {
            Debug.LogWarning(string.Format("{0}::OnEnable - has more '{1}' component on it, so skip about enable handle", this.ToString(), typeof(UIIcon).Name));
            return;
        }

        if(!this.enabled)this.enabled = true;
        this.Background.enabled = true;
        this.gameObject.SetActiveChildren(true);
        base.OnEnable();
    }

    /// <summary>
    /// Children are hidden only when the GameObject is still active, which means this component was
    /// disabled rather than its object deactivated. The same multiple-component guard as OnEnable
    /// applies.
    /// </summary>
    protected override void OnDisable()
    {
        var components = base.gameObject.GetComponents<UIIcon>();
        if (components != null && components.Length > 1)
        {
            Debug.LogWarning(string.Format("{0}::OnDisable - has more '{1}' component on it,  so skip about disable handle", this.ToString(), typeof(UIIcon).Name));
            return;
        }

        if(!this.IsInitialized)
        {
            this.Init();
        }

        if (this.gameObject.activeInHierarchy && this.gameObject.activeSelf)
        {
            this.Background.enabled = false;
            this.gameObject.SetActiveChildren(false);
        }
        base.OnDisable();
    }

	/// <summary>
	/// Turns on the default-background fallback and logs a warning for every instance.
	/// </summary>
	protected virtual void Awake()
	{
		renderDefaultBGIfMainBGNotExist = true;
		Debug.LogWarning(string.Format("{0} - use 'UICardIcon' instead.",this));
	}

	protected override void _Init()
	{
        if (string.IsNullOrEmpty(FileDirectory)) 
			FileDirectory = UIIcon.DEFAULT_FILE_DIRECTORY;

        // A Category of zero or below is filled from a public static DEFAULT_CARDTYPE field on the
        // runtime type or its bases. The field must hold a short, because unboxing any other
        // numeric type into short throws.
        if (this.Category <= 0)
        {
            var field = this.GetType().GetField("DEFAULT_CARDTYPE", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
            if (field != null)
            {
                this.Category = (short)field.GetValue(null);
            }
        }

		string name = null;
		Transform composition = null;

		// Any child named "Background" is destroyed; the icon's background is this object's own
		// UITexture.
		name = "Background";
		composition = base.transform.Find (name);
		if (composition != null) 
		{
			composition.gameObject.Destroy ();
		} 
	}

	protected override void _Reposition()
	{
		// StatusItem is reparented under this icon and deactivated on every reposition.
		if(StatusItem != null) 
		{
            StatusItem.transform.AppendTo(this.transform);
			StatusItem.SetActive(false);
		}

		if(Background.mainTexture == null)
		{
			if(renderDefaultBGIfMainBGNotExist)
			   DefaultBackground();
		}

		// The tint applies only when a texture exists. Otherwise the background is reset to white.
		if (_Status && HasBackgroundTexture) 
		{
			Background.color = StatusColor;
		} 
		else
		{
			//使用現有Prefab就OK
			Background.color = Color.white;
		}

		if (UseDecorationBackground && HasBackgroundTexture && Decoration != null) 
        {
            // The decoration is hidden when its sprite name equals the texture name, and shown
            // otherwise.
            if(Decoration.spriteName == Background.mainTexture.name){
                Decoration.enabled = false;
            }else{
                Decoration.enabled = true;
            }
		}

		BoxCollider tmpCollider = base.GetComponent<BoxCollider> ();
		if(checkAndAppendCollider && HasBackgroundTexture)
		{
			if(tmpCollider == null)
			{
				tmpCollider = this.gameObject.AddComponent<BoxCollider>();
			}
			Background.autoResizeBoxCollider = true;
			Background.ResizeCollider();
		}

        SimpleAmountTip amountTip = base.GetComponentInChildren<SimpleAmountTip>();
        if (amountTip != null)
        {
            if (!this.ApplyRenderAmountTip)
            {
                amountTip.gameObject.Destroy();
            }
            else
            {
                // The tip is drawn at depth 20. It is disabled when the icon has no texture or
                // shows the default placeholder.
                amountTip.depth = 20;

                if (Background.mainTexture == null || this.IsDefault)
                {
                    amountTip.enabled = false;
                }
                else
                {
                    amountTip.enabled = true;
                }
            }
        }

		// Anchored backgrounds keep their anchor-driven size instead of snapping to the texture
		// size.
		if(HasBackgroundTexture && !Background.isAnchored && makePixelPerfect)
		    Background.MakePixelPerfect();

		// This runs last so sub-components see the final Background depth, texture and Status.
		_UpdateComponent();

	}
}
