/*
 * Draws a piece of card artwork as a large card face: the artwork background, a rarity frame,
 * guild and class icons, name and title labels, an optional lock toggle and, for some items, a
 * small material icon. Bind copies a CardTable.Item or an ItemTable.Item into the name, title,
 * rarity, class and guild fields. Each setter raises RepositionNow, and _Reposition lays out every
 * part from those fields, but only once a non-default artwork texture is present. _Init builds or
 * reuses the LockUp and Data children and wires the lock's click to write the lock state back into
 * the bound card. When DefaultComponentPosition is set, each part is anchored to the background
 * with fixed offsets; otherwise its anchors are cancelled.
 */
using UnityEngine;
using System.Collections.Generic;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

public class UISimpleCard : UIIcon
{
	public enum Composition
	{
		LockUp,
		Frame
	}

	public enum SizeCustomized
	{
		None,
		Special,
		Full,
		Normal,
		Combine,
		Kacha,
		Style01,
		InfoDetail,
		Half
	}

	public const string RESOURCE_LOCK = "Prefabs/Lock";

	public static readonly string DEFAULT_FILE_DIRECTORY = "Textures/Artworks/";
	public static readonly string RESOURCE_SELF = "Prefabs/Cards/SimpleCard";

	public UIDataView Data;

	public bool UseLockComponent;

	/// <summary>
	/// This is the key into _SizeStyleDic. None skips the lookup, so LocalPixelSize2D is left
	/// unchanged.
	/// </summary>
	public SizeCustomized CurrentSizeStyle = SizeCustomized.Full;

	protected EventDelegate _Delegate;

	protected UILock _Lock;

	protected string _CardName;

	protected string _CardNickName;

	protected int _rarity;

	protected int _guild;

	protected int _class;

	/// <summary>
	/// Every SizeCustomized value except None has an entry here. This matters because _Reposition
	/// indexes the dictionary directly for any style other than None.
	/// </summary>
	protected Dictionary<SizeCustomized, Vector2> _SizeStyleDic = new Dictionary<SizeCustomized, Vector2>()
	{
		{ SizeCustomized.Full, Vector2.zero },
		{ SizeCustomized.Normal, new Vector2(250, 340) },
		{ SizeCustomized.Combine, new Vector2(380, 440) },
		{ SizeCustomized.Kacha, new Vector2(415, 623) },
		{ SizeCustomized.Special, new Vector2(260, 360) },
		{ SizeCustomized.Style01, new Vector2(307, 460) },
		{ SizeCustomized.InfoDetail, new Vector2(400, 600) },
		{ SizeCustomized.Half, new Vector2(320, 480) },
	};

	/// <summary>
	/// Each setter only flags a reposition, so several fields can be set in a row before the layout
	/// runs.
	/// </summary>
	public string CardName
	{
		get
		{
			return this._CardName;
		}
		set
		{
			this._CardName = value;
			this.RepositionNow = true;
		}
	}

	public string CardNickName
	{
		get
		{
			return this._CardNickName;
		}
		set
		{
			this._CardNickName = value;
			this.RepositionNow = true;
		}
	}

	public int Rarity
	{
		get
		{
			return this._rarity;
		}
		set
		{
			this._rarity = value;
			this.RepositionNow = true;
		}
	}

	public int Guild
	{
		get
		{
			return this._guild;
		}
		set
		{
			this._guild = value;
			this.RepositionNow = true;
		}
	}

	public int Class
	{
		get
		{
			return this._class;
		}
		set
		{
			this._class = value;
			this.RepositionNow = true;
		}
	}

	/// <summary>
	/// Lock is null when there is no LockUp child and UseLockComponent was off during Init.
	/// </summary>
	public UILock Lock
	{
		get
		{
			if (!this._IsInitialized)
			{
				this.Init();
			}
			return this._Lock;
		}
	}

	public Dictionary<SizeCustomized, Vector2> SizeStyleDic
	{
		get
		{
			return this._SizeStyleDic;
		}
	}

	public UITexture MaterialIcon
	{
		get
		{
			return this.gameObject.AddNewChild<UITexture>("MaterialIcon");
		}
	}

	private void _EventChangeCharacterLockStatus()
	{
		// Copies the lock toggle state straight into the bound card record, when Parameter is a
		// CardTable.Item.
		var data = this.Parameter as CardTable.Item;
		// _Lock is null on cards that were initialised without a LockUp child.
		if (data != null && this._Lock != null)
		{
			data.lockUp = this._Lock.Lockup;
		}
	}

	protected override UIClassIcon _RenderClass()
	{
		UIClassIcon result = this._GetClass();
		result.BackgroundSprite.depth = this.Background.depth + 1;
		if (DefaultComponentPosition)
		{
			// Relative 1 is the background's top edge. The top sits 70 below it and the bottom 210
			// below it, so the icon is 140 tall. The left edge sits 65 in from the background's
			// left edge, and the right edge 155 right of its center.
			result.BackgroundSprite.SetAnchor(Background.transform);
			result.BackgroundSprite.topAnchor.Set(1, -70);
			result.BackgroundSprite.bottomAnchor.Set(1, -210);
			result.BackgroundSprite.leftAnchor.Set(0, 65);
			result.BackgroundSprite.rightAnchor.Set(0.5f, 155);
			result.BackgroundSprite.Update();
		}
		else
			result.BackgroundSprite.CancelAnchor();
		result.RepositionNow = true;
		return result;
	}

	protected override UIGuildIcon _RenderGuild()
	{
		UIGuildIcon result = this._GetGuild();
		// When a rarity frame exists, the guild icon is drawn just above it; otherwise its depth
		// is left as it was.
		if (this.rarityFrameWidget != null)
		{
			result.BackgroundSprite.depth = rarityFrameWidget.depth + 1;
		}
		if (DefaultComponentPosition)
		{
			result.BackgroundSprite.SetAnchor(Background.transform);
			// The offsets give a 140 by 140 box (-160 to -300 vertically, -170 to -30
			// horizontally) measured from the background's top right corner.
			result.BackgroundSprite.topAnchor.Set(1, -160);
			result.BackgroundSprite.bottomAnchor.Set(1, -300);
			result.BackgroundSprite.leftAnchor.Set(1, -170);
			result.BackgroundSprite.rightAnchor.Set(1, -30);
			result.BackgroundSprite.Update();
		}
		else
			result.BackgroundSprite.CancelAnchor();
		result.RepositionNow = true;
		return result;
	}

	protected override UIRarityIcon _RenderRarity()
	{
		UIRarityIcon result = this._GetRarity();
		result.Depth = this.Background.depth + 1;
		if (DefaultComponentPosition)
		{
			result.Widget.SetAnchor(Background.transform);
			// The box runs from the background's bottom left corner up to 230 below its vertical
			// center and across to 56 left of its horizontal center.
			result.Widget.topAnchor.Set(0.5f, -230);
			result.Widget.bottomAnchor.Set(0, 0);
			result.Widget.leftAnchor.Set(0, 0);
			result.Widget.rightAnchor.Set(0.5f, -56);
			result.Widget.Update();
		}
		else
			result.Widget.CancelAnchor();
		result.RepositionNow = true;
		return result;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void Awake()
	{
		base.Awake();
		FileDirectory = GameConfigDefined.ArtworkDir;
	    renderDefaultBGIfMainBGNotExist = false;
	}

	protected override void _Init()
	{
		UILabel uiLabelData = null;
		Transform found = null;
		string childObject = null;

		// The delegate is created once and reused, so the Contains check below recognises it and
		// repeated Init calls add no second handler.
		if (_Delegate == null)
			_Delegate = new EventDelegate(this._EventChangeCharacterLockStatus);
		// The guild and class icons are enabled, while the rarity icon component is off; rarity is
		// drawn through RenderLargeRarityFrame in _Reposition.
		UseClassComponent = true;
		UseGuildComponent = true;
		UseRareComponent = false;

		ClassIcon.PrefixClass = "class_field_";
		ClassIcon.enabled = false;
		GuildIcon.PrefixGuild = "guild_large_";
		GuildIcon.enabled = false;

		// Any child named Frame is destroyed on every Init.
		Transform frame = this.transform.Find("Frame");
		if (frame != null)
			NGUITools.Destroy(frame.gameObject);

		childObject = Composition.LockUp.ToString();
		found = this.transform.Find(childObject);
		// An existing LockUp child is used even when UseLockComponent is off, but a new one is
		// only created when it is on. Either way it stays hidden until _Reposition decides.
		if (found == null && UseLockComponent)
		{
			found = gameObject.AddChild(RESOURCE_LOCK).transform;
			found.name = childObject;
		}
		if (found != null)
		{
			_Lock = found.GetComponent<UILock>();
			if (!_Lock.Trigger.onClick.Contains(_Delegate))
				_Lock.Trigger.onClick.Add(_Delegate);

			found.gameObject.Hide();
		}

		childObject = "Data";
		// A Data view set in the inspector is moved under this card. Otherwise one is found by
		// name or created from RESOURCE_DATA, and a UIDataView is added if it lacks one.
		if (Data == null)
		{
			found = this.transform.Find(childObject);
			if (found == null)
				found = gameObject.AddChild(RESOURCE_DATA).transform;

			Data = found.GetComponent<UIDataView>();
			if (Data == null)
				Data = found.gameObject.AddComponent<UIDataView>();
		}
		else
			Data.transform.AppendTo(this.transform);

		Data.name = childObject;
		Data.Font = DefaultFont;

		// The four views are added only if absent, so re-running Init never duplicates them.
		if (!Data.Contains(UIDataView.Composition.lv))
			Data.Views.Add(UIDataView.Composition.lv);
		if (!Data.Contains(UIDataView.Composition.cost))
			Data.Views.Add(UIDataView.Composition.cost);
		if (!Data.Contains(UIDataView.Composition.name))
			Data.Views.Add(UIDataView.Composition.name);
		if (!Data.Contains(UIDataView.Composition.title))
			Data.Views.Add(UIDataView.Composition.title);
		Data.Reposition();

		for (int i = 0; i < Data.Views.Count; i++)
		{
			var item = Data.Views[i];

			uiLabelData = Data.GetComposition<UILabel>(item);
			if (uiLabelData != null)
			{
				uiLabelData.effectStyle = UILabel.Effect.Outline;
				uiLabelData.text = null;
				switch (item)
				{
					// Only the name and title labels get this fixed colour; other labels keep
					// theirs but still get the outline and empty text.
					case UIDataView.Composition.name:
					case UIDataView.Composition.title:
						uiLabelData.color = new Color32(255, 219, 133, 255);
						break;
				}
			}
		}
	}

	protected override void _Reposition()
	{
		UILabel uiLabelData = null;
		// Until a non-default artwork texture is loaded, a flagged reposition does nothing at all,
		// not even base._Reposition.
		if (this.Background.mainTexture != null && !this.IsDefault)
		{
			RenderLargeRarityFrame(_rarity);
			if (this._Lock != null)
			{
				int tmpDepth = 0;

				// The lock goes above the rarity frame, or, without a frame, at background depth +
				// 3, which is one above the name and title labels at + 2.
				if (rarityFrameWidget != null)
					tmpDepth = rarityFrameWidget.depth + 1;
				else
					tmpDepth = this.Background.depth + 3;

				// The lock sprite is configured in both cases, but the LockUp object is shown only
				// when UseLockComponent is on.
				if (UseLockComponent)
					_Lock.gameObject.Show();
				else
					_Lock.gameObject.Hide();
				_Lock.BackgroundSprite.enabled = true;
				_Lock.BackgroundSprite.depth = tmpDepth;
				if (DefaultComponentPosition)
				{
					_Lock.BackgroundSprite.SetAnchor(Background.transform);
					_Lock.BackgroundSprite.topAnchor.Set(0.5f, 178);
					_Lock.BackgroundSprite.bottomAnchor.Set(0.5f, 18);
					_Lock.BackgroundSprite.leftAnchor.Set(0.5f, 111);
					_Lock.BackgroundSprite.rightAnchor.Set(1, 11);
					_Lock.BackgroundSprite.Update();
				}
				else
					_Lock.BackgroundSprite.CancelAnchor();
				_Lock.Reposition();
			}
			if (this.GuildIcon != null)
				this.ShowGuild(_guild);
			if (this.ClassIcon != null)
				this.ShowClass(_class);

			uiLabelData = Data.GetComposition<UILabel>(UIDataView.Composition.name);
			if (uiLabelData != null)
			{
				uiLabelData.depth = this.Background.depth + 2;
				uiLabelData.fontSize = 50;
				uiLabelData.pivot = UIWidget.Pivot.Bottom;
				uiLabelData.text = _CardName;
				if (DefaultComponentPosition)
				{
					uiLabelData.SetAnchor(Background.transform);
					// The label spans from the background's vertical center down to 180 above its
					// bottom, inset 37 on each side. Its bottom pivot keeps the text resting on
					// the lower edge.
					uiLabelData.topAnchor.Set(0.5f, 0);
					uiLabelData.bottomAnchor.Set(0, 180);
					uiLabelData.leftAnchor.Set(0, 37);
					uiLabelData.rightAnchor.Set(1, -37);
					uiLabelData.Update();
				}
				else
					uiLabelData.CancelAnchor();
			}
			uiLabelData = Data.GetComposition<UILabel>(UIDataView.Composition.title);
			if (uiLabelData != null)
			{
				uiLabelData.depth = this.Background.depth + 2;
				uiLabelData.fontSize = 42;
				uiLabelData.text = _CardNickName;
				uiLabelData.pivot = UIWidget.Pivot.Left;
				if (this.ClassIcon != null && DefaultComponentPosition)
				{
					// The title is anchored to the class icon, starting 140 right of the icon's
					// left edge, so it sits beside the icon instead of over it.
					uiLabelData.SetAnchor(ClassIcon.transform);
					uiLabelData.topAnchor.Set(1, 0);
					uiLabelData.bottomAnchor.Set(0, 0);
					uiLabelData.leftAnchor.Set(0, 140);
					uiLabelData.rightAnchor.Set(1, 0);
					uiLabelData.Update();
				}
				else
					uiLabelData.CancelAnchor();
			}

			// For example, Normal sets LocalPixelSize2D to 250 by 340.
			if (CurrentSizeStyle != SizeCustomized.None)
				LocalPixelSize2D = _SizeStyleDic[CurrentSizeStyle];

			// Items with cardType 30 render the material icon, and parameters that are not items
			// hide it. Other ItemTable items leave it as it was.
			if (Parameter != null && Parameter is ItemTable.Item)
			{
				ItemTable.Item itemEntity = (ItemTable.Item)Parameter;
				if (itemEntity.cardType == 30)
					RenderMaterialIcon(itemEntity);
			}
			else
				MaterialIcon.gameObject.Hide();

			// The base layout runs last, after LocalPixelSize2D has been set.
			base._Reposition();
		}
	}

	protected void RenderMaterialIcon(ItemTable.Item itemData)
	{
		if (itemData != null)
		{
			string icon = PathDefined.Value("Icon") + "/" + itemData.smallFile;

			// The icon is raised above the background only when it would otherwise be at or below
			// it.
			if (MaterialIcon.depth <= Background.depth)
				MaterialIcon.depth = this.Background.depth + 1;

			// If displaying by path fails, the texture is loaded through FileLoader and displayed
			// directly.
			if (!MaterialIcon.Display(icon))
				MaterialIcon.Display(FileLoader.Load<Texture>(icon));

			// Zoom sets the scale to 2.5 rather than multiplying it, so repeated repositions keep
			// the same icon size.
			MaterialIcon.transform.Zoom(2.5f);
		}
	}

	public override Texture BackgroundResource(string spriteName)
	{
		// An emptied FileDirectory is restored to the configured artwork directory before the base
		// class resolves the sprite name.
		if (string.IsNullOrEmpty(FileDirectory))
			FileDirectory = GameConfigDefined.ArtworkDir;
		return base.BackgroundResource(spriteName);
	}

	public override void Bind(DataItem data)
	{
		if (data != null)
		{
			Parameter = data;

			// The types are compared exactly, so a subclass of either item type matches neither
			// branch. It still sets Parameter and flags a reposition.
			if (data.GetType() == typeof(CardTable.Item))
			{
				var cardData = (CardTable.Item)(DataItem)data;
				this.CardName = cardData.name;
				this.CardNickName = cardData.title;
				this.Rarity = cardData.rarity;
				this.Class = cardData.classType;
				this.Guild = cardData.color;
				this.BackgroundResource(cardData.cardFile);
				// The Lock getter runs Init if needed, so a LockUp child that exists is wired
				// before the stored lock state is copied into it.
				if (this.Lock != null)
					this.Lock.Lockup = cardData.lockUp;
			}
			else if (data.GetType() == typeof(ItemTable.Item))
			{
				var itemData = (ItemTable.Item)(DataItem)data;
				//沒有名稱或是暱稱先簡單給值
				this.CardName = itemData.name;
				this.CardNickName = null;
				this.Rarity = itemData.rarity;
				// Item entries carry no class or guild, so both are set to 0.
				this.Class = 0;
				this.Guild = 0;

				this.BackgroundResource(itemData.cardFile);
			}

			this.enabled = true;
			this.RepositionNow = true;
		}
	}

	public override void Clear()
	{
		UILabel uiLabelData = null;
		if (this.GuildIcon != null)
			this.GuildIcon.Clear();
		if (this.ClassIcon != null)
			this.ClassIcon.Clear();

		if (rarityFrameWidget != null)
			rarityFrameWidget.enabled = false;
		if (this.RarityIcon != null)
		{
			this.RarityIcon.ContentActive = false;
			this.RarityIcon.RepositionNow = true;
		}
		if (_Lock != null)
		{
			_Lock.BackgroundSprite.enabled = false;
			// The lock sprite is hidden, and its pending reposition is cancelled rather than
			// requested.
			_Lock.RepositionNow = false;
		}

		for (int i = 0; i < Data.Views.Count; i++)
		{
			uiLabelData = Data.GetComposition<UILabel>(Data.Views[i]);
			if (uiLabelData != null)
				uiLabelData.text = null;
		}

		// The texture is cleared as well as the object hidden, so a later RenderMaterialIcon
		// starts without the old image.
		MaterialIcon.mainTexture = null;
		MaterialIcon.gameObject.Hide();

		base.Clear();
	}

	public static UISimpleCard Create()
	{
		return UnityUtil.Create<UISimpleCard>(RESOURCE_SELF);
	}
}
