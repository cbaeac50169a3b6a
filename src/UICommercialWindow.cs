/*
 * Opens a commercial window as a single cached instance loaded from a configured prefab folder.
 * Each Open moves that instance under the scene's UIRoot. Its close delegate, built once on
 * demand, destroys the window's GameObject.
 */
using UnityEngine;
using System;
using AlbeRex;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

public class UICommercialWindow : UIWindow
{

    /// <summary>
    /// Cached window. Open creates it only while this is null.
    /// </summary>
    private static UICommercialWindow mStaticInstance = null;

    /// <summary>
    /// Composition of commercial image
    /// </summary>
    public enum Composition
    {
        Close,
        LinkList
    }

    public Rigidbody RigidBody
    {
        get { return gameObject.GetComponent<Rigidbody>(); }
    }

    public UIButton CloseBtn
    {
        get
        {
            return null;
        }
    }

    private EventDelegate _CloseEventDelegate = null;
    public EventDelegate CloseEventDelegate
    {
        get
        {
            if (_CloseEventDelegate == null)
            {
                // The delegate is built once and reused, so the same object can be both added to
                // and removed from event lists.
                _CloseEventDelegate = new EventDelegate(_EventClose);
            }
            return _CloseEventDelegate;
        }
    }

    public ExampleScrollViewBox ListBox
    {
        get
        {
            return null;
        }
    }

    private void _EventClose()
    {
        gameObject.Destroy();
    }

    public static UICommercialWindow Open()
    {
        if (mStaticInstance == null)
            mStaticInstance = Create();

        // The window is re-parented on every Open, even when reused. It goes under the first
        // UIRoot that FindObjectOfType returns.
        mStaticInstance.transform.AppendTo(UnityEngine.Object.FindObjectOfType<UIRoot>().transform);
        return mStaticInstance;
    }

    public static UICommercialWindow Create()
    {
        // The path is the "WindowPrefab" configuration value followed by "/CommercialWindow".
        string name = GameConfigDefined.PathConfig.FindValue("WindowPrefab") + "/CommercialWindow";
        return UnityUtil.Create<UICommercialWindow>(name);
    }
} // END UICommercialWindow
