using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

/// <summary>
/// BGUISprite still calls AddMissingComponent, although the attribute already guarantees the
/// sprite.
/// </summary>
[RequireComponent( typeof( UISprite ) )]
public class UIPrompt : ExampleBaseComponent
{
	/// <summary>
	/// 提示等级
	/// </summary>
	public enum Level
	{
		/// <summary>
		/// 不提示
		/// </summary>
		None = 0,
		
		/// <summary>
		/// 冶炼所
		/// </summary>
		Choosing = 1,
		
		/// <summary>
		/// 锁定
		/// </summary>
		Locking = 2,
		
		/// <summary>
		/// 编队
		/// </summary>
		Formation = 3,  // 目前无使用
		
		/// <summary>
		/// 无法使用
		/// </summary>
		Unable = 4
	}

	[SerializeField]
	private Level _Level;

	/// <summary>
	/// 设置和获取等级
	/// </summary>
	/// <value>The level.</value>
	public Level level
	{
		get
		{
			return _Level;
		}
		set
		{
			_Level = value;
			// enabled is forced on so that OnEnable and a refresh run even when the badge was
			// hidden; RealRefresh disables it again for None or a missing sprite.
			RefreshNow = true;
            // 如果游标关闭的情况下，设定了meta=Level.None则不开启游标
            // 一般而言无防弹头设计，但若没有enabled则游标会一直显示
			enabled = true;
		}
	}

	/// <summary>
	/// 图案名前缀
	/// </summary>
	public string PrefixSpriteName = "StatusA_";
	
	/// <summary>
	/// 背景SpriteName
	/// </summary>
	public override UISprite BGUISprite
	{
		get { return NGUITools.AddMissingComponent<UISprite>(gameObject); }
	}
	
	/// <summary>
	/// 附加物体
	/// 如果当前被附加的目标为null则自动设置为null。
	/// </summary>
	/// <value>The parent.</value>
	private UIWidget mContainer;
		
	/// <summary>
	/// 判定事否有附着着
	/// </summary>
	/// <value><c>true</c> if is attached; otherwise, <c>false</c>.</value>
	public bool isAttached
	{
		get { return mContainer != null; }
	}
	
	/// <summary>
	/// 像素大小
	/// </summary>
	/// <value>The size of the pixel.</value>
	public Vector2 PixelSize {
			get {
				return BGUISprite.TexturePixelSize();
			}
			set {
				BGUISprite.TexturePixelSize(value);
				
				// The anchor offsets come from the sprite size, so a resize must anchor again or
				// the badge keeps its old bounds.
				if(isAttached && BGUISprite.isAnchored)
					setAnchor(mContainer);
				
			}
	}

	/// <summary>
	/// 附加物体
	/// </summary>
	/// <param name="uiWidget">User interface widget.</param>
	public void Attach(UIWidget uiWidget)
	{
		// Without an atlas nothing attaches and mContainer stays unchanged.
		if(uiWidget != null && BGUISprite.atlas != null)
		{
			// 强制Anchor至目标物体
			setAnchor(uiWidget);
			
			//  调整高度
			if(BGUISprite.depth <= uiWidget.depth)
				BGUISprite.depth = uiWidget.depth + 1;
			
			//  设定游标成目标的子物体
			transform.AppendTo(uiWidget.transform);
			
			mContainer = uiWidget;
		}
	}

	/// <summary>
	/// 脱离附加物件
	/// </summary>
	public void Detach()
	{
		if(BGUISprite.isAnchored && mContainer != null)
		{
			Transform parent = mContainer.transform.parent;
			
			BGUISprite.CancelAnchor();
			
			// On detach the badge moves to the container's parent, or to the UI root when there is
			// none.
			if(parent != null)
				transform.AppendTo(parent);
			else
				transform.AppendTo(NGUIUtil.GetUIRoot().transform);
			
			mContainer = null;
		}
	}
	
	/// <summary>
	/// 回复真实Size
	/// </summary>
	public void RecoverRealSize() {
			if(BGUISprite.atlas != null && !string.IsNullOrEmpty(BGUISprite.spriteName))
			{
				BGUISprite.MakePixelPerfect();
				
				if(isAttached && BGUISprite.isAnchored)
					setAnchor(mContainer);
			}
	}
	
	/// <summary>
	/// 没有指定UIAtlas的话，指定至 GameConfigDefined + "CardDecorationAtlas";
	/// 这个游标来自CardDecorationAtlas
	/// </summary>
	/// <value>The inner default Renmeto.NGUIInput.Extension.UIAtlas.</value>
	protected override UIAtlas InnerDefaultUIAtlas
	{
		get
		{
			return Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + "CardDecorationAtlas");
		}
	}

	/// <summary>
	/// 游标事件允许，当等级不为none时为显示
	/// </summary>
	protected override void OnEnable ()
	{
		if(_Level != Level.None)
			BGUISprite.enabled = true;
		base.OnEnable();
	}

	/// <summary>
	/// 游标事件禁止时，关闭
	/// </summary>
	protected override void OnDisable()
	{
		BGUISprite.enabled = false;
		base.OnDisable();
	}

	/// <summary>
	/// 开始
	/// </summary>
	protected override void RealStart ()
	{
		if(BGUISprite.atlas == null)
			BGUISprite.atlas = DefaultUIAtlas;
		
		BGUISprite.enabled = false;		// 开场的时候游标为隐藏
	}

	/// <summary>
	/// 刷新
	/// </summary>
	protected override void RealRefresh ()
	{
		//  确保当异常的时候不会显示
		if(_Level != Level.None)
		{
			// Level 2 with the default prefix gives "StatusA_02"; PadLeft pads single digits to
			// two places.
			string bgLevel = ((int)_Level).ToString();
			string spriteName = string.Format("{0}{1}",
				PrefixSpriteName,
				bgLevel.PadLeft(2, '0')
			);
			
			//  当图片索引设定与atlas图案相同时采用
			if(BGUISprite.atlas != null && BGUISprite.atlas.GetListOfSprites().Contains(spriteName))
			{
				BGUISprite.spriteName = spriteName;
				BGUISprite.enabled = true;
			}
			else
			{
				//  如果无法渲染的话，为了不返回true则无动作
				enabled = false;
			}
		}
		else
		{
			enabled = false;
		}
	}

	/// <summary>
	/// 制式化Anchor建构流程
	/// </summary>
	/// <param name="uiWidget">User interface widget.</param>
	private void setAnchor (UIWidget uiWidget)
	{
		if(uiWidget != null)
		{
			// Width and height are read before SetAnchor, so the anchor keeps the current pixel
			// size.
			float newBGHeight = BGUISprite.height;
			//  注意，这里将Left的锚点设计在右边，因此Wdith必须取负值
			float newBGWidth = -BGUISprite.width;
			
			// 强制Anchor至目标物体
			BGUISprite.SetAnchor(uiWidget.transform);
			// Top and bottom anchor to the target's bottom edge and the left edge sits one width
			// left of the right edge, so the badge sits inside the target's bottom-right corner at
			// its own size, growing upward.
			BGUISprite.topAnchor.Set(0f, newBGHeight);
			BGUISprite.bottomAnchor.Set(0f, 0f);
			BGUISprite.leftAnchor.Set(1f, newBGWidth);
			BGUISprite.rightAnchor.Set(1f, 0f);
		}
	}
}
