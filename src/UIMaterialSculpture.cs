/*
 * Shows one alchemy material as an icon with an amount tip. Awake switches off several icon parts
 * before base.Awake runs. Bind stores the material as Parameter, copies its Amount into the
 * ComplexAmountTip's MaxAmount and sets the background from the item's smallFile. Clear undoes
 * this.
 */
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// 炼金原料
/// </summary>
public class UIMaterialSculpture : UIIcon
{
    /// <summary>
    /// 默认卡牌类型,設為用稀有度包裝的圖
    /// </summary>
    public const short DEFAULT_CARDTYPE = 30;

    /// <summary>
    /// 空白素材
    /// </summary>
    public const string RESOURCE_BLANKMATERIAL_TEXTURE = "Textures/ui_upgrade_bg";

    /// <summary>
    /// 个数字号大小
    /// </summary>
    public int AmountSize = 24;

    /// <summary>
    /// 构造函数
    /// </summary>
    public UIMaterialSculpture()
    {
    }

    public static readonly string RESOURCE_SELF = "Prefabs/Cards/MaterialSculpture";

    /// <summary>
    /// 自定义ICON大小
    /// </summary>
    public static Vector2 CustomSize = new Vector2(84, 80);

    public static UIMaterialSculpture Create()
    {
        return UnityUtil.Create<UIMaterialSculpture>( RESOURCE_SELF );
    }

    /// <summary>
    /// 清除
    /// </summary>
    public override void Clear()
    {
        Parameter = null;
        eventListener.parameter = null;
        Background.mainTexture = null;
        if( hasAmountTip )
        {
            AmountTip.GetComponent<SimpleAmountTip>().Clear();
        }

        RepositionNow = true;
    }

    public void Bind( AlchemyRelate.Material data )
    {
        if( data != null )
        {
            // Parameter is set even when MaterialItem is null. In that case the tip, the
            // background and the reposition flag are left as they were.
            Parameter = data;

            //  Invalid Asset
            if( data.MaterialItem == null ) return;

            if( hasAmountTip )
            {
                ComplexAmountTip amountTip = AmountTip.GetComponent<ComplexAmountTip>();
                if( amountTip != null )
                {
                    amountTip.MaxAmount = data.Amount;
                }
            }

            BackgroundResource( data.MaterialItem.smallFile );

            RepositionNow = true;
        }
    }

    protected override void Awake()
    {
        // These flags are set before base.Awake so they are already in place when it runs.
        UseClassComponent = false;
        UseGuildComponent = false;
        UsePromptComponent = false;
        UseRareComponent = false;

        //  在合成素材的部分，只有使用白边底框的稀有度风格
        UseNewRareComponent = true;

        // A directory set on the instance is kept; the icon directory is used only when it is
        // empty.
        if( string.IsNullOrEmpty( FileDirectory ) )
        {
            FileDirectory = GameConfigDefined.IconDir;
        }

        base.Awake();
    }

    protected override void _Init()
    {
        base._Init();
    }

    protected override void _Reposition()
    {
        base._Reposition();
    }
}
