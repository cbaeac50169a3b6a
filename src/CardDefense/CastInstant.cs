/*
 * Instant cast: Init copies the chosen targets into a Targets object kept across casts, plays the
 * start effects and sound, and sets hitPoint to the start time plus the owner's skillHitTime. Once
 * enabled, which Init does not set, Update waits for hitPoint. It then searches for targets again
 * from the owner's current position, hits them and ends the cast. Subclasses reuse Init and
 * replace Update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	public class CastInstant : CastBehaviour
	{
		public Targets targets { get; private set; }
		public float startTime { get; private set; }
		public float hitPoint { get; private set; }

		public override void Init(Skill pSkill, Targets pTargets)
		{
			base.Init(pSkill, pTargets);

			// Created once and refilled on later casts.
			if (targets == null)
			{
                targets = new Targets(skill.owner);
			}
			targets.skill = pSkill;
			targets.Clear();
			targets.AddRange(pTargets);
			targets.position = pTargets.position;
			targets.floorPosition = pTargets.floorPosition;
			skill = pSkill;

			List<string> startSfxs = new List<string>();
			// Active skills take their effects from the owner's current animation; others use the
			// three entries from skill data, and any that fails to load is logged.
			if (skill.isActive)
			{
				startSfxs.AddRange(skill.owner.currentAnim.startSfxs);
			}
			else
			{
				startSfxs.Add(skill.data.startSfx);
				startSfxs.Add(skill.data.startSfx2);
				startSfxs.Add(skill.data.startSfx3);
			}
			for (int i = 0, f = startSfxs.Count; i < f; ++i)
			{
				string path = startSfxs[i];
				SfxManager.Instance.CreateSfx(skill.owner, path, SfxOption.AddComp);
				if (SfxManager.error)
				{
					Debug.LogError(String.Format("{0}: Can't load startSfx{1} '{2}' in '{3}'", skill.owner, i, path, skill));
				}
			}
			if (pSkill.data.castType == CastType.AllHit)
			{
				SfxManager.Instance.CreateSfx(skill.owner, skill.data.inprocessSfx, SfxOption.AddComp, Fight.fightScene);
				if (SfxManager.error)
				{
					Debug.LogError(String.Format("{0}: Can't load inprocessSfx '{1}' in '{2}'", skill.owner, pSkill.data.inprocessSfx, skill));
				}
			}

			if (skill.data.res.skillSound != null)
			{
				Audio.PlayOneShot(skill.data.res.skillSound);
			}
			startTime = Time.time;
			hitPoint = startTime + skill.owner.skillHitTime;
		}

		public override void Update()
		{
			// Delayed hits are processed even while disabled, so hits queued by an ended cast
			// still land.
			UpdateDelayedHits();

			if (!enabled) return;
			if (Time.time < hitPoint) return;

            Vector3 ownerPos = skill.owner.transform.localPosition;
			// The targets copied in Init are replaced by this fresh search.
			targets = (Targets)skill.owner.FindTargets(ref ownerPos, skill);
			Hit(targets, null);
            End();
		}

		public void HitAllTargets(float fScreenY)
		{
			targets.RemoveDyingTargets();
			Hit(targets, fScreenY);
		}

		public override void End()
		{
			base.End();
			targets.ClearAll();
		}
	}
}
