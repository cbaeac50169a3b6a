using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// Plays an Animation on real time, so it runs while Time.timeScale is slowed or stopped (the
    /// skill animation of Fight slows the fight down meanwhile).
    /// </summary>
    public class RealtimeAnimation : MonoBehaviour
    {
        private Animation mAnimation;
        private float mLastTime;
        private float mElapsed;

        /// <summary>
        /// Plays every state of animation once from its start.
        /// </summary>
        public void PlayOnce(Animation animation)
        {
            mAnimation = animation;
            mElapsed = 0f;
            mLastTime = Time.realtimeSinceStartup;
            Sample();
        }

        public void Stop()
        {
            mAnimation = null;
        }

        private void Update()
        {
            if (mAnimation == null)
            {
                return;
            }
            float now = Time.realtimeSinceStartup;
            mElapsed += now - mLastTime;
            mLastTime = now;
            if (!Sample())
            {
                mAnimation = null;
            }
        }

        /// <summary>
        /// Puts every state at the elapsed real time; false once all of them have ended.
        /// </summary>
        private bool Sample()
        {
            bool playing = false;
            foreach (AnimationState state in mAnimation)
            {
                state.time = Mathf.Min(mElapsed, state.length);
                if (mElapsed < state.length)
                {
                    playing = true;
                }
            }
            mAnimation.Sample();
            return playing;
        }
    }
}
