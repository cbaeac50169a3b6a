/*
 * A clickable list entry for one guild, showing a guild mark sprite, a guild title sprite and a
 * horizontal scrolling row of leader icons. Bind stores the guild key and its leader list and
 * flags a reposition. _Reposition then picks the mark and title sprites from the guild number and
 * fills the row, reusing grid icons where it can. The Mark, Title and RoleList getters run Init on
 * first use, and _Init finds or creates each child by its Part name. A click highlights this
 * entry's background, resets the backgrounds of its siblings to the default, and then calls
 * onClick.
 */
using UnityEngine;
using System.Collections.Generic;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using System.Linq;

[RequireComponent(typeof(BoxCollider), typeof(UIEventTrigger))]
public class UISelectRoleItem : UIBaseComponent
{
	/// <summary>
	/// These values are also the child GameObject names that _Init creates and the getters look up,
	/// so renaming a value changes which child is found.
	/// </summary>
	public enum Part
	{
		Mark,
		Title,
		RoleList
	}

	public delegate void Callback(UISelectRoleItem self);

	public const string RESOURCE_SELF = "Prefabs/SelectRoleItem";

	public const string DEFAULT_BACKGROUND_SPRITENAME = "ui_guild_glassbg2";

	public Callback onClick;

	/// <summary>
	/// _Reposition appends the guild number padded to two digits, so Guild 3 gives
	/// "guild_normal_03"; PadLeft never truncates, so Guild 123 gives "guild_normal_123".
	/// </summary>
	public string PrefixMark = "guild_normal_";

	public string PrefixTitle = "guild_title1_";

	public UISprite Background
	{
		get
		{
			// The root object's own sprite serves as the background that EventOnClick switches
			// between the highlighted and default sprite names.
			return this.gameObject.AddMissingComponent<UISprite>();
		}
	}

	public UISprite Mark
	{
		get
		{
			// Init creates the Mark child if it is absent, so the lookup below can find it by
			// name.
			if (!this._IsInitialized)
			{
				this.Init();
			}
			return base.transform.FindChildComponent<UISprite>(Part.Mark.ToString());
		}
	}

	public UISprite Title
	{
		get
		{
			if (!this._IsInitialized)
			{
				this.Init();
			}
			return base.transform.FindChildComponent<UISprite>(Part.Title.ToString());
		}
	}

	public UIScrollListBox RoleList
	{
		get
		{
			if (!this._IsInitialized)
			{
				this.Init();
			}
			return base.transform.FindChildComponent<UIScrollListBox>(Part.RoleList.ToString());
		}
	}

	public int Guild { get; set; }

	/// <summary>
	/// Each entry becomes one icon in RoleList, and each icon is bound to that entry's Leader.
	/// </summary>
	public BeginLeaderRelate[] ParameterRelateArray { get; set; }

	private UIEventTrigger eventTrigger
	{
		get
		{
			return this.gameObject.AddMissingComponent<UIEventTrigger>();
		}
	}

	private void Awake()
	{
		this.gameObject.AddMissingComponent<BoxCollider>();
		// Registered once in Awake, so each instance has a single click handler for its lifetime.
		eventTrigger.Add(EventTriggerBehavior.Click, EventOnClick);
	}

	private void EventOnClick()
	{
		Background.spriteName = "ui_guild_glassbg2_c";
		// Every sibling under the same parent is expected to carry a UISprite, because each one is
		// reset to the default background here.
		base.transform.parent.ForEachChild(t =>
		{
			if (t != this.transform)
				t.GetComponent<UISprite>().spriteName = DEFAULT_BACKGROUND_SPRITENAME;
		});
		// The callback runs after the backgrounds change, so it sees this entry already
		// highlighted.
		if (onClick != null)
			onClick(this);
	}

	protected override void _Init()
	{
		string childObject = null;

		Transform found = null;
		UISprite uiSprite = null;

		// The default atlas is filled in only when none is set, which keeps an atlas assigned on
		// the prefab.
		if (Background.atlas == null)
			Background.atlas = DefaultDecorationAtlas;
		Background.Display(DEFAULT_BACKGROUND_SPRITENAME);

		childObject = Part.Mark.ToString();
		found = this.transform.Find(childObject);
		// A missing child is instantiated from the base decoration prefab and renamed, so the Mark
		// getter finds it later.
		if (found == null)
		{
			found = transform.AddChild(RESOURCE_BASE_DECORATION);
			found.name = childObject;
		}
		uiSprite = found.GetComponent<UISprite>();
		if (uiSprite.atlas == null)
			uiSprite.atlas = DefaultDecorationAtlas;

		childObject = Part.Title.ToString();
		found = this.transform.Find(childObject);
		if (found == null)
		{
			found = transform.AddChild(RESOURCE_BASE_DECORATION);
			found.name = childObject;
		}
		uiSprite = found.GetComponent<UISprite>();
		if (uiSprite.atlas == null)
			uiSprite.atlas = DefaultDecorationAtlas;

		childObject = Part.RoleList.ToString();
		found = this.transform.Find(childObject);
		if (found == null)
		{
			found = UIScrollListBox.Create().transform;
			found.AppendTo(this.transform);
			found.name = childObject;
		}

		UIScrollListBox roleList = found.GetComponent<UIScrollListBox>();
		if (!roleList.IsInitialized)
			roleList.Init();
		// The list is emptied on every Init, and the horizontal arrangement lays the leader icons
		// out in a single row.
		roleList.Clear();
		roleList.Grid.arrangement = UIGrid.Arrangement.Horizontal;
	}

	protected override void _Reposition()
	{
		UISprite uiSprite = null;
		UIScrollListBox scrollListBox = null;
		string targetSprite = null;

		UIIcon icon = null;

		uiSprite = Mark;
		if (uiSprite != null)
		{
			targetSprite = PrefixMark + Guild.ToString().PadLeft(2, '0');
			// If the atlas has no sprite with that name, the mark is disabled rather than left
			// showing the previous guild's sprite.
			if (uiSprite.atlas.GetListOfSprites().Contains(targetSprite))
			{
				uiSprite.enabled = true;

				uiSprite.spriteName = targetSprite;

				// Anchored sprites take their size from their anchors, so only unanchored ones are
				// resized to the sprite's native size.
				if (!uiSprite.isAnchored)
					uiSprite.MakePixelPerfect();
			}
			else
			{
				uiSprite.enabled = false;
			}
		}

		uiSprite = Title;
		if (uiSprite != null)
		{
			targetSprite = PrefixTitle + Guild.ToString().PadLeft(2, '0');
			if (uiSprite.atlas.GetListOfSprites().Contains(targetSprite))
			{
				uiSprite.enabled = true;

				uiSprite.spriteName = targetSprite;

				if (!uiSprite.isAnchored)
					uiSprite.MakePixelPerfect();
			}
			else
			{
				uiSprite.enabled = false;
			}
		}

		scrollListBox = RoleList;
		if (scrollListBox != null)
		{
			if (ParameterRelateArray != null)
			{
				// Grid children are reused by index, and an icon is created only past the existing
				// count. With 5 children and 3 leaders, children 0 to 2 are reactivated and 3 and
				// 4 are hidden below. With 2 children and 4 leaders, icons 2 and 3 are created and
				// added to ItemList.
				for (int i = 0; i < ParameterRelateArray.Length; i++)
				{
					var relate = ParameterRelateArray[i];

					if (i < scrollListBox.Grid.transform.childCount)
					{
						icon = scrollListBox.Grid.transform.GetChild(i).GetComponent<UIIcon>();
						icon.gameObject.SetActive(true);
					}
					else
					{
						icon = UIIcon.Create();
						scrollListBox.ItemList.Add(icon.gameObject);
					}

					if (!icon.IsInitialized)
						icon.Init();

					{
						// The whole relate record is attached to the icon's GameObject through
						// UIItem, while the icon itself is bound only to relate.Leader.
						var item = icon.gameObject.AddMissingComponent<UIItem>();
						item.ItemValue = relate;

						icon.UseAdjustMainScaleFollowCustomPixel = true;
						icon.LocalPixelSize2D = UIMaterialSculpture.CustomSize;
						icon.checkAndAppendCollider = true;
						icon.FileDirectory = GameConfigDefined.PathConfig.FindValue("Icon");

						icon.Bind(relate.Leader);
						icon.Reposition();
					}
				}

				// Grid children past the current leader count are hidden.
				for (int i = ParameterRelateArray.Length; i < scrollListBox.Grid.transform.childCount; i++)
					scrollListBox.Grid.transform.GetChild(i).gameObject.SetActive(false);
			}

			scrollListBox.Reposition();
			// In NGUI's UIGrid, a maxPerLine of 0 means no wrapping, so all the icons stay in one
			// row.
			scrollListBox.Grid.maxPerLine = 0;
			scrollListBox.Grid.AutoAdjustCellAspect();
		}

		
		// Depths are adjusted after every child, including newly created icons, has been placed.
		Background.AutoAdjustDepthOnAllChilds();
		Background.MakePixelPerfect();
	}

	public override void Clear()
	{
		Parameter = null;

		Mark.enabled = false;
		Title.enabled = false;

		RoleList.Clear();

		// -1 serves as the no-guild value. It pads to "-1", so the sprite lookups use names such
		// as "guild_normal_-1".
		Guild = -1;
		ParameterRelateArray = null;
	}

	public void Bind(KeyValuePair<int, System.Collections.Generic.List<BeginLeaderRelate>> dataPair)
	{
		this.Parameter = dataPair;
		this.Guild = dataPair.Key;

		// A null list leaves ParameterRelateArray as it was.
		if (dataPair.Value != null)
			this.ParameterRelateArray = dataPair.Value.ToArray();

		// Only a flag is set here; the layout itself happens in _Reposition.
		this.RepositionNow = true;
	}

	public static UISelectRoleItem Create()
	{
		return UnityUtil.Create<UISelectRoleItem>(RESOURCE_SELF);
	}
}
