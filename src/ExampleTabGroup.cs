/*
 * Keeps one tab selected among the ExampleTab children of this grid object. A refresh binds each
 * tab's click to SelectEvent, puts every tab at sprite index 0, and gives index 1 to the tab
 * matching Parameter by name, position or enum value equal to the tab's Value. It then redraws
 * each tab at once, may raise OnSelect, and turns itself off. Later clicks move index 1 to the
 * clicked tab and put the previous one back to 0. SortGrid sets how the grid orders the tabs.
 */
using UnityEngine;
using System;
using AlbeRex;
using Renmeto.UnityEngine.Extensions;

[RequireComponent(typeof(UIGrid))]
public class ExampleTabGroup : ExampleBaseComponent
{
    public bool AllowInvokeOnSelectEventInRefresh = false;
    public SelectTabDelegate OnSelect;

    public delegate void SelectTabDelegate(ExampleTab tab);

    public ExampleTab[] Tabs
    {
        get
        {
            // Includes inactive tabs, and is rebuilt on every access.
            return GetComponentsInChildren<ExampleTab>(true);
        }
    }

    public ExampleTab SelectTab
    {
        get
        {
            return mSelectTab;
        }
    }

    public object DefaultOnSelectTabValue
    {
        get { return Parameter; }
        // Parameter may be a name, an index or an enum value; each setter triggers a refresh that
        // picks the selected tab by it.
        set { Parameter = value; Refresh(false); }
    }
    public int DefaultOnSelectTabIdx
    {
        // Throws if Parameter holds a non-int.
        get { return (int)Parameter; }
        set { Parameter = value; Refresh(false); }
    }

    public string DefaultOnSelectTabName
    {
        get { return Parameter.ToString(); }
        set { Parameter = value; Refresh(false); }
    }

    public UIGrid Grid
    {
        get
        {
            // Adds a UIGrid if none exists, so this never returns null.
            return NGUITools.AddMissingComponent<UIGrid>(gameObject);
        }
    }

    public override int depth
    {
        get
        {
            return mDepth;
        }
        set
        {
            mDepth = value;
            var tabes = Tabs;
            if (tabes != null)
            {
                for (int i = 0; i < tabes.Length; i++)
                {
                    // Tabs includes inactive children, so hidden tabs get the new depth too.
                    tabes[i].depth = mDepth;
                }
            }
        }
    }
    /// <summary>
    /// Not cleared at the start of a refresh, so a refresh that matches no tab keeps the earlier
    /// selection.
    /// </summary>
    ExampleTab mSelectTab = null;
    int mDepth;

    protected override void Awake()
    {
        // Grid starts off; it runs only when SortGrid sets it up.
        Grid.enabled = false;
        base.Awake();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void RealStart()
    {
    }
    protected override void RealRefresh()
    {
        var tabes = Tabs;
        if (tabes != null)
        {
            for (int i = 0; i < tabes.Length; i++)
            {
                var tab = tabes[i];
                // Assigning onClick, not adding to it, replaces the listener's earlier handler, so
                // repeated refreshes bind SelectEvent only once.
                NGUITools.AddMissingComponent<UIEventListener>(tab.gameObject).onClick = SelectEvent;
                //default
                tab.DefaultIdx();

                if (Parameter is string)
                {
                    var name = (string)Parameter;

                    if (string.IsNullOrEmpty(name) == false && tab.name == name)
                    {
                        mSelectTab = tab;
                        // Index 1 is the selected look and index 0 the normal one; the reset above
                        // runs first, so only the matched tab ends at 1.
                        mSelectTab.DefaultIdx(1);
                    }
                }
                else if (Parameter is int)
                {
                    int idx = (int)Parameter;
                    // With three tabs and Parameter 2, tabs 0 and 1 stay at index 0 and tab 2 gets
                    // 1; a negative index selects none.
                    if (idx > -1 && idx == i)
                    {
                        mSelectTab = tab;
                        mSelectTab.DefaultIdx(1);
                    }
                }
                else if (Parameter is Enum && object.Equals(Parameter, tab.Value))
                {
                    mSelectTab = tab;
                    mSelectTab.DefaultIdx(1);
                }

                // Runs after the index is set, so each tab draws with its final index in this pass
                // instead of waiting for a scheduled refresh.
                tab.CheckInitValid();
                tab.RefreshImmediate();
            }
        }

        // During a refresh OnSelect is raised only when this flag is set; clicks raise it
        // regardless.
        if (AllowInvokeOnSelectEventInRefresh && OnSelect != null && mSelectTab != null)
        {
            OnSelect(mSelectTab);
        }

        //使用過以後取消更新
        this.enabled = false;
    }

    void SelectEvent(GameObject select)
    {
        Debug.Log(string.Format("{0}::SelectEvent - {1}", this.ToString(), select.ToString()));
        var nowTab = select.GetComponent<ExampleTab>();

        if (nowTab == null)
        {
            // Clicks from objects without an ExampleTab are ignored.
            return;
        }

        // Clicking the tab already selected keeps it selected and still raises OnSelect.
        nowTab.DefaultIdx(1);

        if (mSelectTab == null)
        {
            mSelectTab = nowTab;
        }
        else
        {
            if (mSelectTab.gameObject != select)
            {
                // The old tab goes back to index 0 before the clicked tab takes its place.
                mSelectTab.DefaultIdx();
                mSelectTab = nowTab;
            }
        }

        if (OnSelect != null)
        {
            OnSelect(nowTab);
        }
    }

    /// <summary>
    /// should attach OnReposition, because it's can't be displayed after the first boot.
    /// </summary>
    public void SortGrid(BetterList<Transform>.CompareFunc onSortWay, UIGrid.OnReposition onReposition, bool immediate = false)
    {
        Grid.onCustomSort = onSortWay;
        Grid.onReposition = onReposition;
        // Custom sorting makes the grid order children with onSortWay.
        Grid.sorting = UIGrid.Sorting.Custom;
        if (immediate)
        {
            // Repositions at once and leaves the grid's enabled state as it was.
            Grid.Reposition();
        }
        else
        {
            // Deferred reposition happens in the grid's next update.
            Grid.enabled = true;
            Grid.repositionNow = true;
        }
    }

    public void AddTab(ExampleTab tab)
    {
        if (tab != null)
        {
            tab.transform.AppendTo(this.transform);
        }
    }

    public override void Clear()
    {
    }
}
