/*
 * Drives a player or opponent hero on the tile grid: lifetime expiry, mana regeneration into the
 * team energy bar, movement toward tapped tiles or a target character, automatic aggro, and the
 * choice of the next skill. Each FixedUpdate tick runs lifetime and hold checks and then the base
 * update. The base calls back into the scouting and casting hooks here, which resolve movement
 * through FixedUpdateTarget. While heroes are still entering, only explicit targets and moves run;
 * aggro starts once the fight reports entering finished. Idle heroes sharing a tile move apart
 * through a recursive search for a droppable tile.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;


namespace CardDefense
{
	public class Hero : Character
	{
		private const float AGGRO_RANGE = 1f; 
		/// <summary>
		/// Compared against a squared distance, so a hero stays put when a tap lands within about
		/// 2.24 units, e.g. 2 units away gives 4 &lt; 5.
		/// </summary>
		private const float stayDelta = 5f; // center X Y offset

		public HeroTeam team;
		public HeroPreparedData preparedData;
		public Skill[] boxSkills = new Skill[3];

		private float creationTime;
		private float mpLastUpdated;

		UISprite uiSkill0, uiSkill1;

		/// <summary>
		/// The eight neighbour offsets, orthogonal ones first and diagonals after, so
		/// FindEmptyTileR prefers straight neighbours.
		/// </summary>
		private static readonly int[][] mTileOffsets = new int[][] {
			new int[] { 0, -1 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
			new int[] { 1, 0 },
			new int[] { -1, -1 },
			new int[] { -1, 1 },
			new int[] { 1, -1 },
			new int[] { 1, 1 }
		};

		/// <summary>
		/// chrType and circleSkillId are set before base.Init so the base initialisation can
		/// already read them; creationTime starts the lifetime clock checked in FixedUpdate.
		/// </summary>
		public void Init(CardTable.Item data, Character.ChrType cType, int iCircleSkillId)
		{
			chrType = cType;
			circleSkillId = iCircleSkillId;
			base.Init(data);
			InitMp();
			creationTime = Time.fixedTime;
		}

		protected override void OnDestroy()
		{
			targetChr = null;
			base.OnDestroy();
		}

		#region update

		protected override void FixedUpdate()
		{
			if ( mFight.state != Fight.State.InProgress )
				return;
			if ( untargetable == Untargetable.BeHeld )
				return;

			// Once heroLifetime seconds of fixed time have passed since Init, the hero switches to
			// Dying and skips the rest of the tick.
			if ( Time.fixedTime - creationTime >= MonoSingleton<Fight>.Instance.heroLifetime ) {
				characterState = State.Dying;
				return;
			}

			base.FixedUpdate();

			FixedUpdateMp();
		}

		protected override void Update()
		{
			if ( untargetable == Untargetable.BeHeld )
				return;

			base.Update ();
		}

		#endregion

		#region movement

		Vector2? mTargetPos = null;	// actual final position
		Vector2? mTargetPosNext = null;	// actual final position
		Character mTargetChr = null;
		public Vector2? targetPos { get { return mTargetPos; } }
		public Vector2? targetPosNext { get { return mTargetPosNext; } }

		/// <summary>
		/// Set targetChr to null to idling.
		/// Monster : attack
		/// Hero : follow(Abyss) or attack(PVP)
		/// </summary>
		public Character targetChr
		{
			get 
			{ 
				return mTargetChr;
			}
			set 
			{ 
				// Early return keeps a repeated assignment from subscribing OnTargetDying twice.
				if ( mTargetChr == value )
					return;

				if ( mTargetChr != null ) 
					mTargetChr.beginDying -= OnTargetDying;

				mTargetChr = value;

				if ( mTargetChr == null )
					return;

				System.Type type = value.GetType();

				// Only a Monster is kept as an attack target with a death subscription; a Hero
				// value is turned into a move order toward its position.
				if ( type == typeof(Monster) ) 
				{
					// tryAttackTarget on next FixedUpdate
					mTargetChr = value;
					mTargetChr.beginDying += OnTargetDying;
					mTargetPos = null;
				}
				else if ( type == typeof(Hero) ) 
				{
					// Hero except monster, don't care move direction
					MoveTo(value.transform.localPosition);
				}
			}
		}

		// can be shared with SkillHandyTap
		// see Skill.singleTargetTypes
		void OnTargetDying(Character pChr)
		{
			// Clears the target only when the dying character is still the current one, so an old
			// subscription cannot wipe a newer target.
			if ( targetChr == pChr ) 
				targetChr = null;
		}

		// tap UIFloorTile
		public void MoveTo(UIFloorTile pTile)
		{
			if ( pTile == null )
				return;
			MoveTo(pTile.transform.localPosition);
		}

		// tap UIFloorTile
		public void MoveTo(Vector3 localPos)
		{
			// While not walking, a tap close to the current position cancels every pending move
			// and target instead of starting a tiny walk.
			if ( ! IsPlayingWalkAnim() )
			{
				Vector2 dist = transform.localPosition - localPos;
				if ( dist.sqrMagnitude < stayDelta ) {
					mTargetPos = null;
					mTargetPosNext = null;
					targetChr = null;
					return;
				}
			}

			// The tap is queued in mTargetPosNext and taken over by FixedUpdateTarget on the next
			// tick.
			mTargetPosNext = localPos;
			targetChr = null;
		}

		// called on Update idle and attackAnimState
		protected override void FixedUpdateScouting()
		{
			// During an attack animation the step is stopped; before entering is finished the hero
			// handles only explicit targets or moves, without the base scouting.
			if ( attackAnimState != StateAttack.None )
				mTestMove.fixedStepStopped = true;
			else if ( mFight.heroEnteringFinished ) {
				base.FixedUpdateScouting();
			}
			else {
				if ( ! FixedUpdateTarget() ) 
					FixedUpdateMove();
			}
		}

		protected override bool BeforeTryCastSkills()
		{
			// Aggro and targeting run only after heroes finish entering; true means
			// FixedUpdateTarget started a move or a melee cast.
			if ( mFight.heroEnteringFinished ) {
				FixedUpdateAggro();
				if ( FixedUpdateTarget() )
					return true;
			}
			return false;
		}

		void FixedUpdateAggro()
		{
			// Aggro is skipped while any target or pending move exists, so a manual order is never
			// overridden.
			if ( targetChr != null || mTargetPos != null || mTargetPosNext != null || !canAttack )
				return;

			// monster can't
			int temp = chrData.classType / 10 % 10;
			switch (temp) {
			case 1:
			case 2:
				break;
			case 3:
			case 4:
			case 5:
				return;
			default:
				break;
			}

			// find targetChr
			float closestDistance = 
				mFight.autoFight ? float.MaxValue : AGGRO_RANGE * 1.5f;
			List<Character> chrs = mFight.characters;
			for (int i = 0, iMax = chrs.Count; i < iMax; i++) {
				Character chr = chrs[i];

				if (this.chrType == chr.chrType)
					continue; // ignore same type characters

				if (!chr.targetable)
					continue;

				Vector2 positionOffset = tileVector - chr.tileVector;
				// The first qualifying character in list order is taken, not the nearest one.
				if ( positionOffset.magnitude < closestDistance) {
					// aggro monster
					targetChr = chr;
					break;
				}
			}
		}

		// return true if needs to be moving
		// instead of FixedUpdateMove
		protected bool FixedUpdateTarget()
		{
			// determine actual targetPos
			Vector2? v2FinalPos = null;
			// Priority is a live target character first, then a queued tap; the tap moves into
			// mTargetPos so later ticks keep walking to it.
			if ( mTargetChr != null ) {
				// attack mode(monster or PvP)
				if ( ! mTargetChr.targetable ) {
					// An untargetable target is dropped by writing the field directly, so the
					// setter logic does not run.
					mTargetChr = null;
				}
				else {
					v2FinalPos = mTargetChr.transform.localPosition;
				}
			}
			else if ( mTargetPosNext != null ) { 
				// user tap on moving
				v2FinalPos = mTargetPosNext;
				mTargetPos = mTargetPosNext;
				mTargetPosNext = null;
			}

			if ( v2FinalPos != null )
				FaceToPos(v2FinalPos.Value);

			// next move in stay mode after move away
			if ( chrType == ChrType.Friend && v2FinalPos == null && mTargetPos == null) {
				// update position first
				float fX = Mathf.Clamp(tileVector.x, 0f, (float)(Fight.numHeroStayTileX - 1));
				float fY = Mathf.Clamp(tileVector.y, 0f, (float)(Fight.numTileY - 1));
				if ( Math.Abs(fX - tileVector.x) > 0f || Math.Abs(fY - tileVector.y) > 0f )
				{
					TilePos tilePos = Fight.TileVectorToTilePos(fX, fY);
					UIFloorTile tile = mFight.GetFloorTile(tilePos);
					if ( tile != null ) {
						mTargetPos = tile.transform.localPosition;
						FaceToPos(mTargetPos.Value);
					}
				}
			}
				
			if ( mTargetPos != null || v2FinalPos != null ) 
			{ // moving
				// calc next pos
				mTestMove.targetPos = mTargetPos != null ? mTargetPos.Value : v2FinalPos.Value;
				float speed = (float)movement;
				mTestMove.speed = speed;
				animator.speed = speed / (float)movement;
				Vector3 stepPos;
				mTestMove.FixedStep(ref localPosition, out stepPos);

				// find chr which I can hit from stepPos
				Targets availables = FindTargets(ref stepPos, meleeSkill, false, 0, 0);

				// cast melee skill if stepping into meleehit range
				if ( Targets.HasCount(availables) ) {
					// stepping next prevents step stuck by hit 
					float stepDist = availables.nearestDistance;

					availables = FindTargets(ref localPosition, meleeSkill, false, 0, 0);
					if ( Targets.HasCount(availables) ) {
						float normalDist = availables.nearestDistance;
						// The melee skill is cast from the current spot only when stepping would
						// bring the nearest target closer, so the hero does not freeze in place at
						// the edge of hit range.
						if ( stepDist < normalDist ) {
							GoCasting(availables, meleeSkill);
							return true;
						}
					}
				}

				// The planned step is stored for the movement code and true reports that the hero
				// is moving.
				mTestMove.stepNextPos = stepPos;
				return true;
			}
			return false;
		}

		protected override void ScoutingGoIdle()
		{
			PlayIdleAnim();
			mTargetPos = null;

			// send dangling characters away
			if ( linkedTile != null && (linkedTile.soldier != null || linkedTile.idleChrs > 1) ) {
				MoveAway();
			}
			// rotate stuck chrs except current tile
			else if ( linkedTile != null && linkedTile.idleChrs == 2) {
				SpreadOut();
			}
			else {
				TurnForward();
			}

			// A circle skill waiting for arrival becomes passive only once the hero reaches idle.
			if ( tryCastCircleSkill != null ) {
				passiveSkills.Add(tryCastCircleSkill);
				tryCastCircleSkill = null;
			}

			// Reaching idle counts as finishing the entry walk while the team still has heroes
			// entering.
			if (team.enteringHeroCount > 0)
				team.HeroFinishEntering();
		}

		// return false if has idle, move and (Scouting or idle)
		protected override void ScoutingGoWalking()
		{
			PlayWalkAnim();
			// FixedUpdateMove updates mTestMove.stepNextPos 
			FaceToPos(mTestMove.targetPos);
		}

		void CheckIdleChrs()
		{
			if ( linkedTile == null )
				return;
			
			int iHeroCount = 0;
			List<Character> chrs = linkedTile.linkedChrs;
			for (int i = 0, iMax = chrs.Count; i < iMax; i++) {
				Character chr = chrs[i];

				if ( chr.chrType != chrType )
					continue;

				if ( chr.GetType() != typeof(Hero) )
					continue; // monster ignore

				if ( chr.IsPlayingWalkAnim() )
					continue; // moving ignore

				if (chr.characterState == State.Idle ||
				    chr.characterState == State.Scouting ||
				    chr.characterState == State.Casting 
				) {
					iHeroCount++;
				}
			}
		}

		// send dangling characters to update position
		void MoveAway()
		{
			UIFloorTile tile = null;
			// With no linked tile or no free tile found, the hero stays and only the debug log
			// runs.
			if ( linkedTile != null ) 
				tile = FindEmptyTile(linkedTile);

			if ( tile != null ) {
				MoveTo(tile);
			}

			if ( mFight.debugCharacter ) {
				Debug.Log(string.Format("{0} moves away{1}", this, 
					tile == null ? string.Empty : " to " + tile.name)
				);
			}
		}

		bool[,] mTileMap = null;

		// find an empty floor tile
		UIFloorTile FindEmptyTile(UIFloorTile pTile)
		{
			// The visited map is reused between searches and cleared each time; it spans only the
			// hero stay columns, indexed [y, x].
			if ( mTileMap == null )
				mTileMap = new bool[Fight.numTileY, Fight.numHeroStayTileX];
			else
				Array.Clear(mTileMap, 0, mTileMap.Length);
			return FindEmptyTileR(pTile, mTileMap);
		}

		/// <summary>
		/// Searches all eight neighbours of pTile first and returns the first droppable one;
		/// otherwise it recurses into each visited non-droppable neighbour in order, returning null
		/// when nothing droppable can be reached.
		/// </summary>
		UIFloorTile FindEmptyTileR(UIFloorTile pTile, bool[,] aTileMap)
		{
			// find offsets
			UIFloorTile[] aTiles = new UIFloorTile[mTileOffsets.Length];
			for (int i = 0; i < mTileOffsets.Length; i++) {
				int[] iEtOff = mTileOffsets[i];
				int x = pTile.offset[0] + iEtOff[0];
				int y = pTile.offset[1] + iEtOff[1];
				if ( x < 0 || y < 0 || x >= Fight.numHeroStayTileX || y >= Fight.numTileY )
					continue;
				if ( aTileMap[y,x] )
					continue;

				UIFloorTile tile = mFight.floorTiles[y,x];
				if ( tile.droppable )
					return tile;

				aTiles[i] = tile;
				// Marking the tile visited keeps deeper recursion from looping back through it.
				mTileMap[y,x] = true;
			}

			// find children
			for (int i = 0; i < mTileOffsets.Length; i++) {
				UIFloorTile tile = aTiles[i];
				if (tile == null)
					continue;

				UIFloorTile tileFound = FindEmptyTileR(tile, mTileMap);
				if ( tileFound != null )
					return tileFound;
			}

			return null;
		}

		void SpreadOut()
		{
			List<Character> chrs = linkedTile.linkedChrs;
			for (int i = 0, iMax = chrs.Count; i < iMax; i++) {
				Character chr = chrs[i];

				// ignore except friend or hero or idle character
				if ( chr.chrType != chrType )
					continue;

				if ( chr == this ) 
					continue;

				if ( chr.GetType() != typeof(Hero) )
					continue; // monster ignore

				if ( chr.IsPlayingWalkAnim() )
					return; // moving ignore

				if ( chr.characterState == State.Idle ||
				    chr.characterState == State.Scouting ||
				    chr.characterState == State.Casting 
				) {
					// spread next step position
					float fDist = Vector3.Distance(chr.stepNextPos, stepNextPos);
					// 1의 의미는 스텝의 다음 위치가 스텝의 다음 위치와 1?거리 이내인 경우에 Count 시키는 것
					Debug.Log(string.Format("SpreadOut {0} {1} dist {2}", 
					                       	this, chr, fDist));
					
					// When two idle heroes plan steps within 1 unit of each other, this one is
					// sent 30 units up from its position and the other 30 units down, since p0 is
					// raised by 30 and then lowered by 60.
					if (fDist <= 1f) 
					{
						Vector3 p0 = transform.localPosition;
						p0.y += 30f;
						mTargetPosNext = p0;

						Hero h = (Hero)chr;
						p0.y -= 60f;
						h.mTargetPosNext = p0;
					}
				}
			}
		}


		#endregion

		#region mana point

		private void InitMp()
		{
			mpLastUpdated = Time.fixedTime;
		}

		private void FixedUpdateMp()
		{
			// manaregen is the interval in seconds; after each interval one energy item of the
			// hero's colour is pushed to the team bar and the timer restarts.
			float mpRegenTime = chrData.manaregen;
			if (Time.fixedTime - mpLastUpdated > mpRegenTime)
			{
				team.energyBar.CreateAndPush(this, (School)chrData.color);
				mpLastUpdated = Time.fixedTime;
			}
		}
			
		#endregion

		#region UI

		protected override void InitHUD()
		{
			base.InitHUD();

			uiSkill0 = Utils.FindChildR(hudNode, "ui_blood_hero_akill_00").GetComponent<UISprite>();
			uiSkill1 = Utils.FindChildR(hudNode, "ui_blood_hero_akill_01").GetComponent<UISprite>();
		}

		protected override void UpdateHUD()
		{
			base.UpdateHUD();

			if ( skill1 != null ) {
				// The ready sprite shows only when skill1 has finished cooldown and no special
				// state blocks it; otherwise the other sprite shows.
				bool hasSp = skill1.isCooldownFinished && !hasSpecialState;
				uiSkill0.gameObject.SetActive(!hasSp);
				uiSkill1.gameObject.SetActive( hasSp);
			}
		}

		#endregion
		#region battle

		protected override void InitSkills()
		{
			base.InitSkills();
		}

		/// <summary>
		/// Cooldown all skills - for debug and debugging
		/// </summary>
		public void CooldownSkills()
		{
			if (skill1 != null)
				skill1.FinishCooldown();
			if (skill2 != null)
				skill2.FinishCooldown();
			for (int i = 0; i < boxSkills.Length; i++) {
				Skill skill = boxSkills[i];
				if ( skill != null )
					skill.FinishCooldown();
			}
		}
			
		public override SkillResult SetNextSkill(Skill pSkill, bool showMessage, bool useFullscreenAnimation = true)
		{
			// A hero queues one skill at a time and never one still cooling down.
			if ( nextSkill != null )
				return SkillResult.AlreadyCast;
			if ( !pSkill.isCooldownFinished )
				return SkillResult.NotCooldown;
			
			SkillResult result = base.SetNextSkill(pSkill, showMessage, useFullscreenAnimation);
			if ( result == SkillResult.NoTarget ) {
				if ( showMessage )
					Singleton<SfxManager>.Instance.PlayNoTargetSfx();
				return SkillResult.NoTarget;
			}
			
			// Any running attack animation is reset and the state forced to Scouting, so the
			// queued skill is picked up instead of the old action.
			if ( attackAnimState != StateAttack.None ) 
				chrAnimator.ResetToIdle(); // let SetState
			if (characterState != State.Scouting) {
				characterState = State.Scouting;
			}

			// finish moving
			mTargetPos = null;
			mTargetPosNext = null;
			targetChr = null;

			return SkillResult.OK;
		}

		protected override void HitBySkillSingle(Skill pSkill, Skill pPrevious)
		{
			base.HitBySkillSingle(pSkill, pPrevious);

			// Fallback target when monster hit on me
			if ( basicSkill.data.castType == CastType.Melee &&
			    targetChr == null && 
			    pSkill.owner != null && 
			    pSkill.owner.GetType() == typeof(Monster)
			) {
				targetChr = pSkill.owner;
			}
		}
			
		protected override void AfterSkill()
		{
			base.AfterSkill();

			// pvp stage reset next skill
			if ( mFight.autoFight && castingSkill.data.id == basicSkill.data.id) {
				if ( !Fight.pvp ) {
					if ( skill1 != null )
						SetNextSkill(skill1, false, true);
				}
				// pvp ultimate cycle
				else {
					// Starting from AlreadyCast lets the chain fall through when box skill 2 is
					// empty.
					SkillResult result = SkillResult.AlreadyCast;
					if (boxSkills[2] != null)
						result = SetNextSkill(boxSkills[2], false, true);

					if (result != SkillResult.OK && boxSkills[1] != null)
						result = SetNextSkill(boxSkills[1], false, true);

					if (result != SkillResult.OK && skill1 != null)
						result = SetNextSkill(skill1, false, true);

					if (result != SkillResult.OK && weaponSkill != null)
						SetNextSkill(weaponSkill, false, true);
				}
			}
		}


		protected override void GoCasting(Targets pTargets, Skill pSkill)
		{
			if ( pSkill.data != null && skill1 != null && pSkill.data.id == skill1.data.id )
				mFight.PlaySkillAnim(this, pSkill.data.name);
			
			// summon
			if ( pSkill.chrData != null ) {
				// create
				Soldier soldier = mFight.CreateSoldier(chrType, pSkill, Vector3.zero);
				// position
				int x = chrType == ChrType.Friend ? 0 : Fight.numTileX - 2;
				UIFloorTile tile = mFight.GetFloorTile(new TilePos(x, linkedTile.offset[1]));
				soldier.Drop(tile);

				// A zero base movement would leave the soldier unable to walk, so the table's NPC
				// speed is used.
				if ( soldier.attrMovement.bas == 0 )
					soldier.attrMovement = (IntAttribute)VariableTable.npcSpeed;

				pSkill.BeginCooldown();
				return;
			}

			base.GoCasting(pTargets, pSkill);
		}

		#endregion
	}
}
