/*
 * Sorts the children of an NGUI grid or table under a target object when a UIEventTrigger event
 * fires on this object, or when Play is called. Each event first updates the sort rule, flipping
 * direction in Switch mode or stepping to the next entry of sortGroupValues in Cycle mode. It then
 * installs onComparison as the custom sort and repositions. onComparison ranks elements by the
 * integer onFetchElementValue returns, remapped to a cycle position in Cycle mode, and lifts
 * elements matched by level filters above the rest. Grid and table references are cached on first
 * lookup.
 */
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRex;
using Renmeto.UnityEngine.Extensions;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIEventTrigger))]
public class ExampleSort : MonoBehaviour
{
    public enum SortDirection
    {
        None,
        Ascending,
        Descending,
    }
    public enum Mode
    {
        None,
        Switch,
        Cycle
    }

    /// <summary>
    /// Multiplier applied per filter level in onComparison; it has to exceed the spread of fetched
    /// values for filtered elements to stay ahead of unfiltered ones, e.g. with 1000 a level-1
    /// element of value 5 becomes 1005.
    /// </summary>
    public int SEED = 1000;
    public SortDirection direction = SortDirection.Ascending;
    public Mode mode = Mode.Switch;
    /// <summary>
    /// Maps an element to the integer it is sorted by; while null, onEvent does nothing and
    /// onComparison returns -1.
    /// </summary>
    public Func<Transform, int> onFetchElementValue;
    public GameObject target;

    [SerializeField]
    private EventTriggerBehavior _eventType = EventTriggerBehavior.Click;
    /// <summary>
    /// when eventType is OnClick but you still want to switch another trigger. then you can set a gameobject or trigger in ExampleSort, go to invoke Play().
    /// </summary>
    public EventTriggerBehavior eventType
    {
        get { return _eventType; }
        // Moves the onEvent handler on this object's UIEventTrigger from the old behavior to the
        // new one, adding before removing; assigning the current value leaves the trigger
        // untouched.
        set
        {
            if (_eventType != value)
            {
                var triggerComponent = GetComponent<UIEventTrigger>();

                triggerComponent.Add(value, onEvent);
                triggerComponent.Remove(_eventType, onEvent);
            }

            _eventType = value;
        }
    }
    /// <summary>
    /// Group values that Cycle mode steps through, one per event; null or empty leaves the cycle
    /// order as it was.
    /// </summary>
    public int[] sortGroupValues;
    Transform[] elements;
    /// <summary>
    /// Filter predicates keyed by level, created on first use through filterLevelDic.
    /// </summary>
    Dictionary<int, Predicate<Transform>> _filterLevelDic = null;
    /// <summary>
    /// Cycle order built in onEvent; in Cycle mode onComparison replaces each fetched value with
    /// its index in this list.
    /// </summary>
    List<int> mOrderValueList = null;
    /// <summary>
    /// Position in sortGroupValues used by the next Cycle event; advanced after each use and
    /// wrapped to 0 past the end.
    /// </summary>
    int mCurrentIdx = 0;
    /// <summary>
    /// One-shot starting point for the cycle, consumed and cleared by the next Cycle event;
    /// _defaultFindForValue says whether it is a value to search for or a position.
    /// </summary>
    int? _defaultValue = null;
    bool _defaultFindForValue = true;
    /// <summary>
    /// When set, the next event sorts with the current rule without flipping or advancing it, then
    /// clears itself.
    /// </summary>
    bool modeNotAffectedOnNextTime = false;

    /// <summary>
    /// The next Cycle event starts at the first position holding v; if v is absent, the current
    /// position is kept.
    /// </summary>
    public void DefaultGroupValue(int v)
    {
        _defaultValue = v;
        _defaultFindForValue = true;
    }
    /// <summary>
    /// The next Cycle event starts at position i, with negatives clamped to 0.
    /// </summary>
    public void DefaultGroupIndex(int i)
    {
        if (i < 0) { i = 0; }
        _defaultValue = i;
        _defaultFindForValue = false;
    }

    /// <summary>
    /// Comparer handed to the grid or table: values are fetched, remapped to cycle positions in
    /// Cycle mode (a value missing from the order gets -1), boosted by filter level, then compared
    /// with direction applied.
    /// </summary>
    public int onComparison(Transform a, Transform b)
    {
        int result = -1;

        if (a != null && b != null && onFetchElementValue != null)
        {
            int valFromA = onFetchElementValue(a);
            int valFromB = onFetchElementValue(b);

            if (mode == Mode.Cycle && mOrderValueList != null)
            {
                valFromA = mOrderValueList.IndexOf(valFromA);
                valFromB = mOrderValueList.IndexOf(valFromB);
            }

            //Filter Part===============
            if (_filterLevelDic != null && _filterLevelDic.Count > 0)
            {
                // Levels sorted highest first, so filterLevelFactor returns the highest matching
                // level for an element.
                int[] levels = _filterLevelDic.Keys.OrderByDescending(lv => lv).ToArray();
                int targetLev_FiltA = filterLevelFactor(levels, a);

                if (targetLev_FiltA > 0)
                {
                    // Ascending trace with SEED 1000: a level-2 element of value 5 becomes -2005,
                    // a level-1 element of value 5 becomes -1005, and an unfiltered element keeps
                    // its raw value. Higher levels therefore sort first, and filtered elements
                    // come before unfiltered ones. In Descending there is no negation, and the
                    // larger boosted values already lead.
                    valFromA = valFromA + (SEED * targetLev_FiltA);
                    if (direction == SortDirection.Ascending)
                    {
                        valFromA = -valFromA;
                    }
                }

                int targetLev_FiltB = filterLevelFactor(levels, b);
                if (targetLev_FiltB > 0)
                {
                    valFromB = valFromB + (SEED * targetLev_FiltB);
                    if (direction == SortDirection.Ascending)
                    {
                        valFromB = -valFromB;
                    }
                }

                // When both are filtered at the same level, the negation also reversed their relative order;
                // swapping restores it so the raw values within a level stay ascending.
                if (direction == SortDirection.Ascending && 
                    targetLev_FiltA > 0 && targetLev_FiltA == targetLev_FiltB)
                {
                    //swap value
                    int tmp = valFromB;
                    valFromB = valFromA;
                    valFromA = tmp;
                }
            }//=====================

            switch (direction)
            {
                case SortDirection.Descending:
                    // Descending swaps the operands rather than negating the result.
                    result = valFromB.CompareTo(valFromA);
                    break;
                case SortDirection.Ascending:
                default:
                    result = valFromA.CompareTo(valFromB);
                    break;
            }
        }

        return result;
    }

    public void Attach(GameObject go)
    {
        // Adds a UIEventTrigger to go when it has none, so any object can trigger this sort under
        // the current eventType.
        if (go == null) { return; }

        var trigger = go.GetComponent<UIEventTrigger>();
        if (trigger == null)
        {
            trigger = go.AddComponent<UIEventTrigger>();
            Debug.LogWarning(string.Format("{0}::Attach - gameobject '{1}' missing [UIEventTrigger]. it will attach auto.",
                this.ToString(), go.name));
        }

        Attach(trigger);
    }

    public void Attach(UIEventTrigger targetTrigger)
    {
        if (targetTrigger == null) { return; }

        if (!targetTrigger.Add(eventType, onEvent))
        {
        }
    }

    public void Detach(GameObject go)
    {
        if (go == null) { return; }

        Detach(go.GetComponent<UIEventTrigger>());
    }

    /// <summary>
    /// Removes onEvent under every EventTriggerBehavior value, so the handler detaches whichever
    /// behavior it was attached under.
    /// </summary>
    public void Detach(UIEventTrigger targetTrigger)
    {
        if (targetTrigger == null) { return; }

        var values = EnumUtils.GetEnumValues<EventTriggerBehavior>();

        for (int i = 0; i < values.Length; i++)
        {
            targetTrigger.Remove(values[i], onEvent);
        }
    }

    /// <summary>
    /// Runs the same path as a triggered event, so the mode step still applies unless
    /// ModeNotAffectedOnNextTime was called first.
    /// </summary>
    public void Play()
    {
        Debug.Log(string.Format("{0}::Play", this.ToString()));
        onEvent();
    }
    
    /// <summary>
    /// Adds or replaces the predicate for a level; elements matching a higher level sort ahead of
    /// those matching lower levels.
    /// </summary>
    public void SetFilterLevel(int level, Predicate<Transform> filter)
    {
        Dictionary<int, Predicate<Transform>> dic = filterLevelDic;

        if (dic.ContainsKey(level) == false)
        {
            dic.Add(level, filter);
        }
        else
        {
            dic[level] = filter;
        }
    }

    public void ClearAllFilterLevel()
    {
        if (_filterLevelDic != null)
        {
            _filterLevelDic.Clear();
        }
    }

    public void ModeNotAffectedOnNextTime()
    {
        modeNotAffectedOnNextTime = true;
    }

    /// <summary>
    /// Returns the element at idx from a snapshot of the grid's child list, taken again only after
    /// onEvent has repositioned; a reposition with no children keeps the previous snapshot. Returns
    /// null when there is no grid.
    /// </summary>
    public Transform GetElement(int idx)
    {
        if (grid != null)
        {
            if (recordReposition)
            {
                var lst = grid.GetChildList();

                if (lst.size > 0)
                {
                    elements = lst.ToArray();
                }

                recordReposition = false;
            }

            if (elements != null && elements.Length > 0 && idx < elements.Length)
            {
                return elements[idx];
            }
        }
        else if (table != null)
        {
            Debug.LogError(string.Format("{0}::GetElement - isn't work.", this.ToString()));
        }
        return null;
    }

    /// <summary>
    /// Reads the child list fresh on each call and leaves the GetElement snapshot alone; returns an
    /// empty array when no grid has been found.
    /// </summary>
    public Transform[] GetAllElement()
    {
        if (grid != null)
        {
            return grid.GetChildList().ToArray();
        }
        return new Transform[0];
    }

    protected Dictionary<int, Predicate<Transform>> filterLevelDic
    {
        get
        {
            if (_filterLevelDic == null)
            {
                _filterLevelDic = new Dictionary<int, Predicate<Transform>>();
            }

            return _filterLevelDic;
        }
    }

    /// <summary>
    /// Returns the first level in keys whose predicate matches trans, or 0 when none does.
    /// </summary>
    int filterLevelFactor(int[] keys, Transform trans)
    {
        if (keys == null) { return 0; }
        
        if (_filterLevelDic != null && _filterLevelDic.Count > 0)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                // A key of 0 is looked up as 1, so a match never returns 0, which callers read as
                // unfiltered.
                int key = keys[i] == 0? 1 : keys[i];

                if (_filterLevelDic.ContainsKey(key))
                {
                    var pred = _filterLevelDic[key];

                    if (pred != null)
                    {
                        if (pred(trans) == true)
                        {
                            return key;
                        }
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Skips entirely without onFetchElementValue. Otherwise applies the mode step unless it was
    /// suppressed once, then sorts the target's grid or table.
    /// </summary>
    void onEvent()
    {
        if (onFetchElementValue == null) { return; }

        if (modeNotAffectedOnNextTime == false)
        {
            if (mode == Mode.Cycle)
            {
                if (sortGroupValues != null && sortGroupValues.Length > 0)
                {
                    if (mOrderValueList == null)
                    {
                        mOrderValueList = new List<int>();
                    }

                    mOrderValueList.Clear();

                    // A pending default overrides mCurrentIdx once: by value it searches
                    // sortGroupValues, by index it is taken directly.
                    if (_defaultValue != null)
                    {
                        bool found = false;
                        if (_defaultFindForValue == true)
                        {
                            for (int i = 0; i < sortGroupValues.Length; i++)
                            {
                                if (sortGroupValues[i] == _defaultValue.Value)
                                {
                                    mCurrentIdx = i;
                                    found = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // An index equal to the length passes this test and is then wrapped to
                            // 0 by the check below.
                            if (_defaultValue <= sortGroupValues.Length)
                            {
                                mCurrentIdx = _defaultValue.Value;
                                found = true;
                            }
                        }
                        _defaultValue = null;
                    }

                    if (mCurrentIdx >= sortGroupValues.Length) { mCurrentIdx = 0; }

                    // Takes the group value at the current position and advances; e.g. with
                    // {10,20,30} and mCurrentIdx 2, pIdx is 30, and the next event wraps to
                    // position 0 and uses 10.
                    int pIdx = sortGroupValues[mCurrentIdx++];

                    mOrderValueList.AddRange(sortGroupValues.ShiftPrimary(pIdx));

                    Debug.Log(string.Format("{0}::onEvent - sorting on rule '{1}' by '{2}'",
                        this.ToString(), mOrderValueList.ToArray().StringJoin(), pIdx));
                }
            }
            else if (mode == Mode.Switch)
            {
                // Switch flips direction before sorting, so when direction starts Ascending the
                // first event sorts Descending.
                if (direction == SortDirection.Ascending)
                {
                    direction = SortDirection.Descending;
                }
                else
                {
                    direction = SortDirection.Ascending;
                }
            }
        }
        else
        {
            modeNotAffectedOnNextTime = false;
        }

        if (target != null)
        {
            //order 優先   先處理grid 如果有grid 就不會管table了
            #region Grid
            if (grid == null)
            {
                // Searches inactive children too; the grid found is cached and reused on later
                // events.
                grid = target.GetComponentInChildren<UIGrid>(true);
            }

            if (grid != null)
            {
                grid.sorting = UIGrid.Sorting.Custom;
                // recordReposition tells GetElement to take a fresh snapshot of the new order.
                grid.onCustomSort = onComparison;
                grid.Reposition();
                recordReposition = true;
            }
            #endregion
            else
            {
                #region Table
                if (table == null)
                {
                    table = target.GetComponentInChildren<UITable>(true);
                }

                if (table != null)
                {
                    table.sorting = UITable.Sorting.Custom;
                    // The table's children list is sorted in place before Reposition lays it out.
                    table.children.Sort((left, right) => onComparison(left, right));
                    table.Reposition();
                    recordReposition = true;
                }
                #endregion
            }
        }
    }
    
    /// <summary>
    /// Stops listening on this object's trigger while disabled; OnEnable re-adds the handler under
    /// the same _eventType.
    /// </summary>
    void OnDisable()
    {
        if (!enabled)
        {
            var triggerComponent = GetComponent<UIEventTrigger>();
            triggerComponent.Remove(_eventType, onEvent);
        }
    }

    void OnEnable()
    {
        if (enabled)
        {
            var triggerComponent = GetComponent<UIEventTrigger>();
            triggerComponent.Add(_eventType, onEvent);
        }
    }

    void Start()
    {
        if (target == null)
        {
            // Without a target, the sort searches this object's own children.
            target = this.gameObject;
        }
    }

    UIGrid grid;
    UITable table;

    /// <summary>
    /// Set after each sort so that the next GetElement reloads the grid's child order.
    /// </summary>
    bool recordReposition = false;
}
