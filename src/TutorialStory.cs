/*
 * Wraps BaseStory as an IGamePanel that reports itself as always initialized and fully done, and
 * destroys its GameObject when closed. When AppendToRoot is set, Start moves it under the first
 * UIRoot found, or under a GameObject named "Root" that it creates if missing. Then, when
 * AllowResetTransform is set, Start resets its local transform. Update waits in the Loading state
 * until CardDefense.FileLoader is done, then leaves that state.
 */
using UnityEngine;
using System.Collections;

public class TutorialStory : BaseStory, IGamePanel
{
    public bool AppendToRoot = true;
    public bool AllowResetTransform = true;

    public bool IsInitialized { get { return true; } }
    public bool isFullyDone { get { return true; } }

    public override void Init()
    {
        // Set before base.Init() so the flag is already in place while the base initialization
        // runs.
        NoNextSprite = true;
        base.Init();
    }

    public override void ClosingPanel()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        switch (mState)
        {
            case State.Loading:
                if (CardDefense.FileLoader.isDone)
                {
                    // Proccesing runs only when isSteped is set, but the state moves to None
                    // either way, so the loader check ends once loading finishes.
                    if (isSteped) Proccesing();
                    mState = State.None;
                }
                break;
            default:
                break;
        }
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    void SetParent(string parentGOName)
    {
        if (!string.IsNullOrEmpty(parentGOName))
        {
            var parentGO = GameObject.Find(parentGOName);
            if (parentGO == null)
            {
                // A missing parent is created as a new top-level object, so any non-empty name
                // always yields a parent.
                parentGO = new GameObject(parentGOName);
                parentGO.transform.parent = null;
            }
            AppendTo(parentGO.transform);
        }
    }
    
    void ResetTransform()
    {
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    void AppendTo(Transform target)
    {
        if (target != null && transform.parent != target)
        {
            // Assigning transform.parent keeps the world pose, which changes local values under a
            // transformed parent; saving and restoring them keeps the same local pose.
            Vector3 pos = transform.localPosition;
            Quaternion rot = transform.localRotation;
            Vector3 scale = transform.localScale;
            transform.parent = target;
            transform.localPosition = pos;
            transform.localRotation = rot;
            transform.localScale = scale;
        }
    }

    void Start()
    {
        if (AppendToRoot)
        {
            UIRoot uiRoot = FindObjectOfType<UIRoot>();
            if (uiRoot != null)
                AppendTo(uiRoot.transform);
            else
                SetParent("Root");
        }

        if (AllowResetTransform)
        {
            // Runs after reparenting, so the reset is relative to the new parent.
            ResetTransform();
        }
    }

    /// <summary>
    /// The explicit members route IGamePanel calls to this component's own Refresh, coroutine and
    /// gameObject members.
    /// </summary>
    void IGamePanel.Refresh()
    {
        Refresh();
    }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
    {
        return base.StartCoroutine(routine);

    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return base.StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return base.StartCoroutine(methodName, parameter);
    }

    GameObject IGamePanel.gameObject
    {
        get { return base.gameObject; }
    }
}
