/*
 * Holds data for one list entry (an id, a name, an arbitrary value and an open flag) and passes
 * pointer events to per-trigger lists of callbacks. The constructor creates an empty list for
 * every Trigger value, and GetActionList recreates a list on demand, so registering, counting and
 * clearing all use the same lists in _actionMap. The private On* methods have the parameter shapes
 * that NGUI's event system sends by message. Each one looks up its trigger's list and calls every
 * non-null delegate with this item. Click and double click also flip IsOpen before callbacks run,
 * and drag and drop store their argument first so callbacks can read it.
 */
using UnityEngine;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// 子组件，一个Item 随着Widget而改变位置，作为Widget的一部分渲染
/// 可充当任何不同GUI类别的ListItem
/// </summary>
public class UIItem : MonoBehaviour
{
    /// <summary>
    /// These values are the keys of _actionMap. OnPress and OnRelease share the OnPress(bool)
    /// message, just as OnMouseOver and OnMouseOut share OnHover(bool).
    /// </summary>
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnDragOver,
        OnDragOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
        OnDrag,
        OnDrop
    }

    //  这里，选择以 Delegate 为名，而不以 action 为名，因为UnityEvent占用了action命令
    /// <summary>
    /// 委托事件
    /// </summary>
    public delegate void DelegateAction( UIItem item = null );

    /// <summary>
    /// Item 序号
    /// </summary>
    public int ItemId;

    /// <summary>
    /// Item 名称
    /// </summary>
    public string ItemName;

    /// <summary>
    /// Item 输入变量，可以为继承类转换的变量
    /// 本來用<TData>的方式使用泛型，但是TData<SampleData>是一个个体结构，无法存到item中，因此藉此object方式曲线救国
    /// <SampleData>已经是一个具体的个体了。
    /// </summary>
    public System.Object ItemValue;

    /// <summary>
    /// 用以补充订定属性
    /// </summary>
    public bool IsOpen;

    //  Item 事件处理器
    private readonly List<DelegateAction> _allActionList = new List<DelegateAction>();
    /// <summary>
    /// Holds one list per Trigger. Handlers of a trigger run in the order they were added, and
    /// adding the same delegate twice makes it run twice.
    /// </summary>
    private readonly Dictionary<Trigger, List<DelegateAction>> _actionMap = 
        new Dictionary<Trigger, List<DelegateAction>>();

    /// <summary>
    /// 构造函数
    /// </summary>
    public UIItem()
    {
        // Every enum value gets a list here, so ActionMap lists all triggers even before any
        // handler is added.
        foreach( Trigger trigger in System.Enum.GetValues( typeof( Trigger ) ) )
        {
            _checkActionAndInit( trigger );
        }
    }

    /// <summary>
    /// 是否持有一个Value
    /// </summary>
    public bool HasValue { get { return ItemValue != null; } }

    /// <summary>
    /// 事件触发图
    /// </summary>
    public Dictionary<Trigger, List<DelegateAction>> ActionMap { get { return _actionMap; } }

    /// <summary>
    /// 点击事件个数
    /// </summary>
    public int ClickCount { get { return ActionCount( Trigger.OnClick ); } }

    /// <summary>
    /// 双击事件个数
    /// </summary>
    public int DoubleClickCount { get { return ActionCount( Trigger.OnDoubleClick ); } }

    /// <summary>
    /// 按压事件个数
    /// </summary>
    public int PressCount
    {
        get
        {
            // Press and release handlers are counted together; for example, 2 OnPress handlers and
            // 1 OnRelease handler give 3.
            int count1 = ActionCount( Trigger.OnPress );
            int count2 = ActionCount( Trigger.OnRelease );
            return count1 + count2;
        }
    }

    /// <summary>
    /// 悬停事件个数
    /// </summary>
    public int HoverCount
    {
        get
        {
            // Enter and leave handlers are counted together; for example, 1 OnMouseOver handler
            // and 1 OnMouseOut handler give 2.
            int count1 = ActionCount( Trigger.OnMouseOver );
            int count2 = ActionCount( Trigger.OnMouseOut );
            return count1 + count2;
        }
    }

    /// <summary>
    /// 拖放Delta距离
    /// </summary>
    public Vector2 OnDragDelta { get; private set; }

    /// <summary>
    /// 拖放被拖动的目标
    /// </summary>
    public GameObject OnDropTarget { get; private set; }

    /// <summary>
    /// 响应拖曳事件，须写在OnDrag() 方法体内，响应时会自动调用。
    /// </summary>
    private void OnDrag( Vector2 delta )
    {
        List<DelegateAction> actionList = GetActionList( Trigger.OnDrag );
        // GetActionList yields null only if a caller stored null through ActionMap, and in that
        // case the delta is not recorded either.
        if( actionList != null )
        {
            // 记录拖拉距离Delta
            OnDragDelta = delta;
            // Callbacks receive only the item, so they read the delta from OnDragDelta, which was
            // set just above. It keeps the last value after the drag ends.
            actionList.ForEach( del =>
            {
                // 为了让事件可以丢到外面用，这里不以action命令命名
                if( del != null )
                {
                    del( this );
                }
            } );
        }
    }

    private void OnDrop( GameObject drag )
    {
        List<DelegateAction> actionList = GetActionList( Trigger.OnDrop );
        if( actionList != null )
        {
            // The drop argument is stored before the callbacks run, since they receive only the
            // item. It stays in OnDropTarget until the next drop.
            OnDropTarget = drag;
            actionList.ForEach( del =>
            {
                // 为了让事件可以丢到外面用，这里不以 action 命令命名
                if( del != null )
                {
                    del( this );
                }
            } );
        }
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    private void OnClick()
    {
        Trigger trigger = Trigger.OnClick;

        List<DelegateAction> actionList = GetActionList( trigger );
        // IsOpen flips before any callback runs, so handlers see the new state. It flips even when
        // no click handler is registered.
        TriggerClick();

        if( actionList != null )
        {
            actionList.ForEach( del =>
            {
                // 为了让事件可以丢到外面用，这里不以 action 命令命名
                if( del != null )
                {
                    del( this );
                }
            } );
        }
    }

    /// <summary>
    /// 双击事件
    /// </summary>
    private void OnDoubleClick()
    {
        Trigger trigger = Trigger.OnDoubleClick;

        List<DelegateAction> actionList = GetActionList( trigger );
        // A double click flips IsOpen too, through the same toggle as a single click.
        TriggerClick();

        if( actionList != null )
        {
            actionList.ForEach( del =>
            {
                // 为了让事件可以丢到外面用，这里不以 action 命令命名
                if( del != null )
                {
                    del( this );
                }
            } );
        }
    }

    /// <summary>
    /// 按下事件
    /// </summary>
    private void OnPress( bool isPressed )
    {
        // One message carries both edges: true runs the OnPress handlers and false runs the
        // OnRelease handlers.
        if( isPressed )
        {
            List<DelegateAction> actionList = GetActionList( Trigger.OnPress );
            if( actionList != null )
            {
                actionList.ForEach( del =>
                {
                    // 为了让事件可以丢到外面用，这里不以 action 命令命名
                    if( del != null )
                    {
                        del( this );
                    }
                } );
            }
        }
        else
        {
            List<DelegateAction> actionList = GetActionList( Trigger.OnRelease );
            if( actionList != null )
            {
                actionList.ForEach( del =>
                {
                    // 为了让事件可以丢到外面用，这里不以 action 命令命名
                    if( del != null )
                    {
                        del( this );
                    }
                } );

            }
        }
    }

    /// <summary>
    /// 悬停事件
    /// </summary>
    private void OnHover( bool isOver )
    {
        // true runs the OnMouseOver handlers and false runs the OnMouseOut handlers.
        if( isOver )
        {
            List<DelegateAction> actionList = GetActionList( Trigger.OnMouseOver );
            if( actionList != null )
            {
                actionList.ForEach( del =>
                {
                    // 为了让事件可以丢到外面用，这里不以 action 命令命名
                    if( del != null )
                    {
                        del( this );
                    }
                } );
            }
        }
        else
        {
            List<DelegateAction> actionList = GetActionList( Trigger.OnMouseOut );
            if( actionList != null )
            {
                actionList.ForEach( del =>
                {
                    // 为了让事件可以丢到外面用，这里不以 action 命令命名
                    if( del != null )
                    {
                        del( this );
                    }
                } );
            }
        }
    }

    /// <summary>
    /// 拖拽GameObject到本图标
    /// </summary>
    private void OnDragOver( GameObject go )
    {
        List<DelegateAction> actionList = GetActionList( Trigger.OnDragOver );
        if( actionList != null )
        {
            // Calls each non-null handler in list order with this item, with the same effect as
            // the ForEach loops of the other events.
            for( int i = 0; i < actionList.Count; i++ )
            {
                if( actionList[i] != null )
                {
                    actionList[i]( this );
                }
            }
        }
    }

    /// <summary>
    /// 离开图标
    /// </summary>
    private void OnDragOut( GameObject go )
    {
        List<DelegateAction> actionList = GetActionList( Trigger.OnDragOut );
        if( actionList != null )
        {
            for( int i = 0; i < actionList.Count; i++ )
            {
                if( actionList[i] != null )
                {
                    actionList[i]( this );
                }
            }
        }
    }

    /// <summary>
    /// 点击
    /// </summary>
    private void TriggerClick()
    {
        // Shared by OnClick and OnDoubleClick. Two toggles in a row return IsOpen to where it
        // started.
        if( IsOpen )
        {
            IsOpen = false;
        }
        else
        {
            IsOpen = true;
        }
    }

    /// <summary>
    /// 检查事件列表
    /// </summary>
    private void _checkActionAndInit( Trigger trigger )
    {
        // Adds an empty list only when the key is missing, so an existing list and its handlers
        // are kept.
        if( !ActionMap.ContainsKey( trigger ) )
        {
            ActionMap.Add( trigger, new List<DelegateAction>() );
        }
    }

    /// <summary>
    /// 事件列表
    /// </summary>
    public List<DelegateAction> GetActionList( Trigger trigger )
    {
        // The key is ensured first, so the indexer below does not throw KeyNotFoundException. It
        // can still return null if a caller stored null in ActionMap.
        _checkActionAndInit( trigger );
        return ActionMap[trigger];
    }

    /// <summary>
    /// 获取实际的Action列表
    /// </summary>
    public List<DelegateAction> GetAllActionList()
    {
        // The same list instance is reused: each call clears and refills it, so a list returned
        // earlier changes on the next call.
        _allActionList.Clear();
        foreach( var pair in ActionMap )
        {
            if( pair.Value != null )
            {
                pair.Value.ForEach( e =>
                {
                    // Contains uses delegate equality (same method and target), so a handler
                    // registered under several triggers appears only once.
                    if( !_allActionList.Contains( e ) )
                    {
                        _allActionList.Add( e );
                    }
                } );
            }
        }

        return _allActionList;
    }

    /// <summary>
    /// 添加Action
    /// </summary>
    public void AddAction( Trigger trigger, DelegateAction action )
    {
        // The list is created on demand, so adding works for any trigger. Null actions are
        // accepted and are skipped later when events fire.
        List<DelegateAction> list = GetActionList( trigger );
        if( list != null )
        {
            list.Add( action );
        }
    }


    public bool ContainActions( Trigger trigger, DelegateAction action )
    {
        List<DelegateAction> list = GetActionList( trigger );
        if( list != null )
        {
            // Matching uses delegate equality, so a new delegate for the same method and target
            // counts as contained.
            return list.Contains( action );
        }
        return false;
    }

    /// <summary>
    /// 事件个数
    /// </summary>
    public int ActionCount( Trigger trigger )
    {
        List<DelegateAction> list = GetActionList( trigger );
        if( list != null )
        {
            // Null entries are counted too, since AddAction stores whatever it is given.
            return list.Count;
        }
        return 0;
    }

    /// <summary>
    /// 删除一类事件
    /// </summary>
    public void ClearAction( Trigger trigger )
    {
        List<DelegateAction> list = GetActionList( trigger );
        if( list != null )
        {
            // Only the list's contents are removed; the key and the list instance stay in
            // ActionMap.
            list.Clear();
        }
    }

    /// <summary>
    /// 删除所有事件
    /// </summary>
    public void ClearActions()    //  删除方法及事件
    {
        foreach( Trigger trigger in System.Enum.GetValues( typeof( Trigger ) ) )
        {
            // Walks every Trigger value rather than ActionMap, and GetActionList creates any
            // missing list before it is cleared.
            GetActionList( trigger ).Clear();
        }
    }

    /// <summary>
    /// 清除资料
    /// </summary>
    public void Clear()
    {
        // Resets the data and removes all handlers, so a reused item starts with no callbacks.
        // ItemId goes to -1 rather than 0.
        ItemId = -1;
        ItemName = null;
        ItemValue = null;
        IsOpen = false;
        ClearActions();
    }

    /// <summary>
    /// 传入特定型呈数值
    /// </summary>
    public TData GetItemValue<TData>() where TData : class
    {
        // Example: if ItemValue holds the int 5 and it is read as string, it is not a string but
        // is IConvertible, so Convert.ChangeType returns "5". A target type that ChangeType cannot
        // convert to makes it throw InvalidCastException.
        if( ItemValue != null )
        {
            // A value that is already TData (or a subclass) is returned directly; a value that does
            // not implement IConvertible and is not TData yields null. Other values go through
            // Convert.ChangeType.
            TData data = ItemValue as TData;
            if( data != null || !( ItemValue is System.IConvertible ) )
            {
                return data;
            }
            return (TData)System.Convert.ChangeType( ItemValue, typeof( TData ) );
        }
        return null;
    }
}
