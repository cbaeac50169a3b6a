/*
 * Sets up a player or enemy base that has no movement or attack and shows damage through one of
 * four models. Init gives the object its layer and position, loads the base prefab, builds a
 * trigger collider, then runs HUD, attribute and state setup in that order. Every hp change maps
 * the remaining hp fraction to a state index, and the state setter shows only the matching model.
 * BeforeHpChange can cancel damage while the fight's invulnerability or timed invincibility flags
 * are set.
 */
using System;
using AlbeRex;
using System.Linq;
using ResourceLib;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CardDefense
{
	public class FightBase : Character
	{
		public void Init(ChrType cType)
		{
			this.chrType = cType;

			// Enemy bases go on the enemy layer and every other ChrType goes on the friend layer.
			// The scene node is chosen the same way.
			if (this.chrType == ChrType.Enemy) {
				gameObject.layer = Fight.enemyLayer;
			} else {
				gameObject.layer = Fight.friendLayer;
			}
			
			this.mFight = MonoSingleton<Fight>.Instance;
			this.buffs = new SkillBuffs(this);

			string nodeName = this.chrType == ChrType.Enemy ? "base_2" : "base_1";
			Transform baseNode = Fight.fightScene.FindR(nodeName);
			this.transform.localPosition = baseNode.localPosition;


			this.modelParent = this.transform.FindChildR("ModelParent");

			GameObject baseAsset = Resources.Load<GameObject>("BaseModel");
			GameObject baseObj = (GameObject) GameObject.Instantiate(baseAsset);

			this.modelParent.AddChild(baseObj);

			Transform rootTran = baseObj.transform;
			
			// These models must be collected before InitAttributes, because its hp assignment runs
			// the hp setter, which walks stateModels.
			this.stateModels = new GameObject[STATE_OBJECTS.Length];
			for (int i = 0; i < stateModels.Length; i++)
			{
				this.stateModels[i] = rootTran.FindChildR(STATE_OBJECTS[i]).gameObject;
			}
			
			// The prefab's own collider is switched off and its size copied onto a trigger on this
			// object, so hits register here.
			BoxCollider2D originCollider2D = rootTran.GetComponentInChildren<BoxCollider2D>();
			originCollider2D.enabled = false;

			BoxCollider2D collider2D = this.gameObject.AddComponent<BoxCollider2D>();
			collider2D.size = originCollider2D.size;
			collider2D.isTrigger = true;
			
			this.InitHUD();
			this.InitAttributes();
			this.InitState();
		}

		protected override void InitHUD()
		{
			hudNode = this.transform.Find("HUD");
		}
		
		private void InitAttributes()
		{
			command = (IntAttribute)0;
			mHpMax = (IntAttribute)VariableTable.baseLife;
			PlayerData data = DataCollectionFactory.CurrentPlayerData;
			if (data != null)
			{
				// For example, baseLife 1000, rank 3, baseRankLife 100 and ExpandBaseLife 50 give
				// 1250. A baseLifeScale of 1.5 then gives 1875.
				mHpMax = (IntAttribute)((int) mHpMax + (data.CurrentRank - 1) * VariableTable.baseRankLife);
				mHpMax = (IntAttribute)((int) mHpMax + data.ExpandBaseLife);
			}
			// The cast truncates, so fractional results round toward zero.
			mHpMax = (IntAttribute)(int)((int) mHpMax * mFight.baseLifeScale);
			movement = (IntAttribute)0;
			attackPower = (IntAttribute)0;
			criticalChance = (FloatAttribute)0;
			criticalDamage = (FloatAttribute)0;

			attackSpeed = (FloatAttribute) Single.MinValue;
			
			def = (IntAttribute)0;
			mdef = (IntAttribute)0;
			
			for (int i = 0; i < dmgReduce.Length; i++)
			{
				dmgReduce[i] = (IntAttribute)0;
			}
			hp = hpMax; 
		}

		protected override void FixedUpdate()
		{

		}

		protected override void Update()
		{

		}

		private readonly string[] STATE_OBJECTS =
		{
			"ui_failure_rope_bu",
			"ui_failure_rope_y",
			"ui_failure_rope_r",
			"ui_failure_rope_b"
		};
		
		/// <summary>
		/// Starting at -1 keeps the first assignment of 0 from being skipped by the equality guard.
		/// </summary>
		private int mState = -1;
		private GameObject[] stateModels;
		
		public int state
		{
			get { return this.mState; }
			set
			{
				if (this.mState == value)
					return;
				this.mState = value;
				for (int i = 0; i < stateModels.Length; i++)
				{
					GameObject stateRoot = stateModels[i];
					if (i == this.mState)
					{
						stateRoot.SetActive(true);
					}
					else
					{
						stateRoot.SetActive(false);
					}
				}
			}
		}

		private void InitState()
		{
			this.state = 0;
		}

		public override int hp
		{
			get { return base.hp; }
			set
			{
				base.hp = value;
				// States use strict greater-than tests, so a rate equal to a threshold drops to
				// the next state.
				float rate = (float) base.hp / (float)hpMax;
				int state;
				if (rate > VariableTable.baseDamage[0])
				{
					state = 0;
				}
				else if (rate > VariableTable.baseDamage[1])
				{
					state = 1;
				}
				else if (rate > VariableTable.baseDamage[2])
				{
					state = 2;
				}
				else
				{
					state = 3;
				}
				this.state = state;
			}
		}

		protected override void BeginDying()
		{
			OnBeginDying();
		}
		public const float invincibleDuration = 30;
		
		private float? mInvincibleTime;
		
		/// <summary>
		/// The window timer starts at the first would-be lethal change and is never cleared. After
		/// 30 seconds, lethal damage passes through.
		/// </summary>
		protected override int BeforeHpChange(int iValue)
		{
			if (mFight.baseInvulnerable && iValue < 0) {
				iValue = 0;
			}
			if (mFight.baseInvincibleBuff) {
				if (this.hp + iValue <= 0) {
					if (!mInvincibleTime.HasValue) {
						this.mInvincibleTime = Time.time;
					}
					if (mInvincibleTime.HasValue) {
						// buff还在30秒内则不掉血
						float time = Time.time - mInvincibleTime.Value;
						if (time <= FightBase.invincibleDuration && iValue < 0) {
							iValue = 0;
						}
					}
				}
			}
			return iValue;
		}

		public override string ToString()
		{
			return "Base";
		}
	}
}
