/*
 * Base for skill casts: it keeps the casting skill, deals hits to characters and tiles either at
 * once or after a delay, and spawns the skill's end effect. Hit builds a HitInfo and makes one
 * shared end effect for the hit where it can. It then either calls HitBySkill and HitTile directly
 * or queues them to fall due at Time.time plus VariableTable.beforeHitTime. Subclasses must keep
 * calling UpdateDelayedHits from their Update, which fires queued hits once they are due and then
 * drops them. End only clears the flags and leaves queued hits in place.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	public abstract class CastBehaviour
	{
		public bool enabled;
		public Skill skill;
		public bool stateLocked;
		/// <summary>
		/// When true, Hit queues each hit instead of applying it, so it lands
		/// VariableTable.beforeHitTime seconds later.
		/// </summary>
		public bool delayedHit = false;

        /// <summary>
        /// Queues are ordered by due time; the comparer never reports equality, so two hits due at
        /// the same moment are both kept. The first queue holds character hits and the second holds
        /// tile hits.
        /// </summary>
        private SortedList<float, DelayedHit1> delayedHits1 = new SortedList<float, DelayedHit1>(new DuplicateKeyComparer<float>());
        private SortedList<float, DelayedHit2> delayedHits2 = new SortedList<float, DelayedHit2>(new DuplicateKeyComparer<float>());

		public virtual void Init(Skill pSkill, Targets pTargets)
		{
			skill = pSkill;
		}

		public virtual void End()
		{
			stateLocked = false;
			enabled = false;
		}

		public virtual void Update()
		{
			UpdateDelayedHits();
		}

		/// <summary>
		/// Entries are sorted by due time, so the walk stops at the first one still in the future:
		/// with keys 1.0, 1.5 and 2.0 at Time.time 1.6, two hits fire. Fired entries are removed
		/// from the front only after the walk, because removing them during enumeration would
		/// invalidate the enumerator.
		/// </summary>
		public void UpdateDelayedHits()
		{
            if (delayedHits1.Count > 0)
            {
                IEnumerator<KeyValuePair<float, DelayedHit1>> e = delayedHits1.GetEnumerator();
                int iNumOfTrueTimes = 0;
                while (e.MoveNext())
                {
                    if (e.Current.Key > Time.time)
                    {
                        break;
                    }
                    // Due entries are counted even when their target or the owner is gone, so they
                    // are dropped without a hit.
                    iNumOfTrueTimes++;
                    DelayedHit1 dh = e.Current.Value;
                    if (dh.target != null)
                    {
                        dh.target.HitBySkill(skill, dh.info);
                    }
                }
                for (int i = 0; i < iNumOfTrueTimes; i++)
                {
                    delayedHits1.RemoveAt(0);
                }
            }
            if (delayedHits2.Count > 0)
            {
                IEnumerator<KeyValuePair<float, DelayedHit2>> e = delayedHits2.GetEnumerator();
                int iNumOfTrueTimes = 0;
                while (e.MoveNext())
                {
                    if (e.Current.Key > Time.time)
                    {
                        break;
                    }
                    iNumOfTrueTimes++;
                    if (skill.owner != null)
                    {
                        DelayedHit2 dh = e.Current.Value;
                        skill.owner.HitTile(skill, dh.floorPosition);
                    }
                }
                for (int i = 0; i < iNumOfTrueTimes; i++)
                {
                    delayedHits2.RemoveAt(0);
                }
            }
		}

        private class DelayedHit1
        {
            public Character target;
            public Character.HitInfo info;
        }

        private class DelayedHit2
        {
            public Vector3 floorPosition;
        }

        public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
        {
            public int Compare(TKey x, TKey y)
            {
                int result = x.CompareTo(y);
                // Treating equal keys as greater places a new entry after those already due at the
                // same time.
                return (result == 0) ? 1 : result;
            }
        } 

		public void Hit(Character pTarget, float fScreenY)
		{
			Character.HitInfo info = new Character.HitInfo();
			info.skill = skill;
			info.screenY = fScreenY;

			// If a shared end effect was made here, the per-target effect below is skipped.
			if (CreateEndSfx2(pTarget) != null)
			{
				info.endSfxCreated = true;
			}

			if (!delayedHit)
			{
				pTarget.HitBySkill(skill, info);
			}
			else
			{
				delayedHits1.Add(Time.time + VariableTable.beforeHitTime, new DelayedHit1()
				{
					target = pTarget,
					info = info,
				});
			}

			if (!info.endSfxCreated)
			{
				CreateEndSfx(pTarget, info);
			}
		}

		protected void Hit(Targets pTargets, float? fScreenY)
		{
			// Dying targets are removed first, so they neither get the hit nor anchor the end
			// effect.
			pTargets.RemoveDyingTargets();
			Character.HitInfo info = new Character.HitInfo();
			info.skill = skill;
			info.screenY = fScreenY;

			if (CreateEndSfx(pTargets) != null)
			{
				info.endSfxCreated = true;
			}

			int cnt = pTargets.Count;
			for (int i = 0; i < cnt; ++i)
			{
				Character target = pTargets[i];
				if (!delayedHit)
				{
					target.HitBySkill(skill, info);
				}
				else
				{
					delayedHits1.Add(Time.time + VariableTable.beforeHitTime, new DelayedHit1()
					{
						target = target,
						info = info,
					});
				}

				if (!info.endSfxCreated)
				{
					CreateEndSfx(target, info);
				}
			}

			// Tile-targeted skills with a floor position and positive affect also hit the tile, in
			// addition to the characters above.
			if (skill.owner != null && skill.data.targetType == TargetType.Tile && pTargets.floorPosition != null &&
				skill.affect > 0.0f)
			{
				if (!delayedHit)
				{
					skill.owner.HitTile(skill, pTargets.floorPosition.Value);
				}
				else
				{
					delayedHits2.Add(Time.time + VariableTable.beforeHitTime, new DelayedHit2()
					{
						floorPosition = pTargets.floorPosition.Value,
					});
				}
			}
		}

		private GameObject CreateEndSfx(Character pTarget, Character.HitInfo pInfo)
		{
			return SfxManager.Instance.CreateSfx(pTarget, skill.data.endSfx, SfxOption.AddComp, pInfo);
		}

		private GameObject CreateEndSfx(Targets pTargets)
		{
			return CreateEndSfx2(pTargets.Count > 0 ? pTargets[0] : null, pTargets.floorPosition);
		}

		/// <summary>
		/// Returns null when the skill has no end effect or neither case applies. With a floor
		/// position the effect sits half a tile height below it; otherwise it is attached to the
		/// target only when its table entry's dummy field is 3.
		/// </summary>
		private GameObject CreateEndSfx2(Character pTarget, Vector3? vFloorPos = null)
		{
			if (skill.data.endSfx.IsBlank()) return null;
			GameObject objSfx = null;
			if (vFloorPos != null)
			{
				objSfx = SfxManager.Instance.CreateSfx(pTarget, skill.data.endSfx, SfxOption.AddComp,
					vFloorPos.Value - new Vector3(0, Fight.tileHeight / 2));
			}
			else if (pTarget != null)
			{
				SfxTable.Item sfxData = DataTable<SfxTable, SfxTable.Item>.Instance.GetData(skill.data.endSfx);
				if (sfxData != null && sfxData.dummy == 3)
				{
                    objSfx = SfxManager.Instance.CreateSfx(pTarget, skill.data.endSfx, SfxOption.AddComp,
                        null, null);
				}
			}
			if (SfxManager.error)
			{
				Debug.LogError(String.Format("{0}: Can't load endSfx '{1}' in '{2}'", skill.owner, skill.data.endSfx, skill));
			}

			return objSfx;
		}
	}
}
