// Stand-in for NGUI (UITweener and the Tween* components, AnimationOrTween): a tween moves its
// value from "from" to "to" over "duration" seconds of engine frames (Time.deltaTime), then
// disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// AnimationOrTween.DisableCondition has only DisableAfterForward in this stub, unlike NGUI,
	/// which also offers DisableAfterReverse and DoNotDisable.
	/// </summary>
	public enum DisableCondition
	{
		DisableAfterForward = 1,
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor = 0f;
	float mDirection = 1f;

	/// <summary>Applies the value at this point of the tween (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float factor);

	/// <summary>
	/// The factor moves linearly by deltaTime/duration, with no start delay and no easing curve,
	/// unlike NGUI's tweener, which waits out its delay and shapes the factor with its
	/// animationCurve. A duration of 0 or less gives a step of 1, so the tween finishes on its
	/// first frame.
	/// </summary>
	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += step * mDirection;
		if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else OnUpdate(mFactor);
	}

	public void PlayForward()
	{
		Play(true);
	}

	internal void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
		OnUpdate(Mathf.Clamp01(mFactor));
	}

	/// <summary>Goes back to the start of the current direction and applies that value.</summary>
	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	/// <summary>Replaces the finish handlers with this one.</summary>
	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del)
	{
		onFinished.Clear();
		if (del != null) onFinished.Add(del);
	}

	/// <summary>Gets or adds the tween on the object and starts it forward from the beginning.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.style = Style.Once;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.enabled = true;
		return comp;
	}

	internal static float Lerp(float from, float to, float f)
	{
		return from + (to - from) * f;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float value
	{
		get
		{
			UIRect rect = Target();
			return rect != null ? rect.alpha : 1f;
		}
		set
		{
			UIRect rect = Target();
			if (rect != null) rect.alpha = value;
		}
	}

	UIRect Target()
	{
		UIRect rect = GetComponent<UIRect>();
		return rect != null ? rect : GetComponentInChildren<UIRect>();
	}

	protected override void OnUpdate(float factor)
	{
		value = Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Only a UIWidget on this object is coloured, unlike NGUI's TweenColor, which can also colour
	/// a Light or a renderer's material.
	/// </summary>
	protected override void OnUpdate(float factor)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		comp.from = w != null ? w.color : Color.white;
		comp.to = color;
		return comp;
	}
}

public class TweenFill : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIBasicSprite sp = GetComponent<UIBasicSprite>();
		if (sp != null) sp.fillAmount = Lerp(from, to, factor);
	}

	public static TweenFill Begin(GameObject go, float duration, float fill)
	{
		TweenFill comp = Begin<TweenFill>(go, duration);
		UIBasicSprite sp = go.GetComponent<UIBasicSprite>();
		comp.from = sp != null ? sp.fillAmount : 1f;
		comp.to = fill;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return comp;
	}
}

/// <summary>Rotation tween; no caller sets its values, so it changes nothing.</summary>
public class TweenRotation : UITweener
{
	/// <summary>
	/// An empty body: NGUI's TweenRotation turns localRotation from its from angles to its to
	/// angles.
	/// </summary>
	protected override void OnUpdate(float factor) { }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return comp;
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.width = Mathf.RoundToInt(Lerp(from, to, factor));
	}

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		return comp;
	}
}
