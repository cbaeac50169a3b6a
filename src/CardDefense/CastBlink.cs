/*
 * Teleports the caster next to the target position on its own side, and only logs when the targets
 * carry no position.
 */
using UnityEngine;

namespace CardDefense
{
	public class CastBlink : CastInstant
	{
		public override void Init(Skill pSkill, Targets pTargets)
		{
			base.Init(pSkill, pTargets);

			if (pTargets.position == null)
			{
				Debug.LogException(new System.Exception(string.Format("{0}: CastBlink {1} has no position", pSkill.owner, pSkill)));
				return;
			}

			float fOwnerX = skill.owner.transform.localPosition.x;
			Vector3 vDir = pTargets.position.Value;
			float fTargetX = vDir.x;
			// Owner at x 0, target at 300, tile width 100: the owner lands at 200.
			float fFixX = fOwnerX < fTargetX ? -Fight.tileWidth : Fight.tileWidth;
			vDir.x += fFixX;
			skill.owner.transform.localPosition = vDir;
		}
	}
}
