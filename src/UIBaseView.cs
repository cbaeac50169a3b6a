/*
 * Base for views whose parts are child transforms named after the members of the enum TKey, so a
 * part is found, replaced or counted by its member name. Parts can be addressed by enum value or
 * by string, and unknown strings are logged together with the valid names. Start calls Init once,
 * and Update runs Clear or Reposition on a frame when ClearNow or RepositionNow is set, then
 * lowers the flag. RepositionNow starts true, so the first Update repositions. Static helpers
 * instantiate prefabs from Resources and read Description attributes from enum members.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using System.Linq;

public abstract class UIBaseView<TKey>:MonoBehaviour where TKey:struct,IComparable,IConvertible,IFormattable
{
    /// <summary>
    /// 共用組件之路徑
    /// </summary>
    public const string RESOURCE_BASE_LABEL = "Prefabs/Label";
    public const string RESOURCE_BASE_IMAGEBTN = "Prefabs/ImageButton";
    public const string RESOURCE_BASE_DECORATION = "Prefabs/Decoration";
    public const string RESOURCE_BASE_TEXTURE = "Prefabs/Texture";
    public const string RESOURCE_BASE_OUTLINE = "Prefabs/Outline";
    public const string RESOURCE_BASE_SCROLLVIEW = "Prefabs/ScrollView";
    public const string RESOURCE_BASE_SCROLLBAR = "Prefabs/ScrollBar";
    
    /// <summary>
    /// 共用紋理圖庫路徑
    /// </summary>
    public const string RESOURCE_BASE_DECORATION_ATLAS = "Atlases/DecorationAtlas";
    
    public const string RESOURCE_DEFAULT_FONT = "Font/msjhbd";
    public const string RESOURCE_DEFAULT_UIFONT = "Font/msjhbd";

    public UIAtlas DecorationAtlas; 
    public string DefaultName;
    public bool ClearNow;
    public bool RepositionNow = true;
    /// <summary>
    /// Language ID; stays -1 until SetLanguagesByCode receives a non-empty code.
    /// </summary>
    public int Languages = -1;

    protected string _DecorationAtlasResource;
    protected bool _IsInitialized;
    /// <summary>
    /// Reused by Childrens on every read.
    /// </summary>
    protected List<Transform> _childrenList = new List<Transform>();

    /// <summary>
    /// 初始化
    /// </summary>
    public abstract void Init();
    public abstract void Reposition();

    public bool IsInitialized
    {
        get{ return this._IsInitialized; }
    }

    /// <summary>
    /// A part is the child whose name equals the member name, looked up with Transform.Find.
    /// </summary>
    public virtual Transform this[TKey key]
    {
        get
        {
            string childName = key.ToString();
            return this.transform.Find(childName);
        }
        set
        {
            string childName = key.ToString();
            Transform orig = this.transform.Find(childName);
            if(orig != null)
            {
                // Null removes the existing part immediately; a different transform schedules the
                // old part for destruction later in the frame.
                if(value == null)
                {
                    DestroyImmediate(orig.gameObject);
                }
                else if(value == orig)
                {
                    value = orig; 
                }
                else if(value != null && value != orig)
                {
                    Destroy(orig.gameObject);
                }
            }
            // The new part is renamed to the member name before it is attached, which is what lets
            // later lookups find it.
            if(value != null)
            {
                value.name = childName;
                value.AppendTo(this.transform);
            }
        }
    }

    public virtual Transform this[string key]
    {
        get
        {
            // Only exact, case-sensitive member names convert; anything else logs a warning and
            // reads as null.
            TKey? tkey = this.ConvertComposition(key);
            
            if(tkey != null)
            {
                return this[tkey.Value];
            }
            else
            {
                this._LogWarning(string.Format("the Key '{0}' isn`t in {1}", key, typeof(TKey).Name));
                return null;
            }
        }
        set
        {
            TKey? tkey = this.ConvertComposition(key);
            if(tkey != null)
            {
                this[tkey.Value] = value; 
            }
            else
            {
                this._LogWarning(string.Format("the Key '{0}' isn`t in {1}", key, typeof(TKey).Name));
            }
        }
    }

    public List<Transform> Childrens
    {
        get
        {
            // The same list instance is cleared and refilled on each read, so a list held by a
            // caller changes on the next read. The order follows the enum values and missing parts
            // are skipped.
            this._childrenList.Clear();
            Array array = Enum.GetValues(typeof(TKey));

            for(int i = 0;i < array.Length;i++)
            {
                TKey key = (TKey)array.GetValue(i);
                Transform transform = this[key];
                if(transform != null)
                {
                    this._childrenList.Add(transform);
                }
            }
            return this._childrenList;
        }
    }

    public string DecorationAtlasResource
    {
        get
        {
            // Falls back to the assigned atlas's name when no resource path has been recorded.
            if(string.IsNullOrEmpty(this._DecorationAtlasResource) && this.DecorationAtlas != null)
            {
                this._DecorationAtlasResource = this.DecorationAtlas.name;
            }
            return this._DecorationAtlasResource;
        }
        set
        {
            // Empty values are ignored. A path that loads nothing clears both the atlas and the
            // path and logs a warning.
            if(!string.IsNullOrEmpty(value))
            {
                this.DecorationAtlas = Resources.Load<UIAtlas>(value);
                if(this.DecorationAtlas == null)
                {
                    this._DecorationAtlasResource = null;
                    Debug.LogWarning(string.Format("Not found decoration atlas at '{0}'", value));
                }
                else
                {
                    this._DecorationAtlasResource = value;
                }
            }
        }
    }

    public int CompositionCount
    {
        get
        {
            int count = 0;
            // Counts the enum members that currently have a matching child, not all children.
            foreach(TKey key in Enum.GetValues(typeof(TKey)))
            {
                if(Contains(key))
                {
                    count++;
                }
            }
            return count;
        }
    }

    protected virtual void Start()
    {
        // Init runs once; the flag is set only after Init returns, so IsInitialized reads false
        // while Init is running.
        if(!_IsInitialized)
        {
            Init();
            _IsInitialized = true;
        }
    }

    protected virtual void Update()
    {
        // When both flags are set on the same frame, Clear runs before Reposition.
        if(ClearNow)
        {
            Clear();
            ClearNow = false;
        }

        if(RepositionNow)
        {
            this.Reposition();
            this.RepositionNow = false;
        }
    }

    public bool Contains(TKey key)
    {
        string childName = key.ToString();
        
        return transform.Find(childName) != null;
    }

    public bool Contains(string key)
    {
        TKey? tkey = this.ConvertComposition(key);
        if(tkey != null)
        {
            return this.Contains(tkey.Value);
        }
        else
        {
            this._LogWarning(string.Format("the Key '{0}' isn`t in {1}", key, typeof(TKey).Name));
            return false;
        }
    }

    public void ShowLog()
    {
        // An unnamed object is renamed to Unknow before anything is logged.
        if(string.IsNullOrEmpty(this.name))
        {
            this.name = "Unknow";
        }

        Debug.Log(string.Format("Info-> {0}:{1} has {2} parts", this, this.name, this.CompositionCount));
        foreach(Transform child in this.transform)
        {
            // Each direct child is reported as part of the composition or not, by whether its name
            // is an enum member.
            if(Enum.IsDefined(typeof(TKey), child.name))
            {
                Debug.Log(string.Format("~ {0} is a subjection in composition", child.name));
            }
            else
            {
                Debug.Log(string.Format("~ {0} isn`t a subjection in composition", child.name)); 
            }
        }
    }

    public string[] GetCompositionNames()
    {
        return Enum.GetNames(typeof(TKey));
    }

    public TKey? ConvertComposition(string key)
    {
        // Enum.IsDefined is case-sensitive, so "title" would not match a member named Title.
        if(!string.IsNullOrEmpty(key) &&
            Enum.IsDefined(typeof(TKey), key))
        {
            return (TKey)Enum.Parse(typeof(TKey), key);
        }
        return null;
    }

    public TComponent GetComposition<TComponent>(TKey key) where TComponent:MonoBehaviour
    {
        // Returns null when the part is missing; otherwise returns the component of that type on
        // the part, which may itself be null.
        if(Contains(key))
        {
            return this[key].GetComponent<TComponent>();
        }
        return null;
    }

    public TComponent GetComposition<TComponent>(string key) where TComponent:MonoBehaviour
    {
        TKey? tkey = this.ConvertComposition(key);
        // Unknown strings return null without the warning that the indexer logs.
        return tkey != null ? this.GetComposition<TComponent>(tkey.Value) : null;
    }

    public virtual void Clear()
    {
        // Assigning null for each key removes every named part immediately; children whose names
        // are not members stay.
        foreach(TKey key in Enum.GetValues(typeof(TKey)))
        {
            this[key] = null;
        }
    }

    public string GetEnumDescription(TKey key)
    {
        var field = typeof(TKey).GetField(key.ToString());
        // Null when the member carries no Description attribute.
        var attribute  = field.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault() as DescriptionAttribute;
        return attribute != null ? attribute.Description : null;
    }

    public string GetEnumDescription(string key)
    {
        TKey? tkey = this.ConvertComposition(key);
        return tkey != null ? this.GetEnumDescription(tkey.Value) : null;  
    }

    public string[] GetEnumsDescription()
    {
        Array values = Enum.GetValues(typeof(TKey));
        string[] results = new string[values.Length];
        for(int i = 0;i < values.Length;i++)
        {
            TKey f = values.Cast<TKey>().ElementAt(i);
            string desc = this.GetEnumDescription(f);
            // Members without a description fall back to their own name, so every slot is filled.
            if(!string.IsNullOrEmpty(desc))
            {
                results[i] = desc;
            }
            else
            {
                results[i] = f.ToString();
            }
        }
        return results;
    } 

    public Transform LoadResources(string key,string resources)
    {
        if(!string.IsNullOrEmpty(key))
        {
            // An existing part is returned as it is and the resource is not loaded.
            if(!this.Contains(key))
            {
                Transform result = LoadAndInstantiate(resources);
                if(result != null)
                {
                    // Only a non-null instance is attached under the key name.
                    this[key] = result;
                }
                return result;
            }
            else
            {
                return this[key];
            }
        }
        return null;
    }

    public Transform LoadResources(string resources)
    {
        Transform result = LoadAndInstantiate(resources);
        // Attached under this view without a key name, so it counts as a part only if the prefab's
        // name is a member name.
        result.AppendTo(this.transform);
        return result;
    }

    public Font GetFont(string resources = null)
    {
        if(string.IsNullOrEmpty(resources))
        {
            // Without a path, the YenRound-Heavy font in the font directory is used.
            resources = GameConfigDefined.FontDir + "YenRound-Heavy";
        }

        return Resources.Load<Font>(resources);
    }

    public UIFont GetUIFont(string resources = null)
    {
        if(string.IsNullOrEmpty(resources))
        {
            resources = UIBaseView<TKey>.RESOURCE_DEFAULT_UIFONT;
        }
        return Resources.Load<UIFont>(resources);
    }

    public void SetLanguagesByCode(string code)
    {
        if(!string.IsNullOrEmpty(code))
        {
            // The language table is initialized on demand before the code is looked up.
            if(!LanguagesTable.IsAwake)
            {
                LanguagesTable.Init();
            }
            this.Languages = LanguagesTable.Instance.GetIdByCode(code);
        }
    }

    public virtual void Reset()
    {

    }
    
    public static string GetEnumDescription<TENUM>(TENUM key) where TENUM:struct,IComparable,IConvertible,IFormattable
    {
        var field = typeof(TENUM).GetField(key.ToString());
        var attribute  = field.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault() as DescriptionAttribute;
        return attribute != null ? attribute.Description : null;
    } 

    public static Transform LoadAndInstantiate(string resources)
    {
        if(!string.IsNullOrEmpty(resources))
        {
            Transform prefab = Resources.Load<Transform>(resources);
            
            // Instantiate appends (Clone) to the name, so the prefab's name and local position,
            // rotation and scale are copied back onto the instance.
            Transform result = (Transform)Instantiate(prefab);
            
            result.name = prefab.name;
            result.localPosition = prefab.localPosition;
            result.localRotation = prefab.localRotation;
            result.localScale = prefab.localScale;
            return result;
        }
        return null;
    }

    public static TComp Create<TComp>(string resources) where TComp:MonoBehaviour
    {
        if(!string.IsNullOrEmpty(resources))
        {
            return (TComp)Instantiate(Resources.Load<TComp>(resources));
        }
        return null;
    }

    protected void _LogWarning(string content)
    {
        // The warning ends with the enum type and its valid names, such as "the Key 'Foo' isn`t in
        // Parts , Parts->Title, Close" for an enum Parts with members Title and Close.
        Debug.LogWarning(string.Format("{0} , {1}->{2}", content, typeof(TKey).Name, string.Join(", ",Enum.GetNames(typeof(TKey)))));
    }


}
