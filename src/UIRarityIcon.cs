/*
 * Shows a rarity value either as one star followed by an "X{n}" label (Simple) or as a row of n
 * stars (Full). _Init finds or creates child "1" from the base decoration resource and keeps it as
 * _CopySprite, the template for further stars. _Reposition clamps Rare into 1..MaxRare and creates
 * the missing "Content" label or star children, depending on style. It then hides every child and
 * shows only the ones that style needs, giving all child sprites the widget's depth and
 * SpriteName. In Full style the UIGrid then lays the stars out horizontally.
 */
using UnityEngine;
using System.Collections.Generic;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

/// <summary>
/// 稀有度图案
/// 这玩意到底有多久没用到了。
/// 仅用在 UILeadCard + 教官详卡介面
/// </summary>
[RequireComponent( typeof( UIGrid ) )]
public class UIRarityIcon : UIBaseComponent
{
    /// <summary>
    /// Simple shows star "1" plus the count label; Full shows one star per rarity point and hides
    /// the label.
    /// </summary>
    public enum Style
    {
        /// <summary>
        /// 简易样式
        /// 玩家信息特定物件工作区
        /// </summary>
        Simple,
        /// <summary>
        /// 精要样式
        /// </summary>
        Full,
    }

    /// <summary>
    /// 自订物件叙述，有兴趣请任行研究
    /// </summary>
    public static readonly string RESOURCE_SELF = "Prefabs/Cards/RarityIcon";
    /// <summary>
    /// 一般默认图
    /// </summary>
    public const string DEFAULT_RARE_SPRITENAME_01 = "ui_team_list_star";
    /// <summary>
    /// 一般默认图
    /// </summary>
    public const string DEFAULT_RARE_SPRITENAME_02 = "ui_star_card";
    /// <summary>
    /// Fallback for MaxRare when it is zero or negative, and the default number of stars Full style
    /// creates.
    /// </summary>
    public const int MAX_RARE = 7;
    /// <summary>
    /// Name of the label child. Full style tells it apart from the stars because this name does not
    /// parse as an integer.
    /// </summary>
    public const string LABELNAME = "Content";
    /// <summary>
    /// 显示风格
    /// </summary>
    public Style CurrentStyle = Style.Simple;

    /// <summary>
    /// 稀有度
    /// 此稀有度UIRare需要07实作
    /// </summary>
    public int Rare;
    /// <summary>
    /// 资料夹名
    /// </summary>
    public static readonly string RESOURCE_DECORATION_ATLAS = "Atlases/CardDecorationAtlas";

    /// <summary>
    /// 点点图片
    /// </summary>
    public string SpriteName = DEFAULT_RARE_SPRITENAME_01;

    /// <summary>
    /// 大小
    /// </summary>
    public Vector2 SpriteSize = Vector2.zero;

    /// <summary>
    /// 实际可以显示的最大数量（技巧中人使用）
    /// </summary>
    public int MaxRare = MAX_RARE;

    /// <summary>
    /// 显示内容杠杆
    /// </summary>
    public bool ContentActive = true;

    /// <summary>
    /// 字样颜色
    /// </summary>
    public Color32 ContentColor = new Color32( 0xFF, 0xFF, 0xC0, 0xFF );
    /// <summary>
    /// 字样渐变颜色
    /// </summary>
    public Color32 ContentGradientBottom = new Color32( 0xBC, 0xB9, 0x55, 0xFF );

    /// <summary>
    /// 复制图层运用
    /// </summary>
    protected GameObject _CopySprite = null;
    /// <summary>
    /// 特定物件标签落实独自信息
    /// </summary>
    protected UILabel _ContentLabel = null;
    /// <summary>
    /// 特定信息详尽列表，与上头reation
    /// </summary>
    protected List<UISprite> _RaritySpriteList = new List<UISprite>();

    /// <summary>
    /// 指定预方物件标签，通常在lead卡片介面
    /// </summary>
    public UILabel PrefabsLabel;

    /// <summary>
    /// 建构子
    /// </summary>
    public UIRarityIcon() {
    }

    /// <summary>
    /// 稀有度图案来源
    /// Atlases/CardDecorationAtlas
    /// </summary>
    protected override UIAtlas DefaultDecorationAtlas
    {
        get
        {
            return Resources.Load<UIAtlas>( RESOURCE_DECORATION_ATLAS );
        }
    }

    /// <summary>
    /// 不直接透露独立属性，透过函式取代
    /// </summary>
    public UISprite MainSprite
    {
        get
        {
            // Runs Init first when needed, since _CopySprite is only set in _Init.
            if( !_IsInitialized ) Init();
            return _CopySprite.GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// 启动稀有度
    /// </summary>
    public int PresentRareNow
    {
        get
        {
            return Rare;
        }

        set
        {
            Rare = value;
            RepositionNow = true;
        }
    }

    /// <summary>
    /// 表格评议个体
    /// </summary>
    public UIGrid Grid
    {
        get
        {
            UIGrid uiGrid = GetComponent<UIGrid>();
            // Adds a UIGrid if none is present, although the RequireComponent attribute normally
            // puts one in place.
            if( uiGrid == null ) uiGrid = gameObject.AddComponent<UIGrid>();
            return uiGrid;
        }
    }

    /// <summary>
    /// UIwidget评议个体
    /// </summary>
    public UIWidget Widget
    {
        get
        {
            UIWidget uiWidget = GetComponent<UIWidget>();
            if( uiWidget == null ) uiWidget = gameObject.AddComponent<UIWidget>();
            return uiWidget;
        }
    }

    /// <summary>
    /// UIwidget层级
    /// </summary>
    public int Depth
    {
        get
        {
            return Widget.depth;
        }

        // _Reposition copies Widget.depth to every child sprite and to the label, so setting Depth
        // moves the whole icon in draw order.
        set
        {
            Widget.depth = value;
            RepositionNow = true;
        }
    }

    /// <summary>
    /// 内容字体
    /// </summary>
    public UILabel ContentLabel
    {
        get
        {
            if( _ContentLabel == null )
            {
                // Looked up by name once and cached. _Reposition overwrites this cache in Simple
                // style.
                _ContentLabel = transform.FindChildComponent<UILabel>( LABELNAME );
            }
            return _ContentLabel;
        }
    }

    /// <summary>
    /// 星星List
    /// </summary>
    public List<UISprite> RaritySpriteList { get { return _RaritySpriteList; } }

    protected override void _Init()
    {
        if( string.IsNullOrEmpty( name ) )
        {
            name = "RarityIcon";
        }

        // 当未指定时，使用默认图片
        if( string.IsNullOrEmpty( SpriteName ) )
        {
            SpriteName = DEFAULT_RARE_SPRITENAME_01;
        }

        string nodeName = "1";
        // Find or Setting Node 1.
        Transform nodeTransform = transform.Find( nodeName );

        if( nodeTransform == null )
        {
            // Star "1" is created from RESOURCE_BASE_DECORATION and is later cloned for the other
            // stars in Full style.
            nodeTransform = gameObject.AddChild( RESOURCE_BASE_DECORATION ).transform;
            nodeTransform.name = nodeName;
        }

        // Find or Setting Copy key and SpriteComponent
        if( _CopySprite != nodeTransform.gameObject )
        {
            _CopySprite = nodeTransform.gameObject;
        }

        UISprite spriteComponent = nodeTransform.GetComponent<UISprite>();
        // _Reposition sets spriteName again on every child sprite, so a later change to SpriteName
        // reaches all stars.
        spriteComponent.atlas = DecorationAtlas;
        spriteComponent.spriteName = SpriteName;

        Grid.arrangement = UIGrid.Arrangement.Horizontal;
    }

    protected override void _Reposition()
    {
        #region Prepare Work

        // Clamping example: Rare 0 becomes 1 and MaxRare 0 becomes 7; then Rare 9 with MaxRare 7
        // becomes 7.
        if( Rare <= 0 )
        {
            Rare = 1;
        }

        if( MaxRare <= 0 )
        {
            MaxRare = MAX_RARE;
        }

        if( Rare > MaxRare )
        {
            Rare = MaxRare;
        }

        string nodeName = LABELNAME;
        Transform nodeTransform = transform.Find( nodeName );

        if( CurrentStyle == Style.Simple )
        {
            if( nodeTransform == null )
            {
                //  Settimg by Prefab
                if( PrefabsLabel != null )
                {
                    // A label prefab takes precedence over the base label resource. Either copy is
                    // renamed "Content" so later passes can find it.
                    nodeTransform = gameObject.AddChild( PrefabsLabel.gameObject ).transform;
                }

                //  which settting from namespace
                else
                {
                    nodeTransform = gameObject.AddChild( RESOURCE_BASE_LABEL ).transform;
                }

                nodeTransform.name = nodeName;
            }

            if( !nodeTransform.gameObject.activeSelf )
            {
                nodeTransform.gameObject.Show();
            }

            _ContentLabel = nodeTransform.GetComponent<UILabel>();
        }
        else
        {
            if( nodeTransform != null )
            {
                nodeTransform.gameObject.Hide();
            }

            // Creates any missing stars "1" to MaxRare from the template. If MaxRare is lowered,
            // stars beyond it are kept but stay hidden, because their numbers exceed Rare.
            for( int i = 1; i <= MaxRare; i++ )
            {
                nodeName = i.ToString();
                nodeTransform = transform.Find( nodeName );

                if( nodeTransform == null )
                {
                    nodeTransform = gameObject.AddChild( _CopySprite ).transform;
                    nodeTransform.name = nodeName;
                }
            }
        }

        #endregion Prepare Work

        #region Reposition
        // Every child is hidden first and then only the ones that match the style are shown, so a
        // child left visible by an earlier pass is hidden again. With ContentActive false, nothing
        // is shown again.
        foreach( Transform tran in transform )
        {
            // 	伸缩的话用 UISprite component 里的 MakePixelPerfect() 方法
            UISprite spriteComponent = tran.GetComponent<UISprite>();
            if( spriteComponent != null )
            {
                //  这里调整为共用相同Depth的方式，只要改变Widget.depth就会跟着整套变动。
                spriteComponent.depth = Widget.depth;
                spriteComponent.spriteName = SpriteName;
                if( SpriteSize == Vector2.zero )
                {
                    // 映像样式原始大小 ( 像素为单位 )
                    spriteComponent.MakePixelPerfect();
                }
                else
                {
                    spriteComponent.width = (int)SpriteSize.x;
                    spriteComponent.height = (int)SpriteSize.y;
                }

                // The list only grows: each sprite child is added once and none are ever removed.
                if( !_RaritySpriteList.Contains( spriteComponent ) )
                {
                    _RaritySpriteList.Add( spriteComponent );
                }
            }

            //  刷新前符合等级显示，先全部隐藏
            tran.gameObject.Hide();

            // Other Part .
            if( ContentActive )
            {
                //  每次须重新定义等级，所以会出现校阅疑惑
                if( CurrentStyle == Style.Simple )
                {
                    if( tran.name == "1" )
                    {
                        tran.gameObject.Show();
                    }

                    if( tran.name == LABELNAME )
                    {
                        tran.gameObject.Show();
                    }
                }
                else
                {
                    int cacheRare = -1;
                    // Full style with Rare 3: children "1" to "3" are shown and "4" upward stay
                    // hidden. "Content" fails to parse, so it stays hidden.
                    if( int.TryParse( tran.name, out cacheRare ) && ( cacheRare <= Rare ) )
                    {
                        tran.gameObject.Show();
                    }
                }
            }
        }
        #endregion Reposition

        //  内容区间落实
        //  注意这部分选择不更改MainSprite，是因为会穿插已存下的图档

        //  产生方格纵向字样比例
        if( _ContentLabel != null )
        {
            _ContentLabel.pivot = UIWidget.Pivot.Left;
            _ContentLabel.depth = Widget.depth;
            _ContentLabel.text = string.Format( "X{0}", Rare );
            // These anchors place the label just right of the template star. Its left edge sits at
            // the star's right edge and its right edge 50 pixels further. Its top is 2 pixels
            // below the star's top and its bottom 1 pixel below the star's bottom.
            _ContentLabel.SetAnchor( _CopySprite.transform );
            _ContentLabel.topAnchor.Set( 1, -2 );
            _ContentLabel.bottomAnchor.Set( 0, -1 );
            _ContentLabel.leftAnchor.Set( 1, 0 );
            _ContentLabel.rightAnchor.Set( 1, 50 );
            //  重制层级active
            _ContentLabel.ResetAnchors();

            // PrefabsLabel有包含所有设置
            if( PrefabsLabel == null )
            {
                // This default look applies only when there is no PrefabsLabel; a PrefabsLabel
                // keeps its own styling.
                _ContentLabel.effectStyle = UILabel.Effect.Outline;
                _ContentLabel.color = ContentColor;
                _ContentLabel.gradientBottom = ContentGradientBottom;
            }
        }

        //  等级风格来自全等级
        if( CurrentStyle == Style.Full )
        {
            // Only Full style lays the stars out through the grid. Simple leaves the star and
            // label where the anchors put them.
            Grid.AutoAdjustCellWidth();
            Grid.Reposition();
        }
    }

    /// <summary>
    /// 这边制式化讯息
    /// </summary>
    public static UIRarityIcon Create()
    {
        return UnityUtil.Create<UIRarityIcon>( RESOURCE_SELF );
    }
}
