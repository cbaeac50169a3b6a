/*
 * Tracks a character's Animator states through named animations registered in advance. Each
 * animation is keyed by the hash of its Base Layer state path and its parameter by the hash of the
 * bare name, so a controller state and parameter must share that name. SetBool and SetTrigger set
 * the parameter and mark the animation Waiting. Update runs each frame, polls layer 0, marks the
 * current and next states Playing with their length and loop, and returns replaced ones to Null.
 * Init must supply the Animator before any other call.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Config;

namespace CardDefense
{
	public class CharacterAnim
	{
		public string		name;
		public int			stateId;
		public int			parameterId;
		public CharacterAnimState state;
		public float		length = 0f;
		public bool			loop = false;
	}

	public class CharacterAnimator : MonoBehaviour
	{
		private Animator animator;
		// use this flag to debug problem
		public bool error = false;
		
		public Dictionary<int, CharacterAnim> anims { get { return mAnims; } }
		/// <summary>
		/// Describes the Character above the Animator when there is one.
		/// </summary>
		public override string ToString()
		{
			Character chr = animator.gameObject.GetComponentInParent<Character>();
			if (chr != null) return chr.ToString();
			return base.ToString();
		}

		private CharacterAnim lastCurrentAnim;
		private CharacterAnim lastNextAnim;
		private CharacterAnim idleAnim;
		private Dictionary<int, CharacterAnim> mAnims = new Dictionary<int, CharacterAnim>();

		public void Init(Animator pAnimator)
		{
			this.animator = pAnimator;
		}

		/// <summary>
		/// Registering the same name again replaces the entry; the returned state id is the key
		/// used by GetAnim(int), SetBool and SetTrigger.
		/// </summary>
		public int AddAnim(string strAnim)
		{
			int iStateId = Animator.StringToHash("Base Layer." + strAnim);
			int iParameterId = Animator.StringToHash(strAnim);
            mAnims[iStateId] = new CharacterAnim()
            {
                name = strAnim,
                stateId = iStateId,
                parameterId = iParameterId,
            };
			return iStateId;
		}

		public CharacterAnim GetAnim(string strAnim)
		{
			int iStateId = Animator.StringToHash("Base Layer." + strAnim);
			CharacterAnim anim = null;
            if (!mAnims.TryGetValue(iStateId, out anim))
            {
                return null;
            }
			return anim;
		}

		public CharacterAnim GetAnim(int iId)
		{
			CharacterAnim anim = null;
            if (!mAnims.TryGetValue(iId, out anim))
            {
                return null;
            }
			return anim;
		}

        public CharacterAnim SetBool(int iAnimId, bool bValue)
        {
            CharacterAnim anim;
            if (mAnims.TryGetValue(iAnimId, out anim))
            {
                this.animator.SetBool(anim.parameterId, bValue);
                // Set when reading the parameter back does not give the value just written.
                error = animator.GetBool(anim.parameterId) != bValue;
                anim.state = CharacterAnimState.Waiting;
            }
            return anim;
        }

		public CharacterAnim SetTrigger(int iAnimId)
		{
			CharacterAnim anim;
			if (mAnims.TryGetValue(iAnimId, out anim))
			{
				this.animator.SetTrigger(anim.parameterId);
				// Set when the parameter does not read back as true right after the trigger.
				error = !animator.GetBool(anim.parameterId);
				anim.state = CharacterAnimState.Waiting;
			}
			return anim;
		}

		public AnimatorStateInfo GetCurrentStateInfo(int iLayer) { return this.animator.GetCurrentAnimatorStateInfo(iLayer); }

		public AnimatorStateInfo GetNextStateInfo(int iLayer) { return this.animator.GetNextAnimatorStateInfo(iLayer); }

		public void Update()
		{
			AnimatorStateInfo currentInfo = this.animator.GetCurrentAnimatorStateInfo(0);
			AnimatorStateInfo nextInfo = this.animator.GetNextAnimatorStateInfo(0);
			// When the current state has no registered animation, the lookup leaves currentAnim
			// null and is retried on each frame.
			if (lastCurrentAnim == null || lastCurrentAnim.stateId != currentInfo.nameHash)
			{
				CharacterAnim currentAnim;
				mAnims.TryGetValue(currentInfo.nameHash, out currentAnim);
				if (lastCurrentAnim != null)
				{
					lastCurrentAnim.state = CharacterAnimState.Null;
				}
				lastCurrentAnim = currentAnim;
				if (currentAnim != null)
				{
					currentAnim.state = CharacterAnimState.Playing;
					currentAnim.length = currentInfo.length;
					currentAnim.loop = currentInfo.loop;
				}
			}
			if (lastNextAnim == null || lastNextAnim.stateId != nextInfo.nameHash)
			{
				CharacterAnim nextAnim;
				mAnims.TryGetValue(nextInfo.nameHash, out nextAnim);
				// When a transition completes, the old next state has just become current above,
				// so it stays Playing instead of being reset.
				if (lastNextAnim != null && lastNextAnim != lastCurrentAnim)
				{
					lastNextAnim.state = CharacterAnimState.Null;
				}
				lastNextAnim = nextAnim;
				if (nextAnim != null)
				{
					nextAnim.state = CharacterAnimState.Playing;
					nextAnim.length = nextInfo.length;
					nextAnim.loop = nextInfo.loop;
				}
			}
		}

		/// <summary>
		/// Needs an animation registered as idle. Outside idle it jumps straight to idle's start.
		/// In idle but blending into a non-looping state, it first advances the Animator by that
		/// state's remaining time, then restarts idle: length 1.2 at normalized time 0.25 leaves
		/// 0.9 seconds.
		/// </summary>
		public void ResetToIdle()
		{
			if (idleAnim == null)
			{
				idleAnim = GetAnim("idle");
			}

			AnimatorStateInfo currentInfo = animator.GetCurrentAnimatorStateInfo(0);
			if (currentInfo.nameHash != idleAnim.stateId)
			{
				animator.Play(idleAnim.stateId, 0, 0f);
				return;
			}

			AnimatorStateInfo nextInfo = animator.GetNextAnimatorStateInfo(0);
			// A nameHash of 0 means no transition is in progress.
			if (nextInfo.nameHash != 0 && !nextInfo.loop)
			{
				float fLeft = nextInfo.length * (1 - nextInfo.normalizedTime);
				animator.Update(fLeft);
				animator.Play(idleAnim.stateId, 0, 0f);
			}
		}

		/// <summary>
		/// Formats one line of padded columns for the current state and, during a transition, for
		/// the next one too. The current state must be registered because its name is read.
		/// </summary>
		public string Log()
		{
			AnimatorStateInfo currentInfo = this.animator.GetCurrentAnimatorStateInfo(0);
			AnimatorStateInfo nextInfo = this.animator.GetNextAnimatorStateInfo(0);
			CharacterAnim currentAnim;
			mAnims.TryGetValue(currentInfo.nameHash, out currentAnim);
			CharacterAnim nextAnim;
			mAnims.TryGetValue(nextInfo.nameHash, out nextAnim);
			StringBuilder sb = new StringBuilder();
			if (nextAnim == null)
			{
				sb.AppendFormat("{0,-10}\tnt {1,-10:0.00}\tlen {2,-10:0.00}\tlp {3,-10}",
					currentAnim.name, currentInfo.normalizedTime, currentInfo.length, currentInfo.loop);
			}
			else
			{
				sb.AppendFormat("{0,-10}\tnt {1,-10:0.00}\tlen {2,-10:0.00}\tlp {3,-10}\t{4,-10}\tnt {5,-10:0.00}\tlen {6,-10:0.00}\tlp {7,-10}",
					currentAnim.name, currentInfo.normalizedTime, currentInfo.length, currentInfo.loop,
					nextAnim.name, nextInfo.normalizedTime, nextInfo.length, nextInfo.loop);
			}
			return sb.ToString();
		}
	}
}
