/*
 * A skill button that shows a "Lv.N" label and a skill name over a two-state sprite. Both labels
 * are created on first access as children named Lv and Name. CurrentStyle picks the pair of normal
 * and pressed sprite names, and changing the style or the atlas flags a refresh. RealRefresh
 * applies the sprites, the click handler, the size and the label depths.
 */
using UnityEngine;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UISprite))]
public class UISkillsInfoIcon : ExampleBaseComponent
{
	public enum Style
	{
		Icon01,
		Icon02
	}

	public EventDelegate.Callback onClick;

	private UILabel _skillLvLabel;
	private UILabel _skillNameLabel;	


	[SerializeField]
	private Style _CurrentStyle = Style.Icon02;

	public int SkillLv
	{
		get
		{
			int result = 0;
			// The first three characters are the "Lv." prefix written by LvText, so "Lv.12" parses
			// to 12. Text that does not parse yields 0.
			int.TryParse(skillLvLabel.text.Substring(3), out result);
			return result;
		}
		set
		{
			LvText(value);
		}
	}

	public string SkillName
	{
		get
		{
			return skillNameLabel.text;
		}
		set
		{
			skillNameLabel.text = value;
		}
	}

	public UIAtlas atlas
	{
		get
		{
			return BGUISprite.atlas;
		}
		set
		{
			BGUISprite.atlas = value;
			RefreshNow = true;
		}
	}

	public override UITexture BGUITexture
	{
		get
		{
			return null;
		}
	}

	public Style CurrentStyle
	{
		get
		{
			return _CurrentStyle;
		}
		set
		{
			_CurrentStyle = value;
			RefreshNow = true;
		}
	}

	public int LvFontSize
	{
		get
		{
			return skillLvLabel.fontSize;
		}
		set
		{
			skillLvLabel.fontSize = value;
		}
	}

	public int NameFontSize
	{
		get
		{
			return skillNameLabel.fontSize;
		}
		set
		{
			skillNameLabel.fontSize = value;
		}
	}

	public override void Clear()
	{
		skillLvLabel.text = null;
		skillNameLabel.text = null;
		base.Clear();
	}

	protected override GameObject Background
	{
		get
		{
			return gameObject;
		}
	}

	protected override UIAtlas InnerDefaultUIAtlas
	{
		get
		{
			return Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + "CardinfoAtlas");
		}
	}

	protected UIButton button
	{
		get
		{
			return GetComponent<UIButton>();
		}
	}

	private UILabel skillLvLabel
	{
		get
		{
			// The label child is created once and then cached, so later reads reuse the same
			// object.
			if (_skillLvLabel == null)
			{
				_skillLvLabel = this.gameObject.AddNewChild<UILabel>("Lv");
			}
			return _skillLvLabel;
		}
	}

	private UILabel skillNameLabel
	{
		get
		{
			if (_skillNameLabel == null)
			{
				_skillNameLabel = this.gameObject.AddNewChild<UILabel>("Name");
			}
			return _skillNameLabel;
		}
	}

	protected override void Awake()
	{
		// Clear runs first, which creates both labels with empty text before the button and the
		// base class are set up.
		Clear();
		button.MakePerfectSpriteButton();
		base.Awake();
	}

	private void LvText(int lv)
	{
		skillLvLabel.text = string.Format("Lv.{0}", lv);
	}

	protected override void RealStart()
	{
		CheckAtlasOnAttach(BGUISprite);
		CheckFontTypeOnAttach(skillLvLabel);
		CheckFontTypeOnAttach(skillNameLabel);
	}

	protected override void RealRefresh()
	{
		bool useMapper = false;
		string normalSpriteName = null;
		string pressedSpriteName = null;

		switch (_CurrentStyle)
		{
			case Style.Icon01:
				useMapper = true;
				normalSpriteName = "ui_cards_skill_button1_00";
				pressedSpriteName = "ui_cards_skill_button1_01";
				break;
			case Style.Icon02:
				useMapper = true;
				normalSpriteName = "ui_cards_skill_button2_00";
				pressedSpriteName = "ui_cards_skill_button2_01";
				break;

			// Only reached for a Style value outside the two named ones; the button is then
			// disabled and nothing else is applied.
			default:
				button.isEnabled = false;
				break;
		}

		if (useMapper)
		{
			var collider = GetBoxCollider();

			button.pressedSprite = pressedSpriteName;
			button.hoverSprite = normalSpriteName;
			button.disabledSprite = normalSpriteName;
			button.normalSprite = normalSpriteName;
	

			if (onClick != null)
				button.AddClickEvent(onClick);
			else
				button.ClearClickEvent();


			button.isEnabled = true;

			// An unanchored sprite is sized to its native pixels and the collider fitted to it. An
			// anchored sprite keeps its size, and only the collider is matched to it.
			if (!BGUISprite.isAnchored)
			{
				BGUISprite.MakePixelPerfect();
				BGUISprite.ResizeCollider();
			}
			else
				collider.size = new Vector3(BGUISprite.width, BGUISprite.height);

			// Any label at or below the background's depth is lifted one above it, so the text
			// draws on top of the button sprite.
			foreach (var item in GetComponentsInChildren<UILabel>())
			{
				if (item.depth <= BGUISprite.depth)
					item.depth = BGUISprite.depth + 1;
			}
		}
	}
}
