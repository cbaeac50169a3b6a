// Stand-in for NGUI (UIPlayTween, UIPlayAnimation, UIPlaySound, UISpriteAnimation,
// TypewriterEffect): play helpers. Tweens really run; animation, sound and sprite frames are not
// shipped, so those finish at once.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays the tweens on tweenTarget and runs onFinished when all of them have finished.</summary>
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int mActive = 0;

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = go.GetComponents<UITweener>();
		mActive = tweens.Length;
		if (mActive == 0)
		{
			EventDelegate.Execute(onFinished);
			return;
		}
		foreach (UITweener tw in tweens)
		{
			tw.onFinished.Add(new EventDelegate(OnTweenFinished) { oneShot = true });
			tw.Play(forward);
			tw.ResetToBeginning();
		}
	}

	void OnTweenFinished()
	{
		if (--mActive == 0) EventDelegate.Execute(onFinished);
	}
}

/// <summary>Plays an animation; no animation clips run here, so it finishes at once.</summary>
public class UIPlayAnimation : MonoBehaviour
{
	public Animation target;
	public Animator animator;
	public bool resetOnPlay = false;
	public AnimationOrTween.DisableCondition disableWhenFinished;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	public void Play(bool forward)
	{
		Play(forward, false);
	}

	public void Play(bool forward, bool onlyIfDifferent)
	{
		GameObject go = target != null ? target.gameObject : animator != null ? animator.gameObject : null;
		if (go != null && !go.activeSelf) go.SetActive(true);
		EventDelegate.Execute(onFinished);
		if (go != null && forward && disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterForward)
			go.SetActive(false);
	}
}

/// <summary>Plays a sound; there is no audio here, so it only holds its clip and volume.</summary>
public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	public void Play() { }
}

/// <summary>Sprite frame animation; without atlas frames it ends on its first frame.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	bool mActive = true;

	public bool isPlaying
	{
		get { return mActive; }
	}

	public void Reset()
	{
		mActive = true;
	}

	void Update()
	{
		mActive = false;
	}
}

/// <summary>
/// Types out the label on this object at charsPerSecond; when the whole text is out (or Finish is
/// called) it runs onFinished once. The label's text itself is not changed (nothing is drawn).
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mShown = 0f;
	bool mFinished = false;

	public void ResetToBeginning()
	{
		mShown = 0f;
		mFinished = false;
	}

	// Enabling the writer again starts the typing over.
	void OnEnable()
	{
		ResetToBeginning();
	}

	public void Finish()
	{
		if (mFinished) return;
		mFinished = true;
		UILabel label = GetComponent<UILabel>();
		mShown = label != null ? label.text.Length : 0f;
		EventDelegate.Execute(onFinished);
	}

	void Update()
	{
		if (mFinished) return;
		UILabel label = GetComponent<UILabel>();
		mShown += Mathf.Max(1, charsPerSecond) * Time.deltaTime;
		if (label == null || mShown >= label.text.Length) Finish();
	}
}
