/*
 * Shows a lock icon that flips between a locked and an unlocked sprite on each click. _Init fills
 * in default sprite names, adds a BoxCollider and registers _ToSwitchIcon once on the
 * UIEventTrigger's onClick. Both that toggle and the PresentLockupNow setter change Lockup and
 * raise RepositionNow. _Reposition then picks the sprite for the current Lockup from
 * DecorationAtlas, sizes it and fits the collider to it, or disables the collider while the sprite
 * is disabled.
 */
using UnityEngine;
using Renmeto;

/// <summary>
/// 上锁/开锁
/// </summary>
public class UILock : UIBaseComponent
{
    /// <summary>
    /// 资料夹名
    /// </summary>
    public const string RESOURCE_DECORATION_ATLAS = "Atlases/CardDecorationAtlas";
    /// <summary>
    /// 一般默认开锁图案名称
    /// </summary>
    public const string DEFAULT_UNLOCK_SPRITENAME = "ui_card_lock_02";
    /// <summary>
    /// 一般默认上锁图案名称
    /// </summary>
    public const string DEFAULT_LOCKUP_SPRITENAME = "ui_card_lock";

    /// <summary>
    /// 上锁
    /// </summary>
    public bool Lockup = false;
    /// <summary>
    /// 开关Icon事件
    /// </summary>
    protected EventDelegate _SwitchIconEventDel;

    /// <summary>
    /// 图片大小
    /// Size Zero = me chose Default Size.
    /// </summary>
    public Vector2 Size = Vector2.zero;
    /// <summary>
    /// 开锁贴图
    /// 这里只有两层图形，所以没用数组来保存。
    /// </summary>
    public string UnLockSpriteName = DEFAULT_UNLOCK_SPRITENAME;
    /// <summary>
    /// 上锁贴图
    /// </summary>
    public string LockUpSpriteName = DEFAULT_LOCKUP_SPRITENAME;

    /// <summary>
    /// 构造函数
    /// </summary>
    public UILock()
    {
    }

    /// <summary>
    /// 碎片合成UI的Lock、Unlock来源
    /// Atlases/CardDecorationAtlas
    /// </summary>
    protected override UIAtlas DefaultDecorationAtlas
    {
        get
        {
            // Loads the atlas from Resources on every read of this property.
            return Resources.Load<UIAtlas>( RESOURCE_DECORATION_ATLAS );
        }
    }

    /// <summary>
    /// 持有最低限度的Sprite组件
    /// </summary>
    public UISprite BackgroundSprite
    {
        get
        {
            UISprite sprite = GetComponent<UISprite>();
            // Adds a UISprite when the GameObject has none, so reading this property can change
            // the object.
            if( sprite == null ) sprite = gameObject.AddComponent<UISprite>();
            return sprite;
        }
    }

    /// <summary>
    /// 触发器
    /// </summary>
    public UIEventTrigger Trigger
    {
        get
        {
            UIEventTrigger triggerComponent = GetComponent<UIEventTrigger>();
            if( triggerComponent == null ) triggerComponent = gameObject.AddComponent<UIEventTrigger>();
            return triggerComponent;
        }
    }

    /// <summary>
    /// 上锁属性
    /// </summary>
    public bool PresentLockupNow
    {
        get { return Lockup; }
        set
        {
            Lockup = value;
            // Unlike writing Lockup directly, this setter also raises RepositionNow, just as
            // _ToSwitchIcon does.
            RepositionNow = true;
        }
    }

    protected void _ToSwitchIcon()
    {
        // 上锁就开锁
        if( Lockup )
        {
            Lockup = false;
        }
        else
        {
            Lockup = true;
        }

        RepositionNow = true;
    }

    protected override void _Init()
    {
        if( string.IsNullOrEmpty( name ) )
        {
            name = "Lock";
        }

        //  当无指定时，使用默认图片
        if( string.IsNullOrEmpty( UnLockSpriteName ) )
        {
            UnLockSpriteName = DEFAULT_UNLOCK_SPRITENAME;
        }

        //  当未指定时，使用默认图片
        if( string.IsNullOrEmpty( LockUpSpriteName ) )
        {
            LockUpSpriteName = DEFAULT_LOCKUP_SPRITENAME;
        }

        // The delegate is created once and reused, so the Contains check below can recognise it
        // and repeated _Init calls do not register a second click handler.
        if( _SwitchIconEventDel == null )
        {
            _SwitchIconEventDel = new EventDelegate( new EventDelegate.Callback( _ToSwitchIcon ) );
        }

        // 确保有加上UnityEngine.BoxCollider
        UnityEngine.BoxCollider boxCollider = GetComponent<UnityEngine.BoxCollider>();
        if( boxCollider == null ) boxCollider = gameObject.AddComponent<UnityEngine.BoxCollider>();

        BackgroundSprite.atlas = DecorationAtlas;

        // 加上点击切换图案事件
        if( !Trigger.onClick.Contains( _SwitchIconEventDel ) )
        {
            Trigger.onClick.Add( _SwitchIconEventDel );
        }
    }

    protected override void _Reposition()
    {
        // Relies on _Init having added the BoxCollider. The collider is re-enabled on each pass
        // and disabled again below when the sprite is off.
        UnityEngine.BoxCollider boxCollider = GetComponent<UnityEngine.BoxCollider>();
        boxCollider.enabled = true;

        if( BackgroundSprite.enabled )
        {
            string spriteName = null;
            if( DecorationAtlas != null )
            {
                if( Lockup )
                {
                    spriteName = LockUpSpriteName;
                }
                else
                {
                    spriteName = UnLockSpriteName;
                }

                // A name that is missing from the atlas leaves the current sprite and its size
                // untouched.
                if( DecorationAtlas.GetListOfSprites().Contains( spriteName ) )
                {
                    BackgroundSprite.spriteName = spriteName;
                    // A zero Size means the sprite's own pixel size. Otherwise, for example, Size
                    // (40.7, 52) gives 40 x 52, because the cast truncates.
                    if( Size == Vector2.zero )
                    {
                        BackgroundSprite.MakePixelPerfect();
                    }
                    else
                    {
                        BackgroundSprite.width = (int)Size.x;
                        BackgroundSprite.height = (int)Size.y;
                    }
                }
            }

            // Fits the collider to the sprite's current size so that clicks match what is drawn.
            BackgroundSprite.autoResizeBoxCollider = true;
            BackgroundSprite.ResizeCollider();
        }
        else
        {
            // 必须为false，否则 ui_card_lock_01 某些次数会渲染到画面上
            boxCollider.enabled = false;
        }
    }
}
