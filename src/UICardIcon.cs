/*
 * Shows one card or item as an NGUI texture tile: the picture plus optional parts such as level
 * and cost labels, class, weapon, guild and status tabs, a selection sprite, a lock toggle, name
 * labels, rarity frames, an HP bar and amount, weapon and evolution markers. Bind sorts the data
 * by type, copies its fields through the property setters and loads the picture. A setter changes
 * the live part only once isLoaded is true; before that it just stores the value and sets
 * RefreshNow. RealRefresh then copies a template prefab's named parts into this object with a
 * depth offset, merges the template's part switches into uses, and calls Set to push every stored
 * value. Each setter asks ActiveComposition whether its part should be active, and frame widget
 * names collect in a static list shared by every instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine;
using AlbeRex;
using AlbeRex.Extensions;

/// <summary>
/// Unity adds a UITexture next to this component, because the picture is drawn through a texture
/// and Awake removes any UISprite.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class UICardIcon : ExampleBaseComponent, IAddon, IAmountTipAddon {

	/// <summary>
	/// The style picks the small or the large picture file, and its name goes into the template
	/// prefab name and into the rarity frame names.
	/// </summary>
	public enum Style {
		Icon,
		Artwork,
	}

	/// <summary>
	/// The numbers are compared with the integer cardType of table entries, so Character must stay
	/// 10 and Equip 20; the name joined with the style names the template, for example
	/// "EquipArtwork".
	/// </summary>
	public enum CardType {
		Character = 10, Equip = 20, MaterialItem = 30,
		Growing = 11, 			// 養成
		Forging = 21, 			// 鍛造
		Soul = 12,				// 魂魄
		Skill = 13,				// 奧義
		Wushu = 22,				// 武功
	}


	/// <summary>
	/// Receives true when the lock tab shows sprite index 1 after a click.
	/// </summary>
	public delegate void LockUpDelegate(bool status);


    /// <summary>
    /// Each value's name is also the name of the child object that holds that part, because
    /// GetComposition looks parts up by ToString(). In the editor, slot i of uses is kept at value
    /// i, so declaration order matters there.
    /// </summary>
    public enum Composition
    {
        Lv,
        Cost,
        Battle,
        Arms,
        Guild,
        Select,
        Prompt,
        Lock,
        TitleName,
		TitleNickName,
    }

    /// <summary>
    /// One on/off switch per part: use decides whether the part's object is active. prioritized is
    /// an auto-property, which Unity does not serialize, so it starts false on loaded objects and
    /// is set only at run time by ActiveComposition(comp, state).
    /// </summary>
    [Serializable]
    public class UseComposition
    {
        public Composition compositionName;
        public bool use;
        public bool prioritized { get; set; }
    }

    /// <summary>
    /// The integer value is used as the status badge's sprite index, so the order of these values
    /// has to match the badge sprites; None hides the badge.
    /// </summary>
    public enum Prompt
    {
        None,
        Equipped,
        Locking,
        Formation,
        Unable,
        Choosing,
    }

    /// <summary>
    /// Prepended to the two-digit rarity to build frame prefab paths, for example "ui_list_box03",
    /// "ui_list_box03_02" or "ui_list_box03_bg".
    /// </summary>
    public const string RARITY_ICON_PREFAB_PREFIX = "ui_list_box";
  	public const string RARITY_ARTWORK_PREFAB_PREFIX = "CardArtworkFrame";
	/// <summary>
	/// Name of the child UITexture that holds the small assist picture drawn over Artwork-style
	/// items.
	/// </summary>
	public const string ASSIST_ICON_NAME = "AssistIcon";

    /// <summary>
    /// Called from onLockFinish after the lock tab receives a click.
    /// </summary>
    public LockUpDelegate onLockup;


    /// <summary>
    /// When false, RenderAssistIcon destroys an existing assist icon instead of drawing into it.
    /// </summary>
    public bool UseAssistIcon = false;
	/// <summary>
	/// When false, GetAmountTipGroup destroys an existing group and returns null.
	/// </summary>
	public bool UseAmountTipGroup = true;
	public bool UseWeaponTip = true;
	public bool UseEvoluTip = true;

	/// <summary>
	/// Both names are loaded from "Prefabs/Cards/" and are created at most once per icon until
	/// Clear destroys them.
	/// </summary>
	public const string WeaponTipFileName = "CardArmsBox";
    public const string EvoluTipFileName = "upgradeAw";

	/// <summary>
	/// Created lazily by GetAmountTipGroup and destroyed by Clear.
	/// </summary>
	private CardDefense.AmountTipGroup _AmountTipGroup;
	
    private CardDefense.CardArmsBox WeaponTipObj;
	private GameObject EvoluTipObj;

    [SerializeField]
    private CardType _cardType = CardType.Character;

    [SerializeField]
    private Style _style = Style.Icon;

    private UISprite _hpRatioSprite;

    private UISprite _deadSprite;

    private Prompt _prompt = Prompt.None;

    [SerializeField]
    private bool _selected = false;

    /// <summary>
    /// Backing values are kept even before the parts exist, so Set can apply them all once the
    /// template has been copied in.
    /// </summary>
    private int _lv = 0;
    private int _cost = 0;
    private int _rarity = 0;
    private int _limitBreakLevel = 0;
    private int _battle = 0;
    private int _arms = 0;
    private int _guild = 0;
    private bool _isLoaded = false;
    private int _depth = 0;

    /// <summary>
    /// Disabled labels get this colour as their gradient top; the alpha of 100 makes them partly
    /// transparent.
    /// </summary>
    [SerializeField]
    private Color32 _LabelDisableColor = new Color32(255, 255, 255, 100);

    /// <summary>
    /// Disabled sprites and textures are tinted with this colour, which darkens them while keeping
    /// them fully opaque.
    /// </summary>
    [SerializeField]
	private Color32 _TextureDisableColor = new Color32(100, 100, 100, 255);

    private bool _disabled = false;
    private bool _lockup = false;
    /// <summary>
    /// Current foreground and background frame instances; each is named after its frame so
    /// setRarity can tell whether the right one is already in place.
    /// </summary>
    private Transform rarityFrameObj;
    private Transform bgRarityFrameObj;
    private string _titleName;
	private string _titleNickName;

    [SerializeField]
    private bool _allowNamedOnEditor = true;

    /// <summary>
    /// Fallback picture shown by Awake and Clear; loaded on first read of defaultIcon.
    /// </summary>
    private UnityEngine.Texture _defaultIcon;
    private float _hpRatio;

    [SerializeField]
    private bool _useRarityFrame = true;

    [SerializeField]
    private bool _useRarityBackgroundFrame = true;

    /// <summary>
    /// Remembered so RealRefresh can reapply the size after every rebuild.
    /// </summary>
    [SerializeField]
    private Vector2? _pixelScalingSize;

    /// <summary>
    /// Part switches read by ActiveComposition. Awake gives it one slot per Composition value, and
    /// RealRefresh fills or merges it from the template.
    /// </summary>
    [SerializeField]
    private UseComposition[] uses;

    /// <summary>
    /// Null until a caller assigns the matching property; while null, RealRefresh takes the
    /// template's value for the flag.
    /// </summary>
    private bool? hasSetUseRarityFrame;
    private bool? hasSetUseRarityBackgroundFrame;

    /// <summary>
    /// True only after the base component is initialised and RealRefresh has copied the template
    /// parts; every setter checks it before touching a part.
    /// </summary>
    public bool isLoaded
    {
        get
        {
            return IsInitialized && _isLoaded;
        }
    }

    /// <summary>
    /// The first read loads "ui_list_bg" from the texture root and caches it; a value assigned here
    /// replaces the cached one.
    /// </summary>
    public Texture defaultIcon
    {
        get
        {
            if (_defaultIcon == null)
            {
                _defaultIcon = LoadTexture(GameConfigDefined.TextureRoot + "ui_list_bg");
            }

            return _defaultIcon;
        }
        set
        {
            _defaultIcon = value;
        }
    }

    public bool disabled
    {
        get
        {
            return _disabled;
        }
        set
        {
            if (isLoaded)
            {
                setDisable(value);
            }
            else
            {
                // Setters before loading only store the value; Set() applies it after the parts
                // are copied in.
                RefreshNow = true;
            }
            _disabled = value;
        }
    }

    /// <summary>
    /// This component has no sprite background, since Awake destroys its UISprite, so the base
    /// class receives null.
    /// </summary>
    public override UISprite BGUISprite
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// _depth is the base for the template depth offset in RealRefresh and for the rarity frame
    /// depths in setRarity, so it is updated in both branches.
    /// </summary>
    public override int depth
    {
        get
        {
            return _depth;
        }
        set
        {
            if (isLoaded)
            {
                base.depth = value;
            }
            else
            {
                // Before loading, the background texture takes the depth directly so the offset
                // computed later uses this value.
                if (BGUITexture != null)
                {
                    BGUITexture.depth = value;
                }
                RefreshNow = true;
            }

            _depth = value;
        }
    }

    public string titleName
    {
        get
        {
            return _titleName;
        }
        set
        {
            if (isLoaded)
            {
                setTitleName(value);
            }
            else
            {
                RefreshNow = true;
            }
            _titleName = value;
        }
    }

	public string titleNickName
    {
        get
        {
            return _titleNickName;
        }
        set
        {
            if (isLoaded)
            {
                setTitleNickName(value);
            }
            else
            {
                RefreshNow = true;
            }
            _titleNickName = value;
        }
    }

    /// <summary>
    /// A level of zero or below hides the label text, as setLv shows.
    /// </summary>
    public int lv
    {
        get
        {
            return _lv;
        }
        set
        {
            if (isLoaded)
            {
                setLv(value);
            }
            else
            {
                RefreshNow = true;
            }
            _lv = value;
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
            if (isLoaded)
            {
                setCost(value);
            }
            else
            {
                RefreshNow = true;
            }
            _cost = value;
        }
    }

    public int rarity
    {
        get
        {
            return _rarity;
        }
        set
        {
            if (isLoaded)
            {
                setRarity(value);
            }
            else
            {
                RefreshNow = true;
            }
            _rarity = value;
        }
    }

    /// <summary>
    /// Only stored, with no refresh. setRarity reads it when it picks the frame, which is why
    /// BindCardItem assigns it before rarity.
    /// </summary>
    public int limitBreakLevel
    {
        get
        {
            return _limitBreakLevel;
        }
        set
        {
            _limitBreakLevel = value;
        }
    }

    public int battle
    {
        get
        {
            return _battle;
        }
        set
        {
            if (isLoaded)
            {
                setBattle(value);
            }
            else
            {
                RefreshNow = true;
            }
            _battle = value;
        }
    }

    public int arms
    {
        get
        {
            return _arms;
        }
        set
        {
            if (isLoaded)
            {
                setArms(value);
            }
            else
            {
                RefreshNow = true;
            }
            _arms = value;
        }
    }

    public int guild
    {
        get
        {
            return _guild;
        }
        set
        {
            if (isLoaded)
            {
                setGuild(value);
            }
            else
            {
                RefreshNow = true;
            }
            _guild = value;
        }
    }

    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            if (isLoaded)
            {
                setSelect(value);
            }
            else
            {
                RefreshNow = true;
            }
            _selected = value;
        }
    }

    /// <summary>
    /// Assigning the same type again changes nothing; only a different type marks the parts for
    /// rebuilding.
    /// </summary>
    public CardType cardType
    {
        get
        {
            return _cardType;
        }
        set
        {
            if (_cardType != value)
            {
                // A new card type needs a different template, so the parts are marked for
                // rebuilding.
                _isLoaded = false;
                RefreshNow = true;
            }
            _cardType = value;
        }
    }

    /// <summary>
    /// The picture is redrawn for the new style with the current Parameter before the stored style
    /// changes.
    /// </summary>
    public Style style
    {
        get
        {
            return _style;
        }
        set
        {
            if (_style != value)
            {
                // The new picture is shown straight away, and the parts are rebuilt for the new
                // style on the next refresh.
                DisplayIcon(BGUITexture,Parameter, value);
                RefreshNow = true;
                _isLoaded = false;
            }

            // The assist icon is shown only for item data in Artwork style, and it is hidden in
            // every other case.
            var assistIcon = this.transform.FindChildComponent<UITexture>(ASSIST_ICON_NAME);
            if (assistIcon != null)
            {
                if (value == Style.Artwork)
                {
                    if (Parameter != null)
                    {
                        if (Parameter is CardDefense.OwnItemData)
                        {
                            RenderAssistIcon(assistIcon, ((CardDefense.OwnItemData)Parameter).GetItem());
                        }
                        else if (Parameter is CardDefense.ItemTable.Item)
                        {
                            RenderAssistIcon(assistIcon, (CardDefense.ItemTable.Item)Parameter);
                        }
                    }
                }
                else
                {
                    assistIcon.enabled = false;
                }
            }

            _style = value;
        }
    }

    public Prompt prompt
    {
        get
        {
            return _prompt;
        }
        set
        {
            if (isLoaded)
            {
                setPrompt(value);
            }
            else
            {
                RefreshNow = true;
            }
			_prompt = value;
        }
    }

    /// <summary>
    /// Reads and writes BGUITexture directly, with no isLoaded check, so it works before the
    /// template is copied in.
    /// </summary>
    public Texture mainTexture
    {
        get
        {
            return BGUITexture.mainTexture;
        }
        set
        {
            BGUITexture.Display(value);
        }
    }

    public bool lockup
    {
        get
        {
            return _lockup;
        }
        set
        {
            if (isLoaded)
            {
                setLock(value);
            }
            else
            {
                RefreshNow = true;
            }
            _lockup = value;
        }
    }

    /// <summary>
    /// When loaded this only switches an existing frame on or off; a frame that does not exist yet
    /// is created by setRarity.
    /// </summary>
    public bool useRarityFrame
    {
        get
        {
            return _useRarityFrame;
        }
        set
        {
            if (isLoaded)
            {
                if (rarityFrameObj != null)
                {
                    NGUITools.SetActive(rarityFrameObj.gameObject, value);
                }
            }
            else
            {
                RefreshNow = true;
            }
            _useRarityFrame = value;
            // Marks the flag as set by a caller so the template default does not replace it.
            hasSetUseRarityFrame = true;
        }
    }

    /// <summary>
    /// Returns the current foreground frame, or null when no rarity above zero has been applied.
    /// </summary>
    public Transform GetRarityFrameObj()
    {
        return this.rarityFrameObj;
    }
     
    /// <summary>
    /// Same pattern as useRarityFrame, for the background frame.
    /// </summary>
    public bool useRarityBackgroundFrame
    {
        get
        {
            return _useRarityBackgroundFrame;
        }
        set
        {
            if (isLoaded)
            {
                if (bgRarityFrameObj != null)
                {
                    NGUITools.SetActive(bgRarityFrameObj.gameObject, value);
                }
            }
            else
            {
                RefreshNow = true;
            }
            _useRarityBackgroundFrame = value;
            hasSetUseRarityBackgroundFrame = true;
        }
    }

    /// <summary>
    /// The value goes into the HP sprite's fillAmount; zero or below also shows the dead marker.
    /// </summary>
    public float hpRatio
    {
        get
        {
            return _hpRatio;
        }
        set
        {
            if (isLoaded)
            {
                SetHpRatio(value);
            }
            else
            {
                RefreshNow = true;
            }
            _hpRatio = value;
        }
    }

    /// <summary>
    /// The size is stored in every case so RealRefresh can apply it again after each rebuild.
    /// </summary>
    public void PixelScaling(float width, float height)
    {
        if (isLoaded)
        {
            BGUITexture.PixelScaling(width, height);
        }
        else
        {
            RefreshNow = true;
        }
        _pixelScalingSize = new Vector2(width, height);
    }

    /// <summary>
    /// Every field goes through its property setter, so each one either updates its live part or
    /// asks for a refresh. Each line uses the card entry's own field, for example the class goes
    /// into battle and the colour into guild.
    /// </summary>
    private void BindCardItem(CardDefense.CardTable.Item o)
    {
        lv = o.lv;
        cost = o.cost;
        limitBreakLevel = o.LimitBreakLevel;
        rarity = o.rarity;
        battle = o.classType;
        arms = o.subType;
        guild = o.color;
        titleName = o.name;
        titleNickName = o.title;
        lockup = o.lockUp;
        // The table's integer type is matched to a CardType value, so 20 gives Equip; a number
        // with no matching value leaves the current type unchanged.
        CardType ct;
        if (EnumUtils.TryGetEnumValue(o.cardType, out ct))
        {
            cardType = ct;
        }

        // Cards never use the assist icon, so any one left over from earlier item data is hidden.
        var assistIcon = this.transform.FindChildComponent<UITexture>(ASSIST_ICON_NAME);
        if (assistIcon != null)
        {
            assistIcon.enabled = false;
        }

        // Uses the stored style field, not the property, so no extra rebuild is triggered.
        DisplayIcon(BGUITexture, o, _style);

        RefreshNow = true;
    }

    /// <summary>
    /// Turns the data into an IResourceItem, going through IPlayerResource.GetResource first when
    /// the data has that interface, and shows that resource's small or large picture on the given
    /// texture. Null data or data that fits neither interface returns without changing the picture.
    /// </summary>
    private void DisplayIcon(UITexture uitexture, object data, UICardIcon.Style s)
    {
        if (data == null)
        {
            return;
        }

        CardDefense.IResourceItem iri = null;
        if (data is CardDefense.IPlayerResource)
        {
            iri = (CardDefense.IResourceItem)((CardDefense.IPlayerResource)data).GetResource();
        } 
        else if (data is CardDefense.IResourceItem)
        {
            iri = (CardDefense.IResourceItem)data;
        }

        if (iri == null)
        {
            return;
        }
        string fileName = null;
        // Artwork uses the large file and Icon uses the small one.
        switch (s) 
        {
            case Style.Artwork:
                fileName = iri.GetLargeIconFileName();
                break;
            case Style.Icon:
                fileName = iri.GetSmallIconFileName();
                break;
            default:
                break;
        }

        // When a file loader exists and the file is not present yet, the picture is shown only
        // after a request through the cache finishes; with no loader it is loaded directly.
        if (!CardDefense.MonoSingleton<CardDefense.FileLoader>.IsNull() && !CardDefense.FileLoader.HasFile(fileName))
        {
            // The data bound now is captured, and the callback does nothing if another object was
            // bound before the download finished, so a slow request cannot replace a newer
            // picture.
            var bound = Parameter;
            CardDefense.FileLoader.CheckAndRequest(fileName, (www) => 
                {
                    if (Parameter != bound) return;
                    var tex = LoadTexture(fileName);
                    uitexture.Display(tex);
                }, 
                CardDefense.LoadType.FromCache);
        }
        else
        {
            var tex = LoadTexture(fileName);
            uitexture.Display(tex);
        }
    }

    /// <summary>
    /// Items set only rarity, colour, name and weapon type; level, cost, class, nickname and lock
    /// keep whatever values were stored before.
    /// </summary>
    private void BindItem(CardDefense.ItemTable.Item o)
    {
        rarity = o.rarity;
        guild = o.color;
        titleName = o.name;
        arms = o.subType;
        CardType ct;
        if (EnumUtils.TryGetEnumValue(o.cardType, out ct))
        {
            cardType = ct;
        }

        // Reads the style property, which returns the stored style; the assist icon is drawn only
        // for material items in Artwork style.
        if (cardType == UICardIcon.CardType.MaterialItem && style == Style.Artwork)
        {
            RenderAssistIcon(o);
        }
        else
        {
            var assistIcon = this.transform.FindChildComponent<UITexture>(ASSIST_ICON_NAME);
            if (assistIcon != null)
            {
                assistIcon.enabled = false;
            }
        }

        DisplayIcon(BGUITexture, o, _style);

        RefreshNow = true;
    }

    /// <summary>
    /// Parameter is stored before the null check, so binding null forgets the old data without
    /// clearing what is on screen. Owned data is unwrapped to its table entry, and each kind goes
    /// to the bind method for cards or for items. An unknown type logs an error but still runs the
    /// weapon and evolution marker steps.
    /// </summary>
    public void Bind(object data)
    {
        Parameter = data;

        if (data == null)
        {
            return;
        }

        if (data is CardDefense.OwnCardData)
        {
            BindCardItem(((CardDefense.OwnCardData)data).CardItem);
        }
        else if (data is CardDefense.OwnItemData)
        {
            BindItem(((CardDefense.OwnItemData)data).GetItem());
        }
        else if (data is CardDefense.CardTable.Item)
        {
            CardDefense.CardTable.Item o = (CardDefense.CardTable.Item)data;
            BindCardItem(o);
        }
        else if (data is CardDefense.ItemTable.Item)
        {
            CardDefense.ItemTable.Item o = (CardDefense.ItemTable.Item)data;
            BindItem(o);
        }
        else
        {
            Debug.LogError(string.Format("{0}::Bind - unknow '{1}' ", ToString(), data));
        }

		// The weapon marker is shown only for characters; other types hide one that already
		// exists.
		if(cardType == CardType.Character)
		{
			ShowUpWeaponTip(true);
		}else
		{
			ShowUpWeaponTip(false);
		}

        ShowUpEvoluTip();
    }

    /// <summary>
    /// Looks up the stored switch for a part. It returns false when uses is null or holds no entry
    /// for the part, so every setter then hides that part.
    /// </summary>
    public bool ActiveComposition(Composition composition)
    {
        if (uses != null)
        {
            var uc = uses.FirstOrDefault(delegate(UseComposition u)
            {
                return u != null && u.compositionName == composition;
            });

            if (uc != null)
            {
                return uc.use;
            }
        }
        return false;
    }
     
    /// <summary>
    /// Changes the live part at once when loaded, otherwise asks for a refresh, and then records
    /// the choice in uses.
    /// </summary>
    public void ActiveComposition(Composition composition, bool state)
    {
        if (isLoaded)
        {
            RealActiveComposition(composition, state);
        }
        else
        {
            RefreshNow = true;
        }

        // When the list is null the state is applied only to the live part and is not stored.
        if (uses != null)
        {
            var uc = uses.FirstOrDefault(delegate(UseComposition u)
            {
                return u != null && u.compositionName == composition;
            });

            // A part with no entry yet gets a new one in the first empty slot; if none is free,
            // AddUseComposition drops it and only the live change remains.
            if (uc == null)
            {
                uc = new UseComposition();
                uc.compositionName = composition;
                AddUseComposition(uc);
            }

            // A prioritized entry is skipped by the template merge in SetUseComposition, so this
            // choice outlasts rebuilds.
            uc.prioritized = true;
            uc.use = state;
        }
    }

    /// <summary>
    /// Backing fields are reset directly, not through the setters, so no refresh is requested, and
    /// the parts are blanked only when loaded. The picture goes back to defaultIcon. The disabled
    /// flag, the HP ratio and the part switches are left as they are.
    /// </summary>
    public override void Clear()
    {
        mainTexture = defaultIcon;
        _titleName = null;
		_titleNickName = null;
        _lv = 0;
        _cost = 0;
        _battle = 0;
        _arms = 0;
        _guild = 0;
        _prompt = Prompt.None;
        _selected = false;
        _rarity = 0;
        _lockup = false;
        _limitBreakLevel = 0;

        if (isLoaded)
        {
            // Reading these properties can add a label child, because titleNameLabel creates one
            // when the part has none.
            if (titleNameLabel != null)
                titleNameLabel.text = null;

			if (titleNickNameLabel != null)
                titleNickNameLabel.text = null;

            if (lvLabel != null)
                lvLabel.text = null;

            if (costLabel != null)
                costLabel.text = null;

            if (battleTab != null)
                battleTab.enabled = false;

            if (armsTab != null)
                armsTab.enabled = false;

            if (guildTab != null)
                guildTab.enabled = false;

            if (promptTab != null)
                promptTab.enabled = false;


            if (lockTab != null)
                lockTab.enabled = false;

            if (SelectSprite != null)
            {
                SelectSprite.enabled = false;
                NGUITools.SetActive(SelectSprite.gameObject, false);
            }

            if (rarityFrameObj != null)
            {
                NGUITools.SetActive(rarityFrameObj.gameObject, false);
            }

            if (bgRarityFrameObj != null)
            {
                NGUITools.SetActive(bgRarityFrameObj.gameObject, false);
            }
        }

        // The amount tip is cleared and kept, unlike the group below, which is destroyed.
        var amountTip = this.AmountTip;
        if (amountTip != null)
        {
            var st = amountTip.GetComponent<SimpleAmountTip>();
            if (st != null)
            {
                st.Clear();
            }
        }

		if(_AmountTipGroup != null)
        {
		    // Amount, evolution and weapon markers are destroyed and are recreated on demand when
		    // needed again.
		    NGUITools.Destroy(_AmountTipGroup.gameObject);
            _AmountTipGroup = null;
		}

        if (EvoluTipObj != null)
        {
            NGUITools.Destroy(EvoluTipObj.gameObject);
            EvoluTipObj = null;
        }

		if(WeaponTipObj != null)
		{
            NGUITools.Destroy(WeaponTipObj.gameObject);
			WeaponTipObj = null;
		}

        // Any pending refresh is dropped, so values set before Clear are not applied afterward.
        RefreshNow = false;
        base.Clear();
    }

    /// <summary>
    /// Rebinds the current data through Bind and then recomputes the status badge from ownership
    /// data.
    /// </summary>
    public void Refresh()
    {
        Bind(Parameter);
        RefreshStatus();
    }

    /// <summary>
    /// Finds the assist icon child or, when assist icons are on, creates it and draws the
    /// resource's small picture. When they are off, any existing icon is destroyed and null is
    /// returned.
    /// </summary>
    public UITexture RenderAssistIcon(CardDefense.IResourceItem itemData)
    {
        var assistIcon = this.transform.FindChildComponent<UITexture>(ASSIST_ICON_NAME);
        if (UseAssistIcon)
        {
            if (assistIcon == null)
            {
                assistIcon = this.transform.AddNewChild<UITexture>(ASSIST_ICON_NAME);
            }
            this.RenderAssistIcon(assistIcon, itemData);
        }
        else
        {
		    if(assistIcon != null)
            {
			    NGUITools.Destroy(assistIcon.gameObject);
		   }
            assistIcon = null;
        }
        return assistIcon;
	}

	/// <summary>
	/// Creates the group on the first call while UseAmountTipGroup is true and attaches it to this
	/// icon; a later call made after the flag is turned off destroys it. Returns null while the
	/// flag is off.
	/// </summary>
	public CardDefense.AmountTipGroup GetAmountTipGroup()
    {
		if(_AmountTipGroup == null && UseAmountTipGroup == true)
        {
            _AmountTipGroup = CardDefense.AmountTipGroup.Create();
            if (_AmountTipGroup != null)
            {
                _AmountTipGroup.transform.AppendTo(this.transform);
            }
        }
        else if (_AmountTipGroup != null && UseAmountTipGroup == false)
        {
            NGUITools.Destroy(_AmountTipGroup.gameObject);
            _AmountTipGroup = null;
        }

        return _AmountTipGroup;
    }

	/// <summary>
	/// Selecting a tip changes the group's CurrentIndex, so this call also changes which tip is
	/// current; it returns null when the group is turned off.
	/// </summary>
	public CardDefense.AmountTip GetAmountTip(int idx)
    {
		var agt = this.GetAmountTipGroup();
		if(agt != null)
        {
			agt.CurrentIndex = idx;
			return agt.CurrentAmountTip;
		}
		return null;
	}

    /// <summary>
    /// Nothing happens when no data is bound. The weapon is looked up and the marker created only
    /// when active is true in Artwork style; in any other case an existing marker is hidden and
    /// rebound, with a null weapon when no lookup ran.
    /// </summary>
    public void ShowUpWeaponTip(bool active)
    {
        if (Parameter != null)
        {
		    CardDefense.CardTable.Item weaponItem = null;
            if (active && style == Style.Artwork)
            {
                // The weapon equipped on the card comes first, and the card's own weapon id is
                // used when none is equipped.
                if (Parameter is CardDefense.OwnCardData)
                {
					// 要先找面板其他武器，如果沒有面板其他武器就使用原始武器
                    CardDefense.OwnCardData oc = (CardDefense.OwnCardData)Parameter;
                    CardDefense.OwnCardData weapon = oc.Equip(CardDefense.CharacterEquip.Weapon);
                    if(weapon != null)
                    {
                        weaponItem = weapon.CardItem;
                    }
                    else
                    {
                        weaponItem = CardDefense.CardTable.Instance.GetData(oc.CardItem.weaponCardid);
                    }
                }
                else if (Parameter is CardDefense.CardTable.Item)
                {
					// 要先找面板其他武器，如果沒有面板其他武器就使用原始武器
					CardDefense.CardTable.Item item = (CardDefense.CardTable.Item)Parameter;
                    weaponItem = item.GetEquip(CardDefense.CharacterEquip.Weapon);
					if(weaponItem == null)
					{
						weaponItem = CardDefense.CardTable.Instance.GetData(item.weaponCardid);
					}
                }
                else
                {
                    // Owned items and item-table entries reach this branch only when the caller
                    // asks for the marker in Artwork style, which Bind does only for characters.
                    Debug.LogError(string.Format("{0}::ShowUpWeaponTip - unknow '{1}' ", this, Parameter));
                }

                // Only one weapon marker is created; later calls rebind the existing one.
                if(weaponItem != null && WeaponTipObj == null && UseWeaponTip == true)
                {
				    WeaponTipObj = UnityUtil.Create<CardDefense.CardArmsBox>("Prefabs/Cards/" + WeaponTipFileName);
                    if (WeaponTipObj != null)
                    {
                        WeaponTipObj.transform.AppendTo(this.transform);
                    }
                }
            }

            if (WeaponTipObj != null)
            {
                if (style == Style.Artwork)
                {
				    NGUITools.SetActive(this.WeaponTipObj.gameObject, UseWeaponTip ? active : false);
                }
                else
                {
				    NGUITools.SetActive(this.WeaponTipObj.gameObject, false);
                }

			    // The marker is bound even when weaponItem is null, for example in Icon style,
			    // where no lookup is done.
			    this.WeaponTipObj.Bind(weaponItem);
            }
        }
    }

    /// <summary>
    /// The marker is shown only in Icon style for a character whose data reports an evolution; in
    /// every other case an existing marker is hidden. Nothing happens when no data is bound.
    /// </summary>
    public void ShowUpEvoluTip()
    {
        if (Parameter != null)
        {
            bool active = false;
            if (style == Style.Icon && cardType == CardType.Character)
            {
                if (Parameter is CardDefense.OwnCardData)
                {
                    CardDefense.OwnCardData oc = (CardDefense.OwnCardData)Parameter;
                    active = oc.HasEvolu();
                }
                else if (Parameter is CardDefense.CardTable.Item)
                {
                    CardDefense.CardTable.Item item = (CardDefense.CardTable.Item)Parameter;
                    active = item.HasEvolu();
                }

                if (active == true && EvoluTipObj == null && UseEvoluTip == true)
                {
                    // The evolution marker appears only in Icon style and only for a character
                    // that has an evolution.
                    EvoluTipObj = UnityUtil.Create("Prefabs/Cards/" + EvoluTipFileName);
                    EvoluTipObj.transform.AppendTo(this.transform);
                }
            }

            if (EvoluTipObj != null)
            {
                if (style == Style.Icon && cardType == CardType.Character)
                {
                    NGUITools.SetActive(this.EvoluTipObj, UseEvoluTip ? active : false);
                }
                else
                {
                    NGUITools.SetActive(this.EvoluTipObj, false);
                }
            }
        }
    }

    /// <summary>
    /// Sets the status badge through the prompt property, so it is applied at once when loaded or
    /// on the next refresh otherwise. Only card data is handled; item data leaves the badge as it
    /// is.
    /// </summary>
    public void RefreshStatus()
    {
        if (Parameter != null)
        {
            // The formation list is fetched every time, even when the bound data cannot be in a
            // formation.
            var formationList = AMonoSingleton<CardDefense.DataCollectionFactory>.Instance.GetDataCollection<CardDefense.FormationCollection>();
            if (Parameter is CardDefense.CardTable.Item)
            {
                var ocCollection = AMonoSingleton<CardDefense.DataCollectionFactory>.Instance.GetDataCollection<CardDefense.OwnCardCollection>();
                // Table items are matched to owned cards by reference; without a match the status
                // is left unchanged.
                var oc = ocCollection.Find((item) => { return item.CardItem == Parameter; });
                if (oc == null)
                {
                    Debug.LogError(string.Format("{0}::RefreshRelateDataStatus - missing card data.", this));
                    return;
                }

                // The table's integer card type is compared with the enum numbers, so only 10 and
                // 20 change the badge; any other type keeps the current badge.
                switch (oc.CardItem.cardType)
                {
                    // 目前有「角色」類型有「裝備」類型
                    case (int)UICardIcon.CardType.Character:
                        // Badge order: formation first, then equipped, then locked; only character
                        // and equip types get a badge.
                        if (formationList.ContainFromCharacter(oc))
                        {
                            prompt = Prompt.Formation;
                        }
                        else if (oc.IsEquipped)
                        {
                            prompt = Prompt.Equipped;
                        }
                        else if (oc.Locked)
                        {
                            prompt = Prompt.Locking;
                        }
                        else
                        {
                            prompt = Prompt.None;
                        }
                        break;
                    case (int)UICardIcon.CardType.Equip:
                        if (oc.IsEquipped)
                        {
                            prompt = Prompt.Equipped;
                        }
                        else if (oc.Locked)
                        {
                            prompt = Prompt.Locking;
                        }
                        else
                        {
                            prompt = Prompt.None;
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (Parameter is CardDefense.OwnCardData)
            {
                CardDefense.OwnCardData oc = (CardDefense.OwnCardData)Parameter;
                switch (oc.CardItem.cardType)
                {
                    // 目前有「角色」類型有「裝備」類型
                    case (int)UICardIcon.CardType.Character:
                        if (formationList.ContainFromCharacter(oc))
                        {
                            prompt = Prompt.Formation;
                        }
                        else if (oc.IsEquipped)
                        {
                            prompt = Prompt.Equipped;
                        }
                        else if (oc.Locked)
                        {
                            prompt = Prompt.Locking;
                        }
                        else
                        {
                            prompt = Prompt.None;
                        }
                        break;
                    case (int)UICardIcon.CardType.Equip:
                        if (oc.IsEquipped)
                        {
                            prompt = Prompt.Equipped;
                        }
                        else if (oc.Locked)
                        {
                            prompt = Prompt.Locking;
                        }
                        else
                        {
                            prompt = Prompt.None;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Searches inactive children too, so a hidden amount tip still counts.
    /// </summary>
    public bool hasAmountTip
    {
        get
        {
            return this.gameObject.GetComponentInChildren<SimpleAmountTip>(true) != null;
        }
    }

    /// <summary>
    /// The first SimpleAmountTip anywhere below this icon, inactive ones included, gives the object
    /// returned; null when there is none.
    /// </summary>
    public GameObject AmountTip
    {
        get
        {
            var sat = this.gameObject.GetComponentInChildren<SimpleAmountTip>(true);
            if (sat != null)
            {
                return sat.gameObject;
            }
            return null;
        }
    }

    /// <summary>
    /// The icon's own object serves as the base class background.
    /// </summary>
    protected override GameObject Background
    {
        get
        {
            return this.gameObject;
        }
    }

    /// <summary>
    /// Each read looks the part up again by name. If the part exists but holds no label, a child
    /// named "text" with a new label is added, so reading this property can create objects.
    /// </summary>
    protected UILabel titleNameLabel
    {
        get
        {
            var go = GetComposition(this.gameObject, Composition.TitleName);
            if (go != null)
            {
                var l = go.GetComponentInChildren<UILabel>(true);
                if (l == null)
                { 
                    l = go.AddNewChild<UILabel>("text");
                }
                return l;
            }
            return null;
        }
    }

	protected UILabel titleNickNameLabel
    {
       get
        {
			var go = GetComposition(this.gameObject, Composition.TitleNickName);
            if (go != null)
            {
                var l = go.GetComponentInChildren<UILabel>(true);
                if (l == null)
                { 
                    l = go.AddNewChild<UILabel>("text");
                }
                return l;
            }
            return null;
        }
    }

    /// <summary>
    /// Unlike the title labels, the level and cost labels sit on the part object itself;
    /// AddMissingComponent adds one there when it is missing.
    /// </summary>
    protected UILabel lvLabel
    {
        get
        {
			var go = GetComposition(this.gameObject, Composition.Lv);
            if (go != null)
            {
                return go.AddMissingComponent<UILabel>();
            }
            return null;
        }
    }

    protected UILabel costLabel
    {
        get
        {
			var go = GetComposition(this.gameObject, Composition.Cost);
            if (go != null)
            {
                return go.AddMissingComponent<UILabel>();
            }
            return null;
        }
    }

	/// <summary>
	/// Each tab property looks up its part by name on every read and adds the component to the part
	/// if it is missing, so callers should read the property once where they can.
	/// </summary>
	protected SimpleTab battleTab
    {
        get
        {
			var go = GetComposition(this.gameObject, Composition.Battle);
            if (go != null)
            {                
                return go.AddMissingComponent<SimpleTab>();
            }
            return null;
        }
    }

    protected SimpleTab armsTab
    {
        get
        {
            var go = GetComposition(this.gameObject, Composition.Arms);
            if (go != null)
            {
                return go.AddMissingComponent<SimpleTab>();
            }
            return null;
        }
    }

    protected SimpleTab guildTab
    {
        get
        {
			var go = GetComposition(this.gameObject, Composition.Guild);
            if (go != null)
            {
                return go.AddMissingComponent<SimpleTab>();
            }
            return null;
        }
    }

    protected SimpleTab promptTab
    {
        get
        {
            var go = GetComposition(this.gameObject, Composition.Prompt);
            if (go != null)
            {
                return go.AddMissingComponent<SimpleTab>();
            }
            return null;
        }
    }

    /// <summary>
    /// Adds a UISprite to the Select part if it has none.
    /// </summary>
    protected UISprite SelectSprite
    {
        get
        {
            var go = GetComposition(this.gameObject, Composition.Select);
            if (go != null)
            {
                return go.AddMissingComponent<UISprite>();
            }
            return null;
        }
    }

    protected ExampleTab lockTab
    {
        get
        {
            var go = GetComposition(this.gameObject, Composition.Lock);
            if (go != null)
            {
                return go.AddMissingComponent<ExampleTab>();
            }
            return null;
        }
    }

    /// <summary>
    /// Cached after the first successful lookup; while no "Hp" child exists, every read searches
    /// again.
    /// </summary>
    protected UISprite hpRatioSprite
    {
        get
        {
            if (_hpRatioSprite == null)
            {
                var hp = gameObject.Fetch("Hp");
                if (hp != null)
                {
                    // Takes the first sprite under the first child of "Hp"; an "Hp" with no
                    // children throws.
                    _hpRatioSprite = hp.transform.GetChild(0).GetComponentInChildren<UISprite>();
                }
            }
            return _hpRatioSprite;
        }
    }

    /// <summary>
    /// Cached after the first successful lookup of the "diepic" child.
    /// </summary>
    protected UISprite deadSprite
    {
        get
        {
            if (_deadSprite == null)
            {
                var dp = gameObject.Fetch("diepic");
                if (dp != null)
                {
                    _deadSprite = dp.GetComponent<UISprite>();
                }
            }
            return _deadSprite;
        }
    }

    /// <summary>
    /// Each read calls Resources.Load for the decoration atlas; the result is not kept in a field.
    /// </summary>
    protected override UIAtlas InnerDefaultUIAtlas
    {
        get
        {
            return Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + "CardDecorationAtlas");
        }
    }

    protected override Font InnerDefaultFont
    {
        get
        {
            return Resources.Load<Font>(GameConfigDefined.FontDir + "YenRound-Heavy");
        }
    }

    /// <summary>
    /// Card type name followed by style name, for example Character and Icon give "CharacterIcon";
    /// it names the template prefab and, in the editor, this object.
    /// </summary>
    private string realName
    {
        get
        {
            return cardType.ToString() + style.ToString();
        }
    }

    /// <summary>
    /// Public lookup that never forces a new child.
    /// </summary>
    public GameObject GetComposition(Composition comp)
    {
        return GetComposition(this.gameObject, comp, false);
    }

    /// <summary>
    /// Returns null for a null object. With force set, a new child named after the part is always
    /// added, even if one already exists.
    /// </summary>
    protected GameObject GetComposition(GameObject go, Composition comp, bool force = false)
    {
        if (go == null)
        {
            return null;
        }

        if (force)
        {
            return go.AddNewChild(comp.ToString());
        }
        // Parts are found by a child named after the Composition value; with force set, a new
        // child is always added.
        return go.Fetch(comp.ToString());
    }

    /// <summary>
    /// Reports the live object's active state, as opposed to the stored switch that
    /// ActiveComposition(comp) reads.
    /// </summary>
    protected bool RealActiveComposition(Composition composition)
    {
        var go = GetComposition(gameObject, composition);
        if (go != null)
        {
            return NGUITools.GetActive(go);
        }
        return false;
    }

    /// <summary>
    /// Sets only the part's own active flag; a parent that is inactive still hides it.
    /// </summary>
    protected void RealActiveComposition(Composition composition, bool state)
    {
        var go = GetComposition(gameObject, composition);
        if (go != null)
        {
			NGUITools.SetActiveSelf(go,state);
        }
    }

    /// <summary>
    /// <para>檢查並且附加上相關聯圖集。</para>
    /// </summary>
    /// <param name="obj">必須來自GameObject, Transform or UIWidget.</param>
    private void checkAttachAssistance(UnityEngine.Object obj)
    {
        if (obj != null)
        {
            UIWidget[] ws = null;
            if (obj is GameObject)
            {
                ws = ((GameObject)obj).GetComponentsInChildren<UIWidget>(true);
            }
            else if (obj is Transform)
            {
            	ws = ((Transform)obj).GetComponentsInChildren<UIWidget>(true);
            }
            else if (obj is UIWidget)
            {
                ws = ((UIWidget)obj).GetComponentsInChildren<UIWidget>(true);
            }

            if (ws != null)
            {
                for (int i = 0; i < ws.Length; i++)
                {
                    var w = ws[i];
                    if (w is UILabel)
                    {
                        continue;
                    }
                    else if (w is UISprite || w is UITexture)
                    {
						CheckAtlasOnAttach(w);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the resource's small picture whatever style this icon has.
    /// </summary>
    private void RenderAssistIcon(UITexture t, CardDefense.IResourceItem itemData)
    {
        if (t != null && itemData != null)
        {
            if (UseAssistIcon)
            {
		        DisplayIcon(t, itemData, Style.Icon);
		        // The assist icon is drawn at 2.5 times scale.
		        t.transform.Zoom(2.5f);
		        // The assist icon is drawn at 2.5 times scale, one depth level above the main
		        // picture.
		        t.depth = this.BGUITexture.depth + 1;
	        }
	        else
	        {
			    // When assist icons are turned off, any existing one is destroyed instead of being
			    // hidden.
			    NGUITools.Destroy(t.gameObject);
            	t = null;
		    }
        }
    }

    /// <summary>
    /// On re-enable each stored switch is applied again to its live part, so changes made to uses
    /// while the icon was inactive take effect.
    /// </summary>
    protected override void OnEnable()
    {
        if (isLoaded)
        {
            // NOTE : don't RefreshFix() or RealActive(Composition ,Boolean XXX), because it will be replaced by uses.
			if(uses != null)
			{
				for (int i = 0; i < uses.Length; i++)
				{
					var uc = uses[i];
					if (uc != null)
					{
						RealActiveComposition(uc.compositionName, uc.use);
					}
				}
			}
        }
    }

    /// <summary>
    /// Deactivation leaves parts, markers and stored values untouched.
    /// </summary>
    protected override void OnDisable()
    {
    }

    /// <summary>
    /// _compositionList is static, so it is seeded with the part names only once per run, by the
    /// first icon to wake. The background's editor depth becomes _depth, the base for later
    /// offsets. uses gets one slot per Composition value, ten at present. base.Awake runs last so
    /// the base class sees this prepared state.
    /// </summary>
    protected override void Awake()
    {
        // Setup runs only for an active object that is not loaded yet; an inactive clone, such as
        // the template copy, skips it.
        if (!isLoaded && this.gameObject.activeSelf)
        {
            if (_compositionList == null)
            {
                _compositionList = new List<string>(Enum.GetNames(typeof(Composition)));
            }

            // The inherited sprite is removed because this component draws through its UITexture.
            NGUITools.Destroy(GetComponent<UISprite>());

            var bgbTexture = BGUITexture;
            if (bgbTexture != null)
            {
                bgbTexture.Display(defaultIcon);
                _depth = bgbTexture.depth;
            }

            if (uses == null)
            {
                uses = new UseComposition[Enum.GetNames(typeof(Composition)).Length];
            }

            base.Awake();
        }
    }

    /// <summary>
    /// In the editor, this object is renamed to realName when allowed, and uses is forced to
    /// exactly one entry per Composition value. If the length differs, the array is replaced and
    /// every earlier switch is lost; after that, slot i always names value i.
    /// </summary>
    protected override void OnDrawEditorMode()
    {
        if (_allowNamedOnEditor)
        {
            name = realName;
        }

        var es = EnumUtils.GetEnumValues<Composition>();
        var es_len = es.Length;
        if (uses == null)
        {
            uses = new UseComposition[es_len];
        }
        else if (uses.Length < es_len || uses.Length > es_len)
        {
            uses = new UseComposition[es_len];
        }

        for (int i = 0; i < es.Length; i++)
        {
            Composition comp = es[i];
            if (uses[i] == null)
            {
                uses[i] = new UseComposition();
            }
            uses[i].compositionName = comp;
        } 
    }

    /// <summary>
    /// Reports true when the lock tab shows sprite 1, the locked state.
    /// </summary>
    private void onLockFinish()
    {
        if (onLockup != null && this.lockTab != null)
        {
            // Sprite index 1 is the locked state, set by setLock below.
            onLockup.Invoke(this.lockTab.CurrentSpecifySpriteIdx == 1 ? true : false);
        }
    }

    /// <summary>
    /// Does nothing without a lock part. The sprite index is 1 for locked and 0 for unlocked, the
    /// click handler is attached, and the tab is redrawn before its active state is set from the
    /// stored switch.
    /// </summary>
    private void setLock(bool locked)
    {
        if (lockTab == null)
        {
            return;
        }

        if (locked)
        {
            lockTab.CurrentSpecifySpriteIdx = 1;
        }
        else
        {
            lockTab.CurrentSpecifySpriteIdx = 0;
        }

        lockTab.eventTrigger.Add(EventTriggerBehavior.Click, onLockFinish);
        lockTab.CheckInitValid();
        lockTab.RefreshImmediate();
        
        // The click handler is listed once however often this runs: the add skips one already there.
        NGUITools.SetActiveSelf(lockTab.gameObject, ActiveComposition(Composition.Lock));
    }

    /// <summary>
    /// Tints every sprite and texture below the icon, inactive ones and frame widgets included, so
    /// it must run after the frames are created, as Set does.
    /// </summary>
    private void setDisable(bool disabled)
    {
        // Every sprite and texture except the status badge is tinted; the badge keeps its own
        // colours.
        var texs = GetComponentsInChildren<UIBasicSprite>(true);
        foreach (var tex in texs)
        {
            if (tex.name != Composition.Prompt.ToString())
            {
                if (disabled)
                {
                    tex.color = _TextureDisableColor;
                }
                else
                {
                    tex.color = Color.white;
                }
            }
        }

        if (SelectSprite != null)
        {
            // The selection sprite always stays white, even when the icon is disabled.
            SelectSprite.color = Color.white;
        }

        // Labels are tinted through their top gradient colour only.
        var lbs = GetComponentsInChildren<UILabel>(true);
        foreach (var lb in lbs)
        {
            if (disabled)
            {
                lb.gradientTop = _LabelDisableColor;
            }
            else
            {
                lb.gradientTop = Color.white;
            }
        }
    }

    /// <summary>
    /// Surrounding spaces are trimmed; null or empty text leaves the label empty. The label's
    /// active state follows the TitleName switch, not whether there is text.
    /// </summary>
    private void setTitleName(string text)
    {
        if (titleNameLabel != null)
        {
            titleNameLabel.text = !string.IsNullOrEmpty(text) ? text.Trim() : null;
            bool activeFlag = ActiveComposition(Composition.TitleName);
            NGUITools.SetActiveSelf(titleNameLabel.gameObject, activeFlag);
        }
    }

	private void setTitleNickName(string text)
    {
        if (titleNickNameLabel != null)
        {
            bool activeFlag = ActiveComposition(Composition.TitleNickName);
            titleNickNameLabel.text = !string.IsNullOrEmpty(text) ? text.Trim() : null;
            NGUITools.SetActiveSelf(titleNickNameLabel.gameObject, activeFlag);
        }
    }

    /// <summary>
    /// For example, a level of 5 shows "Lv. 5". Zero or below disables the label component, while
    /// the object's active state still follows the Lv switch.
    /// </summary>
    private void setLv(int lv)
    {
        var lb = lvLabel;
        if (lb != null)
        {
            if (lv > 0)
            {
                lb.enabled = true;
                lb.text = string.Format("Lv. {0}", lv);
            }
            else
            {
                lb.enabled = false;
            }

            NGUITools.SetActiveSelf(lb.gameObject, ActiveComposition(Composition.Lv));
        }
    }

    /// <summary>
    /// For example, a cost of 12 shows "C. 12"; zero or below disables the label component.
    /// </summary>
    private void setCost(int cost)
    {
        if (costLabel != null)
        {
            if (cost > 0)
            {
                costLabel.enabled = true;
                costLabel.text = string.Format("C. {0}", cost);
            }
            else
            {
                costLabel.enabled = false;
            }

            NGUITools.SetActiveSelf(costLabel.gameObject, ActiveComposition(Composition.Cost));
        }
    }

    /// <summary>
    /// Without a Battle part this does nothing. A default sprite prefix is set only when the tab
    /// has none.
    /// </summary>
    private void setBattle(int battle)
    {
        if (battleTab == null)
        {
            return;
        }
        
        // Only the first digit of the class value is used, so 23 selects sprite 2; a negative
        // value gives '-' as its first character.
        int num = battle.ToString()[0].ParseNumberToInt();
        if (string.IsNullOrEmpty(battleTab.Prefix))
        {
            battleTab.Prefix = "class_02_";
        }
        battleTab.CheckInitValid();
        battleTab.Value = num;
        battleTab.RefreshImmediate();

        // A value with no matching sprite hides the tab's widget; the active state still follows
        // the part's setting.
        battleTab.enabled = battleTab.ValueCollection.Contains(num);

        NGUITools.SetActiveSelf(battleTab.gameObject, ActiveComposition(Composition.Battle));
    }

    /// <summary>
    /// A default prefix is set only when the tab has none. The tab's widget is enabled only when
    /// the weapon type is one of its known values.
    /// </summary>
    private void setArms(int arms)
    {
        if (armsTab == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(armsTab.Prefix))
        {
            armsTab.Prefix = "weapon_type_02_";
        }
        armsTab.CheckInitValid();
        armsTab.Value = arms;
        armsTab.RefreshImmediate();

        int[] arr = armsTab.ValueCollection;
        armsTab.enabled = arr.Contains(arms);

        NGUITools.SetActiveSelf(armsTab.gameObject, ActiveComposition(Composition.Arms));
    }

    /// <summary>
    /// Same steps as setArms, for the guild colour.
    /// </summary>
    private void setGuild(int guild)
    {
        if (guildTab == null)
        {
             return;
        }
        
        if (string.IsNullOrEmpty(guildTab.Prefix))
        {
            guildTab.Prefix = "guild_01_";
        }
        guildTab.CheckInitValid();
        guildTab.Value = guild;
        guildTab.RefreshImmediate();

        int[] vs = guildTab.ValueCollection;
        guildTab.enabled = vs.Contains(guild);

        NGUITools.SetActiveSelf(guildTab.gameObject, ActiveComposition(Composition.Guild));
    }

    /// <summary>
    /// The sprite's enabled flag shows the selection; the object's active state follows the Select
    /// switch.
    /// </summary>
    private void setSelect(bool s)
    {
        if (SelectSprite == null)
        {
            return;
        }

        this.SelectSprite.enabled = s;

        NGUITools.SetActiveSelf(this.SelectSprite.gameObject, ActiveComposition(Composition.Select));
    }

    /// <summary>
    /// Without a Prompt part this does nothing. A default sprite prefix is set only when the tab
    /// has none.
    /// </summary>
    private void setPrompt(Prompt prompt)
    {
        if (promptTab == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(promptTab.Prefix))
        {
            promptTab.Prefix = "StatusA_";
        }
        promptTab.CheckInitValid();

        // The badge sprite index is the Prompt value, so Equipped is 1; None hides the widget
        // instead of showing a sprite.
        int unit = (int)prompt;
        if (unit != (int)Prompt.None)
        {
            promptTab.enabled = true;
            promptTab.Value = unit;
            promptTab.RefreshImmediate();
        }
        else
        {
            promptTab.enabled = false;
        }

        NGUITools.SetActiveSelf(promptTab.gameObject, ActiveComposition(Composition.Prompt));
    }

	/// <summary>
	/// Static list shared by every icon, seeded with the Composition names in Awake.
	/// </summary>
	private static List<string> _compositionList;
    /// <summary>
    /// Builds or reuses the foreground and background rarity frames for the current style, rarity
    /// and limit break, then switches each frame on or off by its flag.
    /// </summary>
    private void setRarity(int rarity)
    {
        // A rarity of zero or below removes the foreground frame and leaves the background frame
        // as it is.
        if (rarity > 0)
        {
            // Rarity is padded to two digits, so rarity 3 becomes "03" and Artwork style names the
            // frame child "ArtworkFrame03".
            string frameName = rarity.ToString().PadLeft(2, '0');
            string prefabName = null;
            if (_useRarityFrame)
            {
                // The limit-break progress is padded to two digits, so progress 2 becomes "02".
                string lbpsssVersion = CardDefense.CardTable.GetLimitBreakProgress(_limitBreakLevel).ToString().PadLeft(2, '0');
                // A limit-break progress of "00" uses the plain frame; any other value adds a
                // suffix, so progress 2 gives "ArtworkFrame03_02".
                if (lbpsssVersion == "00")
		    		prefabName = string.Format("{0}Frame{1}", style, frameName);
                else
		    		prefabName = string.Format("{0}Frame{1}_{2}", style, frameName, lbpsssVersion);

				var rarityObj = this.transform.Find(prefabName);
                // The frame is rebuilt when none exists, or when one exists but no child carries
                // the expected name; a frame whose child name was not reset therefore stays in
                // place.
                if (rarityFrameObj != null && rarityObj == null || rarityFrameObj == null) // NOTE: 展不出來 可能是因為gameObject.name沒有重置
                {
                    string prefab = null;

                    // The old foreground frame is destroyed before the new one is added, so only
                    // one exists at a time.
                    checkAndRemoveFrame();

                    switch (style)
                    {
                        case Style.Icon:
                            if (lbpsssVersion == "00")
				    		    prefab = GameConfigDefined.CardPrefabDir + RARITY_ICON_PREFAB_PREFIX + frameName;
                            else
				    		    prefab = GameConfigDefined.CardPrefabDir + RARITY_ICON_PREFAB_PREFIX + frameName + "_" + lbpsssVersion;

                            rarityFrameObj = transform.AddChild(prefab);
                            break;
                        case Style.Artwork:
                            if (lbpsssVersion == "00")
				    		    prefab = GameConfigDefined.CardPrefabDir + RARITY_ARTWORK_PREFAB_PREFIX + frameName;
                            else
				    		    prefab = GameConfigDefined.CardPrefabDir + RARITY_ARTWORK_PREFAB_PREFIX + frameName + "_" + lbpsssVersion;

                            rarityFrameObj = transform.AddChild(prefab);
                            break;
                    }

                    if (rarityFrameObj != null)
                    {
                        // The frame object is renamed to its expected name so that transform.Find
                        // matches it on the next call and no rebuild happens.
                        rarityFrameObj.name = prefabName;
                        
                        // NOTE : 框架深度調整以及紀錄框架元件名稱
                        var wgets = rarityFrameObj.GetComponentsInChildren<UIWidget>(true);
                        if(wgets != null && wgets.Length > 0)
                        {
                            for (int i = 0; i < wgets.Length; i++)
                            {
                                var wget = wgets[i];
                                if (i == 0)
                                {
                                    // The frame is shifted by this icon's depth plus the depth of
                                    // its first widget.
                                    rarityFrameObj.gameObject.AdjustDepth(this._depth + wget.depth);
                                }

                                // Frame widget names are added to a static list shared by every
                                // icon and never removed, so later icons see names added by
                                // earlier ones.
                                if (!_compositionList.Contains(wgets[i].name))
                                {
                                    _compositionList.Add(wgets[i].name);
                                }
                            }
                        }
                    }
                }
            }
            // Runs whether or not the frame was rebuilt; a frame kept while the flag is off is
            // hidden rather than destroyed.
            if (rarityFrameObj != null)
            {
                NGUITools.SetActive(rarityFrameObj.gameObject, _useRarityFrame);
            }

            if (_useRarityBackgroundFrame)
            {
                // The background frame ignores limit break; only style and rarity go into its
                // name, for example "IconFrame03_BG".
                prefabName = string.Format("{0}Frame{1}_BG", style, frameName);

                var bgRarityObj = this.transform.Find(prefabName);
                if (bgRarityFrameObj != null && bgRarityObj == null || bgRarityFrameObj == null)
                {
                    string prefab = null;

                    // Only the background frame is replaced here; checkAndRemoveFrame handles only
                    // the foreground one.
                    if (bgRarityFrameObj != null)
                    {
                        NGUITools.Destroy(this.bgRarityFrameObj.gameObject);
                        this.bgRarityFrameObj = null;
                    }

                    switch (style)
                    {
                        case Style.Icon:
                            prefab = GameConfigDefined.CardPrefabDir + RARITY_ICON_PREFAB_PREFIX + frameName + "_bg";
                            break;
                        case Style.Artwork:
                            prefab = GameConfigDefined.CardPrefabDir + RARITY_ARTWORK_PREFAB_PREFIX + frameName + "_bg";
                            break;
                    }

                    bgRarityFrameObj = transform.AddChild(prefab);
                    if (bgRarityFrameObj != null)
                    {
                        // Renamed like the foreground frame so the next call finds it and keeps
                        // it.
                        bgRarityFrameObj.name = prefabName;

                        // 背景框架深度調整以及紀錄框架元件名稱
                        var wgets = bgRarityFrameObj.GetComponentsInChildren<UIWidget>(true);
                        if (wgets != null && wgets.Length > 0)
                        {
                            for (int i = 0; i < wgets.Length; i++)
                            {
                                var wget = wgets[i];
                                if (i == 0)
                                {
                                    // Same depth shift as the foreground frame: this icon's depth
                                    // plus the first widget's depth.
                                    bgRarityFrameObj.gameObject.AdjustDepth(this._depth + wget.depth);
                                }
                                if (!_compositionList.Contains(wgets[i].name))
                                {
                                    _compositionList.Add(wgets[i].name);
                                }
                            }
                        }
                    }
                }
            }
            if (bgRarityFrameObj != null)
            {
                NGUITools.SetActive(bgRarityFrameObj.gameObject, _useRarityBackgroundFrame);
            }
        }
        else
        {
            checkAndRemoveFrame();
        }
    }

    /// <summary>
    /// Without an HP sprite this does nothing, and the dead marker is then left unchanged too.
    /// </summary>
    private void SetHpRatio(float value)
    {
        if (this.hpRatioSprite == null)
        {
            return;
        }

        this.hpRatioSprite.fillAmount = value;
        // The bar is always activated once a ratio is set; the dead marker shows only at zero or
        // below.
        NGUITools.SetActiveSelf(this.hpRatioSprite.gameObject, true);

        if (this.deadSprite != null)
        {
            if (value <= 0f)
            {
                NGUITools.SetActiveSelf(this.deadSprite.gameObject, true);
            }
            else
            {
                NGUITools.SetActiveSelf(this.deadSprite.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Loads the picture for the given data using the stored style.
    /// </summary>
    private UnityEngine.Texture loadMainTexture(object data)
    {
        return loadMainTexture(data, _style);
    }

    /// <summary>
    /// Builds a path from the data's table entry: Icon style uses the icon folder and small file,
    /// and Artwork style uses the artwork folder and card file. Data of any other type gives a null
    /// path, which is still passed to LoadTexture.
    /// </summary>
    private UnityEngine.Texture loadMainTexture(object data, Style style)
    {
        if (data != null)
        {
            string path = null;
            CardDefense.CardTable.Item cti = null;
            CardDefense.ItemTable.Item iti = null;

            if (data is CardDefense.OwnCardData)
            {
                cti = ((CardDefense.OwnCardData)data).CardItem;
            }
            else if (data is CardDefense.OwnItemData)
            {
                iti = ((CardDefense.OwnItemData)data).GetItem();
            }
            else if (data is CardDefense.CardTable.Item)
            {
                cti = (CardDefense.CardTable.Item)data;
            }
            else if (data is CardDefense.ItemTable.Item)
            {
                iti = (CardDefense.ItemTable.Item)data;
            }

            switch (style)
            {
                case Style.Icon:
                    if (cti != null)
                    {
                        path = GameConfigDefined.IconDir + cti.smallFile;
                    }
                    else if (iti != null)
                    {
                        path = GameConfigDefined.IconDir + iti.smallFile;
                    }
                    break;
                case Style.Artwork:
                    if (cti != null)
                    {
                        path = GameConfigDefined.ArtworkDir + cti.cardFile;
                    }
                    else if (iti != null)
                    {
                        path = GameConfigDefined.ArtworkDir + iti.cardFile;
                    }
                    break;
            }
            return LoadTexture(path);
        }
        return null;
    }

    /// <summary>
    /// Pushes every stored value onto the freshly copied parts. setRarity runs before setDisable so
    /// the tint also reaches the frame sprites it creates; limitBreakLevel has no part of its own
    /// and is read inside setRarity.
    /// </summary>
    private void Set()
    {
        setTitleName(_titleName);
        setTitleNickName(_titleNickName);
        setLv(_lv);
        setCost(_cost);
        setBattle(_battle);
        setArms(_arms);
        setGuild(_guild);
        setSelect(_selected);
        setPrompt(_prompt);
        setRarity(_rarity);
        setDisable(_disabled);
        setLock(_lockup);
        SetHpRatio(_hpRatio);
    }

    /// <summary>
    /// Removes only the foreground frame; the background frame is kept.
    /// </summary>
    private void checkAndRemoveFrame()
    {
        if (rarityFrameObj != null)
        {
            NGUITools.Destroy(rarityFrameObj.gameObject);
            rarityFrameObj = null;
        }
    }

    private void SetUseComposition(UseComposition uc)
    {
        if (uses != null && uc != null)
        {
            // Only an entry that is not prioritized takes the template value; when the only match
            // is prioritized, AddUseComposition finds the existing entry and adds nothing.
            var luc = uses.FirstOrDefault(delegate(UseComposition currItem)
            {
                return currItem != null
                    && currItem.prioritized == false
                    && currItem.compositionName == uc.compositionName;
            });

            if (luc != null)
            {
                luc.use = uc.use;
                // The template's prioritized value is copied too, so a merged entry stays open to
                // later template merges.
                luc.prioritized = uc.prioritized;
            }
            else
            {
                AddUseComposition(uc);
            }
        }
    }

    /// <summary>
    /// Adds the entry only when no entry with the same part name exists.
    /// </summary>
    private void AddUseComposition(UseComposition uc)
    {
        if (uses != null && uc != null)
        {
            var any = uses.Any(delegate(UseComposition currItem)
            {
                if (currItem != null && currItem.compositionName == uc.compositionName)
                {
                    return true;
                }
                return false;
            });

            if (!any)
            {
                // New entries go into the first empty slot; when the array is full the entry is
                // dropped.
                for (int i = 0; i < uses.Length; i++)
                {
                    if (uses[i] == null)
                    {
                        uses[i] = uc;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the atlas check on the selection sprite and on each tab's background sprite. The lock
    /// tab's click switching is left as it is, because its click drives onLockFinish.
    /// </summary>
    protected override void RealStart()
    {
        CheckAtlasOnAttach(SelectSprite);
        if (promptTab != null)
        {
            CheckAtlasOnAttach(promptTab.BGUISprite);
			// The tabs only show state, so clicking must not switch their sprite.
			promptTab.AllowAttachSwitchOnClick = false;
        }
        if (battleTab != null)
        {
            CheckAtlasOnAttach(battleTab.BGUISprite);
			battleTab.AllowAttachSwitchOnClick = false;
        }
        if (armsTab != null)
        {
            CheckAtlasOnAttach(armsTab.BGUISprite);
			armsTab.AllowAttachSwitchOnClick = false;
        }
        if (guildTab != null)
        {
            CheckAtlasOnAttach(guildTab.BGUISprite);
			guildTab.AllowAttachSwitchOnClick = false;
        }
        if (lockTab != null)
        {
            CheckAtlasOnAttach(lockTab.BGUISprite);
        }
    }


    /// <summary>
    /// Style and card type of the last build; RealRefresh compares them with the current values to
    /// decide whether the template must be copied again.
    /// </summary>
    private CardType _lastCardType;
    private Style _lastStyle;
	/// <summary>
	/// Depth offset from the last build, kept so the weapon marker can get the same shift on every
	/// refresh.
	/// </summary>
	private int extraDepth;

    /// <summary>
    /// Runs only while playing: when style or card type changed since the last build, the parts are
    /// rebuilt from the template prefab named by card type plus style, for example "CharacterIcon"
    /// under the card prefab folder.
    /// </summary>
    protected override void RealRefresh()
    {
        var bgTexture = BGUITexture;

        if (Application.isPlaying)
        {
            if (_style != _lastStyle || _cardType != _lastCardType)
            {
                _lastStyle = _style;
                _lastCardType = _cardType;
                _isLoaded = false;
            }
            if (!_isLoaded)
            {
                // Template path, for example the card prefab folder followed by "CharacterIcon".
                string unitName = GameConfigDefined.CardPrefabDir + realName;
                var unit = UnityUtil.Create(unitName);
                // A missing template leaves the component unloaded, so every property setter keeps
                // only storing its value and asking for another refresh.
                if (unit == null)
                {
                    return;
                }

                // The template copy is deactivated at once, so its own Awake and refresh do not
                // run while its parts are being moved across.
                NGUITools.SetActiveSelf(unit, false);
                var es = EnumUtils.GetEnumValues<Composition>();

                // The template's own settings (background size and material, part switches, frame
                // flags) are read only if it carries this component.
                UICardIcon ucardIcon = unit.GetComponent<UICardIcon>();
                if (ucardIcon != null)
                {
                    var unitBGTexture = ucardIcon.BGUITexture;
                    if (unitBGTexture != null)
                    {
                        // Depth offset between this icon and the template; for example, a current
                        // depth of 20 against a template background depth of 5 gives 15, and every
                        // moved part is shifted by that amount.
                        extraDepth = _depth - unitBGTexture.depth;
                    }

                    if (bgTexture != null && unitBGTexture)
                    {
                        // The background takes the template's size and material, so each style
                        // keeps its own picture dimensions.
                        bgTexture.width = unitBGTexture.width;
                        bgTexture.height = unitBGTexture.height;
                        bgTexture.material = unitBGTexture.material;
                    }

                    if (ucardIcon.uses != null)
                    {
                        // Template settings replace this icon's list only when the list is empty
                        // or all null; otherwise they are merged so settings made through
                        // ActiveComposition(comp, state) are kept.
                        if (this.uses == null || this.uses.All((c) => { return c == null; }))
                        {
                            this.uses = ucardIcon.uses;
                        }
                        else
                        {
                            for (int i = 0; i < ucardIcon.uses.Length; i++)
                            {
                                var ucInfo = ucardIcon.uses[i];
                                SetUseComposition(ucInfo);
                            }
                        }
                    }

                    // The template decides whether rarity frames are used only if no caller has
                    // set the flag yet.
                    if (!this.hasSetUseRarityFrame.HasValue)
                    {
                        this._useRarityFrame = ucardIcon._useRarityFrame;
                    }
                    if (!this.hasSetUseRarityBackgroundFrame.HasValue)
                    {
                        this._useRarityBackgroundFrame = ucardIcon._useRarityBackgroundFrame;
                    }
                }

                // NOTE : 預載Composition 然後 ExampleComponent:: RefreshFix 會使用它取代預設Composition
                for (int i = 0; i < es.Length; i++)
                {
                    Composition comp = es[i];
                    // Any part of the same name already here is destroyed first, so a rebuild does
                    // not leave two copies of a part.
                    var disobj = GetComposition(this.gameObject, comp);
                    if (disobj != null)
                    {
                        NGUITools.Destroy(disobj);
                    }

                    var unitObj = GetComposition(unit, comp);
                    if (unitObj != null)
                    {
                        // The atlas check runs before the part is moved across.
                        checkAttachAssistance(unitObj);

                        unitObj.transform.AppendTo(this.transform);

                        // Every widget in the moved part is shifted by extraDepth, keeping the
                        // template's layering on top of this icon's own depth.
                        NGUITools.AdjustDepth(unitObj, extraDepth);
                    }
                }

                // The emptied template instance is destroyed only after every part has been moved
                // out of it.
                NGUITools.Destroy(unit);



                _isLoaded = true;

                // Set pushes every stored value onto the new parts; the setters only do this
                // themselves once isLoaded is true, which is why _isLoaded is set first.
                Set();
            }
        }

        if (bgTexture != null && bgTexture.hasBoxCollider)
        {
            var c = bgTexture.collider;
            if (c is BoxCollider)
            {
                BoxCollider bc = (BoxCollider)bgTexture.collider;
                // A size of one or zero is taken to mean the collider was never fitted to the
                // texture, so only then is it resized.
                if (bc.size == Vector3.one || bc.size == Vector3.zero)
                {
                    bgTexture.ResizeCollider();
                }
            }
        }

        // The stored pixel size is applied on every refresh, not only after a rebuild.
        if (bgTexture != null && _pixelScalingSize.HasValue)
        {
            bgTexture.PixelScaling(_pixelScalingSize.Value);
        }

        if (WeaponTipObj != null)
        {
            // The weapon marker is given the same depth offset as the copied parts.
            WeaponTipObj.depth = extraDepth;
        }
    }

}
