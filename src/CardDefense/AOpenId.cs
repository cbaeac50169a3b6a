/*
 * Base class for a clickable login component. A click on its collider calls Play, which starts
 * FrontWork only when no instance anywhere is running, because HasPlaying is static. FrontWork
 * resets the state, shows a mask and runs the subclass's Work coroutine. It then polls each frame
 * until the subclass sets RealIsDone or Error, and finally hides the mask and clears both playing
 * flags. A subclass must set one of the two, possibly from a later callback; otherwise HasPlaying
 * stays true and every later Play only logs a warning.
 */
using UnityEngine;
using Welbetia;

using System;
using System.Collections;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;

namespace CardDefense
{
	[RequireComponent(typeof(UIEventTrigger))]
	[RequireComponent(typeof(BoxCollider))]
	public abstract class AOpenId :WaitMonoHandler
	{
        /// <summary>
        /// Read only by the warning in Play, to name the object whose login is in progress.
        /// </summary>
        static GameObject LastPlayObj;

		[SerializeField]GameObject MaskObj;
		/// <summary>
		/// One lazily built mask shared by every instance that has no MaskObj assigned in the
		/// inspector.
		/// </summary>
		static GameObject _DefaultMaskObj;
		
		protected abstract IEnumerator Work();
		public abstract string UserId{get;}
		public abstract string AppId{get;}
		public abstract OpenIdType Type{get;}

        protected bool RealIsDone;

        public static bool HasPlaying { get; protected set; }

		public override bool IsDone{get{return this.RealIsDone;}}
		public override bool IsError{get{return !String.IsNullOrEmpty(this.Error);}}
		public string Error { get; protected set;}
        public bool IsPlaying { get; protected set; }


        protected static GameObject GetDefaultMaskObj()
		{
			// Unity's == null is also true once the object was destroyed, so a destroyed mask gets
			// rebuilt here.
			if(AOpenId._DefaultMaskObj == null)
			{
				AOpenId._DefaultMaskObj = new GameObject("mask");
				Vector3 Size = NGUIUtil.GetPrettyScreenVector3();
				
				AOpenId._DefaultMaskObj.AddMissingComponent<BoxCollider>();
				UIWidget Wid = AOpenId._DefaultMaskObj.AddMissingComponent<UIWidget>();
				
				Wid.depth = 100;
				Wid.width = (int)Size.x;
				Wid.height = (int)Size.y;
				Wid.ResizeCollider();
			}
		
			return AOpenId._DefaultMaskObj;
		}

        public override string ToString()
        {
            return String.Format("[{0}: UserId={1}, AppId={2}, Type={3}]",base.ToString(), UserId, AppId, Type);
        }
		
		/// <summary>
		/// Play this instance.
		/// </summary>
		public void Play()
		{
            if (!HasPlaying)
                base.StartCoroutine(FrontWork());
            else Debug.LogWarning(String.Format("{0}::Play -  {1} is playing now.", this, LastPlayObj));
		}

        IEnumerator FrontWork()
        {
            this.IsPlaying = true;
            AOpenId.HasPlaying = true;
            this.RealIsDone = false;
            LastPlayObj = this.gameObject;
            // Cleared so that a failure from an earlier run does not end the wait below at once.
            this.Error = null;

            if (this.MaskObj == null)
            {
                this.MaskObj = AOpenId.GetDefaultMaskObj();
                // The shared mask is moved under the parent of whichever instance plays, so it
                // sits in that instance's UI hierarchy.
                this.MaskObj.transform.parent = this.transform.parent;
            }
            NGUITools.SetActive(this.MaskObj, true);

            yield return base.StartCoroutine(this.Work());

            // Work has already finished here; this loop covers results that arrive later through
            // callbacks.
            while (!this.RealIsDone && !this.IsError)
                yield return new WaitForEndOfFrame();

            AOpenId.HasPlaying = false;
            this.IsPlaying = false;

            if (this.MaskObj != null)
                NGUITools.SetActive(this.MaskObj, false);
        }
        void OnClick()
        {
            if (this.enabled)
                this.Play();
        }
		protected virtual void Awake()
		{
            // RequireComponent guarantees the trigger exists; a subclass overriding Awake has to
            // call this base version or clicks do nothing.
            this.GetComponent<UIEventTrigger>().Add(EventTriggerBehavior.Click, this.OnClick);
		}
	}
}
