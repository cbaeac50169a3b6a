/*
 * Chains the fades from PlayTween into mask transitions: fade a mask in, run a callback while it
 * covers the view, then fade it out and report completion. The IGamePanel overloads either adapt a
 * panel to the GameObject path or drive a panel swap. _WaitForNextStep delays a fade-out by
 * WaitFrames end-of-frame yields, in a coroutine started on a tweener or panel. WaitFrames is the
 * only shared state and is read each time a delayed fade-out runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine.Extensions;
 

public class PlayTransform
{

    /// <summary>
    /// Counts WaitForEndOfFrame yields before a delayed fade-out. With 3, the fade starts after
    /// three frames finish rendering; with 0 it starts as soon as the coroutine begins.
    /// </summary>
    public static int WaitFrames = 3;


    /// <summary>
    /// If tweener or call is null nothing happens, so the fade-out and its callback are skipped.
    /// </summary>
    static IEnumerator _WaitForNextStep(UITweener tweener, EventDelegate.Callback call)
    {
        if(tweener!=null && call!=null)
        {
            int idx = 0;
            while (idx < WaitFrames)
            {
                yield return new WaitForEndOfFrame();
                idx++;
            }
            PlayTween.AlphaFadeOut(tweener.gameObject, call);
        }

    }
    /// <summary>
    /// Wraps the callbacks so listeners receive the panel rather than its GameObject.
    /// </summary>
    public static void RunFadeInOut(IGamePanel go, Action<IGamePanel> onMaskFadeInFinished,Action<IGamePanel> onMaskFadeOutFinished= null)
    {
        RunFadeInOut(go.gameObject, (__gameobject) =>
        {
            if (onMaskFadeInFinished != null)
            {
                onMaskFadeInFinished(go);
            }
        }, (__gameobject) =>
        {
            if (onMaskFadeOutFinished != null)
            {
                onMaskFadeOutFinished(go);
            }
        });
    }
    /// <summary>
    /// When onMaskFadeInFinished is given, the fade-out runs WaitFrames after that callback
    /// returns, and only if go has a UITweener. Without that callback the fade-out starts at once.
    /// </summary>
    public static void RunFadeInOut(GameObject go, Action<GameObject> onMaskFadeInFinished, Action<GameObject> onMaskFadeOutFinished = null)
    {
        if (go != null)
        {
            PlayTween.AlphaFadeIn(go, () =>
            {
                if(onMaskFadeInFinished!=null)
                {
                    onMaskFadeInFinished(go);
                    UITweener _t = go.GetComponent<UITweener>();
                    if (_t != null)
                    {
                        _t.StartCoroutine(_WaitForNextStep(_t,()=> {

                            if (onMaskFadeOutFinished != null) onMaskFadeOutFinished(go);
                        }));
                    }
                    
                    return;
                }
                else
                {
                    PlayTween.AlphaFadeOut(go, () =>
                    {
                        if (onMaskFadeOutFinished != null) onMaskFadeOutFinished(go);
                    });
                }
            });
        }
    }


    /// <summary>
    /// Swaps from for to under the mask rest: both are hidden, rest fades in, to is shown and
    /// handle runs while covered. After WaitFrames, rest fades out, then result runs and rest is
    /// hidden.
    /// </summary>
    public static void RunFadeInOut(IGamePanel from,IGamePanel to, IGamePanel rest, Action handle = null,Action result = null)
    {
        if (from == null || to == null)
        {
            return;
        }
        rest.Show();
        from.Hide();
        to.Hide();

        PlayTween.AlphaFadeIn(rest.gameObject, () =>
        {
            to.Show();

            if(handle!=null)
            {
                handle();
            }

            UITweener _t =  rest.gameObject.GetComponent<UITweener>();
            // The coroutine runs on to, which was just shown, and fades the UITweener found on
            // rest. If rest has none, result never runs and rest stays visible.
            to.StartCoroutine(_WaitForNextStep(_t, () =>
            {
                if (result != null) result();
                rest.Hide();
            }));
        });
    }

    /// <summary>
    /// Same swap as the panel version, but rest fades out right after handle, with no frame delay.
    /// </summary>
    public static void RunFadeInOut(GameObject from, GameObject to, GameObject rest, Action handle = null, Action result = null)
    {
        if (from == null || to == null)
        {
            return;
        }
        rest.Show();
        from.Hide();
        to.Hide();

        PlayTween.AlphaFadeIn(rest, () =>
        {
            to.Show();

            if (handle != null)
            {
                handle();
            }

            
            
            PlayTween.AlphaFadeOut(rest, () =>
            {
                if (result != null) result();
                rest.Hide();

            });


        });
    }
}
