/*
 * Abstract base for behaviours on a UIPanel that hands initialization and layout to subclasses
 * through _Init and _Reposition. Start runs Init once. Update then polls the public ClearNow and
 * RepositionNow flags, runs Clear or Reposition, and resets each flag. Because RepositionNow
 * starts true, the first Update after Init repositions the panel. The class is marked obsolete as
 * an error, so any code that references it fails to compile.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/* ----------------------------------------
 * [Description]
 *   
 *   Panel的動畫效果
 *   
 * ---------------------------------------- */

[RequireComponent(typeof(UIPanel)), Obsolete("don't use anymore. use [BaseAnimateHelper] instead.", true)]
public abstract class BaseAnimation : MonoBehaviour
{
    #region * UI-Panel access

    public UIPanel BasePanel
    {
        get
        {
            // Returns the UIPanel already on the object, or adds one if it is missing.
            return NGUITools.AddMissingComponent<UIPanel>(this.gameObject);
        }
    }

    #endregion

    #region * Properties

    /// <summary>
    /// 傳遞動畫的參數, 作為Callback使用, 如果有需要使用才需要傳遞
    /// </summary>
    public object Parameter
    {
        get;
        set;
    }

    /// <summary>
    /// 清除並移除
    /// </summary>
    public bool ClearNow = false;

    /// <summary>
    /// 是否已經初始化了
    /// </summary>
    public bool IsInitialized
    {
        get
        {
            return _IsInitialized;
        }
    }
    protected bool _IsInitialized = false;

    #endregion

    #region * Unity Methods

    protected virtual void Start()
    {
        if (!_IsInitialized)
        {
            this.Init();
            _IsInitialized = true;
        }
    }

    protected virtual void Update()
    {
        if (ClearNow)
        {
            this.Clear();
            ClearNow = false;
        }

        // Clear runs before Reposition when both flags are set in the same frame.
        if (RepositionNow)
        {
            this.Reposition();
            RepositionNow = false;
        }
    }

    #endregion

    #region * Abstract methods

    /// <summary>
    /// 清除
    /// </summary>
    public virtual void Clear()
    {
        Parameter = null;
    }

    protected abstract void _Init();
    protected abstract void _Reposition();


    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // An unnamed object takes its name from a public static RESOURCE_SELF field found on the
        // concrete type or an ancestor, without the extension; for example "UI/ShopPanel.prefab"
        // gives "ShopPanel".
        if (String.IsNullOrEmpty(this.name))
        {
            FieldInfo selfResourceField = this.GetType().GetField("RESOURCE_SELF", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (selfResourceField != null)
            {
                this.name = Path.GetFileNameWithoutExtension((String)selfResourceField.GetValue(null));
            }
        }
        // The flag is set before _Init so that a Reposition call made from inside _Init is not
        // skipped.
        _IsInitialized = true;
        _Init();
    }

    /// <summary>
    /// 重置位置
    /// </summary>
    public void Reposition()
    {
        if (!_IsInitialized)
        {
            return;
        }
        // The flag is cleared here so a direct call also cancels a repositioning already queued
        // for Update.
        RepositionNow = false;
        _Reposition();
    }
    public bool RepositionNow = true;

    public virtual void Reset()
    {
    }

    #endregion
}
