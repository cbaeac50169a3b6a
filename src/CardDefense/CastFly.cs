/*
 * Makes the caster itself fly. It becomes untargetable and unlinked from its tile while a Fly
 * component moves it, and OnAfterHit restores targetability, relinks the tile and unsubscribes.
 * Update only processes delayed hits, so CastInstant's timed hit never runs.
 */
using UnityEngine;

namespace CardDefense
{
	public class CastFly : CastInstant
	{
		private Fly mFly;

		public override void Init(Skill pSkill, Targets pTargets)
		{
			base.Init(pSkill, pTargets);

            skill.owner.untargetable = Character.Untargetable.Flying;
			skill.owner.linkedTile = null;
			mFly = skill.owner.gameObject.AddMissingComponent<Fly>();
            mFly.Init(this);
            mFly.afterHit += OnAfterHit;

            FightInput.Instance.FadeSelection(skill.owner, false);
		}

		public override void Update()
		{
			UpdateDelayedHits();
		}

		private void OnAfterHit(Fly pFly, Character pChr)
		{
			if (skill.owner == null) return;
			skill.owner.untargetable = Character.Untargetable.Null;
			skill.owner.UpdateLinkedTile();
			pFly.afterHit -= OnAfterHit;
			this.mFly = null;
		}
	}
}
