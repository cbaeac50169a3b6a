/*
 * Plays a full-screen handheld movie named by movieName and then reports completion. Play
 * activates the object and starts the doPlay coroutine unless one is flagged as running. doPlay
 * starts playback, waits for the end of a frame, then goes through EventOnFinish, which hides the
 * object and invokes onFinish. A click on the object takes the same EventOnFinish path.
 */
using UnityEngine;
using System.Collections;
using System;

namespace CardDefense
{
	public class Movie : MonoBehaviour {
		private delegate void Action();
		private bool _isPlaying = false;
		
		public string movieName;
		/// <summary>
		/// Invoked after the object is deactivated, once per EventOnFinish call; it may be left
		/// null.
		/// </summary>
		public EventDelegate.Callback onFinish;
		
		// Use this for initialization
		void Start () {
			Debug.Log (string.Format ("{0}::Start - android or iphone", this.ToString()));
		}
		
		void OnClick()
		{
			Debug.Log (string.Format ("{0}::OnClick - current active self '{1}'", this.ToString(), gameObject.activeSelf));
			EventOnFinish();
		}
		
		private void EventOnFinish()
		{
			Debug.Log (string.Format ("{0}::EventOnFinish - current active self '{1}'", this.ToString(), gameObject.activeSelf));
			
			NGUITools.SetActive (this.gameObject, false);
			if (onFinish != null)
				onFinish();
		
			Debug.Log (string.Format ("{0}::EventOnFinish - play android or iphone", this.ToString()));
		}

        void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log(string.Format("{0}::OnApplicationPause - pause '{1}' and playing '{2}'", this.ToString(), pauseStatus, isPlaying));
        }

		/// <summary>
		/// Runs pAction after fDelayed seconds on this component's coroutine; a null action is
		/// skipped.
		/// </summary>
		private void StartActionDelayed(float fDelayed, Action pAction)
		{
			StartCoroutine(DoActionDelayed(fDelayed, pAction));
		}
		
		private IEnumerator DoActionDelayed(float fDelayed, Action pAction)
		{
			yield return new WaitForSeconds(fDelayed);
			if (pAction != null)
				pAction();
		}
		
        private IEnumerator doPlay()
		{
			Debug.Log (string.Format ("{0}::doPlay - start ", ((UnityEngine.Object)this).ToString()));
			
			Handheld.PlayFullScreenMovie (movieName, Color.black, FullScreenMovieControlMode.CancelOnInput);	//android or iphone
			// _isPlaying is true only between starting playback and the end-of-frame wait, so a
			// Play call in that window logs a warning instead of starting a second coroutine.
			_isPlaying = true;

			yield return new WaitForEndOfFrame();
			
			EventOnFinish();
			_isPlaying = false;
			
			Debug.Log (string.Format ("{0}::doPlay - end ", ((UnityEngine.Object)this).ToString()));
		}
		
		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		public void Play()
		{
			Debug.Log (string.Format ("{0}::Play ", this.ToString()));
			
			// Activated before StartCoroutine, since Unity cannot start a coroutine on an inactive
			// GameObject.
			NGUITools.SetActive(this.gameObject, true);
			
			if (isPlaying == false)
			{
				StartCoroutine(doPlay());
			}
			else
			{
				Debug.LogWarning(string.Format ("{0}::Play - still playing.", this.ToString()));
			}
		}
	}
}
