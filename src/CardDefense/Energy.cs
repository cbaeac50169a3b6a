/*
 * Runs an energy orb that flies to a target point, hands itself to an EnergyBar, then fades and
 * hides. Init(EnergyBar, School) picks a skill row by school, loads that row's in-process effect
 * as a child, and enters InScene. The state setter resets the timer and runs each state's entry
 * action. UpdateState runs every frame: it advances timed states from stateTimes and moves the orb
 * toward targetNode while InScene. Init must run before the first Update, because EnterScene reads
 * energyBar.
 */
using System;
using CardDefense;
using UnityEngine;

namespace CardDefense
{
    public class Energy : SceneObject
    {
        public enum State
        {
            Null = 0,
            InScene,
            InEnergyBar,
            FadingOut,
            OutScene,
            End,
        }

        /// <summary>
        /// Used only for its length, so the last state is never advanced past.
        /// </summary>
        string[] stateNames = Enum.GetNames(typeof(State));
        /// <summary>
        /// Index is the state number; 0 means no timeout. InScene ends on landing and InEnergyBar
        /// on a pull; FadingOut lasts 1 second, then the orb is hidden.
        /// </summary>
        public float[] stateTimes = new float[] { 0, 0, 0, 1 };

        EnergyBar energyBar;

        public float velocity = 500f;

        SkillTable.Item data;
        public School school { get { return data.elements; } }

        State mState;
        public float time;

        /// <summary>
        /// Local-space landing point; if it is null while InScene, the orb fades out at once.
        /// </summary>
        public Vector3? targetNode;

        UIRect cachedRect;
        TweenAlpha tweenAlpha;

        public void Init(EnergyBar engBar, School pData)
        {
            energyBar = engBar;

            // A school not listed here leaves the orb without data or an effect, and its state
            // stays Null.
            switch (pData)
            {
                case School.Fire: Init(DataTable<SkillTable, SkillTable.Item>.Instance.GetData(119006)); break;
                case School.Dark: Init(DataTable<SkillTable, SkillTable.Item>.Instance.GetData(119007)); break;
                case School.Poison: Init(DataTable<SkillTable, SkillTable.Item>.Instance.GetData(119008)); break;
                case School.Frost: Init(DataTable<SkillTable, SkillTable.Item>.Instance.GetData(119009)); break;
                case School.Light: Init(DataTable<SkillTable, SkillTable.Item>.Instance.GetData(119010)); break;
            }
        }

        void Init(SkillTable.Item pData)
        {
            data = pData;
            // Trims one trailing segment when exactly one more underscore follows the prefix. For
            // "ghostfirepot_fire_a_b" the first and last underscores after the prefix are the same
            // one, so it becomes "ghostfirepot_fire_a". Names "ghostfirepot_fire_a" and
            // "ghostfirepot_fire_a_b_c" are kept as they are.
            if (pData.inprocessSfx.StartsWith("ghostfirepot_fire_", StringComparison.Ordinal))
            {
                var pos1 = pData.inprocessSfx.IndexOf("_", "ghostfirepot_fire_".Length, StringComparison.Ordinal);
                var pos2 = pData.inprocessSfx.LastIndexOf("_", StringComparison.Ordinal);
                if (pos1 == pos2)
                {
                    string newSfx = pData.inprocessSfx.Substring(0, pos2);
                    Debug.LogError(string.Format("{0}: inprocessSfx '{1}' should be '{2}'",
                        pData, pData.inprocessSfx, newSfx));
                    pData.inprocessSfx = newSfx;
                }
            }
            var ps = Singleton<SfxManager>.Instance.Load(pData.inprocessSfx);
            GameObject go = (GameObject)GameObject.Instantiate(ps);
            TransformUtils.SetParent(go, base.transform);

            // Assigning Null runs no entry action. The InScene assignment resets time and calls
            // EnterScene.
            state = State.Null;
            state = State.InScene;
        }

        protected override void Update()
        {
            UpdateState();
            base.Update();
        }

        public State state
        {
            get
            {
                return mState;
            }

            set
            {
                // There is no equality check, so assigning the current state again reruns its
                // entry action and restarts the timer.
                mState = value;
                time = 0;

                switch (mState)
                {
                    case State.InScene: EnterScene(); break;

                    case State.InEnergyBar: MakeActive(); break;
                    case State.FadingOut: BeginFadingOut(); break;
                    case State.OutScene: LeaveScene(); break;
                }
            }
        }

        void UpdateState()
        {
            int n = (int)state;
            // Only Null through FadingOut have entries in stateTimes, so OutScene and End never
            // time out. With the default table only FadingOut is timed: after 1 second it advances
            // to OutScene.
            if (n < stateTimes.Length)
            {
                time += Time.deltaTime;
                float t = stateTimes[n];
                if (t > 0 && time >= t && n != stateNames.Length - 1)
                {
                    state = (State)(n + 1);
                }
            }

            switch (state)
            {
                case State.InScene:
                    if (targetNode == null){
                        state = State.FadingOut;
                        break;
                    }
                    Vector3 v3Target = targetNode.Value;

                    Vector3 v3Dt = (v3Target - transform.localPosition);
                    // Z is ignored, so only the planar distance counts and depth is never moved.
                    v3Dt.z = 0;
                    float fDs = v3Dt.magnitude;
                    float fDt = velocity * Time.deltaTime;

                    // The orb snaps when the gap is smaller than one frame's step, so it never
                    // overshoots. At velocity 500 and a deltaTime of 0.02 the step is 10: a gap of
                    // 6 snaps and lands, while a gap of 30 moves 10 units along the unit
                    // direction.
                    if (fDs < fDt)
                    {
                        transform.localPosition = v3Target;
                        state = State.InEnergyBar;
                    }
                    else
                    {
                        transform.localPosition += (v3Dt * fDt / fDs);
                    }
                    break;
            }
        }

        void EnterScene()
        {
            this.gameObject.SetActive(true);
            if (cachedRect == null)
            {
                cachedRect = this.gameObject.GetComponent<UIRect>();
                if (cachedRect == null)
                { cachedRect = this.GetComponentInChildren<UIRect>(); }
            }
            // Orbs of an enemy team are kept at alpha 0.01; friend orbs are fully opaque.
            cachedRect.alpha = (energyBar.heroTeam.chrType == Character.ChrType.Friend) ? 1f : 0.01f;
        }

        void MakeActive()
        {
            energyBar.MakeActive(this);
        }

        void BeginFadingOut()
        {
            Audio.PlayOneShot(Fight.Instance.acMana);
            // The tween length comes from stateTimes, so the fade ends when the FadingOut timeout
            // moves the orb to OutScene.
            tweenAlpha = TweenAlpha.Begin(this.gameObject, stateTimes[(int)State.FadingOut], 0);
        }

        void LeaveScene()
        {
            // Stops the tween started in BeginFadingOut, hides the orb and clears its target, so
            // reuse needs a new targetNode.
            tweenAlpha.enabled = false;
            this.gameObject.SetActive(false);
            targetNode = null;
        }
    }
}
