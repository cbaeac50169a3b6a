/*
 * Makes a tab whose value is an integer taken from sprite names made of Prefix plus a number.
 * AttachNameList collects the atlas sprites that match Prefix into SpecifySpriteNameList. The list
 * is cached until the prefix or the atlas changes. Setting Value stores it and raises
 * allowSetValueOnce, so the next RealRefresh selects the sprite whose numeric suffix equals the
 * value. Otherwise a refresh reads the value back from the current sprite name. OnFinish is wired
 * to Change, which passes the tab to onChange.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SimpleTab : ExampleTab
{
    public delegate void OnChangeDelegate(SimpleTab tab);
    public OnChangeDelegate onChange;

    /// <summary>
    /// 值的表集合
    /// </summary>
    private List<int> _valueList;

    private bool allowSetValueOnce = false;
    [SerializeField]
    private string _Prefix;
    private int _Value;

    /// <summary>
    /// The prefix the name list was last built for. The atlas setter clears it, so a new atlas
    /// forces a rebuild.
    /// </summary>
    private string mLastPrefix;
    /// <summary>
    /// 值的表集合
    /// </summary>
    protected List<int> valueList
    {
        get
        {
            if (_valueList == null)
            {
                _valueList = new List<int>();
            }
            return _valueList;
        }
    }

    /// <summary>
    /// Set at the end of the first RealRefresh. Until then the Value getter derives the value from
    /// the sprite name.
    /// </summary>
    private bool mIsComplete = false;

    private bool isComplete
    {
        get
        {
            return IsInitialized && mIsComplete;
        }
    }

    /// <summary>
    /// Before the first full refresh, and unless a value was assigned, the value is worked out from
    /// the current sprite name rather than the stored field.
    /// </summary>
    public override object Value
    {
        get
        {
            if (!string.IsNullOrEmpty(_Prefix) && !isComplete && !allowSetValueOnce)
            {
                AttachNameList();
                return getValueMatchIndex();
            }
            return _Value;
        }
        set
        {
            // The boxed value must be an int; any other type throws InvalidCastException here.
            _Value = (int)value;
            RefreshNow = true;
            allowSetValueOnce = true;
        }
    }

    public int[] ValueCollection
    {
        get
        {
            // For example, with Prefix "tab_", names "tab_1", "tab_3" and "tab_x" give [1, 3]. A
            // name whose suffix does not parse is skipped.
            valueList.Clear();
            // The shared list is cleared on every read, and ToArray hands back a separate copy.
            AttachNameList();
            if (!string.IsNullOrEmpty(Prefix) && SpecifySpriteNameList != null)
            {
                int value = 0;
                for (int i = 0; i < SpecifySpriteNameList.Count; i++)
                {
                    string sitem = SpecifySpriteNameList[i];
                    if (!string.IsNullOrEmpty(sitem) && sitem.StartsWith(Prefix))
                    {
                        string s = sitem.Substring(Prefix.Length);
                        if (int.TryParse(s, out value)) valueList.Add(value);
                    }
                }
            }
            return valueList.ToArray();
        }
    }
    public string Prefix
    {
        get
        {
            return _Prefix;
        }
        set
        {
            _Prefix = value;
            RefreshNow = true;
        }
    }
    public override UIAtlas atlas
    {
        get
        {
            return base.atlas;
        }
        set
        {
            if (Sprite.atlas != value)
            {
                mLastPrefix = null;
                RefreshNow = true;
            }
            Sprite.atlas = value;
        }
    }

    /// <summary>
    /// 设置Value到Tab配置的NameList
    /// </summary>
    private void setValueMatchIndex()
    {
        if (!string.IsNullOrEmpty(_Prefix) && SpecifySpriteNameList != null)
        {
            for (int i = 0; i < SpecifySpriteNameList.Count; i++)
            {
                string sitem = SpecifySpriteNameList[i];
                if (!string.IsNullOrEmpty(sitem) && sitem.StartsWith(_Prefix))
                {
                    string s = sitem.Substring(_Prefix.Length);
                    int rs = 0;
                    if (int.TryParse(s, out rs))
                    {
                        //精确匹配
                        if (rs == _Value)
                        {
                            CurrentSpecifySpriteIdx = i;
                            RefreshNow = false;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 从Tab名称列表获取到一个Value
    /// </summary>
    /// <returns></returns>
    private int getValueMatchIndex()
    {
        int value = 0;
        if (!string.IsNullOrEmpty(_Prefix) && SpecifySpriteNameList != null)
        {
            string s = GetSpriteNameFromNameList();
            if (!string.IsNullOrEmpty(s) && s.StartsWith(Prefix))
            {
                s = s.Substring(Prefix.Length);
                // _Value changes only when the suffix parses. Otherwise the method returns 0 and
                // leaves _Value as it was.
                if (int.TryParse(s, out value)) _Value = value;
            }
        }
        return value;
    }

    /// <summary>
    /// 从Atlas中获取UISpriteData集合
    /// </summary>
    private void AttachNameList()
    {
        if (atlas == null)
        {
            // This assignment goes through the atlas setter, which clears mLastPrefix when the
            // atlas actually changes.
            atlas = DefaultUIAtlas;
        }
        if (atlas == null)
        {
            return;
        }
        // This skips rebuilding for an unchanged prefix. mLastPrefix is set only when something
        // matched, so an empty result is retried on the next call.
        if (_Prefix == mLastPrefix)
        {
            return;
        }
        if (!string.IsNullOrEmpty(_Prefix))
        {
            BetterList<string> allSpites = atlas.GetListOfSprites();
            string[] matchs = AlbeRex.StringUtils.MatchAllString(allSpites.ToArray(), _Prefix);
            SpecifySpriteNameList.Clear();
            for (int i = 0; i < matchs.Length; i++)
            {
                string matche = matchs[i];
                // Duplicate matches are added only once, so list positions stay one per sprite
                // name.
                if (!SpecifySpriteNameList.Contains(matche)) SpecifySpriteNameList.Add(matche);
            }
            if (SpecifySpriteNameList.Count > 0) mLastPrefix = _Prefix;
        }
    }

    private void AttachChangeEvent()
    {
        if (OnFinish == null)
        {
            OnFinish = new EventDelegate.Callback(Change);
        }
        else
        {
            var invclist = OnFinish.GetInvocationList();
            foreach (var item in invclist)
            {
                // Change is added only if this instance's Change is not already in the invocation
                // list, so repeated refreshes do not call onChange several times.
                if (item.Target != null && item.Target == this && item.Method.Name == "Change")
                {
                    return;
                }
            }
            OnFinish += new EventDelegate.Callback(Change);
        }

    }
    private void Change()
    {
        if (onChange != null)
        {
            onChange(this);
        }
    }
    public override void Clear()
    {
        _Prefix = null;
        // Clear drops the prefix, the change handler and the value before the base clear runs.
        onChange = null;
        _Value = 0;
        
        base.Clear();
    }
    protected override void Awake()
    {
        // OnFinish is replaced outright rather than added to, so any earlier OnFinish handler is
        // dropped here.
        OnFinish = new EventDelegate.Callback(Change);
        if (!string.IsNullOrEmpty(_Prefix))
        {
            RefreshNow = true;
        }
        base.Awake();
    }
    protected override void RealStart()
    {
        base.RealStart();
    }
    protected override void RealRefresh()
    {
        AttachNameList();
        // A pending assigned value wins once and then the flag is cleared. Later refreshes read
        // the value back from the sprite instead.
        if (allowSetValueOnce)
        {
            setValueMatchIndex();
            allowSetValueOnce = false;
        }
        else
        {
            getValueMatchIndex();
        }
        AttachChangeEvent();
        base.RealRefresh();
        mIsComplete = true;
    }
}
