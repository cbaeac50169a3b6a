/*
 * Drives a card detail panel that shows one card, either a table entry (CardTable.Item) or an
 * owned card (OwnCardData), as a base-stats page, a skills page or an equipment-pairing page.
 * Callers store the card with SetDataInfo or BindCurrentPlayerCard and then call Render, which
 * picks the part, raises allowUpdateOnce and activates the panel. OnOnceUpdate renders whichever
 * part is current: it swaps the per-part prefab under the child named by MAIN_CONTENT_NAME only
 * when the part changed, then fills it through the Render*Part methods. Most views are looked up
 * by child path under that content child on each access, because the child is replaced on a swap.
 * The equipment page lists candidate cards, wires click and double-click handlers on two seats,
 * changes equips in memory and sends them to OwnCardService through SaveEquip. Dependency and
 * OnBack hold the panel to return to when Back or TransformToRetrieve runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CardDefense;
using AlbeRex;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace CardDefense
{
	/// <summary>
	/// Names the prefab path for this panel; it lies in the same folder as RESOURCE_DIR, from which
	/// the per-part content prefabs are also loaded.
	/// </summary>
	[Prefab("Game/Others/Panel_CardInfo")]
	public class PanelCardInfo : BaseGamePanel<PanelCardInfo>, IGamePanel
	{
		/// <summary>
		/// Toggleable buttons in Features01; getComposition maps DeckButton to the child
		/// "02_cardinfo_deck" and EquipButton to "03_cardinfo_equip".
		/// </summary>
		public enum Composition
		{
			DeckButton,
			EquipButton,
		}

		/// <summary>
		/// Page shown by the panel. OnOnceUpdate handles only Base, Skills and Equip; None and
		/// Weapon reach its default branch, which logs a warning and leaves _LastPart unchanged.
		/// None is the default value of _LastPart, so the first render always counts as a part
		/// change.
		/// </summary>
		public enum Part
		{
			None,
			Base,
			Skills,
			Weapon,
			Equip,
		}
		
		/// <summary>
		/// 主要內容器實體名稱
		/// 這個物件主要分成好幾個子scene
		/// </summary>
		public const string MAIN_CONTENT_NAME = "Content";

		/// <summary>
		/// 子scene的目錄
		/// </summary>
		public const string RESOURCE_DIR = "Game/Others/";
		/// <summary>
		/// 卡面實體名稱
		/// </summary>
		public const string KEY_CARD_VIEW = "CardArtwork";
		/// <summary>
		/// 簡單角色屬性資訊界面
		/// </summary>
		public const string KEY_SOLDIER_VIEW = "SoldierList";
		/// <summary>
		/// Child names looked up in the loaded content; KEY_LV_LABEL and KEY_COST_LABEL also serve
		/// as switch labels in the LeftValue pass of RenderBaseInfo.
		/// </summary>
		public const string KEY_PROPERTY_VIEW = "properties";
		public const string KEY_MODEL_CONTAINER = "ModelContainer";
		public const string KEY_LV_LABEL = "Level";
		public const string KEY_COST_LABEL = "Cost";

		/// <summary>
		/// 角色等級花費的物件實體名稱
		/// </summary>
		public const string KEY_CHARACTER_INFO_CONTAINER = "CharacterInfos";

		/// <summary>
		/// Empty until FullScreenVector3 is first read, then holds the cached value.
		/// </summary>
		private Vector3? _FullScreenVector3;

		/// <summary>
		/// Panel to show again on Back; Clear destroys it, and TransformToRetrieve destroys it
		/// under the conditions given there.
		/// </summary>
		public GameObject Dependency;

		/// <summary>
		/// Runs after Back has hidden this panel and re-shown Dependency; Clear drops it.
		/// </summary>
		public EventDelegate.Callback OnBack;

		private Transform mFeatures01;

		/// <summary>
		/// Tab group whose OnSelect, set in RealInit, maps tab names to CurrentPart.
		/// </summary>
		private ExampleTabGroup mFeatures02;

		private Transform mFeatures03;

		private UILabel _DepictionLabel;

		private UISprite _Depiction;

		private UISprite _Decoration;

		/// <summary>
		/// GameObject of the list entry last clicked in RenderEquipItems; selectEquipItem and
		/// selectEquipData read its icon Parameter, and RenderEquipPart and the detach handlers
		/// reset it to null.
		/// </summary>
		private GameObject selectUICard;

		private UISprite mWeaponTypeTab;

		/// <summary>
		/// Part whose content prefab is currently loaded; compared with _CurrentPart so the same
		/// part rendered again reuses the loaded prefab.
		/// </summary>
		private Part _LastPart;

		/// <summary>
		/// List entry currently marked with the Equipped prompt for the pairing in the seats; each
		/// equip change clears its prompt before it is reassigned to the new entry.
		/// </summary>
		private UICardIcon lastEquippedOnBox;

		/// <summary>
		/// Owned-card collection fetched in RealInit; used to map table items to owned records and
		/// to fill the candidate list.
		/// </summary>
		private OwnCardCollection ownCardCollection;

		/// <summary>
		/// Slot 0 holds the main card (CardTable.Item or OwnCardData), slot 1 a
		/// Dictionary&lt;CharacterEquip, object&gt; of its equips, or null.
		/// </summary>
		private object[] dataArr = new object[2];

		/// <summary>
		/// Last requested visibility per composition, kept so determineActiveComposition can
		/// reapply it after a part render has reset the buttons.
		/// </summary>
		private Dictionary<Composition, bool> _activeCompositionDic = new Dictionary<Composition, bool>();

		/// <summary>
		/// Starts at Base, so a render without an explicit part shows the base page.
		/// </summary>
		private Part _CurrentPart = Part.Base;

		/// <summary>
		/// Per-part tab lookup read in OnOnceUpdate; entries only appear through the setter
		/// overload of FeaturesPartTab.
		/// </summary>
		private Dictionary<Part, ExampleTab> mFeaturesTabDic = new Dictionary<Part, ExampleTab>();

		#region importance

		/// <summary>
		/// Reports done only when the base panel and the shared FileLoader both do; the voice
		/// playback on a model click loads through FileLoader.
		/// </summary>
		public override bool isFullyDone
		{
			get { return base.isFullyDone && FileLoader.isDone; }
		}

		/// <summary>
		/// Swaps the first two components of the pretty screen vector and drops z, caching the
		/// result: a returned (1136, 640, 0) is cached as (640, 1136, 0). EventOnLargeIconClick
		/// compares the artwork collider size with this value.
		/// </summary>
		protected Vector3 FullScreenVector3
		{
			get
			{
				if (!_FullScreenVector3.HasValue)
				{
					var screen = NGUIUtil.GetPrettyScreenVector3();
					_FullScreenVector3 = new Vector3(screen.y, screen.x);
				}
				return _FullScreenVector3.Value;
			}
		}

		/// <summary>
		/// The setter also raises the inherited allowUpdateOnce flag; the tab callbacks in
		/// RealInit, the equip button and the weapon icon tap all change pages through it.
		/// </summary>
		public Part CurrentPart
		{
			get { return _CurrentPart; }
			set
			{
				_CurrentPart = value;
				allowUpdateOnce = true;
			}
		}
		/// <summary>
		/// Reads the button's actual visibility in Features01, not the stored request; false when
		/// the button child is absent.
		/// </summary>
		public bool ActiveComposition(Composition composition)
		{
			Transform t = getComposition(composition);
			if (t != null)
			{
				return t.gameObject.activeSelf;
			}
			return false;
		}

		/// <summary>
		/// While allowUpdateOnce is raised (Render and the CurrentPart setter raise it before a
		/// rebuild) the change is only recorded, and determineActiveComposition applies it when the
		/// Base or Skills page finishes rendering; otherwise it also takes effect at once. In both
		/// cases the latest value overwrites the dictionary entry.
		/// </summary>
		public void ActiveComposition(Composition composition, bool active)
		{			
			if (!allowUpdateOnce)
			{
				activeComposition(composition, active);
			}
			if (!_activeCompositionDic.ContainsKey(composition))
			{
				_activeCompositionDic.Add(composition, active);
			}
			else
			{
				_activeCompositionDic[composition] = active;
			}
		}

		/// <summary>
		/// Replaces both slots together; BindCurrentPlayerCard calls this after deriving the
		/// equips.
		/// </summary>
		public void SetDataInfo(object main, Dictionary<CharacterEquip, object> equipInfos)
		{
			dataArr[0] = main;
			dataArr[1] = equipInfos;
		}

		/// <summary>
		/// Builds an equips map holding only the Weapon slot, taken from the table item's GetEquip
		/// or the owned card's Equip; for null or any other type the map stays null. Render has to
		/// follow to show the card.
		/// </summary>
		public void BindCurrentPlayerCard(object main)
		{
			Dictionary<CharacterEquip, object> equips = null;
			if (main != null)
			{
				if (main is CardTable.Item)
				{
					equips = new Dictionary<CharacterEquip, object>();
					equips.Add(CharacterEquip.Weapon, ((CardTable.Item)main).GetEquip(CharacterEquip.Weapon));
				}
				else if (main is OwnCardData)
				{
					equips = new Dictionary<CharacterEquip, object>();
					equips.Add(CharacterEquip.Weapon, ((OwnCardData)main).Equip(CharacterEquip.Weapon));
				}
			}
			SetDataInfo(main, equips);
		}

		/// <summary>
		/// Returns slot 0 as stored; callers test its runtime type themselves.
		/// </summary>
		public object GetMainInfo()
		{
			return dataArr[0];
		}

		/// <summary>
		/// Direct cast of slot 1, so the stored value must be null or this dictionary type.
		/// </summary>
		public Dictionary<CharacterEquip,object> GetEquipInfos()
		{
			return (Dictionary<CharacterEquip,object>) dataArr[1];
		}

		/// <summary>
		/// Null when no map is set or the slot has no entry; a slot stored as null also gives null.
		/// </summary>
		public object GetEquipInfo(CharacterEquip ce)
		{
			Dictionary<CharacterEquip,object> equip = GetEquipInfos();
			if (equip != null)
			{
				return equip.ContainsKey(ce) ? equip[ce] : null;
			}
			return null;
		}

		/// <summary>
		/// Normalises the slot's value to a table item, unwrapping an OwnCardData through CardItem;
		/// LoadCharacterModel prefers this weapon over the card's own.
		/// </summary>
		public CardTable.Item GetEquipCardInfo(CharacterEquip ce)
		{
			object info = GetEquipInfo(ce);
			if (info != null)
			{
				if (info is CardTable.Item)
				{
					return (CardTable.Item) info;
				}
				if (info is OwnCardData)
				{
					return ((OwnCardData) info).CardItem;
				}
			}
			return null;
		}
		
		
		
		/// <summary>
		/// Default entry point, showing the base page.
		/// </summary>
		public void Render()
		{
			Render(Part.Base);
		}
		
		/// <summary>
		/// Resolves the table item of the main card. Fight cards open on the requested part, equip
		/// cards are forced to Part.Equip whatever was asked, and in both cases the panel is
		/// activated with allowUpdateOnce raised. Any other card type never opens the panel; it
		/// shows the MaterialTips dialogue with the related item's memo, or the card's own memo
		/// when there is no related item. A null main card does nothing, and an unknown main type
		/// is only logged.
		/// </summary>
		public void Render(Part part)
		{
			var main = GetMainInfo();
			if (main != null)
			{
				CardTable.Item cardData = null;
				if (main is CardTable.Item)
				{
					cardData = (CardTable.Item) main;
				}
				else if (main is OwnCardData)
				{
					cardData = ((OwnCardData)main).CardItem;
				}
				else
				{
					Debug.LogError(String.Format("{0}::Render - unknow '{1}'", this, main));
					return;
				}

				if (cardData.cardType == CardTable.IC.type.fight || cardData.cardType == CardTable.IC.type.equip)
				{
					allowUpdateOnce = true;
					_CurrentPart = cardData.cardType == CardTable.IC.type.fight ? part : Part.Equip;
					
					NGUITools.SetActive(gameObject, true);	
				}
				else
				{
					var t = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.MaterialTips, DialogueWindowTable.DefaultTriggerDic);
					if (t != null)
					{
						var rcd = cardData.GetRelateItem();
						t.ReplaceSymbolOfMessageText(rcd != null ? rcd.itemMemo : cardData.memo);
					}
				}
			}
		}
		
		/// <summary>
		/// Each view is guarded because its getter can come back empty once content is unloaded.
		/// LvLabel and CostLabel create their container and label when missing, so this reset can
		/// add them to the content. base.Clear runs last, after this panel's own state is released.
		/// </summary>
		public override void Clear()
		{
			if (Dependency != null)
			{
				Dependency.Destroy();
				Dependency = null;
			}

			if (OnBack != null)
			{
				OnBack = null;
			}

			if (ModelContainer != null)
			{
				ModelContainer.ClearChilds(false);
			}

			if (CardArtwork != null)
			{
				CardArtwork.Clear();
				CardArtwork.mainTexture = null;
			}

			if (SimplePropertyView != null)
			{
				SimplePropertyView.Clear();
			}

			if (LvLabel != null)
			{
				LvLabel.text = "0 / 0";
			}

			if (CostLabel != null)
			{
				CostLabel.text = "0";
			}

			selectUICard = null;
			
			base.Clear();
		}		

		/// <summary>
		/// Both overloads record the panel to return to; a later call replaces the previous
		/// Dependency and callback without destroying the old object.
		/// </summary>
		public void SetPrePanel(IGamePanel panel, EventDelegate.Callback call = null)
		{
			Dependency = panel.gameObject;
			OnBack = call;
		}

		public void SetPrePanel(GameObject panel, EventDelegate.Callback call = null)
		{
			Dependency = panel;
			OnBack = call;
		}

		/// <summary>
		/// Hides first, then shows the previous panel and runs OnBack last, so the callback runs
		/// with the previous panel already shown.
		/// </summary>
		public void Back()
		{
			Hide();
			if (Dependency != null)
			{
				Dependency.Show();
			}
			if (OnBack != null)
			{
				OnBack();
			}
		}
		
		/// <summary>
		/// Does nothing until content with a ModelContainer child is loaded.
		/// </summary>
		public void ActiveModelContainer(bool s)
		{
			Transform trans = ModelContainer;
			if (trans != null)
			{
				NGUITools.SetActive(trans.gameObject, s);
			}
		}

		/// <summary>
		/// Show and Hide both act through SetActiveChildren on this object instead of the base
		/// panel's own Show and Hide.
		/// </summary>
		public override void Show()
		{
			gameObject.SetActiveChildren(true);
		}

		public override void Hide()
		{
			gameObject.SetActiveChildren(false);
		}
		
		/// <summary>
		/// Leaves for the Retrieve part of PanelCombine. When PanelCombine is awake, Dependency is
		/// destroyed only if it is neither PanelCombine itself nor the Target of one of its system
		/// parts, and the part switch runs from the wait panel's callback. Otherwise Dependency is
		/// destroyed whenever set and GameEvents.GotoCombine performs the switch. This panel hides
		/// in both cases.
		/// </summary>
		public void TransformToRetrieve()
		{
			if (PanelCombine.IsAwake)
			{
				if (Dependency != null && Dependency != PanelCombine.Instance.gameObject)
				{
					var allPart = PanelCombine.Instance.SystemPartDic.Values.CastList<MainBase>();
					var isAny = allPart.Any(m => m != null && m.Target.gameObject == Dependency);
					if (!isAny)
					{
						Dependency.Destroy();
						Dependency = null;	
					}
				}
				var wait = BetterWaitPanel.Instance;
				wait.Play(() => { PanelCombine.Instance.CurrentPart = PanelCombine.Part.Retrieve; });
			}
			else
			{
				if (Dependency != null)
				{
					Dependency.Destroy();
					Dependency = null;	
				}
				GameEvents.GotoCombine(PanelCombine.Part.Retrieve, null);
			}
			Hide();
		}
		
		#endregion
		
		#region uguie

		/// <summary>
		/// Found or created under the current content on each access, because content prefabs are
		/// replaced per part. On an icon that reports not initialized it sets the artwork style and
		/// hooks EventOnLargeIconClick; icons that already report initialized skip this setup.
		/// </summary>
		public UICardIcon CardArtwork
		{
			get
			{
				const string name = KEY_CARD_VIEW;
				var obj = mainContent.FindChildComponent<UICardIcon>(name);
				if (obj == null)
				{
					obj = mainContent.AddNewChild<UICardIcon>(name, true);
				}
				if (obj != null)
				{
					if (!obj.IsInitialized)
					{
						obj.style = UICardIcon.Style.Artwork;
						obj.CheckInitValid();
						obj.eventTrigger.Add(EventTriggerBehavior.Click, EventOnLargeIconClick);
					}
				}
				return obj;
			}
		}

		/// <summary>
		/// Returns null rather than creating the view when the properties child or its UIField is
		/// missing.
		/// </summary>
		public UIField SimplePropertyView
		{
			get
			{
				var trans = mainContent.Find(KEY_PROPERTY_VIEW);
				if (trans != null)
				{
					var cb = trans.GetComponent<UIField>();
					if (cb != null)
					{
						cb.CheckInitValid();
						return cb;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Cached, but Unity's overloaded null test turns true once the content holding it is
		/// destroyed, so the lookup reruns after a part swap. _Depiction is assigned before
		/// DepictionLabel is touched, so DepictionLabel's call back into this getter returns the
		/// cached value instead of recursing. Depths are raised to stack Decoration, Depiction,
		/// DepictionLabel: with Decoration at 4, a Depiction at 2 becomes 5 and a label at 3
		/// becomes 6.
		/// </summary>
		protected UISprite Depiction
		{
			get
			{
				if (_Depiction == null)
				{
					_Depiction = mainContent.FindChildComponent<UISprite>("Depiction");
					if (_Depiction != null)
					{
						if (_Depiction.atlas == null)
						{
							_Depiction.atlas =
								Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + "CardinfoAtlas");
						}
						if (_Depiction.depth <= Decoration.depth)
						{
							_Depiction.depth = Decoration.depth + 1;
						}
						if (DepictionLabel.depth <= _Depiction.depth)
						{
							DepictionLabel.depth = _Depiction.depth + 1;
						}
					}
				}
				return _Depiction;
			}
		}
		/// <summary>
		/// Searched under Depiction's own transform and given the default font if it has none.
		/// </summary>
		protected UILabel DepictionLabel
		{
			get
			{
				if (_DepictionLabel == null && Depiction != null)
				{
					_DepictionLabel = Depiction.transform.FindChildComponent<UILabel>("DepictionLabel");
					if (_DepictionLabel != null)
					{
						_DepictionLabel.SetIfMissingFont(GameConfigDefined.DefaultFont);
					}
				}
				return _DepictionLabel;	
			}
		}
		/// <summary>
		/// A depth at or below BGUiTexture's is set one above it, so the decoration stacks over the
		/// background.
		/// </summary>
		protected UISprite Decoration
		{
			get
			{
				if (_Decoration == null)
				{
					_Decoration = mainContent.FindChildComponent<UISprite>("Decoration");
					if (_Decoration != null)
					{
						if (_Decoration.atlas == null)
						{
							_Decoration.atlas =
								Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + "CardinfoAtlas");
						}
						if (_Decoration.depth <= BGUiTexture.depth)
						{
							_Decoration.depth = BGUiTexture.depth + 1;
						}
					}
				}
				return _Decoration;
			}
		}
		/// <summary>
		/// Never creates the holder: null when the loaded content has none, which
		/// RenderCharacterModel and ActiveModelContainer check.
		/// </summary>
		protected Transform ModelContainer
		{
			get
			{
				string name = KEY_MODEL_CONTAINER;
				Transform go = mainContent.Find(name);
				return go;
			}
		}
		/// <summary>
		/// Unlike ModelContainer this creates the label, and its container, when missing;
		/// AddMissingComponent then guarantees a UILabel even on a found child that lacked one.
		/// </summary>
		protected UILabel LvLabel
		{
			get
			{
				string name = KEY_LV_LABEL;
				var trans = CharacterInfoContainer.Find(name);
				if (trans == null)
				{
					trans = CharacterInfoContainer.AddNewChild<UILabel>(name, true).transform;
				}
				return NGUITools.AddMissingComponent<UILabel>(trans.gameObject);
			}
		}
		protected UILabel CostLabel
		{
			get
			{
				string name = KEY_COST_LABEL;
				var trans = CharacterInfoContainer.Find(name);
				if (trans == null)
				{
					trans = CharacterInfoContainer.AddNewChild<UILabel>(name, true).transform;
				}
				return NGUITools.AddMissingComponent<UILabel>(trans.gameObject);
			}
		}
		/// <summary>
		/// Created under the content when missing, so LvLabel and CostLabel always have a parent.
		/// </summary>
		private Transform CharacterInfoContainer
		{
			get
			{
				string name = KEY_CHARACTER_INFO_CONTAINER;
				var trans = mainContent.Find(name);
				if (trans == null)
				{
					trans = mainContent.AddNewChild(name, true);
				}
				return trans;
			}
		}
		/// <summary>
		/// Cached like Depiction; a depth of 0 or below is lifted to 5, other depths are kept.
		/// </summary>
		protected UISprite WeaponTypeTab
		{
			get
			{
				if (mWeaponTypeTab == null)
				{
					mWeaponTypeTab = mainContent.FindChildComponent<UISprite>("WeaponTypeTab");
					if (mWeaponTypeTab != null)
					{
						if (mWeaponTypeTab.atlas == null)
						{
							mWeaponTypeTab.atlas =
								Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + "CardDecorationAtlas");
						}
						if (mWeaponTypeTab.depth <= 0)
						{
							mWeaponTypeTab.depth = 5;
						}
					}
				}
				return mWeaponTypeTab;
			}
		}
		
		/// <summary>
		/// Features01 and Features03 are UIGrid children of the panel itself, not of the content,
		/// so they survive LoadPartContent swaps; each is created on first access.
		/// </summary>
		protected Transform Features01
		{
			get
			{
				if (mFeatures01 == null)
				{
					mFeatures01 = transform.AddNewChild<UIGrid>("Features01", true).transform;
				}
				return mFeatures01;
			}
		}
		/// <summary>
		/// Also a child of the panel, created on first access; RealInit hooks its OnSelect.
		/// </summary>
		protected ExampleTabGroup Features02
		{
			get
			{
				if (mFeatures02 == null)
				{
					mFeatures02 = transform.AddNewChild<ExampleTabGroup>("Features02", true);
				}
				return mFeatures02;
			}
		}
		protected Transform Features03
		{
			get
			{
				if (mFeatures03 == null)
				{
					mFeatures03 = transform.AddNewChild<UIGrid>("Features03", true).transform;
				}
				return mFeatures03;
			}
		}

		/// <summary>
		/// Not cached: every call asks for the child named MAIN_CONTENT_NAME, which LoadPartContent
		/// destroys and recreates, so a stored reference would go stale.
		/// </summary>
		protected Transform mainContent
		{
			get { return transform.AddNewChild(MAIN_CONTENT_NAME, true); }
		}

		/// <summary>
		/// True after any part change and on the first render, since _LastPart starts as None.
		/// </summary>
		protected bool isCurrentPartDiffLast
		{
			get { return !(_LastPart == _CurrentPart); }
		}
		#endregion

		#region rendering action

		/// <summary>
		/// Reads the selected entry's Parameter, preferring UICardIcon and falling back to UIIcon,
		/// and reduces it to a table item through ParseCardItem; null with no selection or with
		/// neither component.
		/// </summary>
		private CardTable.Item selectEquipItem
		{
			get
			{
				if (selectUICard != null)
				{
					CardTable.Item equipData = null;
					UICardIcon equipIcon = selectUICard.GetComponent<UICardIcon>();
					if (equipIcon == null)
					{
						UIIcon icon = selectUICard.GetComponent<UIIcon>();
						if (icon != null)
						{ 
							equipData = ParseCardItem(icon.Parameter);	
						}
					}
					else
					{
						equipData = ParseCardItem(equipIcon.Parameter);
					}
					return equipData;
				}
				return null;
			}
		}

		/// <summary>
		/// Owned-card counterpart of selectEquipItem, used by the OwnCardData equip flow; it casts
		/// the UICardIcon Parameter directly.
		/// </summary>
		private OwnCardData selectEquipData
		{
			get
			{
				if (selectUICard != null)
				{
					var equipIcon = selectUICard.GetComponent<UICardIcon>();
					return equipIcon != null ? (OwnCardData) equipIcon.Parameter : null;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Weapon seat of the equip page at Container04/02; a depth of 2 or below is raised to 3.
		/// </summary>
		private UICardIcon mainUIEquipIcon
		{
			get
			{
				var i = mainContent.FindChildComponent<UICardIcon>("Container04/02");
				if (i != null)
				{
					i.CheckInitValid();
					if (i.depth <= 2)
					{
						i.depth = 3;
					}
				}
				return i;
			}
		}
		
		/// <summary>
		/// Character seat at Container04/01, with the same depth floor of 3.
		/// </summary>
		private UICardIcon mainUICharacterIcon
		{
			get
			{
				var i = mainContent.FindChildComponent<UICardIcon>("Container04/01");
				if (i != null)
				{
					i.CheckInitValid();
					if (i.depth <= 2)
					{
						i.depth = 3;
					}
				}
				return i;
			}
		}

		private UILabel mainCharacterBattleLabel
		{
			get
			{
				var path = "Container04/battleLabel";
				var uiLabel = mainContent.FindChildComponent<UILabel>(path);
				return uiLabel;
			}
		}

		/// <summary>
		/// Marker shown while the shown equip has no holder; attaching a weapon or character hides
		/// it.
		/// </summary>
		private UISprite uiUnEquippedSprite
		{
			get { return mainContent.FindChildComponent<UISprite>("Container02/Equipped"); }
		}
		
		/// <summary>
		/// Holder seat in Container02's list; a UICardIcon is added if missing, and an icon that
		/// reports not initialized is initialised and cleared.
		/// </summary>
		private UICardIcon uiEquippedCharacterIcon
		{
			get
			{
				var seatTrans = mainContent.Find("Container02/List/01");
				if (seatTrans != null)
				{
					var uiCard = NGUITools.AddMissingComponent<UICardIcon>(seatTrans.gameObject);
					if (!uiCard.IsInitialized)
					{
						uiCard.Init();
						uiCard.Clear();
					}
					return uiCard;	
				}
				return null;
			}
		}

		/// <summary>
		/// Joins the configured CardPrefab directory and the name, so "Knight" gives that directory
		/// + "/Knight"; a null or empty name gives null.
		/// </summary>
		protected string CardPrefabResourcePath(string prefabName)
		{
			if (!string.IsNullOrEmpty(prefabName))
			{
				return PathDefined.Value("CardPrefab") + "/" + prefabName;
			}
			return null;
		}
		
		/// <summary>
		/// Empty override, so enabling this panel runs none of the base class enable logic.
		/// </summary>
		protected override void OnEnable()
		{
		}

		/// <summary>
		/// Hides the children when disabled, but only once the panel has been initialised.
		/// </summary>
		protected override void OnDisable()
		{
			if (IsInitialized)
			{
				Hide();
			}
		}

		/// <summary>
		/// Sets a background name only when none is set, so a value already on the prefab is kept.
		/// </summary>
		void Awake()
		{
			if (string.IsNullOrEmpty(DefaultBackgroundName))
			{
				DefaultBackgroundName = "background04";	
			}
		}
		
		/// <summary>
		/// Renders _CurrentPart, returning early without main data. It activates background,
		/// Features01 and Features02 and hides Features03 (RenderEquipPart flips the last two),
		/// stops any running LoadPartContent coroutine, reloads the part prefab only when the part
		/// changed, then fills it.
		/// </summary>
		protected override void OnOnceUpdate()
		{
			var data = GetMainInfo();
			if (data == null)
			{
				return;
			}
			NGUITools.SetActiveSelf(BGUiTexture.gameObject, true);
			NGUITools.SetActiveSelf(Features01.gameObject, true);
			NGUITools.SetActiveSelf(Features02.gameObject, true);
			NGUITools.SetActiveSelf(Features03.gameObject, false);
			StopCoroutine("LoadPartContent");
			switch (_CurrentPart)
			{
				case Part.Base:
					if (isCurrentPartDiffLast)
					{
						LoadPartContent("CardInfo_Base");
					}
					RenderBasePart(data);					
					break;
				case Part.Skills:
					if (isCurrentPartDiffLast)
					{
						LoadPartContent("CardInfo_Skills");
					}
					RenderSkillsPart(data);
					break;
				case Part.Equip:
					if (isCurrentPartDiffLast)
					{
						LoadPartContent("CardInfo_Equip");
					}
					RenderEquipPart(data);
					break;
				default:
					Debug.LogWarning(string.Format("{0}::OnRealUpdate - unknow part '{1}'", ToString(), _CurrentPart));
					return;
			}
			
			// Must come after the render so isCurrentPartDiffLast is still true during it. When
			// the part's tab exists and shows sprite index 0, that part becomes the tab group's
			// default selection.
			_LastPart = _CurrentPart;
			ExampleTab t = FeaturesPartTab(_CurrentPart);
			if (t != null && t.CurrentSpecifySpriteIdx == 0)
			{
				Features02.DefaultOnSelectTabValue = _CurrentPart;
			}
		}

		/// <summary>
		/// One-time setup. Tab names map to parts through CurrentPart, so each tab change requests
		/// a new render; unknown names are ignored. The artwork texture is cleared, and the equip
		/// button in Features01, if present, opens the Equip page.
		/// </summary>
		protected override void RealInit()
		{			
			ownCardCollection = GetCollection<OwnCardCollection>();
			Features02.OnSelect = selecttab =>
			{
				if (selecttab != null)
				{
					switch (selecttab.name)
					{
						case "01_cardinfo_base":
							CurrentPart = Part.Base;
							break;
						case "02_cardinfo_skill":
							CurrentPart = Part.Skills;
							break;
						case "03_cardinfo_equip":
							CurrentPart = Part.Equip;
							break;
					}
				}
			};
			Features02.Refresh(false);

			if (CardArtwork != null)
			{
				CardArtwork.mainTexture = null;
			}
			
			var l = Features01.FindChildComponent<UIButton>("03_cardinfo_equip");
			if (l != null)
			{
				l.AddClickEvent(() => { CurrentPart = Part.Equip; }, false);
			}
			
		}
		
		#endregion

		#region render

		/// <summary>
		/// Re-enables the equip button, selects tab 0, shows the views the Base prefab provides and
		/// fills them in RenderBaseInfo. determineActiveComposition runs last, even with null data,
		/// so a stored EquipButton request overrides the re-enable above.
		/// </summary>
		protected void RenderBasePart(object data)
		{
			if (data != null)
			{
				if (Features01 != null)
				{
					var equipGO = Features01.Find("03_cardinfo_equip");
					if (equipGO != null)
					{
						NGUITools.SetActive(equipGO.gameObject, true);
					}
				}
				if (Features02 != null)
				{
					NGUITools.SetActiveSelf(Features02.gameObject, true);
					Features02.DefaultOnSelectTabIdx = 0;
				}
			
				if (Decoration != null)
				{
					Decoration.Display("ui_basic_glassbg", true);
				}
				if (CardArtwork != null)
				{
					NGUITools.SetActiveSelf(CardArtwork.gameObject, true);
				}
				if (SimplePropertyView != null)
				{
					NGUITools.SetActiveSelf(SimplePropertyView.gameObject, true);
				}
				if (Depiction != null)
				{
					NGUITools.SetActiveSelf(Depiction.gameObject, true);
				}

				RenderBaseInfo(data);
			}
			determineActiveComposition(Composition.EquipButton);
		}

		/// <summary>
		/// Gives the soldier list the card when it is an ICard, shows the equipped-weapon icon only
		/// when there is a weapon, and selects tab 1. The artwork and 3D model get the card as
		/// passed, while base, slay and passive skills always come from the table item, unwrapped
		/// through CardItem for an owned card. The stored EquipButton state is reapplied at the
		/// end.
		/// </summary>
		protected void RenderSkillsPart(object data)
		{
			if (data != null)
			{
				var slv = mainContent.FindChildComponent<SimpleSoldierListView>(KEY_SOLDIER_VIEW);
				if (slv != null && data is ICard)
				{
					slv.HeroCharacterCard = (ICard) data;
				}
				var ci = mainContent.FindChildComponent<UICardIcon>("Equip");
				if (ci != null)
				{
					object cardData = null;
					if (data is OwnCardData)
					{
						cardData = ((OwnCardData) data).Equip(CharacterEquip.Weapon);
					}
					else if (data is CardTable.Item)
					{
						cardData = ((CardTable.Item) data).GetEquip(CharacterEquip.Weapon);
					}
					if (cardData != null)
					{
						NGUITools.SetActive(ci.gameObject, true);
						ci.Bind(cardData);
					}
					else
					{
						NGUITools.SetActive(ci.gameObject, false);
					}
				}
				var tab = Features01.Find("03_cardinfo_equip");
				if (tab != null)
				{
					NGUITools.SetActive(tab.gameObject, true);
				}
				
				NGUITools.SetActiveSelf(Features02.gameObject, true);
				if (Features02 != null)
				{
					if (Features02.DefaultOnSelectTabIdx != 1)
					{
						Features02.DefaultOnSelectTabIdx = 1;
					}
				}
				Decoration.Display("ui_cards_skill_glassbg", true);
				if (data is CardTable.Item)
				{
					var cardData = (CardTable.Item) data;
					NGUITools.SetActiveSelf(CardArtwork.gameObject, true);
					CardArtwork.Bind(cardData);
					CardArtwork.RefreshImmediate();
 
					RenderCharacterModel(cardData);
					RenderBaseSkill(cardData);
					RenderSlaySkill(cardData);
					RenderPassiveSkill(cardData);
				}
				else if (data is OwnCardData)
				{					
					var cardData = (OwnCardData) data;
					NGUITools.SetActiveSelf(CardArtwork.gameObject, true);
					CardArtwork.Bind(cardData);
					CardArtwork.RefreshImmediate();
					
					RenderCharacterModel(cardData);
					RenderBaseSkill(cardData.CardItem);
					RenderSlaySkill(cardData.CardItem);
					RenderPassiveSkill(cardData.CardItem);
				}
				else
				{
					Debug.LogError(string.Format("{0}::RenderSkillsPart - unknow '{1}'", this, data));
				}
			}
			determineActiveComposition(Composition.EquipButton);
		}

		/// <summary>
		/// Has no content of its own; it only reapplies the stored EquipButton state.
		/// </summary>
		protected void RenderWeaponPart(object data)
		{
			if (data != null)
			{
			}
			determineActiveComposition(Composition.EquipButton);
		}

		/// <summary>
		/// Equip page for a table item. The list is emptied first; a fight card then lists matching
		/// equips and pairs through the weapon seat, while an equip card lists matching characters
		/// and pairs through the character seat. Any other type logs a warning. The handlers
		/// capture cardItem and listBox and keep acting on this card until RenderEquipPart clears
		/// them.
		/// </summary>
		private void renderEquip(CardTable.Item cardItem)
		{
			Debug.Log(string.Format("{0}::renderEquip - render by card item.", this));
			var listBox = GetMainListBox("Container03");
			listBox.RemoveAllElement();
			if (cardItem.cardType == CardTable.IC.type.fight)
			{
				RenderEquipItems(0);
				AttachEquipCharacter(cardItem);
				
				// Preselects the weapon the character already holds: its list entry is found by
				// reference, the entry's own click handler selects and previews it, then the seat
				// and holder icon are filled.
				var found = cardItem.GetEquip(CharacterEquip.Weapon);
				if (found != null)
				{
					lastEquippedOnBox = listBox.FindElement<UICardIcon>(uiCard =>
					{
						if (uiCard != null && uiCard.Parameter != null &&
						    uiCard.Parameter is CardTable.Item)
						{
							return found == uiCard.Parameter;
						}
						return false;
					});
					if (lastEquippedOnBox != null)
					{
						if (lastEquippedOnBox.eventListener.onClick != null)
						{
							lastEquippedOnBox.eventListener.onClick(lastEquippedOnBox.gameObject);
						}
						AttachEquipWeapon(found);
						uiEquippedCharacterIcon.Bind(cardItem);
					}	
				}
				
				// Equips the selected entry onto this character. It stops without a selection,
				// shows a mismatch dialogue when subtypes differ, and does nothing when another
				// character already uses the equip. After a successful AttachEquip the change is
				// saved, the seat and holder icon update, and the Equipped prompt moves from the
				// previous entry to the new one.
				mainUIEquipIcon.eventListener.onClick = self =>
				{
					if (selectEquipItem == null)
					{
						return;
					}
					
					//是否為同類型武器
					var isSub = EqualSubTypeForEquip(cardItem, selectEquipItem);
					if (!isSub)
					{
						var notMatchDialogTab = DialogueWindowTable.ShowDialogue(
							DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub,
							DialogueWindowTable.DefaultTriggerDic);
						if (notMatchDialogTab != null)
						{
							
						}
						else
						{
							Debug.LogWarning(
								string.Format("{0}::RenderEquipPart - lost dialogue '{1}'", ((Object) this).ToString(),
									DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub));
						}
						return;
					}
					
					var anotherCharacterUseEquip = FindCharacterByEquip(selectEquipItem);
					if (anotherCharacterUseEquip == null)
					{
						if (cardItem.AttachEquip(selectEquipItem, CharacterEquip.Weapon))
						{
							SaveEquip(cardItem, selectEquipItem, CharacterEquip.Weapon, null);
							AttachEquipWeapon(selectEquipItem);
							if (selectEquipItem != null)
							{
								uiEquippedCharacterIcon.Bind(cardItem);
							}
							if (lastEquippedOnBox != null)
							{
								lastEquippedOnBox.prompt = UICardIcon.Prompt.None;
							}
							lastEquippedOnBox = SetEquipCardPrompt(listBox, selectEquipItem, true);
						}
						else
						{
							Debug.LogWarning(
								string.Format(
									"{0}::RenderEquipPart - attach error. on equip 'id:{1}, name:{2}'",
									((Object) this).ToString(),
									selectEquipItem.id, selectEquipItem.name));	
						}
					}
				};
				// Removes this character's weapon. If the removed weapon is the selected entry the
				// holder marker and icon reset too; otherwise only the seat clears. Selection is
				// dropped, the entry loses its Equipped prompt and a save with no equip is sent.
				mainUIEquipIcon.eventListener.onDoubleClick = self =>
				{
					var equipData = cardItem.GetEquip(CharacterEquip.Weapon);
					if (equipData != null)
					{
						if (equipData == selectEquipItem)
						{
							DetachEquipWeapon(true);	
						}
						else
						{
							DetachEquipWeapon(false);
						}
						if (selectUICard != null)
						{
							selectUICard.GetComponent<UICardIcon>().selected = false;
							selectUICard = null;
						}
						cardItem.DetachEquip(CharacterEquip.Weapon);
						SetEquipCardPrompt(listBox, equipData, false);
						SaveEquip(cardItem, null, CharacterEquip.Weapon, null);
					}
				};
			}
			else if (cardItem.cardType == CardTable.IC.type.equip)
			{
				// No character is paired yet at this point, so the battle label shows a dash.
				mainCharacterBattleLabel.text = "-";
				// Gives this equip to the selected character. The weapon seat must hold an equip,
				// a character must be selected and subtypes must match. Together with the early
				// return below, the attach happens only when the selected character holds no
				// weapon; if it already holds this equip nothing changes. The character in the
				// seat loses the equip first, then the new pairing is saved and seats and prompts
				// update.
				mainUICharacterIcon.eventListener.onClick = self =>
				{
					var mainUsedChracter = (CardTable.Item) mainUICharacterIcon.Parameter;
					var mainOnEquip = (CardTable.Item) mainUIEquipIcon.Parameter;
					if (mainOnEquip == null)
					{
						Debug.LogWarning(
							string.Format("{0}::RenderEquipPart - not expect error.",
								((Object) this).ToString()));
						return;
					}
					if (selectEquipItem == null)
					{
						Debug.LogWarning(
							string.Format("{0}::RenderEquipPart - select character is null.",
								((Object) this).ToString()));
						return;
					}
					
					//對換武器
					//裝備到新角色 
					var isSub = EqualSubTypeForEquip(selectEquipItem, cardItem);
					if (!isSub)
					{
						var notMatchDialogTab = DialogueWindowTable.ShowDialogue(
							DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub,
							DialogueWindowTable.DefaultTriggerDic);
						if (notMatchDialogTab != null)
						{
							
						}
						else
						{
							Debug.LogWarning(
								string.Format("{0}::RenderEquipPart - lost dialogue '{1}'", ((Object) this).ToString(),
                                    DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub));
						}
						return;
					}
					
					var replaceByAnotherCharacter = selectEquipItem.GetEquip(CharacterEquip.Weapon);
					if (replaceByAnotherCharacter != null && replaceByAnotherCharacter != mainOnEquip)
					{
						return;
					}
					
					if (replaceByAnotherCharacter == null || mainOnEquip == null || 
					    (replaceByAnotherCharacter != mainOnEquip && mainUsedChracter == selectEquipItem))
					{
						if (mainUsedChracter != null)
						{
							mainUsedChracter.DetachEquip(CharacterEquip.Weapon);	
						}
					
						if (selectEquipItem.AttachEquip(cardItem, CharacterEquip.Weapon))
						{
							SaveEquip(selectEquipItem, cardItem, CharacterEquip.Weapon, null);
							AttachEquipCharacter(selectEquipItem);
							if (uiUnEquippedSprite != null)
							{
								uiUnEquippedSprite.gameObject.Hide();
							}
							if (selectEquipItem != null)
							{
								uiEquippedCharacterIcon.Bind(selectEquipItem);
							}
							if (lastEquippedOnBox != null)
							{
								lastEquippedOnBox.prompt = UICardIcon.Prompt.None;
							}
							lastEquippedOnBox = SetEquipCardPrompt(listBox, selectEquipItem, true);
						}
						else
						{
							Debug.LogWarning(
								string.Format(
									"{0}::RenderEquipPart - attach error. equip 'id:{1}, name:{2}' for character 'id:{3}:name:{4}'",
									((Object) this).ToString(),
									cardItem.id, cardItem.name, selectEquipItem.id, selectEquipItem.name));	
						}
					}
				};
				// Strips the weapon from the character in the seat: clears the selection and the
				// seat, removes that entry's prompt and saves an empty slot.
				mainUICharacterIcon.eventListener.onDoubleClick = self =>
				{
					if (mainUICharacterIcon.Parameter == null)
					{
						return;
					}
					var mainUsedChracter = (CardTable.Item) mainUICharacterIcon.Parameter;
					var mainOnEquip = mainUsedChracter.GetEquip(CharacterEquip.Weapon);
					if (mainOnEquip != null)
					{
						if (selectUICard != null)
						{
							selectUICard.GetComponent<UICardIcon>().selected = false;
							selectUICard = null;
						}
						DetachEquipCharacter();
						mainUsedChracter.DetachEquip(CharacterEquip.Weapon);
						SetEquipCardPrompt(listBox, mainUsedChracter, false);
						SaveEquip(mainUsedChracter, null, CharacterEquip.Weapon, null);
					}
					
				};
				
				// Lists same-subtype characters, empties the character seat, then preselects the
				// current holder the same way the fight branch preselects a weapon. The equip
				// itself then goes into the weapon seat, and its stats, artwork, level and holder
				// details are shown.
				RenderEquipItems(1);
				DetachEquipCharacter();
				var foundEquippedCharacter = FindCharacterByEquip(cardItem);
				if (foundEquippedCharacter != null)
				{
					lastEquippedOnBox = listBox.FindElement<UICardIcon>(uiCard =>
					{
						if (uiCard != null && uiCard.Parameter != null && uiCard.Parameter is CardTable.Item)
						{
							return (CardTable.Item) uiCard.Parameter == foundEquippedCharacter;
						}
						return false;
					});
					if (lastEquippedOnBox != null)
					{
						if (lastEquippedOnBox.eventListener.onClick != null)
						{
							lastEquippedOnBox.eventListener.onClick(lastEquippedOnBox.gameObject);
						}
						AttachEquipCharacter(foundEquippedCharacter);
						uiEquippedCharacterIcon.Bind(foundEquippedCharacter);	
					}
				}
				AttachEquipWeapon(cardItem);
					
				NGUITools.SetActiveSelf(SimplePropertyView.gameObject, true);			
				SimplePropertyView.Bind(cardItem);			

				NGUITools.SetActiveSelf(CardArtwork.gameObject, true);
				CardArtwork.Bind(cardItem);
				CardArtwork.RefreshImmediate();
				
				RenderEquipInfo01(cardItem);
				RenderEquipInfo02(cardItem);
			}
			else
			{
				Debug.LogWarning(string.Format("{0}::RenderEquipPart - can't defined card type '{1}'", this.ToString(), cardItem.cardType));
			}
		}

		/// <summary>
		/// Owned-card twin of the table-item renderEquip. Pairing goes through OwnCardData.Equip
		/// and Equipped instead of AttachEquip and FindCharacterByEquip, list entries may hold
		/// either type and are matched accordingly, and selection is read through selectEquipData.
		/// </summary>
		private void renderEquip(OwnCardData cardData)
		{
			Debug.Log(string.Format("{0}::renderEquip - render by card data.", this));
			var listBox = GetMainListBox("Container03");
			listBox.RemoveAllElement();
			if (cardData.IsCharacter)
			{
				// The default option 0 lists owned equips of the same subtype.
				RenderEquipItems();
				AttachEquipCharacter(cardData);
				
				var found = cardData.Equip(CharacterEquip.Weapon);
				if (found != null)
				{
					lastEquippedOnBox = listBox.FindElement<UICardIcon>(uiCard =>
					{
						if (uiCard != null && uiCard.Parameter != null)
						{
							if (uiCard.Parameter is CardTable.Item)
							{
								return found.CardItem == uiCard.Parameter;
							}
							if (uiCard.Parameter is OwnCardData)
							{
								return found == uiCard.Parameter;
							}
						}
						return false;
					});
					if (lastEquippedOnBox != null)
					{
						if (lastEquippedOnBox.eventListener.onClick != null)
						{
							lastEquippedOnBox.eventListener.onClick(lastEquippedOnBox.gameObject);
						}
						AttachEquipWeapon(found.CardItem);
						uiEquippedCharacterIcon.Bind(cardData);
					}
				}
				
				// Same rules as the table-item weapon seat; another holder is detected through
				// selectEquipData.Equipped.
				mainUIEquipIcon.eventListener.onClick = self =>
				{
					if (selectEquipData == null)
					{
						return;
					}
					
					//是否為同類型武器
					var isSub = EqualSubTypeForEquip(cardData, selectEquipData);
					if (!isSub)
					{
						var notMatchDialogTab = DialogueWindowTable.ShowDialogue(
							DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub,
							DialogueWindowTable.DefaultTriggerDic);
						if (notMatchDialogTab != null)
						{
							
						}
						else
						{
							Debug.LogWarning(
								string.Format("{0}::RenderEquipPart - lost dialogue '{1}'", ((Object) this).ToString(),
									DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub));
						}
						return;
					}
						
					var equipByAnothorCharacter = selectEquipData.Equipped;
					if (equipByAnothorCharacter == null)
					{
						if (cardData.Equip(CharacterEquip.Weapon, selectEquipData))
						{
							SaveEquip(cardData, selectEquipData, CharacterEquip.Weapon, null);
							AttachEquipWeapon(selectEquipData);
							if (selectEquipData != null)
							{
								uiEquippedCharacterIcon.Bind(cardData);
							}
							if (lastEquippedOnBox != null)
							{
								lastEquippedOnBox.prompt = UICardIcon.Prompt.None;
							}
							lastEquippedOnBox = SetEquipCardPrompt(listBox, selectEquipData, true);
						}
						else
						{
							Debug.LogWarning(
								string.Format(
									"{0}::RenderEquipPart - attach error. on equip {1}",
									((Object) this).ToString(),
									selectEquipData.Id));	
						}
					}
				};
				// Mirrors the table-item double click, clearing the slot with Equip(Weapon, null).
				mainUIEquipIcon.eventListener.onDoubleClick = self =>
				{
					var equipData = cardData.Equip(CharacterEquip.Weapon);
					if (equipData != null)
					{
						if (equipData == selectEquipData)
						{
							DetachEquipWeapon(true);	
						}
						else
						{
							DetachEquipWeapon(false);
						}
						if (selectUICard != null)
						{
							selectUICard.GetComponent<UICardIcon>().selected = false;
							selectUICard = null;
						}
						cardData.Equip(CharacterEquip.Weapon, null);
						SetEquipCardPrompt(listBox, equipData, false);
						SaveEquip(cardData, null, CharacterEquip.Weapon, null);
					}
				};
			}
			else if (cardData.IsEquip)
			{
				mainCharacterBattleLabel.text = "-";
				// Either seat can hold either card type, so both parameters are converted to owned
				// records; a table item with no owned record converts to null.
				mainUICharacterIcon.eventListener.onClick = self =>
				{
					Debug.Log(this + " => character parameter ["+mainUICharacterIcon.Parameter+"], equip parameter ["+mainUIEquipIcon.Parameter+"].");
					var mainUsedChracter = convertOwnCardData(mainUICharacterIcon.Parameter);
					if (mainUIEquipIcon.Parameter == null)
					{
						Debug.LogWarning(
							string.Format("{0}::RenderEquipPart - not expect error.",
								((Object) this).ToString()));
						return;
					}
					var mainOnEquip = convertOwnCardData(mainUIEquipIcon.Parameter);
					if (selectEquipData == null)
					{
						Debug.LogWarning(
							string.Format("{0}::RenderEquipPart - select character is null.",
								((Object) this).ToString()));
						return;
					}
					
					//對換武器
					//是否為同類型武器
					var isSub = EqualSubTypeForEquip(selectEquipData, cardData);
					if (!isSub)
					{
						var notMatchDialogTab = DialogueWindowTable.ShowDialogue(
							DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub,
							DialogueWindowTable.DefaultTriggerDic);
						if (notMatchDialogTab != null)
						{
							
						}
						else
						{
							Debug.LogWarning(
								string.Format("{0}::RenderEquipPart - lost dialogue '{1}'", ((Object) this).ToString(),
									DialogueWindowTable.Dialogue.CharacterSubNotMatchEquipSub));
						}
						return;
					}


					// Same gating as the table-item flow: only a selected character with no
					// current weapon receives this equip.
					var replaceByAnotherCharacter = selectEquipData.Equipped;
					if (replaceByAnotherCharacter != null && replaceByAnotherCharacter != mainOnEquip)
					{
						return;
					}
					
					if (replaceByAnotherCharacter == null || mainOnEquip == null ||
					    (replaceByAnotherCharacter != mainOnEquip && mainUsedChracter == selectEquipData))
					{
						if (mainUsedChracter != null)
						{
							mainUsedChracter.Equip(CharacterEquip.Weapon, null);
						}
						if (selectEquipData.Equip(CharacterEquip.Weapon, cardData))
						{
							SaveEquip(selectEquipData, cardData, CharacterEquip.Weapon, null);
							AttachEquipCharacter(selectEquipData);
							if (uiUnEquippedSprite != null)
							{
								uiUnEquippedSprite.gameObject.Hide();
							}
							if (selectEquipData != null)
							{
								uiEquippedCharacterIcon.Bind(selectEquipData);
							}
							if (lastEquippedOnBox != null)
							{
								lastEquippedOnBox.prompt = UICardIcon.Prompt.None;
							}
							lastEquippedOnBox = SetEquipCardPrompt(listBox, selectEquipData, true);
						}
						else
						{
							Debug.LogWarning(
								string.Format(
									"{0}::RenderEquipPart - attach error. equip 'id:{1}, name:{2}' for character 'id:{3}:name:{4}'",
									((Object) this).ToString(), cardData.Id, cardData.DataKey, selectEquipData.Id,
									selectEquipData.DataKey));
						}	
					}
					else
					{
						
					}
				};
				mainUICharacterIcon.eventListener.onDoubleClick = self =>
				{
					if (mainUICharacterIcon.Parameter == null)
					{
						return;
					}
					var mainUsedChracter = convertOwnCardData(mainUICharacterIcon.Parameter);
					var mainOnEquip = mainUsedChracter.Equip(CharacterEquip.Weapon);
					if (mainOnEquip != null)
					{
						if (selectUICard != null)
						{
							selectUICard.GetComponent<UICardIcon>().selected = false;
							selectUICard = null;
						}
						DetachEquipCharacter();
						mainUsedChracter.Equip(CharacterEquip.Weapon, null);
						SetEquipCardPrompt(listBox, mainUsedChracter, false);
						SaveEquip(mainUsedChracter, null, CharacterEquip.Weapon, null);
					}
				};

				RenderEquipItems(1);
				DetachEquipCharacter();
				// Here the holder comes straight from Equipped rather than from a collection
				// search.
				var foundEquippedCharacter = cardData.Equipped;
				if (foundEquippedCharacter != null)
				{
					lastEquippedOnBox = listBox.FindElement<UICardIcon>(uiCard =>
					{
						if (uiCard != null && uiCard.Parameter != null)
						{
							if (uiCard.Parameter is CardTable.Item)
							{
								return foundEquippedCharacter.CardItem == uiCard.Parameter;
							}
							if (uiCard.Parameter is OwnCardData)
							{
								return foundEquippedCharacter == uiCard.Parameter;
							}
						}
						return false;
					});
					if (lastEquippedOnBox != null)
					{
						if (lastEquippedOnBox.eventListener.onClick != null)
						{
							lastEquippedOnBox.eventListener.onClick(lastEquippedOnBox.gameObject);
						}
						AttachEquipCharacter(foundEquippedCharacter);
						uiEquippedCharacterIcon.Bind(foundEquippedCharacter);	
					}
				}
				AttachEquipWeapon(cardData);
				
				NGUITools.SetActiveSelf(SimplePropertyView.gameObject, true);			
				SimplePropertyView.Bind(cardData.CardItem);			

				NGUITools.SetActiveSelf(CardArtwork.gameObject, true);
				CardArtwork.Bind(cardData);
				CardArtwork.RefreshImmediate();
				
				RenderEquipInfo01(cardData.CardItem);
				RenderEquipInfo02(cardData);
			}
			else
			{
				Debug.LogWarning(String.Format("{0}::RenderEquipPart - can't defined card type '{1}'", this.ToString(), cardData.CardItem.cardType));
			}
		}

		/// <summary>
		/// Resets the equip page before the type-specific renderEquip. It hides the equip button
		/// and the tab group, shows Features03, clears the property view and artwork, hooks the
		/// detach button, and empties both seats and the selection so no handler from a previous
		/// card remains. Null data does nothing.
		/// </summary>
		protected void RenderEquipPart(object data)
		{
			if (data != null)
			{
				var equipGO = Features01.Find("03_cardinfo_equip");
				if (equipGO != null)
				{
					NGUITools.SetActive(equipGO.gameObject, false);
				}

				NGUITools.SetActiveSelf(Features02.gameObject, false);
				NGUITools.SetActiveSelf(Features03.gameObject, true);
				
				Decoration.Display("ui_wp_armed__bn_glassbg", true);
				SimplePropertyView.ClearAllValue();
				CardArtwork.Clear();
				CardArtwork.mainTexture = null;

				var detachGO = "01_cardinfo_detach";
				var detachButton = Features03.FindChildComponent<UIButton>(detachGO);
				if (detachButton != null)
				{
					detachButton.AddClickEvent(EventDetachEquipped, false);
				}
				else
				{
					Debug.LogError(string.Format("{0}::RenderEquipPart - missing Features03/{1}", this, detachGO));
				}
				mainUICharacterIcon.eventListener.onClick = null;
				mainUICharacterIcon.eventListener.onDoubleClick = null;
				mainUICharacterIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
				mainUICharacterIcon.Clear();
				mainUICharacterIcon.Refresh();
				mainUIEquipIcon.eventListener.onClick = null;
				mainUIEquipIcon.eventListener.onDoubleClick = null;
				mainUIEquipIcon.Clear();
				mainUIEquipIcon.Refresh();
				selectUICard = null;

				if (data is CardTable.Item)
				{
					renderEquip((CardTable.Item) data);
				}
				else if (data is OwnCardData)
				{
					renderEquip((OwnCardData) data);
				}
				else
				{
					Debug.LogError(string.Format("{0}::RenderEquipPart - unknow '{1}'", this, data));
				}
				// Logs when renderEquip left a seat without both handlers.
				if (mainUIEquipIcon.eventListener.onDoubleClick == null ||
				    mainUIEquipIcon.eventListener.onClick == null)
				{
					Debug.LogWarning(String.Format("{0}::RenderEquipPart - missing main equip seat event at '{1}'",
						this.ToString(), ((Object) mainUIEquipIcon).name));
				}
				if (mainUICharacterIcon.eventListener.onDoubleClick == null ||
				    mainUICharacterIcon.eventListener.onClick == null)
				{
					Debug.LogWarning(String.Format("{0}::RenderEquipPart - missing main character seat event at '{1}'",
						this.ToString(), ((Object) mainUICharacterIcon).name));
				}
			}
		}

		/// <summary>
		/// Returns an owned card unchanged; a table item is looked up by reference among owned
		/// cards, giving null when it is not owned.
		/// </summary>
		private OwnCardData convertOwnCardData(object data)
		{
			if (data != null)
			{
				if (data is OwnCardData)
				{
					return (OwnCardData) data;
				}
				if (data is CardTable.Item)
				{
					return ownCardCollection.Find(oc => oc.CardItem == data);
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the shared description popup, which hides itself when tapped, and returns its BG
		/// child; null when the text is empty or the popup or its label is missing. Keywords are
		/// coloured before FixOffLine runs, the reverse of the order in DepictionText.
		/// </summary>
		protected Transform RenderDescription(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			var description = mainContent.Find("Description");
			if (description == null)
			{
				return null;
			}
			description.gameObject.Show();
			description.GetComponent<UIEventListener>().onClick = go => { go.Hide(); };
			var lbl = description.GetComponentInChildren<UILabel>(true);
			if (lbl == null)
			{
				return null;
			}
			text = Utils.ChangeKeywordToColor(text);
			text = Utils.FixOffLine(text);
			lbl.text = text;
			var bg = description.Find("BG");
			return bg;
		}
	
		
		/// <summary>
		/// The sprite name comes from the subtype, so subtype 3 selects "weapon_type_01_3"; a null
		/// position keeps the layout's placement.
		/// </summary>
		protected void RenderWeaponType(CardTable.Item cardData, Vector3? position)
		{
			if (cardData != null)
			{				
				if (WeaponTypeTab != null)
				{					
					NGUITools.SetActiveSelf(WeaponTypeTab.gameObject, true);
					WeaponTypeTab.spriteName = string.Format("weapon_type_01_{0}",
						cardData.subType);
					if (position.HasValue)
					{
						WeaponTypeTab.transform.localPosition = position.Value;
					}
				}
			}
		}
		
		/// <summary>
		/// Lifts the weapon icon above the decoration layer and makes a tap open the Equip page.
		/// The prompt sprite sits two depth steps above the icon: with a card it is hidden and the
		/// icon bound, without one it shows and the icon is cleared.
		/// </summary>
		protected void RenderWeaponIcon(CardTable.Item cardData, Vector3? position)
		{
			const string weaponIconPath = "WeaponIcon";
			var iconIcon = mainContent.FindChildComponent<UICardIcon>(weaponIconPath);
			if (iconIcon != null)
			{
				if (iconIcon.depth <= Decoration.depth)
				{
					iconIcon.depth = Decoration.depth + 1;
				}
				iconIcon.eventTrigger.Add(EventTriggerBehavior.Click, () =>
				{
					CurrentPart = Part.Equip;
				});
				iconIcon.CheckInitValid();
				if (position.HasValue)
				{
					iconIcon.transform.localPosition = position.Value;
				}
				iconIcon.Refresh();
			}

			const string weaponNotEquipPromptPath = "WeaponPromptIcon";
			var uiPrompt = iconIcon.transform.FindChildComponent<UISprite>(weaponNotEquipPromptPath);
			if (uiPrompt != null)
			{
				var spriteName = "ui_wp_armed__bn";
				if (uiPrompt.atlas == null)
				{
					uiPrompt.atlas = DefaultUIAtlas;
				}
				uiPrompt.Display(spriteName, false);
				uiPrompt.transform.localPosition = Vector3.one;
				uiPrompt.depth = iconIcon.depth + 2;
				if (cardData != null)
				{
					NGUITools.SetActive(uiPrompt.gameObject, false);
					iconIcon.Bind(cardData);
				}
				else
				{
					NGUITools.SetActive(uiPrompt.gameObject, true);
					iconIcon.Clear();
				}
				
			}
		}

		/// <summary>
		/// Lights one sprite per completed break step: with progress 2 and four sprites, sprites 0
		/// and 1 show schedule_01 and 2 and 3 show schedule_00. A progress of 0 or below leaves
		/// every sprite unlit.
		/// </summary>
		protected void RenderExtremeBreakThrough(Transform target, CardTable.Item cardData)
		{
			if (target == null || cardData == null)
			{
				return;
			}
			NGUITools.SetActiveSelf(target.gameObject, true);
			
			var lbArr = GetExtremeSprites(target);
			if (lbArr == null)
			{
				return;
			}

			var lbBreakTimes = CardTable.GetLimitBreakProgress(cardData.LimitBreakLevel);
			Debug.Log(string.Format("{0}::RenderExtremeBreakThrough - {1} progress {2}", this, cardData.LimitBreakLevel,
				lbBreakTimes));
			for (int i = 0; i < lbArr.Length; i++)
			{
				var sp = lbArr[i];
				if (lbBreakTimes > 0 && (i + 1) <= lbBreakTimes)
				{
					sp.Display("ui_basic_schedule_01", true);
				}
				else
				{
					sp.Display("ui_basic_schedule_00", true);
				}
			}
		}

		/// <summary>
		/// Shows level as lv / lvMax, for example "12 / 50", and the cost, creating the labels if
		/// missing.
		/// </summary>
		protected void RenderCharacterInfoData(CardTable.Item cardData)
		{
			if (cardData != null)
			{
				NGUITools.SetActiveSelf(CharacterInfoContainer.gameObject, true);
				LvLabel.text = string.Format("{0} / {1}", cardData.lv, cardData.lvMax);
	            CostLabel.text = cardData.cost.ToString();
			}
		}
		
		/// <summary>
		/// Replaces any model in the holder with a freshly loaded one scaled 1.4 on x and y.
		/// </summary>
		protected void RenderCharacterModel(object card)
		{
			if (card != null && ModelContainer != null)
			{
				NGUITools.SetActiveSelf(ModelContainer.gameObject, true);
				var model = LoadCharacterModel(card);
				AppendModel(model, new Vector3(1.4f, 1.4f, 1f), null);
			}
		}
		
		/// <summary>
		/// Skill level is always shown as 1; tapping opens the popup with the base skill's
		/// description.
		/// </summary>
		protected void RenderBaseSkill(CardTable.Item cardData)
		{
			if (cardData != null)
			{
				var rangeTrans = mainContent.Find("Container01/Range");
				var skillInfoTrans = mainContent.Find("Container01/BaseSkillInfoIcon");
				if (cardData.baseSkillData != null)
				{
					if (rangeTrans != null)
					{
						rangeTrans.GetComponent<UILabel>().text = cardData.baseSkillData.range.ToString();
					}
					if (skillInfoTrans != null)
					{
						UISkillsInfoIcon cb = skillInfoTrans.GetComponent<UISkillsInfoIcon>();
						cb.SkillLv = 1;
						cb.SkillName = cardData.baseSkillData.name;
						cb.Parameter = cardData.baseSkillData;
						cb.onClick = () => { RenderDescription(cardData.baseSkillData.description); };	
					}
				}
			}
		}
		
		/// <summary>
		/// Reuses the container's children by index and creates children named by padded number
		/// ("01" to "10") when there are too few. Each icon gets depth 10 and opens its own skill's
		/// description, since slaySkill is a new variable each iteration. The four Comment labels
		/// describe only the first slay skill. A missing container or Comment aborts, and an empty
		/// list changes nothing.
		/// </summary>
		protected void RenderSlaySkill(CardTable.Item cardData)
		{
			if (cardData != null)
			{
				var container = mainContent.Find("Container02");
				if (container == null)
				{
					return;
				}
				
				var descriptGO = container.Find("Comment");
				if (descriptGO == null)
				{
					return;
				}

				var slayList = cardData.slaySkills;
				if (slayList != null && slayList.Length > 0)
				{
					Transform go = null;
				
					var rangeUILabel = mainContent.FindChildComponent<UILabel>("Container02/Range");
					if (rangeUILabel != null)
					{
						rangeUILabel.text = slayList[0].range.ToString();
					}
				
					for (int i = 0; i < slayList.Length; i++)
					{
						var key = (i + 1).ToString().PadLeft(2, '0');
						var slaySkill = slayList[i];
						go = null;
						if (i < container.childCount)
						{
							go = container.GetChild(i);	
						}
						if (go == null)
						{
							go = container.AddNewChild<UISkillsInfoIcon>(key, true).transform;
						}
						else
						{
							go.gameObject.Show();
						}
						var cb = go.GetComponent<UISkillsInfoIcon>();
						cb.depth = 10;
						cb.CurrentStyle = UISkillsInfoIcon.Style.Icon01;
						cb.SkillLv = 1;
						cb.SkillName = slaySkill.name;
						cb.onClick = () => { RenderDescription(slaySkill.description); };
					}
					
					descriptGO.FindChildComponent<UILabel>("01").text = string.Format("range1: {0}", slayList[0].range);
					descriptGO.FindChildComponent<UILabel>("02").text = string.Format("range2: {0}", slayList[0].rangeType.ToString());
					descriptGO.FindChildComponent<UILabel>("03").text = string.Format("effect: {0}", slayList[0].effectType.ToString());
					descriptGO.FindChildComponent<UILabel>("04").text = string.Format("target: {0}", slayList[0].targetType.ToString());
				}
			}
		}
		
		/// <summary>
		/// Hides every child first, then shows and fills one per passive skill, so children beyond
		/// the skill count stay hidden. Missing children are created and given a UISkillsInfoIcon,
		/// and the grid is asked to reposition afterwards.
		/// </summary>
		protected void RenderPassiveSkill(CardTable.Item cardData)
		{
			if (cardData != null)
			{
				var container = mainContent.Find("Container04");
				if (container == null)
				{
					return;
				}

				var parentGrid = container.GetComponent<UIGrid>();
				var skillList = cardData.passiveSkills;
				container.SetActiveChildren(false);
				if (skillList != null)
				{
					for (int i = 0; i < skillList.Length; i++)
					{
						var key = (i + 1).ToString().PadLeft(2, '0');
						var skill = skillList[i];
						Transform go = null;
						if (i < container.childCount)
						{
							go = container.GetChild(i);	
						}
						if (go == null)
						{
							go = container.AddNewChild(key, true);
						}
						else
						{
							go.gameObject.Show();
						}
						if (go == null)
						{
							continue;
						}
						NGUITools.SetActive(go.gameObject, true);
						UISkillsInfoIcon cb = NGUITools.AddMissingComponent<UISkillsInfoIcon>(go.gameObject);
						cb.depth = 10;
						cb.SkillLv = 1;
						cb.SkillName = skill.name;
						cb.onClick = () => { RenderDescription(skill.description); };
						cb.CheckInitValid();
						cb.RefreshImmediate();
					}
				}
				parentGrid.repositionNow = true;
			}
		}

		/// <summary>
		/// Puts a character into the character seat and writes its weapon category into the battle
		/// label, unwrapping an owned card through CardItem for that.
		/// </summary>
		protected void AttachEquipCharacter(object characterCardData)
		{
			if (characterCardData == null)
			{
				return;
			}
			if (mainUICharacterIcon == null)
			{
				return;
			}
			mainUICharacterIcon.Bind(characterCardData);
			mainUICharacterIcon.RefreshImmediate();
			CardTable.Item cd = null;
			if (characterCardData is OwnCardData)
			{
				cd = (CardTable.Item) ((OwnCardData) characterCardData).CardItem;
			}
			else
			{
				cd = (CardTable.Item) characterCardData;
			}
			mainCharacterBattleLabel.text = string.Format("武器 : {0}", cd.WeaponCategoryName);
		}

		/// <summary>
		/// With hideEquipped true the unequipped marker returns and the holder icon in Container02
		/// is cleared and hidden; the seat and battle label are reset in every case.
		/// </summary>
		protected void DetachEquipCharacter(bool hideEquipped = true)
		{
			if (mainUICharacterIcon == null)
			{
				return;
			}
			
			if (hideEquipped && uiUnEquippedSprite != null)
			{
				uiUnEquippedSprite.gameObject.Show();
			}
			if (hideEquipped && uiEquippedCharacterIcon != null)
			{
				uiEquippedCharacterIcon.Clear();
				NGUITools.SetActive(uiEquippedCharacterIcon.gameObject, false);
			}
			
			mainUICharacterIcon.Clear();
			mainCharacterBattleLabel.text = "-";
		}

		/// <summary>
		/// Fills the weapon seat and hides the unequipped marker; a null card or missing seat is
		/// ignored.
		/// </summary>
		protected void AttachEquipWeapon(object equipCardData)
		{
			if (equipCardData == null)
			{
				return;
			}
			if (mainUIEquipIcon == null)
			{
				return;
			}
			mainUIEquipIcon.Bind(equipCardData);
			mainUIEquipIcon.RefreshImmediate();
			if (uiUnEquippedSprite != null)
			{
				uiUnEquippedSprite.gameObject.Hide();	
			}
		}

		/// <summary>
		/// With hideEquipped true the marker shows again and the holder icon clears; the seat
		/// itself is cleared in every case.
		/// </summary>
		protected void DetachEquipWeapon(bool hideEquipped = true)
		{
			if (mainUIEquipIcon == null)
			{
				return;
			}
			
			if (hideEquipped && uiUnEquippedSprite != null)
			{
				uiUnEquippedSprite.gameObject.Show();
			}
			if (hideEquipped && uiEquippedCharacterIcon != null)
			{
				uiEquippedCharacterIcon.Clear();
				NGUITools.SetActive(uiEquippedCharacterIcon.gameObject, false);
			}
			mainUIEquipIcon.Clear();
		}
		
		/// <summary>
		/// Writes lv / lvMax and the break progress; the label and the ExtremeBreakThrough child
		/// must both exist, otherwise nothing is drawn.
		/// </summary>
		protected void RenderEquipInfo01(CardTable.Item equipCardData)
		{
			if (equipCardData == null)
			{
				return;
			}
			var lbl = mainContent.FindChildComponent<UILabel>("Container01/Lv");
			var lb = mainContent.Find("Container01/ExtremeBreakThrough");
			if (lbl == null)
			{
				return;
			}
			if (lb == null)
			{
				return;
			}
			lbl.text = string.Format("{0} / {1}", equipCardData.lv, equipCardData.lvMax);
			RenderExtremeBreakThrough(lb, equipCardData);
		}

		/// <summary>
		/// Shows the holder and the first slay and passive skill of an equip. The holder comes from
		/// Equipped for an owned card, or from FindCharacterByEquip for a table item. With a holder
		/// the unequipped marker hides and the seat binds the holder; without one the marker shows
		/// and the seat is cleared and hidden. A skill slot is cleared when the equip has no skill
		/// of that kind.
		/// </summary>
		protected void RenderEquipInfo02(object equipData)
		{
			if (equipData == null)
			{
				return;
			}
			var unEquippedTrans = mainContent.FindChildComponent<UISprite>("Container02/Equipped");		
			var seatTrans = mainContent.Find("Container02/List/01");
			var slayUI = mainContent.FindChildComponent<UISkillsInfoIcon>("Container02/List/02");
			var passiveUI = mainContent.FindChildComponent<UISkillsInfoIcon>("Container02/List/03");
			if (seatTrans == null)
			{
				return;
			}
			if (slayUI == null)
			{
				return;
			}
			if (passiveUI == null)
			{
				return;
			}
			
			CardTable.Item equipItemData = null;
			OwnCardData equippedByCharacterData = null;
			CardTable.Item equippedByCharacterItem = null;
			if (equipData is OwnCardData)
			{
				var data = (OwnCardData) equipData;
				equipItemData = data.CardItem;
				equippedByCharacterData = data.Equipped;
			}
			else if (equipData is CardTable.Item)
			{
				equipItemData = (CardTable.Item) equipData;
				equippedByCharacterItem = FindCharacterByEquip(equipItemData);
			}
			var uiSeat = NGUITools.AddMissingComponent<UICardIcon>(seatTrans.gameObject);
			if (!uiSeat.IsInitialized)
			{
				uiSeat.Init();
			}
			if (equippedByCharacterData != null || equippedByCharacterItem != null)
			{
				if (unEquippedTrans != null)
				{
					unEquippedTrans.gameObject.Hide();
				}
				NGUITools.SetActive(uiSeat.gameObject, true);
				if (equippedByCharacterData != null)
				{
					uiSeat.Bind(equippedByCharacterData);
				}
				else
				{
					uiSeat.Bind(equippedByCharacterItem);
				}
			}
			else
			{
				if (unEquippedTrans != null)
				{
					unEquippedTrans.gameObject.Show();
				}
				uiSeat.Clear();
				NGUITools.SetActive(uiSeat.gameObject, false);
			}
			
			if (equipItemData.slaySkills != null && equipItemData.slaySkills.Length > 0)
			{
				var item = equipItemData.slaySkills[0];
				slayUI.SkillLv = 1;
				slayUI.SkillName = item.name;
			}
			else
			{
				slayUI.Clear();
			}

			if (equipItemData.passiveSkills != null && equipItemData.passiveSkills.Length > 0)
			{
				passiveUI.SkillLv = 1;
				passiveUI.SkillName = equipItemData.passiveSkills[0].name;
			}
			else
			{
				passiveUI.Clear();
			}
		}
		
		
		/// <summary>
		/// 渲染武器裝備的裝備欄位關系
		/// </summary>
		/// <param name="option">
		///	0 - 渲染武器排列層
		///	1 - 渲染角色排列層
		/// </param>
		protected void RenderEquipItems(int option = 0)
		{
			// The main card's subtype filters the owned collection: option 0 keeps owned equips,
			// option 1 owned characters, and any other option stops after a warning. Entries reuse
			// the box's elements by index; new ones are named with numbers padded to the digit
			// count of the total, so 12 entries give "01" to "12" and 100 give "001" to "100".
			Debug.Log(String.Format("{0}::RenderEquipItems - option '{1}'", this.ToString(), option));
			var box = GetMainListBox("Container03");
			if (box == null)
			{
				Debug.LogWarning(string.Format("{0}::RenderEquipItems - missing list box", this));
				return;
			}
			if (BaseGamePanel<PanelCardInfo>.playerData == null)
			{
				Debug.LogWarning(string.Format("{0}::RenderEquipItems - missing player data.", this));
				return;
			}
			var mainData = GetMainInfo();
			if (mainData == null)
			{
				Debug.LogWarning(string.Format("{0}::RenderEquipItems - missing main card data.", this));
				return;
			}
			var mainCardItem = ParseCardItem(mainData);
			List<OwnCardData> equips = null;
			switch (option)
			{
				case 1:
					equips =
						ownCardCollection.FindAll(
							oc => oc.IsCharacter && oc.SubType == mainCardItem.subType);
					break;
				case 0:
					equips = ownCardCollection.FindAll(oc => oc.IsEquip && oc.SubType == mainCardItem.subType);
					break;
				default:
					Debug.LogWarning(string.Format("{0}::RenderEquipItems - not exist option '{1}'",
						this.ToString(), option));
					return;
			}

			if (equips != null)
			{
				var equipTotal = equips.Count;
				var idxLength = equipTotal.ToString().Length;
				Debug.Log(string.Format("{0}::RenderEquipItems - cards : {1}", this.ToString(), equips.Count));
				for (var i = 0; i < equips.Count; i++)
				{
					var sn = (i + 1).ToString().PadLeft(idxLength, '0');
					var slotDataData = equips[i];
					var go = box.GetElement(i);
					if (go == null)
					{
						go = box.transform.AddNewChild(sn, true);
					}

					// Character lists hide the cost part of each icon.
					var bCard = NGUITools.AddMissingComponent<UICardIcon>(go.gameObject);
					switch (option)
					{
						case 1:
							bCard.ActiveComposition(UICardIcon.Composition.Cost, false);
							break;
					}
					// Entries already in use get the Equipped prompt; the one that is the panel's
					// own Parameter also becomes lastEquippedOnBox.
					if (slotDataData.IsEquipped)
					{
						if (Parameter == slotDataData)
						{
							lastEquippedOnBox = bCard;
						}	
						bCard.prompt = UICardIcon.Prompt.Equipped;
					}
					
					// A click makes this entry the only selected one; in equip lists (option 0) it
					// also previews the clicked equip in the artwork, properties and both info
					// blocks. renderEquip invokes this handler directly to preselect an entry.
					bCard.eventListener.onClick = self =>
					{
						if (self == null)
						{
							Debug.LogWarning(String.Format("{0}::RenderEquipItems - lost gameobject. at idx '{1}', option '{2}'",
								ToString(), i, option));
							return;
						}
						var uiCard = self.GetComponent<UICardIcon>();
						if (uiCard == null)
						{
							Debug.LogWarning(String.Format("{0}::RenderEquipItems - lost [UICardIcon] on child '{1}', option '{2}'",
								ToString(), self.name, option));
							return;
						}
						var cardData = (OwnCardData) uiCard.Parameter;
						if (cardData == null)
						{
							Debug.LogWarning(String.Format("{0}::RenderEquipItems - missing card data on child '{1}' option '{2}'",
								ToString(), self.name, option));
							return;
						}
						Debug.Log(String.Format("{0}::RenderEquipItems - click card {1} for option '{2}'", this.ToString(), cardData.Id, option));
						if (selectUICard != null)
						{
							selectUICard.GetComponent<UICardIcon>().selected = false;
						}
						uiCard.selected = true;
						selectUICard = self;

						switch (option)
						{
							case 0:
								NGUITools.SetActiveSelf(CardArtwork.gameObject, true);			
								CardArtwork.Bind(cardData);			
								CardArtwork.RefreshImmediate();
			
								NGUITools.SetActiveSelf(SimplePropertyView.gameObject, true);			
								SimplePropertyView.Bind(cardData.CardItem);
								RenderEquipInfo01(cardData.CardItem);
								RenderEquipInfo02(cardData);
								break;
						}
					};
					bCard.CheckInitValid();
					bCard.Bind(slotDataData);
					bCard.RefreshImmediate();
					if (bCard.eventListener.onClick == null)
					{
						Debug.LogWarning(String.Format("{0}::RenderEquipItems - missing event onclick at child '{1}'", this.ToString(), ((Object) go).name));
					}
					box.AddElement(go);
				}
			}
			else
			{
				Debug.LogWarning(string.Format("{0}::RenderEquipItems - not expect error. ", this.ToString()));
			}

		}
		
		/// <summary>
		/// FixOffLine runs before keyword colouring here.
		/// </summary>
		private void DepictionText(string text)
		{
			if (DepictionLabel != null)
			{
				text = Utils.FixOffLine(text);
				text = Utils.ChangeKeywordToColor(text);
				DepictionLabel.text = text;
			}
		}

		/// <summary>
		/// Fills the Base page. An owned card supplies its table item; a table item is matched to
		/// an owned record by reference, which may not exist; any other type throws. Labels are
		/// filled by child name in four groups: LeftValue stats, RightValue01 movement and base
		/// skill, RightValue02 skill1, RightValue03 passive skills.
		/// </summary>
		private void RenderBaseInfo(object data)
		{
			var mainTrans = mainContent;
			if (data != null && mainTrans != null)
			{
				UILabel cb = null;
				OwnCardData ocData = null;
				CardTable.Item cardData = null;
				if (data is OwnCardData)
				{
					ocData = (OwnCardData) data;
					cardData = ocData.CardItem;
				}
				else if (data is CardTable.Item)
				{
					cardData = (CardTable.Item) data;
					ocData = ownCardCollection.Find(o => { return o.CardItem == data; });
				}
				else
				{
					throw new NullReferenceException(string.Format("{0}::RenderBaseInfo - unknow '{1}'", this, data));
				}

				Transform targetTrans;
				var uiCard = CardArtwork;
				if (uiCard != null)
				{
					uiCard.Bind(data);
					uiCard.RefreshImmediate();
				}
				targetTrans = mainTrans.Find("LeftValue");
				if (targetTrans != null)
				{
					var array = targetTrans.GetChildBetterList(false);
					for (int i = 0; i < array.size; i++)
					{
						cb = array[i].GetComponent<UILabel>();
						if (cb != null)
						{
							switch (cb.name)
							{
								case PanelCardInfo.KEY_COST_LABEL:
									cb.text = cardData.cost.ToString();
									break;
								// Prefers the owned level; without an owned record it logs an
								// error and falls back to the table level, giving for example
								// "12/50".
								case PanelCardInfo.KEY_LV_LABEL:
									if (ocData == null)
									{
										Debug.LogError(string.Format("{0}::RenderBaseInfo - {1} missing {2}", this, playerData, cardData));
									}
									var lv = ocData != null ? ocData.Lv : cardData.lv;
									var lvMax = cardData.lvMax;
									cb.text = String.Format("{0}/{1}", lv, lvMax);
									break;
								case "HpValue":
									cb.text = cardData.maxHp.ToString();
									break;
								case "AttackValue":
									cb.text = cardData.attackPower.ToString();
									break;
								case "WeaponValue":
									cb.text = cardData.subType.ToString();
									break;
								case "DefValue":
									cb.text = cardData.def.ToString();
									break;
							}
						}
					}
				}

				targetTrans = mainTrans.Find("RightValue01");
				if (targetTrans != null)
				{
				    var array = targetTrans.GetChildBetterList(false);
				    SkillTable.Item skill = cardData.baseSkillData;
					for (int i = 0; i < array.size; i++)
					{
						cb = array[i].GetComponent<UILabel>();
						if (cb != null)
						{
							switch (cb.name)
							{
								case "Range":
									cb.text = cardData.movement.ToString();
									break;
								case "Name":
									cb.text = skill != null ? skill.name : "N/A";
									break;
								case "Lv":
									cb.text = cardData.lv.ToString();
									break;
								case "Depiction":
									cb.text = cardData.memo;
									break;
								case "Weapon":
									var defaultWeapon = cardData.GetDefaultWeaponCardItem();
									cb.text = defaultWeapon != null ? defaultWeapon.name : null;
									break;
							}
						}	
					}
				}

				targetTrans = mainTrans.Find("RightValue02");
				if (targetTrans != null)
				{
					SkillTable.Item skill = null;
					// A skill id of 0 or below means no skill, which leaves the name and
					// explanation empty.
					if (cardData.skill1 > 0)
					{
						skill = DataTable<SkillTable, SkillTable.Item>.Instance.GetData(cardData.skill1);	
					}
				    var array = targetTrans.GetChildBetterList(false);
				    for (int i = 0; i < array.size; i++)
					{
						cb = array[i].GetComponent<UILabel>();
						if (cb != null)
						{
							switch (cb.name)
							{
								case "Name":
									cb.text = skill != null ? skill.name : null;
									break;
								case "Lv":
									cb.text = null;
									break;
								case "Area":
									cb.text = null;
									break;
								case "Effect":
									cb.text = null;
									break;
								case "Range":
									cb.text = null;
									break;
								case "Target":
									cb.text = null;
									break;
								case "Explan":
									cb.text = skill != null ? skill.description : null;
									break;
								default:
									cb.text = null;
									break;
							}
						}
					}
				}

				// Children whose names start with "Skill" take their skill from the last
				// character: "Skill1" reads passiveSkill1, "Skill2" passiveSkill2, and any other
				// ending leaves the skill null and clears their labels. Other children have their
				// Name, Lv and Explan labels cleared.
				targetTrans = mainTrans.Find("RightValue03");
				if (targetTrans != null)
				{
				    var array = targetTrans.GetChildBetterList(false);
				    for (int i = 0; i < array.size; i++)
					{
						targetTrans = array[i];
						//技能部分
						if (targetTrans.name.StartsWith("Skill"))
						{
							SkillTable.Item skill = null;
                            string skillOrder = targetTrans.name.Substring(targetTrans.name.Length - 1, 1);
							switch (skillOrder)
                        	{
                            	case "1":
                            		if (cardData.passiveSkill1 > 0)
                            		{
                            			skill = DataTable<SkillTable, SkillTable.Item>.Instance.GetData(cardData.passiveSkill1);
                            		}
                            		break;
                            	case "2":
                            		if (cardData.passiveSkill2 > 0)
                            		{
                            			skill = DataTable<SkillTable, SkillTable.Item>.Instance.GetData(cardData.passiveSkill2);
                            		}
                            		break;
                        	}

							for (int j = 0; j < targetTrans.childCount; j++)
							{
								cb = targetTrans.GetChild(j).GetComponent<UILabel>();
	                      		if (cb != null)
	                      		{
									switch (cb.name)
		                        	{
		                        		case "Name":
		                        			cb.text = skill != null ? skill.name : null;
		                        			break;
		                        		case "Lv":
		                        			cb.text = null;
		                        			break;
		                        		case "Explan":
		                        			cb.text = skill != null ? skill.description : null;
		                        			break;
		                        	}
								}
							}
						}
						else
						{
							cb = array[i].GetComponent<UILabel>();
	                      	if (cb != null)
	                      	{
								switch (cb.name)
	                        	{
	                        		case "Name":
	                        			cb.text = null;
	                        			break;
	                        		case "Lv":
	                        			cb.text = null;
	                        			break;
	                        		case "Explan":
	                        			cb.text = null;
	                        			break;
	                        	}
							}
						}
					}
				}
			}
		}
		
		#endregion

		#region call back

		/// <summary>
		/// Toggles the artwork collider between full-screen size and the size ResizeCollider
		/// restores, giving a tap-to-enlarge area; nothing happens without a BoxCollider.
		/// </summary>
		private void EventOnLargeIconClick()
		{
			var cb = CardArtwork;
			if (cb != null)
			{
				var bc = cb.GetBoxCollider();
				if (bc == null)
				{
					return;
				}
				if (bc.size == FullScreenVector3)
				{
					cb.ResizeCollider();
				}
				else
				{
					bc.size = FullScreenVector3;
				}
			}
		}

		/// <summary>
		/// Plays the character's skill1 on the preview model and its voice line. Each step has its
		/// own try, so a failure in one is only logged and the other still runs.
		/// </summary>
		private void EventOnCharacterModuleClick(GameObject go)
		{
			if (go != null)
			{
				var chrData = go.GetComponentInParent<Character>();
				if (chrData == null)
				{
					Debug.LogError(string.Format("{0}::EventOnCharacterModuleClick - lost component [Character] on '{1}'", this, go));
					return;
				}
				Debug.Log(string.Format("{0}::EventOnCharacterModuleClick - {1}", this, chrData));

				try
				{
					var skillData = DataTable<SkillTable, SkillTable.Item>.Instance.GetData(chrData.chrData.skill1);
					if (skillData != null)
					{
						var skill = new Skill(chrData, skillData);
						chrData.SetNextSkill(skill, false, true);
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}

				try
				{
					var fileName = chrData.chrData.GetRealVoiceFileName();
					Audio.PlayOneShot(FileLoader.Load<AudioClip>(fileName));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		
		#endregion

		#region func

		/// <summary>
		/// Unwraps an owned card to its table item; null for null or any other type.
		/// </summary>
		private CardTable.Item ParseCardItem(object d)
		{
			if (d != null)
			{
				if (d is CardTable.Item)
				{
					return (CardTable.Item) d;
				}
				if (d is OwnCardData)
				{
					return ((OwnCardData) d).CardItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Maps table items to owned records by reference and forwards to the owned overload; a
		/// null equip means clearing the slot.
		/// </summary>
		private void SaveEquip(CardTable.Item characterItem, CardTable.Item equip, CharacterEquip ce,
			Action<bool> resultCallback)
		{
			if (characterItem != null)
			{
				var characterData = ownCardCollection.Find(oc => oc.CardItem == characterItem);
				if (equip != null)
				{
					SaveEquip(characterData, ownCardCollection.Find(oc => oc.CardItem == equip), ce, resultCallback);
				}
				else
				{
					SaveEquip(characterData, null, ce, resultCallback);
				}
			}
			if (resultCallback != null)
			{
				resultCallback(false);
			}
		}
		/// <summary>
		/// Sends the slot to OwnCardService using owned ids, passing 0 as the equip id when
		/// clearing, then starts GameEvents.AlphaWait. Without an owned character it calls back
		/// with false.
		/// </summary>
		private void SaveEquip(OwnCardData characterData, OwnCardData equip, CharacterEquip ce, Action<bool> resultCallback)
		{
			if (characterData != null)
			{
				if (equip != null)
				{
					ServiceFactory.Instance.GetService<OwnCardService>().SaveCharacterEquip(characterData.Id, equip.Id, ce, resultCallback);
                    GameEvents.AlphaWait(null);
				}
				else
				{
					ServiceFactory.Instance.GetService<OwnCardService>().SaveCharacterEquip(characterData.Id, 0, ce, resultCallback);
                    GameEvents.AlphaWait(null);
                }
			}
			else
			{
				if (resultCallback != null)
				{
					resultCallback(false);
				}
			}
		}
		
		/// <summary>
		/// Applies a stored visibility request; compositions that were never requested keep their
		/// current state.
		/// </summary>
		private void determineActiveComposition(Composition composition)
		{
			if (_activeCompositionDic.ContainsKey(composition))
			{
				activeComposition(
					composition, _activeCompositionDic[composition]);
			}
		}

		/// <summary>
		/// Both buttons live in Features01; null when the child is missing.
		/// </summary>
		private Transform getComposition(Composition composition)
		{
			Transform t = null;
			string path = null;
			switch (composition)
			{
				case Composition.DeckButton:
					path = "02_cardinfo_deck";
					t = Features01.Find(path);
					break;
				case Composition.EquipButton:
					path = "03_cardinfo_equip";
					t = Features01.Find(path);
					break;
			}
			return t;
		}
		/// <summary>
		/// Hiding the equip button also disables the WeaponIcon collider in the content, so the
		/// weapon icon stops opening the Equip page while the button is hidden.
		/// </summary>
		private void activeComposition(Composition composition, bool active)
		{
			Transform t = null;
			t = getComposition(composition);
			if (t != null)
			{
				NGUITools.SetActive(t.gameObject, active);

				switch (composition)
				{
					case Composition.EquipButton:
						t = mainContent.Find("WeaponIcon");
						if (t != null && t.collider != null)
						{
							t.collider.enabled = active;
						}
						break;
				}
			}
		}

		//是否為同類型武器, 用於判定角色可否使用當前武器
		private bool EqualSubTypeForEquip(object aCardData, object bCardData)
		{
			// Unwraps owned cards and compares subtypes, so a character and an equip pair only
			// when their subtypes are equal; a null argument gives false.
			if (aCardData != null && bCardData != null)
			{
				CardTable.Item a = null;
				CardTable.Item b = null;
				
				if (aCardData is OwnCardData)
				{
					a = ((OwnCardData) aCardData).CardItem;
				}
				else
				{
					a = (CardTable.Item) aCardData;
				}

				if (bCardData is OwnCardData)
				{
					b = ((OwnCardData) bCardData).CardItem;
				}
				else
				{
					b = (CardTable.Item) bCardData;
				}
				
				return a.subType == b.subType;
			}
			return false;
		}

		/// <summary>
		/// Matches list entries to a card for any mix of owned record and table item, comparing
		/// table items through CardItem; returns the first match or null.
		/// </summary>
		private UICardIcon FindEquipFromListBox(ExampleScrollViewBox listBox, object equipCardData)
		{
			return listBox.FindElement<UICardIcon>(equipIcon =>
			{
				if (equipIcon != null && equipIcon.Parameter != null && equipCardData != null)
				{
					if (equipIcon.Parameter is OwnCardData)
					{
						if (equipCardData is OwnCardData)
						{
							return equipIcon.Parameter == equipCardData;
						}
						if (equipCardData is CardTable.Item)
						{
							return ((OwnCardData) equipIcon.Parameter).CardItem == equipCardData;
						}
					}
					if (equipIcon.Parameter is CardTable.Item)
					{
						if (equipCardData is OwnCardData)
						{
							return equipIcon.Parameter == ((OwnCardData) equipCardData).CardItem;
						}
						if (equipCardData is CardTable.Item)
						{
							return equipIcon.Parameter == equipCardData;
						}
					}
				}
				return false;
			});
		}
		
		/// <summary>
		/// Sets or clears the Equipped prompt on the matching entry and returns it, so callers can
		/// store it as lastEquippedOnBox.
		/// </summary>
		private UICardIcon SetEquipCardPrompt(ExampleScrollViewBox listBox, object equipCardData, bool state)
		{
			var uiCard = FindEquipFromListBox(listBox, equipCardData);
			if (uiCard != null)
			{
				if (state)
				{
					uiCard.prompt = UICardIcon.Prompt.Equipped;	
				}
				else
				{
					uiCard.prompt = UICardIcon.Prompt.None;
				}
			}
			return uiCard;
		}
		
		/// <summary>
		/// Looked up under the current content; null when the named child or its component is
		/// missing.
		/// </summary>
		private ExampleScrollViewBox GetMainListBox(string n)
		{
			ExampleScrollViewBox listBox = mainContent.FindChildComponent<ExampleScrollViewBox>(n);
			if (listBox != null)
			{
				listBox.CheckInitValid();
			}
			return listBox;
		}

		/// <summary>
		/// Detach button handler: it reuses the double-click handler of the seat the current card
		/// type drives, the weapon seat for fight cards and the character seat for equip cards, so
		/// detaching takes the same steps as a double click.
		/// </summary>
		private void EventDetachEquipped()
		{
			var data = GetMainInfo();
			if (data != null)
			{
				CardTable.Item cardData = null;
				if (data is CardTable.Item)
				{
					cardData = (CardTable.Item) data;
				}
				else if (data is OwnCardData)
				{
					cardData = ((OwnCardData) data).CardItem;
				}
				if (cardData.cardType == CardTable.IC.type.fight)
				{
					if (mainUIEquipIcon.eventListener.onDoubleClick != null)
					{
						mainUIEquipIcon.eventListener.onDoubleClick(mainUIEquipIcon.gameObject);	
					}
				}
				else if (cardData.cardType == CardTable.IC.type.equip)
				{
					if (mainUICharacterIcon.eventListener.onDoubleClick != null)
					{
						mainUICharacterIcon.eventListener.onDoubleClick(mainUICharacterIcon.gameObject);	
					}
				}
			}
		}

		/// <summary>
		/// Returns every UISprite below the target, raising each at or below the background to two
		/// depth steps above it and giving it the default atlas when it has none.
		/// </summary>
		private UISprite[] GetExtremeSprites(Transform target)
		{
			if (target == null)
			{
				return null;
			}
			var ms = target.GetComponentsInChildren<UISprite>();
			if (ms != null)
			{
				for (int i = 0; i < ms.Length; i++)
				{
					var tmp = ms[i];
					if (tmp.depth <= BGUiTexture.depth)
					{
						tmp.depth = BGUiTexture.depth + 2;
					}
					if (tmp.atlas == null)
					{
						tmp.atlas = DefaultUIAtlas;
					}
				}
			}
			return ms;
		}

		/// <summary>
		/// Keeps a single model: existing children are cleared, the new model is reset and
		/// parented, then optionally scaled and positioned.
		/// </summary>
		private void AppendModel(GameObject go, Vector3? scale, Vector3? position)
		{
			if (go != null)
			{
				if (ModelContainer.childCount > 0)
				{
					ModelContainer.ClearChilds(false);
				}
				go.transform.Reset();
				go.transform.AppendTo(ModelContainer);

				if (scale.HasValue)
				{
					go.transform.localScale = scale.Value;
				}

				if (position.HasValue)
				{
					go.transform.localPosition = position.Value;	
				}
			}
		}

		/// <summary>
		/// Creates the preview model from the chrSoldier resource with an InfoCharacter component
		/// and a 150 by 150 click collider raised 20 units, wired to EventOnCharacterModuleClick.
		/// The weapon comes from the panel's equip data first and otherwise from the card's own
		/// Weapon slot; it is loaded and assigned before the InfoCharacter is initialised. Only
		/// UnityException is caught. A null card, missing resource or missing holder gives null.
		/// </summary>
		private GameObject LoadCharacterModel(object card)
		{
			if (card != null)
			{
				var res = Resources.Load<GameObject>("chrSoldier");
				if (res == null)
				{
					return null;
				}

				if (ModelContainer == null)
				{
					return null;
				}

				var go = (GameObject) Object.Instantiate(res, ModelContainer.transform.localPosition,
					Quaternion.identity);
				var ic = NGUITools.AddMissingComponent<InfoCharacter>(go);

				var trig = go.AddNewChild("trigger", true);
				var col = NGUITools.AddMissingComponent<BoxCollider>(trig);
				col.size = new Vector3(150, 150);
				col.center = new Vector3(0, 20);
				var es = NGUITools.AddMissingComponent<UIEventListener>(trig);
				es.onClick = EventOnCharacterModuleClick;

				try
				{
					var equipWeapon = GetEquipCardInfo(CharacterEquip.Weapon);
					if (card is OwnCardData)
					{
						var ownCardData = (OwnCardData) card;
						ownCardData.CardItem.Load(1);
						if (equipWeapon == null)
						{
							var tmp = ownCardData.Equip(CharacterEquip.Weapon);
							if (tmp != null)
							{
								equipWeapon = tmp.CardItem;
							}
						}
						if (equipWeapon != null)
						{
							equipWeapon.Load(1);
							ownCardData.CardItem.weaponRes = equipWeapon;
							ic.weaponData = equipWeapon;
						}
						ic.Init(ownCardData.CardItem);
					}
					else if (card is CardTable.Item)
					{
						var cardData = (CardTable.Item) card;
						cardData.Load(1);
						if (equipWeapon == null)
						{
							equipWeapon = cardData.GetEquip(CharacterEquip.Weapon);
						}

						if (equipWeapon != null)
						{
							equipWeapon.Load(1);
							cardData.weaponRes = equipWeapon;
							ic.weaponData = equipWeapon;
						}
						ic.Init(cardData);
					}
					else
					{
						Debug.LogError(string.Format("{0}::LoadCharacterModel - unknow '{1}'", this, card));
					}
				}
				catch (UnityException ue)
				{
					Debug.LogError(String.Format("{0}::LoadCharacterModel - not expect error. {1}", this.ToString(), ue.Message));
				}

				return go;
			}
			return null;
		}

		/// <summary>
		/// Coroutine form: destroys the current content, waits one frame at a time until no child
		/// named MAIN_CONTENT_NAME remains, then instantiates the prefab under that name and calls
		/// finish only if the child now exists.
		/// </summary>
		IEnumerator LoadPartContent(string prefabName, EventDelegate.Callback finish)
		{
			if (!string.IsNullOrEmpty(prefabName))
			{
				var trans = transform.Find(MAIN_CONTENT_NAME);
				if (trans != null)
				{
					NGUITools.Destroy(trans.gameObject);
				}
				while (true)
				{
					if (transform.Find(MAIN_CONTENT_NAME) == null)
					{
						var childContent = UnityUtil.Create(RESOURCE_DIR + prefabName);
						if (childContent != null)
						{
							childContent.name = MAIN_CONTENT_NAME;
							childContent.transform.AppendTo(transform);
							NGUITools.SetActiveSelf(childContent, true);
						}

						if (transform.Find(MAIN_CONTENT_NAME) != null)
						{
							if (finish != null)
							{
								finish();
							}
						}

						break;
					}
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// Immediate form used by OnOnceUpdate: destroys the current content and instantiates the
		/// part prefab from RESOURCE_DIR under the same name without waiting a frame.
		/// </summary>
		private void LoadPartContent(string prefabName)
		{
			if (!string.IsNullOrEmpty(prefabName))
			{
				var trans = transform.Find(MAIN_CONTENT_NAME);
				if (trans != null)
				{
					NGUITools.Destroy(trans.gameObject);
				}
				var childContent = UnityUtil.Create(RESOURCE_DIR + prefabName);
				if (childContent != null)
				{
					childContent.name = MAIN_CONTENT_NAME;
					childContent.transform.AppendTo(transform);
				}
			}
		}

		/// <summary>
		/// Null for parts with no registered tab.
		/// </summary>
		private ExampleTab FeaturesPartTab(Part part)
		{
			if (mFeaturesTabDic.ContainsKey(part))
			{
				return mFeaturesTabDic[part];
			}
			return null;
		}

		/// <summary>
		/// Adds or replaces the tab for a part.
		/// </summary>
		private void FeaturesPartTab(Part part, ExampleTab tab)
		{
			if (mFeaturesTabDic.ContainsKey(part))
			{
				mFeaturesTabDic[part] = tab;
			}
			else
			{
				mFeaturesTabDic.Add(part, tab);
			}
		}

		/// <summary>
		/// 從角色裝備下拿到已被裝備的裝備物件
		/// </summary>
		/// <param name="characterData">角色物件</param>
		/// <returns>角色已裝備的裝備物件, 否則為null</returns>
		private CardTable.Item FindEquipByCharacter(CardTable.Item characterData)
		{
			// Scans owned equip items against every CharacterEquip slot of the character and
			// returns the first item held by reference; null without player data or equips.
			if (characterData == null)
			{
				return null;
			}
			if (playerData == null)
			{
				return null;
			}
			var equipedItems = ownCardCollection.FindAllCardItemByType(ItemType.Equip);
			if (equipedItems == null)
			{
				return null;
			}
			var cEquips = EnumUtils.GetEnumValues<CharacterEquip>();
			for (int i = 0; i < equipedItems.Count; i++)
			{
				var equipChr = equipedItems[i];
				for (int j = 0; j < cEquips.Length; j++)
				{
					var targetCard = characterData.GetEquip(cEquips[j]);
					if (targetCard != null && targetCard == equipChr)
					{
						return equipChr;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 用裝備物件尋找角色
		/// </summary>
		/// <param name="equipCardData">裝備物件</param>
		/// <returns>裝備有被角色使用則返回角色物件否則為null</returns>
		private CardTable.Item FindCharacterByEquip(CardTable.Item equipCardData)
		{
			// Returns the table item of the first owned fight card holding this equip in any slot,
			// compared by reference; null without player data or a holder.
			if (equipCardData == null)
			{
				return null;
			}
			if (playerData == null)
			{
				return null;
			}
			var cEquips = EnumUtils.GetEnumValues<CharacterEquip>();
			OwnCardData foundResult = ownCardCollection.Find(o =>
			{
				if (o.CardItem != null && o.CardItem.cardType == CardTable.IC.type.fight)
				{
					for (int j = 0; j < cEquips.Length; j++)
					{
						var targetCard = o.CardItem.GetEquip(cEquips[j]);
						if (targetCard != null && targetCard == equipCardData)
						{
							return true;
						}
					}
				}
				return false;
			});
			return foundResult != null ? foundResult.CardItem : null;
		}			
 
		/// <summary>
		/// Explicit interface member forwarding to the inherited Init.
		/// </summary>
		void IGamePanel.Init()
		{
			Init();
		}

		#endregion
	}
}
