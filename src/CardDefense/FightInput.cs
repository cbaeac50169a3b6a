/*
 * Turns presses and drags in the battle scene into hero move and target commands and soldier
 * drops, and drives the feedback effects for them. Press and drag handlers set the shared modes
 * dragging and tileSelecting, along with selectedHero, selectedBox and the hovered tile. On
 * release, DragEnd or the press handlers send control to DropHero, which moves or targets the
 * hero, or to DropSoldier, which spawns a hero through the cannon and starts cooldowns. Lists of
 * lowercased names can block input or movement per character. UpdateInputSfx must run each frame
 * to place the selection, target and range effects, advance the range effect state machine and
 * redraw the drag arrow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Type = System.Type;
using System;

namespace CardDefense
{
	/// <summary>
	/// Holds all input state for one fight. Reset clears the box skills, hovered tile and effects,
	/// but keeps the selected hero, the selected box and the disabled and immobile name lists.
	/// </summary>
	public class FightInput : Singleton<FightInput>
	{
		/// <summary>
		/// Kind of drag in progress; its setter also decides whether enemy colliders receive touch
		/// events.
		/// </summary>
		enum Dragging
		{
			Null = 0,
			Hero,
			Soldier,
		}
		/// <summary>
		/// Bit flags choosing which name list InputEnabled checks; they can be combined.
		/// </summary>
		[System.FlagsAttribute] enum InputFlags
		{
			None = 0,
			Disabled = 1,
			Immobilized = 2,
		}
		/// <summary>
		/// Decides what a release on the floor does: move the hero or drop a soldier. Setting it to
		/// Soldier highlights the droppable tiles.
		/// </summary>
		public enum TileSelecting
		{
			Null = 0,
			Hero,
			Soldier,
		}
		
		
		public delegate void MoveEvent(GameObject pChrObj, GameObject pTileObj);
		/// <summary>
		/// DropSoldier drops the soldier only when the handler returns true. With several
		/// subscribers, only the last handler's return value counts.
		/// </summary>
		public delegate bool TutorialEvent(GameObject pChrObj, GameObject pTileObj);
		public event MoveEvent onHeroMove;
		public event TutorialEvent soldierDropped;
		bool debugInput { get { return fight.debugInput; } }
		bool debugTiles { get { return fight.debugTiles; } }
		
		private Fight fight;
		private UICamera uiCamera;
		
		private UILabel labelSkill;
		private UISkillActive uiSkill;
		/// <summary>
		/// Always five boxes, filled by InitComponents from children named ui_skill1 to ui_skill5.
		/// Every box loop uses this length.
		/// </summary>
		private UISoldierBox[] soldierBoxes = new UISoldierBox[5];
		private MonsterVillage.UICannon uiCannon;

		public FightInput() : base()
		{
			// The Fight singleton must exist before construction, because every later lookup
			// searches under its transform.
			fight = MonoSingleton<Fight>.Instance;
			uiCamera = Utils.FindChildR(fight.transform, "FightCamera").GetComponent<UICamera>();
			// Effects are found before Reset because ResetInputSfx dereferences them, and
			// ResetComponents needs the boxes made here.
			InitComponents();
			InitInputSfx();
			Reset();
        }

        void InitComponents()
		{
			for(int i = 0; i < soldierBoxes.Length; ++i)
			{
				Transform skill = Utils.FindChildR(fight.transform, "ui_skill" + (i + 1));
				// AddComponent adds a new UISoldierBox each time, while the cannon below uses
				// AddMissingComponent, which reuses an existing one.
				UISoldierBox slider = skill.gameObject.AddComponent<UISoldierBox>();
				soldierBoxes[i] = slider;
			}
			
			Transform cannonGO = Utils.FindChildR(fight.transform, "ui_cannon");
			uiCannon = cannonGO.gameObject.AddMissingComponent<MonsterVillage.UICannon>();
		}

		public BoxSkill[] boxSkills;

		/// <summary>
		/// Slot i gets prepared hero i, and slots past the hero count get null. Example: 3 heroes
		/// fill boxes 0 to 2 and leave 3 and 4 empty.
		/// </summary>
		public void InitBoxSkills(HeroTeam heroTeam)
		{
			List<HeroPreparedData> heroPreparedDatas = heroTeam.heroPreparedDatas;
			boxSkills = new BoxSkill[soldierBoxes.Length];
			for(int i = 0; i < soldierBoxes.Length; ++i)
			{
				BoxSkill skill = null;
				if(i < heroPreparedDatas.Count)
				{
					HeroPreparedData heroData = heroPreparedDatas[i];
					skill = new BoxSkill(null, heroData.chrData);
					skill.heroData = heroData;
				}
				boxSkills[i] = skill;
				UISoldierBox slider = soldierBoxes[i];
				slider.SetSkill(skill);
			}
		}

		public bool doubleClick = true;
		
		public void Reset()
		{
			ResetComponents();
			ResetInputSfx();
		}

		void ResetComponents()
		{
			// Null checks make the label and skill widgets optional.
			if(labelSkill != null)
				labelSkill.text = string.Empty;
			if(uiSkill != null)
				uiSkill.SetSkill(null);
			for(int i = 0; i < soldierBoxes.Length; ++i)
			{
				UISoldierBox slider = soldierBoxes[i];
				slider.SetSkill(null);
			}
			targetTile = null;
		}

		/// <summary>
		/// Names are stored lowercased in a List, so disabling a name twice needs two enable calls,
		/// because Remove drops only one entry.
		/// </summary>
		List<string> disabledCharacters = new List<string>();
		public void Disable(string strHero, bool bDisable)
		{
			string strHeroLower = strHero.ToLower();
			if(bDisable)
			{
				disabledCharacters.Add(strHeroLower);
			}
			else
			{
                disabledCharacters.Remove(strHeroLower);
			}
		}
		List<string> immobileCharacters = new List<string>();
		public void Immobilize(string strHero, bool bImmobilized)
		{
			string strHeroLower = strHero.ToLower();
			if(bImmobilized)
			{
				immobileCharacters.Add(strHeroLower);
			}
			else
			{
                immobileCharacters.Remove(strHeroLower);
			}
		}
	
		/// <summary>
		/// A null character always counts as enabled. Example: after Disable("Knight", true), an
		/// object named "KNIGHT" is blocked when flags include Disabled, but not when only
		/// Immobilized is checked.
		/// </summary>
		bool InputEnabled(Character pChr, InputFlags inputFlags)
		{
			if(pChr != null)
			{
				string name = pChr.gameObject.name.ToLower();
				if((inputFlags & InputFlags.Disabled) > 0 && disabledCharacters.Contains(name))
					return false;
				if((inputFlags & InputFlags.Immobilized) > 0 && immobileCharacters.Contains(name))
					return false;
			}
			return true;
		}

		bool sceneInputEnabled { get { return fight.sceneInputEnabled; } }
		
		Dragging mDragging;
		Dragging dragging
		{
			get
			{
				return mDragging;
			}
			set
			{
				// Returning early on an unchanged value means the camera mask is only changed on a
				// real transition.
				if(mDragging == value)
					return;
				mDragging = value;
				if(debugInput)
					Debug.Log(string.Format("dragging {0} tileSelecting {1}", dragging, tileSelecting));
				if(mDragging == Dragging.Soldier)
				{
					// if a soldier box is dragged, make sure enemy chr(collider) is not for event receiver mask
					uiCamera.eventReceiverMask &= ~( 1 << (Fight.enemyLayer & 31));
				}
				else
				{
					// if not, make sure enemy chr(collider) will receive events
					uiCamera.eventReceiverMask |= ( 1 << (Fight.enemyLayer & 31));
				}
			}
		}

		TileSelecting mTileSelecting;
		/// <summary>
		/// Any value other than Soldier hides every tile, because ShowUndroppableTiles gets false.
		/// </summary>
		public TileSelecting tileSelecting
		{
			get
			{
				return mTileSelecting;
			}
			set
			{
				if(mTileSelecting == value)
					return;
				mTileSelecting = value;
				if(debugInput)
					Debug.Log(string.Format("dragging {0} tileSelecting {1}", dragging, tileSelecting));

				ShowUndroppableTiles(mTileSelecting == TileSelecting.Soldier, true);
			}
		}

		/// <summary>
		/// The outer index runs over numTileY, so floorTiles is indexed [row, column]. A tile is
		/// shown when "column below numHeroStayTileX and droppable" equals the droppable argument.
		/// Example: with numHeroStayTileX 3, a droppable tile in column 4 stays hidden.
		/// </summary>
		void ShowUndroppableTiles(bool bShow, bool droppable)
		{
			if(fight == null)
				return;
			for (int x = 0; x < Fight.numTileY; x++)
			{
				for (int y = 0; y < Fight.numTileX; y++)
				{
					UIFloorTile tile = fight.floorTiles[x, y];
					if(bShow)
					{
						bool dropForSoldier = y < Fight.numHeroStayTileX && tile.droppable;
						// !(a ^ b) is true exactly when a equals b.
						if(!(dropForSoldier ^ droppable))
							tile.Show(true);
					}
					else
					{
						tile.Show(false);
					}
				}
			}
		}

		Hero mSelectedHero;
		/// <summary>
		/// Moves the beginDying subscription to the new hero, so only the current selection is
		/// watched. If that hero starts dying, the selection is cleared.
		/// </summary>
		public Hero selectedHero
		{
			get
			{
				return mSelectedHero;
			}
			set
			{
				if(mSelectedHero != null)
				{
					mSelectedHero.beginDying -= OnSelectedHeroBeginDying;
				}
				mSelectedHero = value;
				if(mSelectedHero != null)
				{
					mSelectedHero.beginDying += OnSelectedHeroBeginDying;
				}
			}
		}

		void OnSelectedHeroBeginDying(Character pChr)
		{
			SelectHero(null);
		}

		/// <summary>
		/// heroChecked means the selected hero is armed, so a floor or enemy press starts a
		/// command. heroCheckedWhenDown flips on each release over the hero.
		/// </summary>
		bool heroChecked;
		bool heroCheckedWhenDown;
		public UISoldierBox selectedBox;
		Soldier holdingSoldier;
		
		UIFloorTile mTargetTile;
		/// <summary>
		/// Write-only; reads go through mTargetTile. It moves the Hover highlight from the old tile
		/// to the new one.
		/// </summary>
		public UIFloorTile targetTile
		{
			set
			{
				if(mTargetTile == value)
					return;
				if(debugTiles)
					global::UnityEngine.Debug.Log("targetTile " + (mTargetTile? mTargetTile.name : "null")
						+ " -> " + (value? value.name : "null"));

				if(mTargetTile != null)
					mTargetTile.Hover(false);
				if(value != null)
					value.Hover(true);
					
				mTargetTile = value;
			}
		}

		/// <summary>
		/// A press selects the hero and a release toggles its armed state. Enemy-type characters
		/// and disabled names are ignored.
		/// </summary>
		public void OnPressHero(bool isDown, Hero pHero)
		{
			if(!sceneInputEnabled)
				return;
			if(pHero.chrType == Character.ChrType.Enemy)
				return;
			
			if(!InputEnabled(pHero, InputFlags.Disabled))
				return;
			
			if(debugInput)
				Debug.Log("OnPressHero " + isDown + " " + pHero);

			if(isDown)
			{
				SelectHero(pHero);
			}
			else
			{
				CheckHero(pHero);;
			}
		}

		// hero를 처음 선택하기 위해 버튼으로 수동으로 선택할 때 쓰인다.
		public void FirstSelectHero(Hero pHero)
		{
			if(debugInput)
				Debug.Log("FirstSelectHero " + pHero);
			SelectHero(pHero);
			CheckHero(pHero);
		}

		/// <summary>
		/// A press starts targeting only while a hero is armed; a release orders the selected hero
		/// to target the pressed character.
		/// </summary>
		public void OnPressEnemy(bool isDown, Character pChr)
		{
			if(!sceneInputEnabled)
				return;
			if(debugInput)
				Debug.Log("OnPressEnemy " + isDown + " " + pChr);
			// Keeps the target marker alive while the finger is down; UpdateInputSfx expires it
			// only after release.
			showArrow = isDown;
			if(isDown)
			{
				if(selectedHero != null && heroChecked)
				{
					dragging = Dragging.Hero;
					tileSelecting = TileSelecting.Hero;

					TargetCharacter(pChr);
				}
			}
			else
			{
				DropHero(pChr);
			}
		}

		public void OnPressSkill(bool isDown, Skill pSkill)
		{
			if(!sceneInputEnabled)
				return;
			if(isDown)
			{
				selectedHero.SetNextSkill(pSkill, true, true);
			}
		}

		/// <summary>
		/// A plain tap release does nothing, so the box stays selected and a later floor tap drops
		/// the soldier. A drag release is resolved against the object under the touch.
		/// </summary>
		public void OnPressBox(bool isDown, UISoldierBox pBox)
		{
			if(!sceneInputEnabled)
				return;

			if(debugInput)
				Debug.Log("OnPressBox isDown " + isDown + " isChecked " + pBox.isChecked);
			if(isDown)
			{
				SelectSoldier(pBox);
			}
			else if(UICamera.currentTouch.dragStarted)
			{
				DragEnd(UICamera.currentTouch.current);
			}
		}
		
		/// <summary>
		/// Tiles where canStay is false ignore all presses. On press, an armed hero takes priority
		/// over a checked box, and the box path also needs a droppable tile.
		/// </summary>
		public void OnPressFloor(bool isDown, UIFloorTile pTile)
		{
			if(!sceneInputEnabled)
				return;

			if(!pTile.canStay)
				return;
				
			if(debugInput)
				Debug.Log("OnPressFloor isDown " + isDown + " " + pTile);
            showArrow = isDown;

			if(isDown)
			{
				if(selectedHero != null && heroChecked)
				{
					dragging = Dragging.Hero;
					tileSelecting = TileSelecting.Hero;

					targetTile = pTile;
				}
				else if(selectedBox != null && selectedBox.isChecked && pTile.droppable)
				{
					dragging = Dragging.Soldier;
					tileSelecting = TileSelecting.Soldier;

					targetTile = pTile;
				}
			}
			else
			{
				if(UICamera.currentTouch.dragStarted)
				{
					DragEnd(UICamera.currentTouch.current);
				}
				else if(tileSelecting == TileSelecting.Hero)
				{
					DropHero(pTile);
				}
				else if(tileSelecting == TileSelecting.Soldier)
				{
					DropSoldier(pTile);
				}
			}
		}

		/// <summary>
		/// Finds what the drag ended on, a character or a floor tile, and completes the pending
		/// hero or soldier command.
		/// </summary>
		void DragEnd(GameObject pGO)
		{
			CharacterInput charIn = null;
			UIFloorTile tile = null;
			if(pGO != null)
			{
				charIn = pGO.GetComponent<CharacterInput>();
				tile = pGO.GetComponent<UIFloorTile>();
			}
			
			if(debugInput)
			{
				if(charIn != null)
					Debug.Log("DragEnd " + charIn.character);
				else if(tile != null)
					Debug.Log("DragEnd " + tile);
				else
					Debug.Log("DragEnd null");
			}
			if(tileSelecting == TileSelecting.Hero)
			{
				if(charIn != null)
					DropHero(charIn.character);
				else if(tile != null && tile.canStay)
					DropHero(tile);
				else
				{
					// Release over empty space: a monster near the release point still becomes the
					// target.
					if(selectedHero != null)
					{
						// find nearest monster
						Vector2 pos = (Vector2)fight.transform.InverseTransformPoint(UICamera.lastWorldPosition);
						float sqrNearest = float.MaxValue;
						Character nearestChr = null;
						foreach(Character chr in fight.characters)
						{
							// An exact type match, so subclasses of Monster are skipped.
							if(chr.GetType() != typeof(Monster))
								continue;
							Vector2 chrPos = chr.transform.localPosition,
								v = chrPos - pos;
							float sqrMag = v.sqrMagnitude;
							if(sqrNearest > sqrMag)
							{
								sqrNearest = sqrMag;
								nearestChr = chr;
							}
						}

                        // Squared values avoid a square root. Example: targetDistance 100 gives
                        // 10000; a monster 80 away (6400) is targeted.
                        float sqrTargetDistance = fight.targetDistance * fight.targetDistance;
                        if (sqrNearest <= sqrTargetDistance)
						{
							TargetCharacter(nearestChr);
							DropHero(nearestChr);
							return;
						}
					}
					// Nothing in range: the hero command is cancelled.
					dragging = Dragging.Null;
					tileSelecting = TileSelecting.Null;
				}
			}
			else if(tileSelecting == TileSelecting.Soldier)
			{
				// A release off a valid tile passes null, which destroys any held soldier and
				// clears the modes.
				if(tile != null && tile.canStay)
					DropSoldier(tile);
				else
					DropSoldier(null);
			}
		}
		
		/// <summary>
		/// While hero targeting, the character under the drag becomes the target and the tile hover
		/// is cleared. The selected hero cannot target itself.
		/// </summary>
		public void OnDragOverChr(Character pChr)
		{
			if(!sceneInputEnabled)
				return;
			if(!InputEnabled(pChr, InputFlags.Disabled))
				return;
			
			if(tileSelecting == TileSelecting.Hero)
			{
				targetTile = null;
				if(selectedHero != pChr)
				{
					TargetCharacter(pChr);
				}
			}
		}
		
		/// <summary>
		/// Clears the target only when leaving the current target during an active press.
		/// </summary>
		public void OnDragOutChr(Character pChr)
		{
			if(!sceneInputEnabled)
				return;
			if(!InputEnabled(pChr, InputFlags.Disabled))
				return;
			
			if(!UICamera.currentTouch.pressStarted)
				return;

			if(targetChr == pChr)
			{
				UntargetCharacter(null);
			}
		}
		
		/// <summary>
		/// In hero mode the tile replaces any character target. In soldier mode a tile that is not
		/// droppable clears the hover instead.
		/// </summary>
		public void OnDragOverFloor(UIFloorTile pTile)
		{
			if(!sceneInputEnabled)
				return;
			if(!pTile.canStay)
				return;

			if(tileSelecting == TileSelecting.Hero)
			{
				targetTile = pTile;
				UntargetCharacter(null);
			}
			else if(tileSelecting == TileSelecting.Soldier)
			{
				if(! pTile.droppable)
				{
					targetTile = null;
					return;
				}

				targetTile = pTile;
			}
		}
		
		/// <summary>
		/// Clears only when leaving the hovered tile, so an out event that arrives after the next
		/// tile's over event keeps the new hover.
		/// </summary>
		public void OnDragOutFloor(UIFloorTile pTile)
		{
			if(!sceneInputEnabled)
				return;
			if(!pTile.canStay)
				return;

			if(!UICamera.currentTouch.pressStarted)
				return;

			if(tileSelecting == TileSelecting.Hero || tileSelecting == TileSelecting.Soldier)
			{
				if(mTargetTile == pTile)
					targetTile = null;
			}
		}
		
		/// <summary>
		/// Starting a box drag enters soldier mode, which highlights the droppable tiles.
		/// </summary>
		public void OnDragStart(UISoldierBox pBox)
		{
			if(!sceneInputEnabled)
				return;
			if(debugInput)
				Debug.Log("OnDragStart " + pBox);
			tileSelecting = TileSelecting.Soldier;
		}
		bool showArrow;
		public void OnDragStart(Character pChr)
		{
			if(!sceneInputEnabled)
				return;
			if(!InputEnabled(pChr, InputFlags.Disabled))
				return;
			showArrow = true;
		}
		
		public void OnDragEnd(Character pChr)
		{
			if(!sceneInputEnabled)
				return;
			if(!InputEnabled(pChr, InputFlags.Disabled))
				return;
			if(debugInput)
				Debug.Log("OnDragEnd " + pChr + " tile " + mTargetTile + " chr " + targetChr, mTargetTile);
            showArrow = false;
            if (tileSelecting == TileSelecting.Hero)
			{
				DragEnd(UICamera.currentTouch.current);
			}
		}

		/// <summary>
		/// Example: pressing a new hero arms it with heroCheckedWhenDown false, and releasing
		/// toggles that to true, so it stays armed. Pressing the same hero again and releasing
		/// toggles it to false, so it is disarmed and drawn at 0.3 alpha.
		/// </summary>
		private void SelectHero(Hero pHero)
		{
			if(pHero == null)
			{
				selectedHero = null;
				SetSelection(false, false);
				fight.UpdateHeroGUI(null);
				
				tileSelecting = TileSelecting.Null;
				
				if(labelSkill != null)
					labelSkill.text = string.Empty;
				if(uiSkill != null)
					uiSkill.SetSkill(null);
				for(int i = 0; i < soldierBoxes.Length; ++i)
				{
					UISoldierBox slider = soldierBoxes[i];
					slider.isChecked = false;
					slider.SetSkill(null);
				}
				// Cancels any pending soldier drop; it does nothing when no box is selected.
				DropSoldier(null);
			}
			else
			{
				if(selectedHero != pHero)
					heroCheckedWhenDown = false;
				// The selection effect replays only for a new hero or when re-arming the same one.
				if(selectedHero != pHero || ! heroChecked)
				{
					selectedHero = pHero;
					
					PlaySelectingSfx(selectedHero);
				}

				heroChecked = true;
				SetSelection(true, true);
				fight.UpdateHeroGUI(selectedHero);
				
				dragging = Dragging.Hero;
				tileSelecting = TileSelecting.Hero;
				
				if(labelSkill != null)
					labelSkill.text = selectedHero.skill1.data.name;
				if(uiSkill != null)
					uiSkill.SetSkill(selectedHero.skill1);
				for(int i = 0; i < soldierBoxes.Length; ++i)
				{
					UISoldierBox slider = soldierBoxes[i];
					slider.isChecked = false;
					// Needs the hero's boxSkills to have at least as many entries as soldierBoxes.
					slider.SetSkill(selectedHero.boxSkills[i]);
				}
			}
		}

		/// <summary>
		/// Toggles the armed state on release and ends any hero drag or hover.
		/// </summary>
		void CheckHero(Hero pHero)
		{
			heroCheckedWhenDown = !heroCheckedWhenDown;
			heroChecked = heroCheckedWhenDown;
			
			SetSelection(true, heroChecked);

			dragging = Dragging.Null;
			tileSelecting = TileSelecting.Null;
			targetTile = null;
		}

		/// <summary>
		/// A null box unchecks the previous one. Otherwise the other boxes are unchecked and the
		/// chosen box's own isChecked is left alone. Either way the selected hero is disarmed but
		/// stays selected.
		/// </summary>
		void SelectSoldier(UISoldierBox pBox)
		{
			if(debugInput)
				Debug.Log("selectedBox " + (selectedBox == null? "null" : selectedBox.ToString())
					+ " -> " + (pBox == null? "null" : pBox.ToString()));
			if(pBox == null)
			{
				tileSelecting = TileSelecting.Null;
				if(selectedBox != null)
					selectedBox.isChecked = false;
			}
			else
			{
				dragging = Dragging.Soldier;
				tileSelecting = TileSelecting.Soldier;
				
				for(int i = 0; i < soldierBoxes.Length; ++i)
				{
					UISoldierBox slider = soldierBoxes[i];
					if(slider != pBox)
						slider.isChecked = false;
				}
			}
			selectedBox = pBox;

			if(selectedHero != null)
			{
				heroCheckedWhenDown = false;
				heroChecked = false;
				SetSelection(true, false);
			}
		}

		/// <summary>
		/// Movement is blocked by the selected hero's name being in the immobile list, not by the
		/// target's.
		/// </summary>
		void DropHero(Character pChr)
		{
			if(selectedHero == null)
				return;
			if(!InputEnabled(selectedHero, InputFlags.Immobilized))
				return;
			selectedHero.targetChr = pChr;
			DropHero();
		}
		
		void DropHero(UIFloorTile pTile)
		{
			if(selectedHero == null)
				return;
			if(!InputEnabled(selectedHero, InputFlags.Immobilized))
				return;
			
			selectedHero.MoveTo(pTile);
			targetTile = null;

			// Listeners hear only moves onto an actual tile.
			if(onHeroMove != null && pTile != null)
			{
				onHeroMove(selectedHero.gameObject, pTile.gameObject);
			}

			DropHero();
		}
		void DropHero()
		{
		}
		// unused usually
		void DropHero1()
		{
			heroCheckedWhenDown = false;
			heroChecked = false;
			SetSelection(true, false);
			dragging = Dragging.Null;
			tileSelecting = TileSelecting.Null;
		}
		
		void DropSoldier(UIFloorTile pTile)
		{
			if(selectedBox == null)
				return;
			// A tile that is not droppable is treated as a cancel.
			if(pTile != null && ! pTile.droppable)
				pTile = null;
			
			if(pTile == null)
			{
				if(holdingSoldier)
				{
					UnityEngine.Object.Destroy(holdingSoldier.gameObject);
					holdingSoldier = null;
				}
			}
			else
			{
				if(soldierDropped != null && pTile != null)
				{
					bool bInTutorial = soldierDropped(selectedBox.gameObject, pTile.gameObject);
					// A veto returns before the modes are cleared, so the box selection and
					// soldier mode stay active.
					if(!bInTutorial)
						return;
				}

				// The tile only decides whether the drop happens; the landing point comes from the
				// mouse. Outside the hero area it is clamped. Example: tile vector (5, 2) with
				// numHeroStayTileX 3 becomes (2, 2), and the point moves to that tile's position.
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				Vector3 local = Camera.main.transform.InverseTransformPoint(pos);
				Vector3 tile = (Vector3)Fight.PosToTileVector(local);
				if (tile.x < 0 || tile.x > Fight.numHeroStayTileX - 1 || tile.y < 0 || tile.y > Fight.numTileY - 1)
				{
					tile.x = Mathf.Clamp(tile.x, 0, Fight.numHeroStayTileX - 1);
					tile.y = Mathf.Clamp(tile.y, 0, Fight.numTileY - 1);
					local = (Vector3)Fight.TileVectorToPos(tile);
				}

                {
                    // The new hero starts at the box, and the cannon sends it to the landing
                    // point.
                    Hero hero = fight.heroTeam1.CreateHero(selectedBox.skill.heroData, selectedBox.transform.localPosition);
                    uiCannon.Fire(hero, selectedBox.transform.localPosition, local);
                }

                // The used box gets its own cooldown, and every other box with a skill gets the
                // global cooldown.
                foreach (UISoldierBox slider in soldierBoxes)
				{
					if (selectedBox == slider)
						slider.skill.BeginCooldown();
					else if (slider.skill != null)
						slider.skill.BeginCooldown(MonoSingleton<Fight>.Instance.globalCooldown);
				}

				targetTile = null;
				holdingSoldier = null;

				// Unchecks the box and clears selectedBox, ending soldier selection.
				SelectSoldier(null);

			}
			
			dragging = Dragging.Null;
			tileSelecting = TileSelecting.Null;
		}

		GameObject selectionSfx;
		UISprite selectionSpr;
		float alpha;
		GameObject arrow;
		GameObject targetSfx;
		Animation targetAnim;
		GameObject rangeSfx, rangeCircle, rangePlane;
		Vector3 rangeOffset;
		Animator rangeAnimator;
		/// <summary>
		/// rangeSfx is left unset here; PlaySelectingSfx chooses the circle or the plane later.
		/// </summary>
		void InitInputSfx()
		{
			selectionSfx = Utils.FindChildR(fight.transform, "Selection").gameObject;
			selectionSpr = selectionSfx.GetComponent<UISprite>();
			arrow = Utils.FindChildR(fight.transform, "Arrow").gameObject;
			targetSfx = Utils.FindChildR(fight.transform, "TargetSfx").gameObject;
			targetAnim = targetSfx.transform.parent.GetComponent<Animation>();
			rangeCircle = Utils.FindChildR(fight.transform, "RangeCircle").gameObject;
			rangePlane = Utils.FindChildR(fight.transform, "RangePlane").gameObject;
			rangeAnimator = rangeCircle.transform.parent.GetComponent<Animator>();
			rangeAnimator.enabled = false;
		}

		public void ResetInputSfx()
		{
			selectionSfx.SetActive(false);
			arrow.SetActive(false);
			targetSfx.SetActive(false);
			rangeCircle.SetActive(false);
			rangePlane.SetActive(false);
			// The setter returns early when the state is already 0, so rangeSfx, which may still
			// be null at construction, is touched only if an effect was showing.
			selectingSfxState = 0; // off
		}


		Character targetChr;
		AnimationState targetLoopState;
		
		/// <summary>
		/// A character that is not targetable clears the touch's current object, so the release
		/// does not resolve onto it. A destroyed target unsubscribes itself through beginDestroy.
		/// </summary>
		void TargetCharacter(Character pChr)
		{
			if(targetChr == pChr)
				return;
			if(pChr != null && ! pChr.targetable)
			{
				UICamera.currentTouch.current = null;
				return;
			}
			targetChr = pChr;
			targetChr.beginDestroy += UntargetCharacter;
			targetSfx.SetActive(true);
			UITexture texture = targetSfx.GetComponent<UITexture>();
			if(pChr.GetType() == typeof(Monster))
			{
				// Exact Monster type is drawn red, and all other characters white.
				texture.color = Color.red;
			}
			else
			{
				texture.color = Color.white;
			}
			targetAnim.Rewind();
			targetAnim.Play("Target");
			targetAnim.PlayQueued("TargetLoop");
			// Keeps the last animation state the enumerator yields, whose normalizedTime later
			// expires the marker.
			IEnumerator animStateEnum = targetAnim.GetEnumerator();
			while(animStateEnum.MoveNext())
			{
				targetLoopState = (AnimationState)animStateEnum.Current;
			}
		}
		
		/// <summary>
		/// The argument is ignored; the signature exists to match beginDestroy.
		/// </summary>
		void UntargetCharacter(Character pChr)
		{
			if(targetChr == null)
				return;
			targetChr.beginDestroy -= UntargetCharacter;
			targetChr = null;
			targetSfx.SetActive(false);
			targetAnim.Stop();
			targetLoopState = null;
		}

		public void UpdateInputSfx()
		{
			// position target sfx
			if(targetChr != null)
			{
				if(targetSfx.activeSelf)
				{
					// Follows the target's x and y; the new vector puts z at 0.
					targetSfx.transform.localPosition = new Vector3(targetChr.transform.localPosition.x, targetChr.transform.localPosition.y);
				}
			}
			// position selection sfx
			if(selectedHero != null)
			{
				if(mSelectingSfxState != 1) // old position during select anim
				{
					selectionSfx.transform.localPosition = new Vector3(selectedHero.transform.localPosition.x, selectedHero.transform.localPosition.y);
				}
			}
			// range
			UpdateSelectingSfxState();
			// The range effect sits on the hovered tile if there is one, otherwise on the hero,
			// plus the skill's offset.
			if(rangeSfx != null)
			{
				if(rangeSfx.activeSelf)
				{
					if(mTargetTile != null)
					{
						rangeSfx.transform.localPosition = new Vector3(mTargetTile.transform.localPosition.x, mTargetTile.transform.localPosition.y) + rangeOffset;
					}
					else if(selectedHero != null)
					{
						rangeSfx.transform.localPosition = new Vector3(selectedHero.transform.localPosition.x, selectedHero.transform.localPosition.y) + rangeOffset;
					}
				}
			}
			
			// arrow
			UpdateArrow();

			// After release, the marker is removed once that state's normalizedTime passes 2.
			if(!showArrow && targetLoopState != null && targetLoopState.normalizedTime > 2f)
				UntargetCharacter(null);
		}

		/// <summary>
		/// Stores alpha so FadeSelection can fade back in to it: 1 when armed, 0.3 when only
		/// selected.
		/// </summary>
		void SetSelection(bool bEnabled, bool bAlphaOne)
		{
			selectionSpr.enabled = bEnabled;
			alpha = bAlphaOne? 1f : 0.3f;
			selectionSpr.alpha = alpha;
		}

		/// <summary>
		/// Acts only for the selected hero, tweening over 0.5 seconds.
		/// </summary>
		public void FadeSelection(Character pChr, bool bIn = true)
		{
			if(selectedHero == pChr)
			{
				if(bIn)
				{
					TweenAlpha.Begin(selectionSpr.gameObject, 0.5f, alpha);
				}
				else
				{
					TweenAlpha.Begin(selectionSpr.gameObject, 0.5f, 0f);
				}
			}
		}

		/// <summary>
		/// Sizes use tile units. Example: tileWidth 100 and range 1.5 give a 300-wide circle. Melee
		/// keeps that width and sets the height from meleeRange. Other types scale the plane by
		/// attackRect and shift it by the rect's center x.
		/// </summary>
		void PlaySelectingSfx(Character pChr)
		{
			Skill skill = pChr.basicSkill;
			if(rangeSfx != null)
				rangeSfx.SetActive(false);
			switch(skill.data.rangeType)
			{
				case RangeType.Circle:
					rangeSfx = rangeCircle;
					float size = Fight.tileWidth * skill.range * 2f;
					rangeSfx.transform.localScale = new Vector3(size, size);
					rangeOffset = Vector3.zero;
					break;
				case RangeType.Melee:
					rangeSfx = rangeCircle;
					size = Fight.tileWidth * skill.range * 2f;
					rangeSfx.transform.localScale = new Vector3(size, Fight.tileHeight * (VariableTable.meleeRange + 0.5f) * 2f);
					rangeOffset = Vector3.zero;
					break;
				default:
					rangeSfx = rangePlane;
					rangeSfx.transform.localScale =  new Vector3(skill.attackRect.width, skill.attackRect.height) * Fight.tileWidth;
					rangeOffset = new Vector3(skill.attackRect.center.x, 0, 0) * Fight.tileWidth;
					break;
			}
			selectingSfxState = 1;
		}
		
		readonly int rangeSelectHash = Animator.StringToHash("Base Layer.Select");
		readonly int rangeShowHash = Animator.StringToHash("Base Layer.RangeShow");

		/// <summary>
		/// States are 0 off, 1 select, 2 wait, 3 selectEnd, 4 rangeshow and 5 rangehide. Entering 1
		/// from any other state first passes through 0, which resets the animator and hides the
		/// effect.
		/// </summary>
		int selectingSfxState
		{
			set
			{
				if(mSelectingSfxState == value)
					return;
				if(value == 1 && mSelectingSfxState != 0)
					selectingSfxState = 0;
				mSelectingSfxState = value;
				switch(mSelectingSfxState)
				{
					case 0: // off
						rangeAnimator.enabled = false;
						rangeSfx.SetActive(false);
						break;
					case 1: // select
						rangeAnimator.enabled = true;
						rangeAnimator.Play(rangeSelectHash, 0, 0);
						rangeSfx.SetActive(false);
						break;
					case 2: // wait
						break;
					case 3: // selectEnd
						selectionSfx.SetActive(true);
						rangeSfx.SetActive(true);
						break;
					case 4: // rangeshow
						rangeAnimator.enabled = true;
						rangeAnimator.Play(rangeShowHash, 0, 0);
						rangeSfx.SetActive(true);
						break;
					case 5: // rangehide
						break;
				}
			}
		}
		int mSelectingSfxState;
		/// <summary>
		/// Runs each frame. State 4 lasts until the hover clears, then goes to 0. Hovering a tile
		/// in hero mode enters 4. Without hero mode or a checked hero the state goes to 5.
		/// Otherwise 1 becomes 2 and 2 becomes 3, one step per frame, which shows the effects.
		/// State 3 turns off once the Select clip passes its end.
		/// </summary>
		void UpdateSelectingSfxState()
		{
			if(mSelectingSfxState == 4)
			{
				if(mTargetTile == null)
					selectingSfxState = 0;
				return;
			}
			if(tileSelecting == TileSelecting.Hero && mTargetTile != null)
			{
				selectingSfxState = 4;
				return;
			}
			if(mSelectingSfxState == 0)
				return;
			if(tileSelecting != TileSelecting.Hero
				&& ! heroCheckedWhenDown) // selected 
			{
				selectingSfxState = 5;
				return;
			}
			if(mSelectingSfxState == 1 || mSelectingSfxState == 2) // select || wait
			{
				selectingSfxState = mSelectingSfxState + 1;
			}
			else
			{
				AnimatorStateInfo animState = rangeAnimator.GetCurrentAnimatorStateInfo(0);
				if(mSelectingSfxState == 3 && animState.nameHash == rangeSelectHash
					 && animState.normalizedTime > 1f)
				{
					selectingSfxState = 0; // off
				}
				   
			}
		}

		/// <summary>
		/// Shown only for a soldier drag or selection with a box and scene input on. Example: box
		/// at (0, 0) and mouse at (30, 40) give width 50, midpoint (15, 20) and an angle of about
		/// 53.13 degrees.
		/// </summary>
		void UpdateArrow()
		{
			if((dragging != Dragging.Soldier && tileSelecting != TileSelecting.Soldier)
				|| selectedBox == null || ! sceneInputEnabled)
			{
				if(arrow.activeSelf)
					arrow.SetActive(false);
				return;
			}
			if(!arrow.activeSelf)
				arrow.SetActive(true);
			
			Vector3 vFrom = selectedBox.transform.localPosition;
			Vector2 v = new Vector2(vFrom.x - fight.lastMousePos.x, vFrom.y - fight.lastMousePos.y);
			float len = v.magnitude;
			arrow.GetComponent<UITexture>().width = (int)len;
			// Keeps the arrow's own z so it stays on its layer.
			float z = arrow.transform.localPosition.z;
			Vector3 mid = (vFrom + fight.lastMousePos) * 0.5f;
			mid.z = z;
			arrow.transform.localPosition = mid;
			
			float angle = Mathf.Atan2 (v.y, v.x) * Mathf.Rad2Deg;
			Quaternion q = Quaternion.AngleAxis (angle, Vector3.forward);
			arrow.transform.localRotation = q;
		}
	}
}
