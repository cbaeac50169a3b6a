// Stand-in for NGUI (buttons, event listener/trigger, toggle, input, popup list, slider, scroll
// bar): hold their state and handler lists; there is no input, so code or tests fire a handler
// by invoking it (EventDelegate.Execute(list) or listener.onClick(go)).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public GameObject tweenTarget;
	public Color defaultColor = Color.white;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public bool pixelSnap = false;

	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	State mState = State.Normal;
	bool mIsEnabled = true;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>Whether the button takes clicks; a disabled button shows disabledSprite.</summary>
	public bool isEnabled
	{
		get { return mIsEnabled && enabled; }
		set
		{
			mIsEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			ApplySprite();
		}
	}

	/// <summary>Sets the state; the tween target's sprite shows the sprite named for it.</summary>
	public void SetState(State state, bool immediate)
	{
		mState = state;
		ApplySprite();
	}

	void ApplySprite()
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		UISprite sprite = target.GetComponent<UISprite>();
		if (sprite == null) return;
		string name = mIsEnabled ? normalSprite : disabledSprite;
		if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
	}
}

public class UIImageButton : MonoBehaviour
{
}

/// <summary>Per-object event callbacks; Get adds the listener when missing.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public object parameter;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public System.Action<GameObject, bool> onPress;

	public static UIEventListener Get(GameObject go)
	{
		return NGUITools.AddMissingComponent<UIEventListener>(go);
	}
}

/// <summary>Handler lists per event, run with EventDelegate.Execute.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onHoverOver = new List<EventDelegate>();
	public List<EventDelegate> onHoverOut = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDoubleClick = new List<EventDelegate>();
	public List<EventDelegate> onDragOver = new List<EventDelegate>();
	public List<EventDelegate> onDragOut = new List<EventDelegate>();
}

public class UIToggle : UIWidgetContainer
{
	/// <summary>The toggle whose value was set last.</summary>
	public static UIToggle current;

	public bool optionCanBeNone = false;

	bool mValue = false;

	public bool value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			current = this;
		}
	}
}

public class UIInput : MonoBehaviour
{
	string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? string.Empty; }
	}
}

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue;

	/// <summary>The selected item; a new selection runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIWidgetContainer
{
	public UIWidget foregroundWidget;

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIScrollBar : UIWidgetContainer
{
	public System.Action onDragFinished;

	float mValue = 0f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
