using UnityEngine;

namespace CardDefense
{
	/// <summary>
	/// A skill's lasting effect on one character. Each step it re-applies the skill's attribute
	/// change (SkillBuffs resets the buffed attributes first), and interval skills take effect
	/// again every second. It ends after effectDuration seconds, never when permanent; an aura
	/// ends once its source stops renewing it. The skill's effectSfx shows on the character while
	/// it lasts.
	/// </summary>
	public class SkillBuff
	{
		const float TickInterval = 1f;

		Character mOwner;
		public Skill skill;

		float mStartTime;
		float mNextTick;
		bool mEnd;
		GameObject mSfx;

		public SkillBuff(Character pOwner, Skill pSkill)
		{
			mOwner = pOwner;
			skill = pSkill;
			mStartTime = Time.time;
			mNextTick = mStartTime + TickInterval;

			if (!skill.data.isAura && !Utils.IsBlank(skill.data.effectSfx))
			{
				mSfx = Singleton<SfxManager>.Instance.CreateSfx(mOwner, skill.data.effectSfx, SfxOption.AddComp);
			}
		}

		public override string ToString()
		{
			return System.Convert.ToString(skill);
		}

		public bool isEnd
		{
			get { return mEnd; }
		}

		public void Update()
		{
			if (mEnd)
				return;

			SkillTable.Item data = skill.data;
			float now = Time.time;
			if (data.isAura)
			{
				// Renewed by the source every step; two steps without renewal end it.
				if (now > mStartTime + Time.fixedDeltaTime * 2f)
				{
					mEnd = true;
					return;
				}
			}
			else if (!data.permanent && now >= mStartTime + data.effectDuration)
			{
				mEnd = true;
				return;
			}

			mOwner.UpdateAttr(skill);

			if (data.intervalRun && now >= mNextTick)
			{
				mNextTick += TickInterval;
				mOwner.ReceiveEffect(skill, skill);
			}
		}

		public void Unload()
		{
			mEnd = true;
			if (mSfx != null)
			{
				Object.Destroy(mSfx);
				mSfx = null;
			}
		}
	}
}
