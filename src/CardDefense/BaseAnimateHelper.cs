/*
 * Plays a one-shot UI animation on an NGUI object that carries its own panel, collider, sound
 * player and event trigger, and tracks when it has finished. Play either starts the child
 * UIPlayAnimation or UIPlayTween at once or, before the first Update has run, defers the start to
 * the next Update. Finish callbacks are registered on whichever of the two players exists and also
 * kept in a list, so an optional timer can run them itself. Trigger handlers added through
 * AddEventNextAfterFinish only act once the finish state has been reached.
 */
namespace CardDefense
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Renmeto;
    using Renmeto.UnityEngine;
    using Renmeto.UnityEngine.NGUI.Extensions;
    using UnityEngine;

    [RequireComponent(typeof(UIPlaySound))]
    [RequireComponent(typeof(UIPanel))]
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(UIEventTrigger))]
    public class BaseAnimateHelper : MonoBehaviour, IInitObject
    {
        /// <summary>
        /// Stays false until the first Update runs; while it is false, Play only sets PlayOnce
        /// instead of starting the animation.
        /// </summary>
        private bool _IsDone;

        // 動畫抓不到結束時間所以要給固定時間延遲
        public float WaitTimeToFinish;

        /// <summary>
        /// When true, the coroutine started by RealPlay runs every callback in onFinishList after
        /// WaitTimeToFinish seconds, whether or not the animation has raised its own finish event.
        /// </summary>
        public bool UseWaitTimeToFinish;

        /// <summary>
        /// Holds copies of the delegates handed to the animation or tween, so that
        /// WaitTimeThenFinish can run them; Awake seeds it with EventFinish.
        /// </summary>
        private List<EventDelegate> onFinishList;

		/// <summary>
		/// Set by EventFinish and reset by Play; it gates the handlers added through
		/// AddEventNextAfterFinish.
		/// </summary>
		private bool isFinished;

        /// <summary>
        /// Pending-start flag that the next Update consumes by calling RealPlay and clearing it.
        /// </summary>
        protected bool PlayOnce;

        public UIPlaySound GetPlaySound()
        {
            return GetComponent<UIPlaySound>();
        }

        public BoxCollider GetBoxCollider()
        {
            return GetComponent<BoxCollider>();
        }

        public UIPanel GetPanel()
        {
            return GetComponent<UIPanel>();
        }

        public UIEventTrigger GetEventTrigger()
        {
            return GetComponent<UIEventTrigger>();
        }

        public bool IsDone
        {
            get { return _IsDone; }
        }

        public bool IsPlaying { get; protected set; }

        /// <summary>
        /// Maps to the depth of the required UIPanel, which sets its draw order among other panels.
        /// </summary>
        public virtual int Depth
        {
            get
            {
                return GetPanel().depth;
            }
            set
            {
                GetPanel().depth = value;
            }
        }

        /// <summary>
        /// Does nothing while the component is disabled. When called from Awake, _IsDone is still
        /// false, so the first start is deferred to the first Update.
        /// </summary>
        public void Play()
        {
            if (enabled)
            {
                this.IsPlaying = true;
                this.isFinished = false;
                NGUITools.SetActive(gameObject, true);
                if (_IsDone) { RealPlay(); }
                else { PlayOnce = true; }
            }
        }

        protected void AppendToRoot(GameObject go)
        {
            NGUIUtil.AppendToRoot(go);
        }

        /// <summary>
        /// 動畫結束行為
        /// </summary>
        public virtual void AddEventFinish(EventDelegate.Callback e)
        {
            // The delegate goes to a child UIPlayAnimation if one exists, and otherwise to a child
            // UIPlayTween. With neither, the callback is not registered and not recorded in
            // onFinishList, so the timer does not run it either.
            var animation = GetPlayAnim();
            if (onFinishList == null)
            {
                onFinishList = new List<EventDelegate>();
            }
            EventDelegate finish = new EventDelegate(e);
            if (animation != null)
            {
                animation.AddEventFinish(finish);
                if (onFinishList != null)
                {
                    onFinishList.Add(finish);
                }
            }
            else
            {
                var playTween = GetPlayTween();
                if (playTween != null)
                {
                    playTween.AddEventFinish(finish);
                    if (onFinishList != null)
                    {
                        onFinishList.Add(finish);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the finish callbacks but puts EventFinish back on the player and in
        /// onFinishList, so IsPlaying and isFinished keep updating after a clear.
        /// </summary>
        public virtual void ClearEventFinish()
        {
            var animation = GetPlayAnim();
            if (animation != null)
            {
                animation.ClearEventFinish();
                animation.AddEventFinish(this.EventFinish);
            }
            else
            {
                var playTween = GetPlayTween();
                if (playTween != null)
                {
                    playTween.ClearEventFinish();
                    playTween.AddEventFinish(this.EventFinish);
                }
            }
            if (onFinishList != null)
            {
                onFinishList.Clear();
                onFinishList.Add(new EventDelegate(this.EventFinish));
            }
        }

        public void AddOnClickAfterFinish(EventDelegate.Callback e)
        {
            this.AddEventNextAfterFinish(EventTriggerBehavior.Click, e);
        }

        /// <summary>
        /// The wrapper checks isFinished when the trigger fires, so an event such as a click during
        /// playback is dropped, not queued. A null callback registers nothing.
        /// </summary>
        public virtual void AddEventNextAfterFinish(EventTriggerBehavior behavior, EventDelegate.Callback e)
        {
            var eventTrigger = GetEventTrigger();
            if (eventTrigger != null && e != null)
            {
                eventTrigger.Add(behavior, new EventDelegate(()=>
                {
                    if (isFinished)
                    {
                        e();
                    }
                }));
            }
        }

        /// <summary>
        /// RemoveAll also drops the click handler that Awake registers for EventPlayTweenSolution.
        /// </summary>
        public virtual void ClearEventFinishAfterNext()
        {
            var eventTrigger = GetEventTrigger();
            if (eventTrigger != null)
            {
                eventTrigger.RemoveAll();
            }
        }

        public virtual void Clear()
        {
            this.ClearEventFinish();
            this.ClearEventFinishAfterNext();
        }

        protected virtual void EventFinish()
        {
            IsPlaying = false;
			isFinished = true;
        }

        /// <summary>
        /// Click handler that forces looping tweens to end. It acts only if the UIPlayTween has
        /// finish callbacks and no enabled child UITweener has style Once. In that case each
        /// enabled tweener is disabled and its onFinished runs by hand. For example, two enabled
        /// PingPong tweeners are both stopped and both finish lists run, but one enabled Once
        /// tweener among them makes the method do nothing.
        /// </summary>
        private void EventPlayTweenSolution()
        {
            var playTween = GetPlayTween();
            if (playTween != null && playTween.onFinished.Count > 0)
            {
                var anims = GetComponentsInChildren<UITweener>();
                if (anims.Length > 0)
                {
                    BetterList<UITweener> togAnims = null;
                    bool hasOnce = false;
                    for (int i = 0; i < anims.Length; i++)
                    {
						var comp = anims[i];
                        if (comp.enabled)
                        {
                            if (comp.style == UITweener.Style.Once)
                            {
                                hasOnce = true;
                                break;
                            }
                            if (togAnims == null)
                            {
                                togAnims = new BetterList<UITweener>();
                            }
                            if (togAnims.Contains(comp))
                            {
                                ;
                            }
                            else
                            {
                                togAnims.Add(comp);
                            }
                        }
                    }
                    if (!hasOnce && togAnims != null)
                    {
                        for (int i = 0; i < togAnims.size; i++)
                        {
                            var comp = togAnims[i];
                            comp.enabled = false;
                            EventDelegate.Execute(comp.onFinished);
                        }
                    }
                }
            }
        }

        protected virtual UIPlayAnimation GetPlayAnim()
        {
            return GetComponentInChildren<UIPlayAnimation>();
        }

        protected virtual UIPlayTween GetPlayTween()
        {
            return GetComponentInChildren<UIPlayTween>();
        }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        /// <summary>
        /// The finish list is seeded with EventFinish before anything can play. The click handler
        /// is added only when a UIPlayTween exists, and Play runs last, after the object is
        /// attached to the UI root.
        /// </summary>
        protected virtual void Awake()
        {
            NGUIUtil.MakePrettyColliderSize(gameObject);
            AddEventFinish(EventFinish);

            var eventTrigger = GetEventTrigger();
            if (eventTrigger != null)
            {
                var playTween = GetPlayTween();
                if (playTween != null)
                {
                    eventTrigger.Add(EventTriggerBehavior.Click, EventPlayTweenSolution);
                }
            }

            AppendToRoot(gameObject);
            Play();
        }

        /// <summary>
        /// _IsDone is set after the PlayOnce check, so a Play deferred during Awake starts on the
        /// first frame and later Play calls start at once.
        /// </summary>
        protected virtual void Update()
        {
            if (PlayOnce)
            {
                RealPlay();
                PlayOnce = false;
            }
            _IsDone = true;
        }

        /// <summary>
        /// An animation starts only when it has an animator or a target, and a tween only when it
        /// has a tweenTarget. The sound and the wait coroutine start in every case.
        /// </summary>
        protected virtual void RealPlay()
        {
            var animation = GetPlayAnim();
            if (animation != null)
            {
                if (animation.animator != null
                    || animation.target != null)
                {
                    animation.Play();
                }
            }
            else
            {
                var playTween = GetPlayTween();
                if (playTween != null
                    && playTween.tweenTarget != null)
                {
                    playTween.Play(true);
                }
            }
            var playSound = GetPlaySound();
            if (playSound != null)
            {
                playSound.Play();
            }
            StartCoroutine(WaitTimeThenFinish());
        }

        /// <summary>
        /// Ends at once when UseWaitTimeToFinish is false; otherwise it waits the fixed delay and
        /// runs onFinishList, which includes EventFinish.
        /// </summary>
        IEnumerator WaitTimeThenFinish()
        {
            if(UseWaitTimeToFinish)
            {
                yield return new WaitForSeconds(WaitTimeToFinish);
                EventDelegate.Execute(onFinishList);
            }
        }
    }
}
