using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
	/// <summary>
	/// A skill of one character in a fight: the SkillTable row plus the state of its use
	/// (cooldown, cast condition, animations, the cast behaviour that plays it out). A skill whose
	/// next row (id + 1) has skillType 8 or 9 goes on with that row: 8 lands on the same target at
	/// once, 9 is cast by the owner after this one.
	/// </summary>
	public class Skill
	{
		/// <summary>
		/// One attack animation the skill can play, with its timing and start effects.
		/// </summary>
		public class Animation
		{
			public int id;
			public string name;
			public float speed;
			public float attackTime;
			public float hitTime;
			public List<string> startSfxs = new List<string>();
		}

		const int FollowUpSkillType = 8;
		const int QueuedSkillType = 9;

		public Character owner;
		public SkillTable.Item data;
		/// <summary>
		/// The card a summon skill brings onto the field (and the card behind a weapon skill).
		/// </summary>
		public CardTable.Item chrData;
		public HeroPreparedData heroData;
		public Skill next;

		public bool isActive;
		public int condition;
		public int value;
		public bool firstStop = true;
		public float lastRollTime;
		public bool isCritical;

		public float range;
		public float affect;

		public List<Animation> anims = new List<Animation>();
		public Animation criticalAnim;

		public CastBehaviour cast;

		/// <summary>
		/// Seconds of a full cooldown; BeginCooldown() uses it.
		/// </summary>
		public float cooldown;
		/// <summary>
		/// Length of the cooldown that runs now.
		/// </summary>
		public float cooldownDuration { get; private set; }
		float cooldownEnd;

		public Skill(Character pOwner, SkillTable.Item pData)
		{
			owner = pOwner;
			data = pData;
			if (data != null)
			{
				range = data.range;
				affect = data.affect;
				cooldown = data.cdTime;

				SkillTable.Item nextData;
				if (SkillTable.Instance.Contains(data.id + 1))
				{
					nextData = SkillTable.Instance.GetData(data.id + 1);
					if (nextData.skillType == FollowUpSkillType || nextData.skillType == QueuedSkillType)
						next = new Skill(pOwner, nextData);
				}
			}
		}

		public override string ToString()
		{
			return data != null ? data.ToString() : System.Convert.ToString(chrData);
		}

		/// <summary>
		/// Skills aimed at the caster and summons cast without looking for targets.
		/// </summary>
		public bool needTarget
		{
			get { return data != null && data.targetType != TargetType.Self; }
		}

		/// <summary>
		/// Whether the hit waits for the hit time of the attack animation; Instant skills hit at
		/// the cast point.
		/// </summary>
		public bool hitTimeEnabled
		{
			get { return data != null && data.castType != CastType.Instant; }
		}

		/// <summary>
		/// Reach of a Horizon skill in tiles, relative to the owner: the owner's row, from the
		/// owner's tile range tiles forward (to the left for enemies).
		/// </summary>
		public Rect attackRect
		{
			get
			{
				if (owner != null && owner.chrType == Character.ChrType.Enemy)
					return new Rect(-range, -0.5f, range + 0.5f, 1f);
				return new Rect(-0.5f, -0.5f, range + 0.5f, 1f);
			}
		}

		// cooldown

		public float currentCooldown
		{
			get { return Mathf.Max(0f, cooldownEnd - Time.time); }
		}

		public bool isCooldownFinished
		{
			get { return Time.time >= cooldownEnd; }
		}

		public void BeginCooldown()
		{
			BeginCooldown(cooldown);
		}

		public void BeginCooldown(float fDuration)
		{
			cooldownDuration = fDuration;
			cooldownEnd = Time.time + fDuration;
		}

		public void FinishCooldown()
		{
			cooldownEnd = Time.time;
		}

		/// <summary>
		/// The owner's energy bar holds enough active balls of the skill's element for its mana.
		/// </summary>
		public bool CheckCost(EnergyBar energyBar)
		{
			if (data == null || data.skillMana <= 0)
				return true;
			return energyBar.Check(data.elements, data.skillMana);
		}

		/// <summary>
		/// Starts playing the skill out on the targets: Bullet casts shoot a projectile, Fly casts
		/// make the owner fly, Blink moves the owner next to the target, the others hit from where
		/// the owner stands. The behaviour is kept and reused by later casts of the same kind. All
		/// but shots hold the caster until they end.
		/// </summary>
		public void InitComponent(Targets pTargets)
		{
			switch (data.castType)
			{
			case CastType.Bullet:
			case CastType.BulletThrough:
			case CastType.BulletCurve:
				if (!(cast is CastShoot))
					cast = new CastShoot();
				break;
			case CastType.Fly:
			case CastType.FlyThrough:
			case CastType.FlyCurve:
				if (!(cast is CastFly))
					cast = new CastFly();
				break;
			case CastType.Blink:
				if (!(cast is CastBlink))
					cast = new CastBlink();
				break;
			default:
				if (cast == null || cast.GetType() != typeof(CastInstant))
					cast = new CastInstant();
				break;
			}

			cast.enabled = true;
			cast.stateLocked = !(cast is CastShoot);
			cast.Init(this, pTargets);
		}

		/// <summary>
		/// Renews the aura on every character within affect tiles of the owner on the aura's side.
		/// The aura buff lapses soon after it is no longer renewed.
		/// </summary>
		public void UpdateAura()
		{
			if (owner == null || owner.characterState == Character.State.Dying)
				return;

			Vector3 pos = owner.transform.localPosition;
			Targets targets = owner.FindTargets(ref pos, this, true);
			for (int i = 0; i < targets.Count; ++i)
			{
				Character target = targets[i];
				if (target.buffs != null)
					target.buffs.Add(this);
			}
		}
	}
}
