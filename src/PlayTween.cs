/*
 * Static helpers that start UITweener-based tweens on a GameObject: alpha fades, moves, width,
 * fill and scale. Each returns the tween, or null when the object is null. Each sets the tween's
 * from value explicitly, so a repeated call replays from a known state. An optional callback is
 * attached as a one-shot finish event. PlayTransform builds its mask fades on AlphaFadeIn and
 * AlphaFadeOut.
 */
using UnityEngine;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// 遊戲動畫功能class。
/// </summary>
public class PlayTween
{
    /// <summary>
    /// Durations in seconds: fades out take 0.2 and fades in 0.6, and ResetFadeOut restores the 0.2
    /// value.
    /// </summary>
    public const float DefaultFadeOutDuration = 0.2f;
    public const float DefaultFadeInDuration = 0.6f;

    public static TweenAlpha AlphaFadeIn(GameObject panel, EventDelegate.Callback CallbackWhenfinished = null)
    {
		return AlphaFadeIn(panel, DefaultFadeInDuration, CallbackWhenfinished);
    }

    public static TweenAlpha AlphaFadeIn(GameObject panel, float duration, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }
        // An inactive object would not update its tween, so it is shown first.
        if (panel.activeSelf == false) { panel.Show(); }
        TweenAlpha tempTween;

        tempTween = TweenAlpha.Begin(panel, duration, 1f);
        // from is forced to 0 so a panel that is already partly visible still starts from fully
        // transparent.
        tempTween.from = 0f;

		if (CallbackWhenfinished != null)
		{
			EventDelegate _event = new EventDelegate(CallbackWhenfinished);
			// oneShot drops the delegate after it fires, so a later replay of the same tween does
			// not call this callback again.
			_event.oneShot = true;

			tempTween.SetOnFinished(_event);
		}

        return tempTween;
    }

    /// <summary>
    /// Only rewrites an existing TweenAlpha into a 1-to-0 fade over DefaultFadeOutDuration. It does
    /// not play the tween and adds nothing when no TweenAlpha is present.
    /// </summary>
    public static void ResetFadeOut(GameObject go)
    {
        if(go != null)
        {
            TweenAlpha t = go.GetComponent<TweenAlpha>();
            if(t != null)
            {
                t.duration = DefaultFadeOutDuration;
                t.from = 1f;
                t.to = 0f;
            }
        }
    }

	public static TweenAlpha AlphaFadeOut(GameObject panel, EventDelegate.Callback CallbackWhenfinished = null)
	{
		return AlphaFadeOut(panel, DefaultFadeOutDuration, CallbackWhenfinished);
	}

    public static TweenAlpha AlphaFadeOut(GameObject panel, float duration, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }
        // Because from is forced to 1 below, a hidden panel becomes visible at full alpha and then
        // fades to 0.
        if (panel.activeSelf == false) { panel.Show(); }
        TweenAlpha tempTween;

        tempTween = TweenAlpha.Begin(panel, duration, 0f);
        tempTween.from = 1f;

        if (CallbackWhenfinished != null)
        {
            EventDelegate _event = new EventDelegate(CallbackWhenfinished);
            _event.oneShot = true;

            tempTween.SetOnFinished(_event);
        }

        return tempTween;
    }

	/// <summary>
	/// 移動動畫效果。
	/// </summary>
	/// <param name="panel">動畫製作的物件。</param>
	/// <param name="duration">影響補間的時間。</param>
	/// <param name="posX">Vector3上的X軸。</param>
	/// <param name="posY">Vector3上的Y軸。</param>
	/// <param name="CallbackWhenfinished">補間結束後呼叫。</param>
	public static TweenPosition MoveingEffect(GameObject panel, float duration = 0.2f, float posX = 0, float posY = 0, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }
        TweenPosition tempTween;
		// The target is an offset from the current local position, and the two-argument Vector3
		// sets z to 0. For example, localPosition (10, 20, 5) with posX 5 and posY 0 moves to (15,
		// 20, 0).
		tempTween = TweenPosition.Begin(panel, duration, new Vector3(panel.transform.localPosition.x + posX, panel.transform.localPosition.y + posY));
		tempTween.from = panel.transform.localPosition;

		if (CallbackWhenfinished != null)
        {
            EventDelegate _event = new EventDelegate(CallbackWhenfinished);
            _event.oneShot = true;

            tempTween.SetOnFinished(_event);
        }

        return tempTween;
    }

    /// <summary>
    /// Takes an absolute target rather than an offset; a null vec moves the panel to the local
    /// origin from wherever it is now.
    /// </summary>
    public static TweenPosition MoveingEffect(GameObject panel, float duration = 0.2f,Vector3? vec = null, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }

		if (!vec.HasValue) {
			vec = new Vector3 (0f,0f,0f);
		}

        TweenPosition tempTween;
        tempTween = TweenPosition.Begin(panel, duration, new Vector3(vec.Value.x, vec.Value.y, vec.Value.z));
        tempTween.from = panel.transform.localPosition;

        if (CallbackWhenfinished != null)
        {
            EventDelegate _event = new EventDelegate(CallbackWhenfinished);
            _event.oneShot = true;

            tempTween.SetOnFinished(_event);
        }

        return tempTween;
    }


    /// <summary>
    /// 寬度動畫效果。
    /// </summary>
    /// <param name="panel">動畫製作的物件。</param>
    /// <param name="duration">影響補間的時間。</param>
    /// <param name="y1">開始位置。</param>
    /// <param name="y2">結束位置。</param>
    /// <param name="CallbackWhenfinished">補間結束後呼叫。</param>
    public static TweenWidth WidthAnim(GameObject panel, float duration = 0.2f, int y1 = 0, int y2 = 10, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }

        // Reuses the TweenWidth already on the panel or adds one. ResetToBeginning and PlayForward
        // below then restart it from y1 on every call.
        TweenWidth tWidth = panel.GetComponent<TweenWidth>();
        if (tWidth == null) { tWidth = panel.AddComponent<TweenWidth>(); }
        tWidth.duration = duration;
        tWidth.from = y1;
        tWidth.to = y2;

        if (CallbackWhenfinished != null)
        {
            EventDelegate _event = new EventDelegate(CallbackWhenfinished);
            _event.oneShot = true;

            tWidth.SetOnFinished(_event);
        }

        // With the defaults, the width animates from 0 to 10 over 0.2 seconds.
        tWidth.ResetToBeginning();
        tWidth.PlayForward();
        return tWidth;
    }

    /// <summary>
    /// 血條跳動效果。
    /// </summary>
    /// <param name="panel">動畫製作的物件。</param>
    /// <param name="duration">影響補間的時間。</param>
    /// <param name="start">開始位置。</param>
    /// <param name="end">結束位置。</param>
    /// <param name="CallbackWhenfinished">補間結束後呼叫。</param>
    public static TweenFill BarAnim(GameObject panel, float duration = 0.2f, float start = 0, float end = 1, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }
        // Fill runs from start to end regardless of the current fill. With the defaults a bar goes
        // from 0 to 1 over 0.2 seconds; start 0.8 with end 0.5 animates it down.
        TweenFill tFill = TweenFill.Begin(panel, duration, end);
        tFill.from = start;

        if (CallbackWhenfinished != null)
        {
            EventDelegate _event = new EventDelegate(CallbackWhenfinished);
            _event.oneShot = true;

            tFill.SetOnFinished(_event);
        }

        return tFill;
    }

    /// <summary>
    /// 縮放效果。
    /// </summary>
    /// <param name="panel">動畫製作的物件。</param>
    /// <param name="duration">影響補間的時間。</param>
    /// <param name="end">結束大小。</param>
    /// <param name="CallbackWhenfinished">補間結束後呼叫。</param>
    public static TweenScale Scale(GameObject panel, float duration = 0.2f,Vector3? end = null, EventDelegate.Callback CallbackWhenfinished = null)
    {
        if (panel == null) { return null; }

        // A null end means returning to unit scale, animated from the current localScale.
        if (!end.HasValue) {
			end = new Vector3 (1,1,1);
		}

		// The target scale is end on all three axes.
		TweenScale tScale = TweenScale.Begin(panel, duration, new Vector3(end.Value.x,end.Value.y,end.Value.z));
        tScale.from = panel.transform.localScale;

        if (CallbackWhenfinished != null)
        {
            EventDelegate _event = new EventDelegate(CallbackWhenfinished);
            _event.oneShot = true;

            tScale.SetOnFinished(_event);
        }

        return tScale;
    }

}
