/*
 * Drives a confirmation window whose Status stays null until a choice sets it true or false. _run
 * polls Status once per frame and hands the value to a callback once. It then destroys both the
 * accompanying stretched window and the confirm window. OnConfirm and OnCancel attach callbacks to
 * click triggers on the confirm and cancel buttons, adding UIEventTrigger components when they are
 * missing.
 */
using UnityEngine;
using System.Collections;
using Renmeto.UnityEngine;

/// <summary>
/// Describe 確認視窗
/// </summary>
[AddComponentMenu("CardDefense/Window/UI Confirm Window %&c")]
public class UIConfirmWindow : UIWindow 
{
    #region - Const Fields -
    /// <summary>
    /// Prefab resource path that Create loads.
    /// </summary>
    public static readonly string DEFAULT_RESOURCE = "Prefabs/Windows/ConfirmWindow";
    #endregion // class Const

    #region - Enum -
    /// <summary>
    /// 合成部件
    /// </summary>
    public enum Composition
    {
        MessageText,
        CancelButton,
        ConfirmButton,
    }
    #endregion // enum

    #region - Fields -
    protected GameObject _ConfirmButton = null;
    protected GameObject _CancelButton = null;
    protected UILabel _MessageText = null;
    #endregion // class Fields

    #region - Protect Usergae -
    /// <summary>
    /// 確認事件
    /// </summary>
    public UIEventTrigger ConfirmEvent
    {
        get
        {
            if (_ConfirmButton != null)
            {
                // The trigger is added on demand, so callers get one whenever the confirm button
                // exists. It is null only when _ConfirmButton is unset.
                var uiTrigger = _ConfirmButton.GetComponent<UIEventTrigger>();
                if (uiTrigger == null)
                {
                    uiTrigger = _ConfirmButton.AddComponent<UIEventTrigger>();
                }
                return uiTrigger;
            }
            return null;
        }
    }

    /// <summary>
    /// 取消事件
    /// </summary>
    public UIEventTrigger CancelEvent
    {
        get
        {
            if (_CancelButton != null)
            {
                // Same on-demand trigger as ConfirmEvent, on the cancel button.
                var uiTrigger = _CancelButton.GetComponent<UIEventTrigger>();
                if (uiTrigger == null)
                {
                    uiTrigger = _CancelButton.AddComponent<UIEventTrigger>();
                }
                return uiTrigger;
            }
            return null;
        }
    }
    #endregion // class Protect Usergae

    #region - Method -
    private void _EventCancelStatus()
    {
        // Records a cancel answer, which ends _run's wait with false.
        _Status = false;
    }

    private void _EventConfirmStatus()
    {
        // Records a confirm answer, which ends _run's wait with true.
        _Status = true;
    }

    public void OnConfirm(EventDelegate.Callback action)
    {
        if (action != null)
        {
            EventDelegate eventDelegate = new EventDelegate(action);
            // The Contains check relies on EventDelegate equality. A callback equal to one already
            // registered is not added a second time. A null action is ignored.
            if (!ConfirmEvent.onClick.Contains(eventDelegate))
            {
                ConfirmEvent.onClick.Add(eventDelegate);
            }
        }
    }

    public void OnCancel(EventDelegate.Callback action)
    {
        if (action != null)
        {
            EventDelegate eventDelegate = new EventDelegate(action);
            // Same duplicate check as OnConfirm, on the cancel trigger.
            if (!CancelEvent.onClick.Contains(eventDelegate))
            {
                CancelEvent.onClick.Add(eventDelegate);
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
    }
    #endregion // class Method

    #region - Fields Properties -
    /// <summary>
    /// 文字集合
    /// </summary>
    private string _Message = null;

    public string Message
    {
        get { return _Message; }
        set { _Message = value; }
    }

    /// <summary>
    /// 索引 MESSAGE_ID 內容
    /// </summary>
    public UILabel MessageText
    {
        get { return null; }
    }

    /// <summary>
    /// Three states: null means no answer yet, true means confirmed and false means cancelled.
    /// </summary>
    private bool? _Status;
    public bool? Status
    {
        get { return _Status; }
    }

    /// <summary> 取得 確認 按鈕 </summary>
    public GameObject ConfirmButton { get { return _ConfirmButton; } }

    /// <summary> 取得 取消 按鈕 </summary>
    public GameObject CancelButton { get { return _CancelButton; } }
    #endregion // class Fields Properties

    #region - Static Wrapper Usage -
    /// <summary>
    /// 建立確認視窗實體
    /// </summary>
    /// <returns></returns>
    public static UIConfirmWindow Create()
    {
        return UnityUtil.Create<UIConfirmWindow>(DEFAULT_RESOURCE);
    }

    public static UIConfirmWindow Simple(string text, System.Action<bool> result = null)
    {
        return null;
    }

    private static IEnumerator _run(UIConfirmWindow window, UIWindow stretched, System.Action<bool> action)
    {
        while (true)
        {
            // While Status is null, the loop yields and checks again next frame. Once set, action
            // receives the value once. The stretched window is destroyed before the confirm
            // window, and the coroutine ends.
            if (window.Status != null)
            {
                if (action != null)
                {
                    action(window.Status.Value);
                }

                Destroy(stretched.gameObject);
                Destroy(window.gameObject);
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }
    #endregion // class Static Wrapper Usage
} // END UIConfirmWindow
