/*
 * Abstract base for NGUI components that initializes once in Start, then does deferred clear and
 * re-layout from flags checked in Update. Init picks a decoration atlas, fills an empty object
 * name from a static RESOURCE_SELF field and runs the subclass's _Init. Reposition runs the
 * subclass's _Reposition only after initialization, and may then rescale the widget. String and
 * object indexers find, insert or replace child transforms by slash-separated path. Helpers fetch
 * a child component by enum key and read an enum value's Description attribute.
 */
using AlbeRex.Extensions;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

public abstract class UIBaseComponent: MonoBehaviour 
{
    public const string RESOURCE_DATA = "Prefabs/Cards/Data";
    public const string RESOURCE_BASE_LABEL = "Prefabs/Label";
    public const string RESOURCE_BASE_IMAGEBTN = "Prefabs/ImageButton";
    public const string RESOURCE_BASE_DECORATION = "Prefabs/Decoration";
    public const string RESOURCE_BASE_TEXTURE = "Prefabs/Texture";
    public const string RESOURCE_BASE_OUTLINE = "Prefabs/Outline";
    public const string RESOURCE_BASE_SCROLLVIEW = "Prefabs/ScrollView";
    public const string RESOURCE_BASE_SCROLLBAR = "Prefabs/ScrollBar";
    public const string RESOURCE_BASE_DECORATION_ATLAS = "Atlases/DecorationAtlas";
    public const string RESOURCE_DEFAULT_FONT = "Font/msjhbd";
    public const string RESOURCE_DEFAULT_UIFONT = "Font/msjhbd";

    public object Parameter = null;
    public bool ClearNow = false;

    public bool RepositionNow = true;

    public int Languages = -1;
    public UIAtlas DecorationAtlas = null;

    public Vector2 LocalPixelSize2D = Vector2.zero;

    public bool UseAdjustMainScaleFollowCustomPixel = false;

    public Vector3 DefaultPosition = Vector3.zero;

    public bool HasParameter { get { return Parameter != null; } }

    protected bool _IsInitialized = false;

    /// <summary>
    /// These defaults call Resources.Load on every access without caching; subclasses may override
    /// them.
    /// </summary>
    virtual protected Font DefaultFont { get { return Resources.Load<Font>(GameConfigDefined.FontDir + "YenRound-Heavy"); } }
    virtual protected UIFont DefaultUIFont { get { return Resources.Load<UIFont>(RESOURCE_DEFAULT_UIFONT); } }
    virtual protected UIAtlas DefaultDecorationAtlas { get { return Resources.Load<UIAtlas>(RESOURCE_BASE_DECORATION_ATLAS); } }

    public bool IsInitialized { get { return _IsInitialized; } }

    public Transform this[string name]
    {
        get { return transform.Find(name); }

        // A missing child with a non-null value is inserted; when the name has more than one
        // non-empty segment, its directory part is created first through AddNewChild. An existing
        // child is handed to UnityUtil.ReplaceChild. The value is then renamed to the text after
        // the last '/'.
        set
        {
            if (string.IsNullOrEmpty(name)) return;

            Transform childObj = transform.Find(name);

            //add value
            if (childObj == null && value != null)
            {
                string[] tmps = name.Split(UnityDefined.SEPARATORS, StringSplitOptions.RemoveEmptyEntries);

                if (tmps.Length > 1)
                {
                    string dirName = Path.GetDirectoryName(name);
                    Transform parentObj = transform.AddNewChild(dirName, true);
                    value.AppendTo(parentObj);
                }
                else
                {
                    value.AppendTo(transform);
                }
            }

            //replace value
            if (childObj != null)
            {
                UnityUtil.ReplaceChild(childObj, value);
            }

            //child object assign name
            if (value != null)
            {
                value.name = name.LastSplit('/');
            }
        }
    }

    /// <summary>
    /// Keys go through ToString, so enum members can address children; a null key reads null and
    /// ignores writes.
    /// </summary>
    public Transform this[object target]
    {
        get
        {
            return target == null ? null : this[target.ToString()];
        }
        set
        {
            if (target != null)
                this[target.ToString()] = value;
        }
    }

    protected abstract void _Init();

    protected virtual void OnEnable()
    {
        RepositionNow = true;
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Init sets _IsInitialized itself, so an explicit Init call before Start is not repeated here.
    /// </summary>
    protected virtual void Start()
    {
        if (!_IsInitialized) {
            Init();
            _IsInitialized = true;
        }

        // DefaultPosition is applied only while the local position is exactly zero, so a position
        // set elsewhere is kept.
        if (transform.localPosition == Vector3.zero && DefaultPosition != Vector3.zero) {
            transform.localPosition = DefaultPosition;
        }
    }

    /// <summary>
    /// Clear runs before Reposition in the same frame. RepositionNow starts true and OnEnable sets
    /// it again, so each enable triggers one layout pass.
    /// </summary>
    protected virtual void Update()
    {
        if (ClearNow) {
            Clear();
            ClearNow = false;
        }

        if (RepositionNow) {
            Reposition();
            RepositionNow = false;
        }
    }

    /// <summary>
    /// This is a direct cast, so a Parameter of another type throws; a null Parameter returns null.
    /// </summary>
    public TParameter GetParameter<TParameter>() where TParameter : class
    {
        return (TParameter)Parameter;
    }

    /// <summary>
    /// The flag is set before _Init, so Reposition calls made inside _Init are not skipped.
    /// </summary>
    public void Init()
    {
        if (DecorationAtlas == null)
            DecorationAtlas = DefaultDecorationAtlas;

        if (string.IsNullOrEmpty(name))
        {
            // FlattenHierarchy also finds a public static RESOURCE_SELF declared on a base class.
            // For example, a value of "Prefabs/Cards/Hand.prefab" gives the name "Hand".
            FieldInfo resourceInfo = GetType().GetField("RESOURCE_SELF", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (resourceInfo != null)
                name = Path.GetFileNameWithoutExtension((string)resourceInfo.GetValue(null));
        }

        _IsInitialized = true;
        _Init();
    }
    /// <summary>
    /// Before Init this returns without clearing RepositionNow, but Update clears the flag anyway.
    /// </summary>
    public void Reposition()
    {
        if (!_IsInitialized)
            return;

        _Reposition();
        RepositionNow = false;

        if (UseAdjustMainScaleFollowCustomPixel)
            AdjustMainScaleFollowCustomPixel();
    }

    abstract protected void _Reposition();

    public void AdjustMainScaleFollowCustomPixel()
    {
        // A zero size resets the scale to one; otherwise only the first enabled UIWidget on this
        // object is scaled.
        if (LocalPixelSize2D == Vector2.zero) 
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            var widgets = GetComponents<UIWidget>();
            foreach (var widget in widgets)
            {
                if (widget.enabled)
                {
                    widget.PixelScaling(LocalPixelSize2D);
                    break;
                }
            }
        }
    }

    public void AdjustMainScaleFollowCustomPixel(float pixelX, float pixelY)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.PixelScaling(pixelX, pixelY);
        }
    }

    public bool Contains(string childName)
    {
        return transform.Find(childName) != null;
    }

    virtual public void Reset()
    {
    }

    /// <summary>
    /// Besides dropping Parameter, this destroys every child object, including ones added through
    /// the indexer.
    /// </summary>
    virtual public void Clear()
    {
        Parameter = null;
        gameObject.ForEachChild(__child =>
        {
            __child.gameObject.Destroy();
        });
    }

    /// <summary>
    /// The key's ToString is the child name, which matches the names used by the object indexer.
    /// </summary>
    public TComponent GetComposition<TcompKey, TComponent>(TcompKey key)
        where TcompKey : struct, IConvertible, IFormattable, IComparable
        where TComponent : MonoBehaviour
    {
        return transform.FindChildComponent<TComponent>(key.ToString());
    }

    public static string GetEnumDescription<TEnum>(TEnum value)
        where TEnum : struct, IConvertible, IFormattable, IComparable
    {
        // This returns null when the value's name is not a declared field, as with combined flag
        // values, or when the field has no DescriptionAttribute.
        FieldInfo fi = typeof(TEnum).GetField(value.ToString());
        if (fi == null)
            return null;
        DescriptionAttribute attribute = (DescriptionAttribute)fi.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault();
        if (attribute != null)
        {
            return attribute.Description;
        }
        return null;
    }
}
