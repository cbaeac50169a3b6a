/*
 * Displays a set of named title/value label pairs under one NGUI widget and fills them from card
 * stats. Each pair is a PairFieldItem that finds or creates two child UILabels, named from its
 * key, a type name and a suffix. Awake scans existing children with three-part names and registers
 * them through Set, which creates and builds at most one item per key. Title, Value and FindLabel
 * then look items up by lowercased key. Bind writes the hp, attack, critical, weapon, def and mdef
 * pairs from a card, either plainly or with equipment totals and colours, and stores the card in
 * Parameter so RealRefresh can bind it again.
 */
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using DS = CardDefense;
using System;
using System.Collections.Generic;
using AlbeRex.Extensions;
using System.Linq;

[RequireComponent(typeof(UIWidget))]
public class UIField : ExampleBaseComponent
{
	/// <summary>
	/// Child label names are built as key_type_suffix; for example key "hp" and type string
	/// "System.Int32" give "hp_System.Int32_value". Awake and realClear split names on '_' to read
	/// these parts back.
	/// </summary>
	public const string 	NAMED_FORMAT         = "{0}_{1}_{2}";
	public const string 	TITLE_SUFFIX_FORMAT  = "title";
	public const string 	VALUE_SUFFIX_FORMAT  = "value";
	
	[SerializeField]
	public bool allowBindOnEquipAffect = false;
	
    [Serializable]
    public class PairFieldItem
    {
        [SerializeField]
        private string          _key                    ;
        [SerializeField]
        private string          _typeString             ;
        [SerializeField]
        private Transform       _parent                 ;

        private UILabel         _titleLabel             ;
        private UILabel         _valueLabel             ;

        #region CONSTRUCTORS
        public PairFieldItem(string key, Type valueType) 
            : base()
        {
            // With an empty key or a null type the fields keep their defaults and only an error is
            // logged.
            if (!String.IsNullOrEmpty(key) && valueType != null)
            {
                this._key           = key                           ;
                this._typeString    = valueType.FullName            ;
            }
            else
            {
                Debug.LogError(String.Format("{0} - unexpect error.", ToString()))      ;
            }
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// ターゲット
        /// </summary>
        public Transform parent
        {
            get { return this._parent; }
            set
            {
                // The lookups here still use the old parent, because _parent is assigned last.
                // Labels found under it, or the cached ones when there is no parent, are moved to
                // the new parent.
                if (titleLabel)
                {
                    titleLabel.transform.parent = value             ;
                }
                if (valueLabel)
                {
                    valueLabel.transform.parent = value             ;
                }
                this._parent = value                                ;
            }
        }

        /// <summary>
        /// 項目名
        /// </summary>
        public UILabel titleLabel
        {
            get
            {
                // With a parent set, the cached label is replaced by a fresh lookup on every read,
                // so it follows the child that currently carries titleName. Without a parent, the
                // last cached label is returned.
                if (this._parent != null)
                {
                    this._titleLabel = this._parent.FindChildComponent<UILabel>(this.titleName);
                }
                return this._titleLabel;
            }
        }

        /// <summary>
        /// 値
        /// </summary>
        public UILabel valueLabel
        {
            get
            {
                if (this._parent != null)
                {
                    this._valueLabel = this._parent.FindChildComponent<UILabel>(this.valueName);
                }

                return this._valueLabel;
            }
        }

        /// <summary>
        /// Text
        /// </summary>
        public string title
        {
            get { return titleLabel != null ? titleLabel.text : null; }
            set
            {
                if (titleLabel != null)
                {
                    // Null, empty and "0" all display as "-", so a zero stat and a cleared field
                    // look the same.
                    if (string.IsNullOrEmpty(value) || value == "0")
                    {
                        value = "-";
                    }
                    titleLabel.text = value;
                }
            }
        }

        public string value
        {
            get { return valueLabel != null ? valueLabel.text : null; }
            set
            {
                if (valueLabel != null)
                {
                    // Same substitution as title: null, empty or "0" become "-".
                    if (string.IsNullOrEmpty(value) || value == "0")
                    {
                        value = "-";
                    }
                    valueLabel.text = value;
                }
            }
        }

        public string key
        {
            get { return this._key; }
        }

        public Type type
        {
            get
            {
                // Resolves the stored full name on each read. Type.GetType returns null for a name
                // it cannot resolve, and DefaultValue treats that as having no default.
                return Type.GetType(this._typeString)                       ;
            }
        }

        private string titleName
        {
            get { return string.Format(NAMED_FORMAT, this._key, this._typeString, TITLE_SUFFIX_FORMAT); }
        }

        private string valueName
        {
            get { return string.Format(NAMED_FORMAT, this._key, this._typeString, VALUE_SUFFIX_FORMAT); }
        }

        #endregion

        #region METHODS
        public void Destroy()
        {
            // Destroys the children found by the built names, then the cached labels, and clears
            // the cache so later reads find nothing until Build runs again.
            if (this._parent != null)
            {
                Transform t     = this._parent.Find(titleName)          ;
                if (t)
                {
                    NGUITools.Destroy(t.gameObject)                     ;
                }

                t               = this._parent.Find(valueName)          ;
                if (t)
                {
                    NGUITools.Destroy(t.gameObject)                     ;
                }
            }

            if (this._titleLabel != null)
            {
                NGUITools.Destroy(this._titleLabel.gameObject)          ;
            }
            this._titleLabel    = null                                  ;

            if (this._valueLabel != null)
            {
                NGUITools.Destroy(this._valueLabel.gameObject)          ;
            }
            this._valueLabel    = null                                  ;
        }

        public void DefaultValue()
        {
            try
            {
                // Writes the text of a fresh instance of the type, such as 0 for Int32, which the
                // value setter shows as "-". When there is no type or construction throws, null is
                // written, which also shows "-".
                object v = null;
                if (type != null)
                {
                    v = Activator.CreateInstance(type);
                }

                value = v != null ? v.ToString() : null;
            }
            catch (Exception)
            {
                this.value  = null;
            }
        }

        public void Clear()
        {
            this.title  = null;
            this.value  = null;
        }

        public void Build()
        {
            // Ensures both labels exist. Under a parent, a missing child is supplied by
            // reattaching the cached label or by creating a new GameObject with a UILabel; an
            // existing child only gets a UILabel if it lacks one.
            if (this._parent != null)
            {
                Transform t     = this._parent.Find(titleName)          ;
                // タイトルが存在しない場合
                if (t == null)
                {
                    if (this._titleLabel != null)
                    {
                        this._titleLabel.transform.AppendTo(this._parent);
                    }
                    else
                    {
                        new GameObject(titleName).AddComponent<UILabel>()
                            .transform.AppendTo(this._parent)                     ;   
                    }
                }
                else
                {
                    // 親オブジェクトが途中で変わった場合
                    if (this._titleLabel != null && t.transform.parent != this._titleLabel.transform.parent)
                    {
                        // The found child is discarded in favour of the cached label, which is
                        // then appended under the current parent.
                        NGUITools.Destroy(t.gameObject)                 ;
                        t           = null;
                        this._titleLabel.transform
                            .AppendTo(this._parent)                     ;
                    }

                    if (t != null)
                    {
                        t.gameObject.AddMissingComponent<UILabel>()     ;
                    }
                }

                t               = this._parent.Find(valueName)          ;
                if (t == null)
                {
                    if (this._valueLabel != null)
                    {
                        this._valueLabel.transform.AppendTo(this._parent);
                    }
                    else
                    {
                        new GameObject(valueName).AddComponent<UILabel>()
                            .transform.AppendTo(this._parent)            ;
                    }
                }
                else
                {
                    // 親オブジェクトが途中で変わった場合
                    if (this._valueLabel != null && t.transform.parent != this._valueLabel.transform.parent)
                    {
                        NGUITools.Destroy(t.gameObject)                 ;
                        t           = null;
                        this._valueLabel.transform
                            .AppendTo(this._parent)                     ;
                    }

                    if (t != null)
                    {
                        t.gameObject.AddMissingComponent<UILabel>()     ;
                    }
                }
            }
            else
            {
                // Without a parent the labels are created unparented; setting parent later moves
                // them.
                this._titleLabel    = new GameObject(titleName).AddComponent<UILabel>();
                this._valueLabel    = new GameObject(valueName).AddComponent<UILabel>();
            }
        }
        
        #endregion
    }

    /// <summary>
    /// Registered pairs in insertion order; every lookup is a linear search by key.
    /// </summary>
    private List<PairFieldItem> _pairFieldItemList  = new List<PairFieldItem>();
    public List<PairFieldItem> fieldItemList
    {
        get
        {
            if (this._pairFieldItemList == null)
            {
                this._pairFieldItemList = new List<PairFieldItem>();
            }
            return this._pairFieldItemList;
        }
    }

    public string[] keys
    {
        get { return fieldItemList.Select(item => item.key).ToArray() ; }
    }

	/// <summary>
	/// Setting depth assigns the same value to every UIWidget on this object and its descendants,
	/// inactive ones included; the getter still returns the base value.
	/// </summary>
	public override int depth 
	{ 
		get	{ return base.depth; }
		set
		{
			UIWidget[] ws	= GetComponentsInChildren<UIWidget>(true);
			for (int i=0; i<ws.Length; i++)
			{
				ws[i].depth = value;
			}
		}
	}
	
	/// <summary>
	/// Keys are trimmed and lowercased before matching. An existing item with that key is returned
	/// as is, even if valueType differs; otherwise a new item is parented to this transform, built
	/// and added. A null or empty key returns null.
	/// </summary>
	public UIField.PairFieldItem Set(string key, Type valueType)
	{
		if (!String.IsNullOrEmpty(key))
		{
			key					= key.Trim().ToLower();
			var fieldItem		= 
				_pairFieldItemList.Find(item => item.key == key);
            if (fieldItem != null)
            {
                return fieldItem;
            }
			var ret		        = new PairFieldItem(key, valueType);
			// parent must be set before Build so the labels are created or found under this
			// transform rather than left unparented.
			ret.parent	        = transform;
			ret.Build					();
			
			_pairFieldItemList.Add(ret);
			
			return ret;
		}
		
		return null;
	}
	
	// Titleの書き換え
	public UILabel Title(string key, string title)
	{
		if (!String.IsNullOrEmpty(key))
		{
			// The key is only lowercased, not trimmed, so a key with surrounding spaces will not
			// match what Set stored.
			key					= key.ToLower();
			var fieldItem		= 
				_pairFieldItemList.Find(item => item.key == key);
			if (fieldItem != null)
			{
				fieldItem.title			= title;
				return fieldItem.titleLabel;
			}
		}
		return null;
	}
	
	// Valueの書き換え
	public UILabel Value(string key, System.Object value)
	{
		if (!String.IsNullOrEmpty(key))
		{
			key					= key.ToLower();
			var fieldItem		= 
				_pairFieldItemList.Find(item => item.key == key);
			if (fieldItem != null)
			{
                // A null value shows "-". A float or double whose runtime type equals the item's
                // registered type is formatted as a percentage. Anything else, including a float
                // on an item registered with another type, goes through ToString.
                if (value == null)
                {
                    fieldItem.value = null;
                }
                else if (fieldItem.type == value.GetType())
                {
                    if (value is Single)
                    {
                        fieldItem.value = ((Double)(Single)value).ToPercentageString();
                    }
                    else if (value is Double)
                    {
                        fieldItem.value = ((Double)value).ToPercentageString();
                    }
                    else
                    {
                        fieldItem.value = value.ToString();
                    }
                }
                else
                {
                    fieldItem.value = value.ToString();
                }
				return fieldItem.valueLabel;
			}
		}
		
		return null;
	}
	
	public UILabel FindLabel(string key, Int32 option)
	{
		if (!String.IsNullOrEmpty(key))
		{
			key					= key.ToLower();
			var fieldItem		= 
				_pairFieldItemList.Find(item => item.key == key);
			if (fieldItem != null)
			{
                // Option 0 returns the title label, 1 the value label, and any other option
                // returns null.
                switch (option)
                {
                    case 0:     // Title
                        return fieldItem.titleLabel;

                    case 1:     // Value
                        return fieldItem.valueLabel;
                }
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// realClear options: 1 resets values only, 2 titles only, and anything else both.
	/// </summary>
	public void ClearAllValue()
	{
		realClear(1);
	}
	
	public void ClearAllTitle()
	{
		realClear(2);
	}
	
	public override void Clear()
	{
		realClear(0);
	}
	
	public void RemoveAll()
	{
		// Each item's texts become "-" through the setters. The label objects stay in the
		// hierarchy; only the list is emptied.
		_pairFieldItemList.ForEach(item => { if (item != null) item.Clear(); });
		_pairFieldItemList.Clear();
	}

    public void Bind(CardDefense.CardTable.Item cardData)
    {

		if (cardData != null)
		{
			// All six stats are read up front; each block below writes only when a label for that
			// key exists.
			var hp			= cardData.maxHp;
			var atk			= cardData.attackPower;
			var ctf			= cardData.critical;
            var sname       = cardData.WeaponCategoryName;
            var def         = cardData.def;
            var mdf         = cardData.mdf;
            CardDefense.CardTable.Item weaponCard	
                            = null              ;
		    
		    var vstr		= "-";
		    // Card type 10 takes the equipment branch. Every other type, and -1 when the flag is
		    // off, takes the plain branch.
		    Int32 ct		= allowBindOnEquipAffect
				? cardData.cardType : -1;
			
			var labels   = new BetterList<UILabel>()  ;
			UILabel lb	 = null;
			switch (ct)
			{
				case 10:
                    // With a weapon, each stat shows the card value plus the weapon's and is
                    // coloured by afterEquip's direction. Without one, it shows the raw stat in
                    // the default colour. Texts here go to the labels directly, so a zero shows as
                    // "0" rather than "-".
                    weaponCard			= cardData.GetEquip(DS.CharacterEquip.Weapon);
				    lb		= FindLabel("hp", 1);
				    if (lb != null)
				    {
					    if (weaponCard != null)
					    {
							var v1	= afterEquip(hp, weaponCard.maxHp, false, out vstr);
							setAfterEquipLabel(lb, v1, vstr);
						}
						else
						{
							setAfterEquipLabel(lb, 0, hp.ToString());
						}
				    }
				    
					lb		= FindLabel("attack", 1);
				    if (lb != null)
				    {
						if (weaponCard != null)
					    {
							var v1	= afterEquip(atk, weaponCard.attackPower, false, out vstr);
							setAfterEquipLabel(lb, v1, vstr);
						}
						else
						{
							setAfterEquipLabel(lb, 0, atk.ToString());
						}						
				    }
				    
					lb		= FindLabel("critical", 1);
				    if (lb != null)
				    {
						if (weaponCard != null)
					    {
							// Critical uses percent-style formatting, matching ToFloatPercentStyle
							// in the no-weapon branch.
							var v1	= afterEquip(ctf, weaponCard.critical, true, out vstr);
							setAfterEquipLabel(lb, v1, vstr);
						}
						else
						{
							setAfterEquipLabel(lb, 0, ctf.ToFloatPercentStyle());
						}
				    }
				    
					lb			= FindLabel("weapon", 1);
				    if (lb != null)
				    {
						if (weaponCard != null)
					    {
							// The weapon label always shows the category name; its colour only
							// marks whether a weapon is equipped.
							SetLabelColor(lb, IncreaseColor);
						}
						else
						{
							SetLabelColor(lb, null);
						}
						
						lb.text	= sname;
				    }

                    lb          = FindLabel("def", 1);
                    if (lb != null)
                    {
                        if (weaponCard != null)
                        {
                            var v1      = afterEquip(def, weaponCard.def, false, out vstr);
                            setAfterEquipLabel(lb, v1, vstr);
                        }
                        else
                        {
                            setAfterEquipLabel(lb, 0, def.ToString());
                        }
                    }

                    lb        = FindLabel("mdef", 1);
                    if (lb != null)
                    {
                        if (weaponCard != null)
                        {
                            var v1      = afterEquip(mdf, weaponCard.mdf, false, out vstr);
                            setAfterEquipLabel(lb, v1, vstr);
                        }
                        else
                        {
                            setAfterEquipLabel(lb, 0, mdf.ToString());
                        }
                    }

				break;
				
				default:
				case 1:
				case 7:
				case 8:
				case 9:
				case 11:
				case 12:
				case 13:
				case 21:
					
					// Value applies the type-based formatting and the "-" substitution. The
					// collected labels are then reset to DefaultColor, which clears colours left
					// by an earlier equipment binding.
					lb		= Value("hp", hp);
					if (lb != null)
					{
						labels.Add(lb);
					}
					
					lb		= Value("attack", atk);
					if (lb != null)
					{
						labels.Add(lb);
					}
					
					lb		= Value("critical", ctf);
					if (lb != null)
					{
						labels.Add(lb);
					}
					
                    lb      = Value("weapon", sname);
                    if (lb != null)
                    {
                        labels.Add(lb);
                    }
                    
                    lb      = Value("def", def);
                    if (lb != null)
                    {
                        labels.Add(lb);
                    }

                    lb      = Value("mdef", mdf);
                    if (lb != null)
                    {
                        labels.Add(lb);
                    }
                    
					for (var i=0; i<labels.size; i++)
					{
						SetLabelColor(labels[i], null);
					}
				break;
			}
		}
        
        // Stored even when cardData is null, so RealRefresh binds the same card again later.
        this.Parameter = cardData;
    }
	
	/// <summary>
	/// Applies one colour, or DefaultColor for null, to the value label of each key in defaultKeys.
	/// </summary>
	private void SetAllValueLabelColor(Color? c)
	{
		for (var i=0; i<defaultKeys.Length; i++)
		{
			SetLabelColor(FindLabel(defaultKeys[i], 1), c);
		}
	}
    
    private void SetLabelColor(UILabel lb, Color? c)
    {
        // Colours change only when UseColorFeatures is on; a null colour means DefaultColor.
        if (lb != null && UseColorFeatures)
        {
			if (c.HasValue)
			{
            	lb.color = c.Value;
			}
			else
			{
				lb.color = DefaultColor;
			}
        }
    }
	
	public static UIField Create(String resource)
	{
		if (!string.IsNullOrEmpty(resource))
		{
			// Returns the instantiated component, or null with a logged error when the resource
			// yields none. An empty path returns null without logging.
			UIField ret		= UnityUtil.Create<UIField>(resource);
			if (ret ==    null)
			{
				Debug.LogError(string.Format("UIField::Create - it doesn't exist at '{0}'", resource));
				return ret;
			}
			return  ret ;
		}
		return null;
	}

    /// <summary>
    /// Used by setAfterEquipLabel and the weapon label for stats raised or lowered by equipment,
    /// and only when UseColorFeatures is true.
    /// </summary>
    public Color32 IncreaseColor        = new Color32( 0,   237, 255, 255);
    public Color32 DecreaseColor        = new Color32(249,   80,  10, 255);
    public Color   DefaultColor         = Color.white;
    public bool UseColorFeatures        = false;
    /// <summary>
    /// When true, OnEnable copies this object's UIWidget depth onto all child widgets through the
    /// depth setter.
    /// </summary>
    public bool AutoAdjustDepth         = false;

    private static string[] defaultKeys = { "hp", "attack", "critical", "weapon", "def", "mdef" };

	protected override void OnEnable()
	{
        if (AutoAdjustDepth)
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                this.depth = widget.depth;
            }
        }
	}
	
    protected override void Awake()
    {
		// Adopts existing children named key_type_suffix. Names that split into exactly three
		// parts are renamed with a lowercased key, registered through Set with the type resolved
		// from the middle part, and given a default value; other names are skipped. The title and
		// value children of one pair both reach Set, and the second call returns the existing
		// item.
		if (transform.childCount > 0)
		{
			transform.ForEachChild((Transform t) =>
			{
				if (t == null)
				{
					return;
				}
				if (string.IsNullOrEmpty(t.name))
				{
					return;
				}
	            string[] n	= t.name.Split('_');
	            if (n.Length == 3)
	            {
					string key 	= n[0].ToLower();
					string type = n[1];
					string sn	= n[2];
					t.name		= string.Format(NAMED_FORMAT, key, type, sn);
					var fieldItem	= Set(key, Type.GetType(type)		);
					fieldItem.DefaultValue(								);
	            }
			});
		}
	}
	
	private void realClear(Int32 option)
	{
		// Works from the label names in the hierarchy, inactive ones included, rather than from
		// the item list. Any label whose name follows the key_type_suffix pattern is reset,
		// including labels not created through Set.
		var listDirectLabel = GetComponentsInChildren<UILabel>(true);
		for (var i=0; i<listDirectLabel.Length; i++)
		{
			var lb = listDirectLabel[i];
			if (lb == null)
			{
				continue;
			}
			
			var n 		= lb.name;
			var 	ss	= n.Split('_');
			// The type name is the second '_' part. Names without one, or with a type that cannot
			// be resolved, reset values to an empty string.
			string str	= ss.Length > 1 ? ss[1] : null;
			string val	= string.Empty;
            if (!string.IsNullOrEmpty(str))
            {
				Type type	= Type.GetType(str);
				if (type != null)
				{
					try
					{
						System.Object obj	= Activator.CreateInstance(type);
						if (obj != null)
						{
							if (obj is Single)
							{
								// Floats and doubles get the same percentage formatting as Value.
								val = ((Double)(Single)obj).ToPercentageString();
							}
							else if (obj is Double)
							{
								val = ((Double)obj).ToPercentageString();
							}
							else
							{
								val = obj.ToString();
							}
						}
					}
					catch (Exception ex)
					{
						// If construction throws, the value text becomes null and the exception is
						// only logged.
						val	= null;
						Debug.Log(string.Format("{0}::realClear - exception => {1}", this.ToString(), ex.Message));
					}
				}
            }
			// Texts are assigned directly here, so a default of 0 shows "0" rather than the "-"
			// the item setters would produce.
			switch (option)
			{
				// Value
				case 1:
					if (n.EndsWith(VALUE_SUFFIX_FORMAT))
						{ lb.text = val; SetLabelColor(lb, DefaultColor); }break;
				// Title
				case 2:
					if (n.EndsWith(TITLE_SUFFIX_FORMAT))
						{ lb.text = null; }break;
				// Both
				default:
		            if (n.EndsWith(TITLE_SUFFIX_FORMAT))
						{ lb.text = null; }
		            else if (n.EndsWith(VALUE_SUFFIX_FORMAT))
						{ lb.text = val;  SetLabelColor(lb, DefaultColor); }break;
			}
		}
	}
	
	/// <summary>
	/// Returns 1, -1 or 0 as the summed value is above, below or equal to the character value, and
	/// writes the summed total with a matching '+' or '-' prefix. Example: 100 and 20 give "+120"
	/// and 1; 100 and -5 give "-95" and -1; 100 and 0 give "100" and 0.
	/// </summary>
	private Int32 afterEquip(float characterField, float equipField, Boolean percentStyle, out string result)
	{
		result		= "-";
		
		var v1		= characterField + equipField;
		if (v1 > characterField)
		{
			if (percentStyle)
			{
				result	= "+" + v1.ToFloatPercentStyle(); 
			}
			else
			{
				result	= "+" + v1.ToString();
			}
			return 1;
		}
		else if (v1 < characterField)
		{
			if (percentStyle)
			{
				result	= "-" + v1.ToFloatPercentStyle(); 
			}
			else
			{
				result	= "-" + v1.ToString();
			}
			return -1;
		}
		else
		{
			if (percentStyle)
			{
				result	= v1.ToFloatPercentStyle(); 
			}
			else
			{
				result	= v1.ToString();
			}
			return  0;
		}
	}
	
	/// <summary>
	/// Maps afterEquip's 1 and -1 to IncreaseColor and DecreaseColor; any other option uses
	/// DefaultColor.
	/// </summary>
	private void setAfterEquipLabel(UILabel lb, Int32 option, string v)
	{
		if (lb != null)
		{
			switch (option)
			{
				case 1:
					lb.text	= v; SetLabelColor(lb, IncreaseColor); break;
				case -1:
					lb.text	= v; SetLabelColor(lb, DecreaseColor); break;
				default:
					lb.text	= v; SetLabelColor(lb, null); break;
			}
		}
	}

    protected override void RealStart()
    {
        // Runs the font check on every registered label; labels that cannot be found are skipped.
        this._pairFieldItemList.ForEach(item =>
        {
            if (item.titleLabel != null)
            {
                CheckFontTypeOnAttach(item.titleLabel);
            }

            if (item.valueLabel != null)
            {
                CheckFontTypeOnAttach(item.valueLabel);
            }
        });
    }

    protected override void RealRefresh()
    {
        // Parameter must hold a CardTable.Item or null; the explicit cast throws on any other
        // type.
        DS.CardTable.Item card = (DS.CardTable.Item)Parameter;
        Bind(card);
    }
}
