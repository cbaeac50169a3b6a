/*
 * Runs one battle scene and its loading, from creating the scene object to reporting the result.
 * The static Create plays a wait panel; when the panel begins, Load instantiates the "Fight"
 * prefab and reads its fight table row, and the instance registers itself so the panel polls
 * IsDone. The state property does most of the work: LoadingStarted requests downloads, IsDone
 * finishes loading and moves to WaitForFadingOut, and the end of the fade-out switches to
 * InProgress, which rebuilds bases and clears characters. While a battle runs, Update checks for
 * its end, which after a delay becomes Victory or Over and leads to Finish or a revive dialog. The
 * class also lays out the 9x3 floor-tile grid, converts between positions and tiles, and runs the
 * camera and time freeze for hero skill animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// One instance per battle. The class is both the scene controller and the IWaitProcessor that
    /// the wait panel polls until loading is done.
    /// </summary>
    public class Fight : MonoSingleton<Fight>, IWaitProcessor
    {
        /// <summary>
        /// Only used by LoadTeams, which drops the extension and loads the remaining name as a
        /// TextAsset from Resources.
        /// </summary>
        private const string CfgFileName = "FightTool.cfg";

        private const float mScreenWidth = 960;                       // NGUI design, (0,0,0) as center
        public delegate void Event();
        /// <summary>
        /// Raised at the very start of each Awake, before layers, tables and teams are set up, so
        /// handlers cannot rely on any of them.
        /// </summary>
        public static  event Event awake;                   // call when Awake()
        /// <summary>
        /// Raised right after the state becomes InProgress, so bases, GUI and battle music already
        /// exist when handlers run.
        /// </summary>
        public static  event Event start;                   // call when StartFight()

        /// <summary>
        /// Together with numTileY this sizes floorTiles, which is indexed [row, column], that is
        /// [y, x]. The grid has 27 tiles.
        /// </summary>
        public static readonly int numTileX = 9;            // total col of tiles
        public static readonly int numTileY = 3;            // total row of tiles
        public static readonly int numHeroStayTileX = 7;    // x max totally hero can stay
        public static readonly float enemyAttackTileX = 7;  // if enemy pos reach x covered by 1st tile then real attack hero

        /// <summary>
        /// Filled by AwakeFloorTiles with the x of column 0 and the x of the last column. Example:
        /// floorOrg.x = -400 and tileWidth = 100 give [-400, 400].
        /// </summary>
        public static float[] moveRange = new float[2];     // when attack skew
        public static float[] heroStayRange = new float[2]; // for hero hit enemy

        private const float mZoomSize = 0.6f;

        public bool debugCharacter;
        public bool debugColl;
        public bool debugInput;
        public bool debugSfx;
        public bool debugSkill;
        public bool debugState;
        public bool debugTiles;
        public bool keep;

        /// <summary>
        /// Static, and assigned by Load only after the prefab has been instantiated, so it must not
        /// be read in Awake. CheckAndRequestResources and LoadGUI read it later.
        /// </summary>
        private static FightTable.Item fightData;
        [SerializeField] private Characters mCharacters;
        private FightInput fightInput;

        /// <summary>
        /// Must be set before the Fight object awakes. Awake only creates heroTeam2 when it is
        /// true, and CheckAndRequestResources creates no Incomings when it is true.
        /// </summary>
        [NonSerialized] public static bool pvp;
        [NonSerialized] public UnityEngine.Texture texNoSkill;
        [NonSerialized] public AudioClip acBattle;
        [NonSerialized] public AudioClip acCelebration;
        [NonSerialized] public AudioClip acGameOver;
        [NonSerialized] public AudioClip acVictory;
        [NonSerialized] public AudioClip acReady;
        [NonSerialized] public AudioClip acHurt;
        [NonSerialized] public AudioClip acDeath;
        [NonSerialized] public AudioClip acTreasure;
        [NonSerialized] public AudioClip acIncomingBoss;
        [NonSerialized] public AudioClip acMana;
        [NonSerialized] public AudioClip acSummon;
        [NonSerialized] public AudioClip acSkillCharge;

        [NonSerialized] public bool baseInvulnerable;
        [NonSerialized] public bool cooldownLimit;
        [NonSerialized] public bool damageLimit;
        [NonSerialized] public float manaRegenSpeedScale;

        /// <summary>
        /// When true, UpdateState gives Incomings a frozen elapsed time instead of the real time
        /// since the battle started.
        /// </summary>
        [NonSerialized] public bool stopIncoming;
        [NonSerialized] public float skillSpeed;
        /// <summary>
        /// Set in Start from the player's active item buffs. It is true whenever any
        /// Base_Invincible factor is returned.
        /// </summary>
        [NonSerialized] public bool baseInvincibleBuff;
        /// <summary>
        /// Start sets this and teamAttackScale to the buff factor, or to 1 when no buff is active
        /// or the player is not awake.
        /// </summary>
        [NonSerialized] public float baseLifeScale = 1;
        [NonSerialized] public float teamAttackScale = 1;
        [NonSerialized] public static List<HeroPreparedData> pvpHeroPreparedDatas;

        /// <summary>
        /// Holds Time.time from the moment the state last became InProgress, so a restart also
        /// restarts the wave timer.
        /// </summary>
        private float mStartTime;
        /// <summary>
        /// Stays null in pvp. Every use checks for null, and in that case the battle ends only
        /// through the bases.
        /// </summary>
        private Incomings incomings;
        public HeroTeam heroTeam1;
        public HeroTeam heroTeam2;
        public IRandom randomGenerator;
        /// <summary>
        /// These layer ids are resolved by name in Awake. LayerMask.NameToLayer returns -1 for a
        /// name that is not defined.
        /// </summary>
        public static int defaultLayer;
        public static int friendLayer;
        public static int enemyLayer;
        public static int friendBulletLayer;
        public static int enemyBulletLayer;
        public static int skillFocusLayer;
        public delegate void CharacterEvent(Character pChr);
        public delegate void SkillEvent(Skill pSkill);
        public static event CharacterEvent OnCharacterAdded;
        public static event CharacterEvent OnCharacterRemoved;
        public static event SkillEvent OnSkillAdded;
        public static event SkillEvent OnSkillRemoved;
        /// <summary>
        /// Set only by Load. Start prepares the hero teams only when it is non-null, so a Fight
        /// that was not created through Load skips team preparation.
        /// </summary>
        public static GameObject fightObj;
        /// <summary>
        /// Static, so it survives from Load to the instance. When non-null, Victory and Over always
        /// lead to Finish, and Finish writes the team's heroes back to it.
        /// </summary>
        private static LongBattleService longBattle;
        public static Transform fightScene;
        public static Transform energyLayer;
        public static Transform panelFront;

        /// <summary>
        /// Runs in the second loading phase. The four music clips come through FileLoader, which
        /// requested them in CheckAndRequestResources, and the short effects come straight from
        /// Resources.
        /// </summary>
        private void LoadAudio()
        {
            Debug.Log($"LoadAudio");
            acBattle = FileLoader.Load<AudioClip>("Audios/bgm_battle");
            acCelebration = FileLoader.Load<AudioClip>("Audios/bgm_celebration");
            acGameOver = FileLoader.Load<AudioClip>("Audios/bgm_GameOver");
            acVictory = FileLoader.Load<AudioClip>("Audios/bgm_victory");
            acReady = Resources.Load<AudioClip>("Audios/ready");
            acHurt = Resources.Load<AudioClip>("Audios/hurt");
            acDeath = Resources.Load<AudioClip>("Audios/death");
            acTreasure = Resources.Load<AudioClip>("Audios/treasure");
            acIncomingBoss = Resources.Load<AudioClip>("Audios/incomingboss");
            acMana = Resources.Load<AudioClip>("Audios/mana");
            acSummon = Resources.Load<AudioClip>("Audios/summon");
            acSkillCharge = Resources.Load<AudioClip>("Audios/skillcharge");
        }

        /// <summary>
        /// Called from OnDestroy. It only drops the references and releases nothing else.
        /// </summary>
        private void UnloadAudio()
        {
            acBattle = null;
            acCelebration = null;
            acGameOver = null;
            acVictory = null;
            acReady = null;
            acHurt = null;
            acDeath = null;
            acTreasure = null;
            acIncomingBoss = null;
            acMana = null;
            acSummon = null;
            acSkillCharge = null;
        }

        /// <summary>
        /// Starts fight table row 1 with no long battle and no loading hook.
        /// </summary>
        public static void Create()
        {
            Create(1);
        }


        public delegate void LoadingBegin(System.Action action);


        public static void Create(int fightId)
        {
            Create(fightId, null);
        }

        /// <summary>
        /// The wait panel plays first, and the fight is loaded inside its onBegin callback. When
        /// onLoadingBegin is given, it receives the load action and decides when to run it. The
        /// hook is cleared after its first use, so a later onBegin takes the direct branch. Both
        /// branches register the new instance as a wait processor, and when the panel has faded out
        /// they start the battle and unregister it, which stops further IsDone polling.
        /// </summary>
        public static void Create(int fightId, LongBattleService longBattle0, LoadingBegin onLoadingBegin = null)
        {
            Debug.LogWarning("Create - Fight : " + onLoadingBegin);
            var waiting = BetterWaitPanel.Instance;
            waiting.showType = BetterWaitPanel.ShowType.FillWithCharacter;
            waiting.Play(() =>
            {
                waiting.onBegin = () =>
                {
                    if (onLoadingBegin != null)
                    {
                        System.Action action = () =>
                        {
                            Load(fightId, longBattle0);
                            BetterWaitPanel.AddProcessor(Instance);
                            waiting.onFinishFadingOut += () =>
                            {
                                Instance.AfterWaitingFadingOut();
                                BetterWaitPanel.RemoveProcessor(Instance);
                            };
                        };
                        onLoadingBegin(action);
                        onLoadingBegin = null;
                    }
                    else
                    {
                        Load(fightId, longBattle0);

                        BetterWaitPanel.AddProcessor(Instance);
                        waiting.onFinishFadingOut += () =>
                        {
                            Instance.AfterWaitingFadingOut();
                            BetterWaitPanel.RemoveProcessor(Instance);
                        };
                    }
                };
            });
        }

        /// <summary>
        /// Awake of the instantiated prefab (if it is active) runs inside Instantiate and calls
        /// DataTable&lt;FightTable&gt;.Init, so the GetData call below comes after the tables
        /// exist.
        /// </summary>
        private static void Load(int fightId, LongBattleService longBattle)
        {
            Debug.LogWarning(string.Format("Fight:Load {0}", fightId));
            GameObject prefab = Resources.Load<GameObject>("Fight");
            fightObj = (GameObject)Instantiate(prefab);
            Utils.AddChild(Utils.GetUIRoot().gameObject, fightObj);
            fightData = DataTable<FightTable, FightTable.Item>.Instance.GetData(fightId);
            Fight.longBattle = longBattle;
        }

        /// <summary>
        /// The teams must exist before AwakeGUI, which creates their energy bars. FightInput must
        /// be initialised before ResetGUI and UpdateGUI use fightInput.
        /// </summary>
        private void Awake()
        {
            if (awake != null)
            {
                awake();
            }
            Init();
            defaultLayer = LayerMask.NameToLayer("Default");
            friendLayer = LayerMask.NameToLayer("Friend");
            enemyLayer = LayerMask.NameToLayer("Enemy");
            friendBulletLayer = LayerMask.NameToLayer("FriendBullet");
            enemyBulletLayer = LayerMask.NameToLayer("EnemyBullet");
            skillFocusLayer = LayerMask.NameToLayer("SkillFocus");
            fightScene = Utils.FindChildR(transform, "FightScene");
            energyLayer = Utils.FindChildR(transform, "EnergyLayer");
            panelFront = Utils.FindChildR(transform, "PanelFront0");
            DataTable<CardTable, CardTable.Item>.Init();
            DataTable<AnimationTable, AnimationTable.Item>.Init();
            DataTable<MonsterTable, MonsterTable.Item>.Init();
            DataTable<DropTable, DropTable.Item>.Init();
            DataTable<FightTable, FightTable.Item>.Init();
            DataTable<ItemTable, ItemTable.Item>.Init();
            DataTable<SfxTable, SfxTable.Item>.Init();
            DataTable<SfxPreloadTable, SfxPreloadTable.Item>.Init();
            DataTable<SkillTable, SkillTable.Item>.Init();
            DataTable<VariableTable, VariableTable.Item>.Init();
            Singleton<FightInput>.Init();
            fightInput = Singleton<FightInput>.Instance;
            heroTeam1 = new HeroTeam();
            heroTeam1.chrType = Character.ChrType.Friend;
            if (pvp)
            {
                heroTeam2 = new HeroTeam();
                heroTeam2.chrType = Character.ChrType.Enemy;
            }
            Singleton<SfxManager>.Init();
            AwakeGUI();
            AwakeFloorTiles();
        }

        /// <summary>
        /// Reads buffs at DateTime.Now when the scene starts and prepares the teams. Setting
        /// LoadingStarted then starts the first loading phase through the state setter.
        /// </summary>
        private void Start()
        {
            randomGenerator = new FastRandom();
            if (Player.IsAwake)
            {
                DateTime now = DateTime.Now;
                float? factor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Base_Invincible, now);
                baseInvincibleBuff = factor.HasValue;
                factor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Base_Life_Upgrade, now);
                baseLifeScale = factor.HasValue ? factor.Value : 1f;
                factor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Battle_Team_Attack, now);
                teamAttackScale = factor.HasValue ? factor.Value : 1f;
            }
            if (fightObj != null)
            {
                heroTeam1.Prepare(longBattle);
                // The second team is only prepared in pvp, and only when prepared hero data was
                // supplied through the static list.
                if (heroTeam2 != null && pvpHeroPreparedDatas != null)
                {
                    heroTeam2.Prepare(pvpHeroPreparedDatas);
                }
            }
            state = State.LoadingStarted;
        }

        /// <summary>
        /// Filled by LoadTeams, one entry per named team in the config file.
        /// </summary>
        private List<InitialHeroTeam> initHeroTeams = new List<InitialHeroTeam>();

        /// <summary>
        /// Reads CSV rows of name, hero id, level and weapon. A non-empty name starts a new team,
        /// and a blank name adds the hero to the previous team. Example: "A,101,5" followed by
        /// ",102" gives team A with hero 101 at level 5 and hero 102 at its default level.
        /// </summary>
        private void LoadTeams()
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(CfgFileName);
            TextAsset txt = Resources.Load<TextAsset>(fileName);
            var br = new ByteReader(txt);
            int id;
            InitialHeroTeam initHeroTeam = null;
            BetterList<string> cells;
            while ((cells = br.ReadCSV()) != null)
            {
                // Reading stops at the first row with fewer than two cells, so any rows after it
                // are ignored.
                if (cells.size < 2)
                {
                    break;
                }
                string name = cells[0];
                if (!string.IsNullOrEmpty(name))
                {
                    initHeroTeam = new InitialHeroTeam { name = name };
                    initHeroTeams.Add(initHeroTeam);
                }

                HeroPreparedData chrData = null;
                if (int.TryParse(cells[1], out id))
                {
                    initHeroTeam.heroIds.Add(id);
                    chrData = new HeroPreparedData();
                    initHeroTeam.heroPreparedDatas.Add(chrData);
                    chrData.serializedChr = id;
                }
                // Rows whose second cell is not an integer add no hero, and their level and weapon
                // cells are not read.
                if (chrData == null)
                {
                    continue;
                }
                if (cells.size > 2 && int.TryParse(cells[2], out id))
                {
                    chrData.serializedChrLevel = id;
                }
                if (cells.size > 3 && int.TryParse(cells[3], out id))
                {
                    chrData.serializedWeapon = id;
                }
                chrData.Reserialize();
            }
        }

        /// <summary>
        /// First of two loading phases. It only queues cached downloads and calls Load(0) on teams,
        /// incomings and sfx. Setting WaitForLoading lets IsDone run AfterLoading once the network
        /// and FileLoader are both done.
        /// </summary>
        private void CheckAndRequestResources()
        {
            Singleton<SfxManager>.Instance.Load(0);
            FileLoader.CheckAndRequest("allweaponskill_fight", LoadType.FromCache);
            FileLoader.CheckAndRequest("ui/" + fightData.background, LoadType.FromCache);

            // Both item icons are requested now, so that ShowContinueDialog can draw them later
            // without waiting.
            CheckAndRequest(REVIVE_ITEM);
            CheckAndRequest(SOUL_GEM);

            heroTeam1.Load(0, true);
            if (heroTeam2 != null)
            {
                heroTeam2.Load(0, false);
            }
            if (!pvp) {
                incomings = new Incomings();
                incomings.Init(fightData.name);
                incomings.Load(0);
            }
            FileLoader.CheckAndRequest("Audios/bgm_battle", LoadType.FromCache);
            FileLoader.CheckAndRequest("Audios/bgm_celebration", LoadType.FromCache);
            FileLoader.CheckAndRequest("Audios/bgm_GameOver", LoadType.FromCache);
            FileLoader.CheckAndRequest("Audios/bgm_victory", LoadType.FromCache);

            state = State.WaitForLoading;
        }

        /// <summary>
        /// Looks the item up and queues the download of its small icon. An unknown id is logged and
        /// skipped.
        /// </summary>
        private void CheckAndRequest(int iItemId)
        {
            ItemTable.Item item = ItemTable.Find(iItemId);
            if (item == null)
            {
                Debug.LogError($"Miss item {iItemId}");
                return;
            }
            FileLoader.CheckAndRequest("Textures/Icons/" + item.smallFile, LoadType.FromCache);
        }

        /// <summary>
        /// Second loading phase, run by AfterLoading once downloads are done. It creates the
        /// Characters container that ClearCharacters, CheckEnding and the Victory/Over handling
        /// iterate, so it must run before the state reaches InProgress.
        /// </summary>
        private void LoadResources()
        {
            texNoSkill = FileLoader.Load<UnityEngine.Texture>("allweaponskill_fight");
            mCharacters = new Characters();
            mCharacters.Load();
            heroTeam1.Load(1, true);
            if (heroTeam2 != null)
            {
                heroTeam2.Load(1, false);
            }
            Debug.Log("Characters loaded");
            if (incomings != null)
            {
                incomings.Load(1);
            }
            Singleton<SfxManager>.Instance.Load(1);
            LoadAudio();
        }
        /// <summary>
        /// Releases the teams, characters, sfx and audio references. heroTeam2 is only touched when
        /// pvp created it.
        /// </summary>
        private void OnDestroy()
        {
            OnDestroyButtons();
            heroTeam1.Unload();
            heroTeam1 = null;
            if (heroTeam2 != null)
            {
                heroTeam2.Unload();
                heroTeam2 = null;
            }
            ClearCharacters();
            mCharacters = null;
            Singleton<SfxManager>.Instance.UnloadAll();
            UnloadAudio();
        }

        /// <summary>
        /// Pause, speed-up and the skill time stop all change the global time scale, so it is put
        /// back to 1 when the fight object is disabled.
        /// </summary>
        private void OnDisable()
        {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// The order matters: the state and GUI update first, and skill animation last, so its
        /// camera position overrides anything set earlier in the frame.
        /// </summary>
        private void Update()
        {
            UpdateState();
            UpdateGUI();
            UpdateSkillAnim();               // Must call after all other things update, so SkillAnim can stay final
        }

        // implement IWaitProcessor

        public bool IsDone
        {
            // This getter has a side effect. When loading is waiting and both loaders report done,
            // it runs AfterLoading, which sets WaitForFadingOut, so the same call already returns
            // true.
            get
            {
                if (mState == State.WaitForLoading && Network.Instance.IsDone && FileLoader.Instance.IsDone)
                {
                    AfterLoading();
                }
                return mState == State.WaitForFadingOut;
            }
        }

        public bool IsError
        {
            // Loading never reports an error, so the wait panel only waits for IsDone.
            get { return false; }
        }

        // ---------------------

        public bool heroEnteringFinished { get; private set; }

        /// <summary>
        /// Sets the flag true only when no hero of either team is still entering. A missing second
        /// team counts as finished. sceneInputEnabled requires the flag.
        /// </summary>
        public void CheckHeroEntering()
        {
            if (heroTeam1.enteringHeroCount <= 0 && (heroTeam2 == null || heroTeam2.enteringHeroCount <= 0))
            {
                heroEnteringFinished = true;
            }
            else
            {
                heroEnteringFinished = false;
            }
        }

        public float startTime { get { return mStartTime; } }

        /// <summary>
        /// Normal flow: Null, LoadingStarted, WaitForLoading, WaitForFadingOut, InProgress, then
        /// Victory or Over. Restart goes back through Null to InProgress.
        /// </summary>
        public enum State
        {
            Null,
            LoadingStarted,
            WaitForLoading,
            WaitForFadingOut,
            MagicCircle,
            InProgress,
            Victory,
            Over
        }

        private State mState;
        public State state
        {
            get
            {
                return mState;
            }

            // Assigning the current value does nothing. That is why Restart passes through Null to
            // re-run the InProgress setup. Only LoadingStarted, InProgress, Victory and Over
            // trigger work here.
            set
            {
                if (mState == value)
                {
                    return;
                }
                Debug.LogWarning("Fight state = " + value);
                mState = value;
                switch (mState)
                {
                    case State.LoadingStarted:
                        CheckAndRequestResources();
                        break;
                    // Shared by the first start and every revive. It restores the time scale,
                    // restarts the wave clock, rebuilds the bases, removes all characters and
                    // rewinds incomings to passedWave, which is -1 unless a revive stored a wave.
                    case State.InProgress:
                        RefreshSpeedUp();
                        mStartTime = Time.time;
                        DestroyBases();
                        CreateBases();
                        ClearCharacters();
                        CheckHeroEntering();
                        if (incomings != null)
                        {
                            incomings.Reset(passedWave);
                        }
                        if (!DropManager.IsNull())
                        {
                            DropManager.Instance.Reset();
                        }
                        ResetGUI();

                        Audio.PlayLoop(acBattle);
                        Audio.PlayOneShot(acReady);
                        Singleton<SfxManager>.Instance.CreateSfx(Singleton<SfxManager>.Instance.uiSgFightPrefab, panelFront);
                        break;
                    case State.Victory:
                    case State.Over:
                        // The game time is put back to normal so the ending coroutines and effects
                        // run. Every character is set to idle.
                        Time.timeScale = 1f;
                        foreach (Character c in mCharacters)
                        {
                            if (debugCharacter)
                            {
                                Utils.DebugLogFormat(c + " going idle");
                            }
                            c.characterState = Character.State.Idle;
                        }
                        // && binds tighter than ||, so this reads (player awake and victory) or
                        // long battle. Example: Over with no long battle goes to
                        // ShowContinueDialog.
                        if (Player.IsAwake && mState == State.Victory || longBattle != null)
                        {
                            Finish();
                        }
                        else
                        {
                            ShowContinueDialog();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs from IsDone on the wait panel's poll, finishes loading and GUI, and lets the panel
        /// start fading out.
        /// </summary>
        private void AfterLoading()
        {
            Debug.LogWarning($"AfterLoading");
            LoadResources();
            LoadGUI();
            state = State.WaitForFadingOut;
        }

        /// <summary>
        /// Runs from the fade-out callback set up in Create.
        /// </summary>
        private void AfterWaitingFadingOut()
        {
            Debug.LogWarning($"AfterWaitingFadingOut");
            state = State.InProgress;
            if (start != null)
            {
                start();
            }
        }

        /// <summary>
        /// Captured on the first frame with stopIncoming set, and then fed to Incomings for as long
        /// as it stays set. Nothing in this class clears it.
        /// </summary>
        private float? lastElapsed;

        /// <summary>
        /// Nothing runs while an ending transition is pending. This also keeps CheckEnding from
        /// starting another delayed coroutine each frame.
        /// </summary>
        private void UpdateState()
        {
            if (delayedNextState.HasValue)
            {
                return;
            }
            switch (mState)
            {
                case State.LoadingStarted:
                    break;
                case State.WaitForFadingOut:
                    break;
                case State.InProgress:
                    float elapsed = Time.time - startTime;
                    if (stopIncoming)
                    {
                        if (!lastElapsed.HasValue)
                        {
                            lastElapsed = elapsed;
                        }
                        elapsed = lastElapsed.Value;
                    }
                    if (incomings != null)
                    {
                        incomings.Update(elapsed);
                    }
                    CheckEnding();
                    break;
            }
        }

        /// <summary>
        /// In seconds of scaled time, because ChangeState waits with WaitForSeconds, so a time
        /// scale of 0 holds the ending back.
        /// </summary>
        const float DELAY_ENDING = 3;
        private State? delayedNextState;

        /// <summary>
        /// The friendly base is checked first, so losing it means Over even if the enemy base is
        /// also down. Without incomings, only the bases decide the outcome.
        /// </summary>
        private void CheckEnding()
        {
            if (friendBase.hp <= 0)
            {
                GoStateDelayed(State.Over);
            }
            else if (enemyBase != null && enemyBase.hp <= 0)
            {
                GoStateDelayed(State.Victory);
            }
            else if (incomings != null)
            {
                // The battle is won when no incoming lives are left and no enemy character is
                // alive. Example: lifeCount 0 with 2 enemies gives 2, so the battle goes on; once
                // both are removed the count is 0 and the result is Victory.
                int lifeCnt = incomings.lifeCount;
                for (int i = 0; i < mCharacters.Count; ++i)
                {
                    Character c = mCharacters[i];
                    if (c.chrType == Character.ChrType.Enemy)
                    {
                        ++lifeCnt;
                    }
                }
                if (lifeCnt == 0)
                {
                    GoStateDelayed(State.Victory);
                }
            }
        }

        /// <summary>
        /// Records the target state first, so UpdateState and sceneInputEnabled stop at once, and
        /// then waits DELAY_ENDING before applying it.
        /// </summary>
        private void GoStateDelayed(State nextState)
        {
            delayedNextState = nextState;
            StartCoroutine(ChangeState());
        }

        private IEnumerator ChangeState()
        {
            yield return new WaitForSeconds(DELAY_ENDING);
            // The pending value is cleared after the state change, so UpdateState stays blocked
            // until the Victory or Over setup has run.
            state = delayedNextState.Value;
            delayedNextState = null;
        }

        // Returns a type of long battle item
        //    This item can make hero recovered.

        private ItemTable.Item GetReviveItem()
        {
            return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(REVIVE_ITEM);
        }

        /// <summary>
        /// Reads the soul gem's row from the item table. Its itemMemo is shown in the gem revive
        /// dialog.
        /// </summary>
        private ItemTable.Item GetSoulGemItem()
        {
            return DataTable<ItemTable, ItemTable.Item>.Instance.GetData(SOUL_GEM);
        }

        /// <summary>
        /// Fetched fresh from the factory on each access.
        /// </summary>
        protected OwnItemCollection ownItemCollection
        {
            get
            {
                return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>();
            }
        }


        /// <summary>
        /// Shows the dialog only when the player is awake. Otherwise counts are missing, an error
        /// is logged and nothing else happens. A revive item is offered whenever at least one is
        /// owned, and gems otherwise. The counts are taken now and passed to Confirm. Confirm hands
        /// the method itself to CheckAndCharge so it can be shown again after a deposit.
        /// </summary>
        private void ShowContinueDialog()
        {
            // Cleared each time the dialog opens, so only a successful revive sets a wave to
            // resume from.
            passedWave = -1;
            int? items = null;
            int? gems = null;
            if (Player.IsAwake) {
                items = ownItemCollection.Count(REVIVE_ITEM);
                gems = ownItemCollection.GetSoulGem();
            }
            if (!items.HasValue || !gems.HasValue)
            {
                Debug.LogError($"Miss items or gems '{items}' '{gems}'");
                return;
            }
            UIDialogueWindow window = null;
            if (items.Value >= 1)
            {
                window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.ContinueFightByItem);
                window.Message2Text = GetReviveItem().itemMemo;
                SetDialogueIcon(window, REVIVE_ITEM, items.Value);
            }
            if (window == null)
            {
                window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.ContinueFightByGem);
                window.Message2Text = GetSoulGemItem().itemMemo;
                SetDialogueIcon(window, SOUL_GEM, gems.Value);
            }

            window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, () =>
            {
                CheckAndCharge(items, gems, VariableTable.costRevive, window, ShowContinueDialog);
            });
            window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, () =>
            {
                if (Player.IsAwake)
                {
                    Finish();
                }
                window.Close();
            });
        }

        /// <summary>
        /// Writes the owned count into the first value of the icon's first amount tip, and raises
        /// the tip's depth to 10.
        /// </summary>
        private void SetDialogueIcon(UIDialogueWindow window, int itemId, int count)
        {
            UICardIcon icon = window.RenderMaterialIcon(itemId);
            AmountTipGroup group = icon.GetAmountTipGroup();
            if (group != null)
            {
                group.Depth = 10;
                var tip = group.Get(0);
                tip[0] = count;
            }
        }

        /// <summary>
        /// -1 makes incomings.Reset start again from the beginning. A successful revive copies
        /// incomings.passedWave here before Restart.
        /// </summary>
        private int passedWave = -1;

        /// <summary>
        /// Item table ids. Both are used for the revive dialogs and the server revive option, and
        /// their icons are requested during loading.
        /// </summary>
        private readonly int SOUL_GEM = 30300001;

        private readonly int REVIVE_ITEM = 30300014;


        /// <summary>
        /// Picks the revive option from the counts taken when the dialog opened: an item wins over
        /// gems. Example: 0 items, 50 gems and a cost of 30 give Gems. If neither is enough, the
        /// player is asked to deposit. With a non-awake player and enough of either, nothing is
        /// sent.
        /// </summary>
        private void CheckAndCharge(int? iItems, int? iGems, int iGemCost, UIDialogueWindow continueWindow,
            Action askForContinue)
        {
            ReviveOption option;
            if (iItems.Value >= 1)
            {
                option = ReviveOption.Item;
            }
            else if (iGems.Value >= iGemCost)
            {
                option = ReviveOption.Gems;
            }
            else
            {
                continueWindow.Close();
                if (Player.IsAwake)
                {
                    AskForDesposit(askForContinue);
                }

                return;
            }

            // Runs only after a successful server revive. It keeps the reached wave and restarts
            // the battle through Null and InProgress.
            Action continueAction = () =>
            {
                if (incomings != null)
                {
                    passedWave = incomings.passedWave;
                }

                Restart();
            };

            if (Player.IsAwake)
            {
                if (!BetterWaitPanel.Instance.isPlaying)
                {
                    // Asks for the alpha-background wait display unless the wait panel is already
                    // playing.
                    Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter {
                        showType = BetterWaitPanel.ShowType.AlphaBackground});
                }
                FightService.Instance.Revive(option, response =>
                {
                    continueWindow.Close();
                    if (response.CurrentResult == ClientResponseProto.Result.Sucess)
                    {
                        try
                        {
                            // On success the response's "i" and "r" parameters are parsed as an
                            // item id and its new count for the local collection. A parse error is
                            // only logged, and the revive still goes on.
                            var g = response.GetMissingParameters();
                            string itemObj, leftObj;
                            if (g.TryGetValue("i", out itemObj) && g.TryGetValue("r", out leftObj))
                            {
                                ownItemCollection.Set(int.Parse(itemObj), int.Parse(leftObj));
                            }
                        }
                        catch (FormatException ex)
                        {
                            Debug.LogException(ex);
                        }
                        continueAction();
                    }
                    else
                    {
                        // A failed revive ends the battle with the current state, so Finish
                        // reports a loss after Over.
                        Finish();
                    }
                });
            }
        }

        /// <summary>
        /// Confirm opens the deposit panel. When that panel calls back, it is closed and
        /// askForContinue shows the revive dialog again with fresh counts. Cancel ends the battle.
        /// </summary>
        private void AskForDesposit(Action askForContinue)
        {
            UIDialogueWindow ask_dep_win = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.DepositTips);

            ask_dep_win.AddEventClick(UIDialogueWindow.EventUsage.Confirm, () =>
            {
                ask_dep_win.Close();

                PanelDeposit deposit = PanelDeposit.Instance;
                deposit.Show();
                deposit.OnBack += () =>
                {
                    PanelDeposit.Quit();
                    askForContinue();
                };
            });

            ask_dep_win.AddEventClick(UIDialogueWindow.EventUsage.Cancel, () =>
            {
                ask_dep_win.Close();
                Finish();
            });
        }

        /// <summary>
        /// Copies hero state back to a long battle, then plays the ending. On victory the looping
        /// music stops and the victory jingle plays, and the celebration loop and QuestManager
        /// report wait for the jingle's length. On defeat the loss is reported at once.
        /// </summary>
        private void Finish()
        {
            if (longBattle != null)
            {
                longBattle.UpdateCharacters(heroTeam1.heroes);
            }

            bool victory = mState == State.Victory;

            if (victory)
            {
                Audio.PlayLoop(null);
                // Relies on LoadAudio having run, since the victory clip's length sets the delay.
                StartActionDelayed(acVictory.length, () => {
                    Audio.PlayLoop(acCelebration);
                    Renmeto.ASingleton<QuestManager>.Instance.BattleFinish(victory, null);
                } );

                Audio.PlayOneShot(acVictory);
                Singleton<SfxManager>.Instance.CreateSfx(Singleton<SfxManager>.Instance.uiSgYouWinPrefab, panelFront);
            }
            else
            {
                Audio.PlayOneShot(acGameOver);
                Renmeto.ASingleton<QuestManager>.Instance.BattleFinish(victory, null);
            }
        }

        /// <summary>
        /// This nested delegate hides System.Action inside the class. Action here, and in
        /// CheckAndCharge and AskForDesposit, means this type, which is why Create writes
        /// System.Action in full.
        /// </summary>
        private delegate void Action();
        /// <summary>
        /// The delay is in scaled seconds through WaitForSeconds, so a time scale of 0 holds the
        /// action back.
        /// </summary>
        private void StartActionDelayed(float fDelayed, Action pAction)
        {
            StartCoroutine(DoActionDelayed(fDelayed, pAction));
        }

        private IEnumerator DoActionDelayed(float fDelayed, Action pAction)
        {
            yield return new WaitForSeconds(fDelayed);
            pAction();
        }

        // Buttons and panels

        private GameObject uiMenuPrefab;
        private GameObject uiMenu;

        /// <summary>
        /// Loads the menu prefab once from Resources. LoadGUI calls it, so Pause has a prefab to
        /// spawn.
        /// </summary>
        public void LoadButtons()
        {
            if (uiMenuPrefab == null)
            {
                uiMenuPrefab = Resources.Load<GameObject>("Game/menu/ui_menu");
            }
        }

        /// <summary>
        /// Marks the shutdown so IsTutorialPassed stops reaching into data collections that may
        /// already be torn down.
        /// </summary>
        protected override void OnApplicationQuit()
        {
            base.OnApplicationQuit();

            applicationGoingToQuit = true;
        }

        private bool applicationGoingToQuit;

        /// <summary>
        /// Returns true by default when the application is quitting, the data factory is not awake,
        /// or no player data exists.
        /// </summary>
        public bool IsTutorialPassed()
        {
            if (!applicationGoingToQuit && DataCollectionFactory.IsAwake)
            {
                PlayerCollection col = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();
                PlayerData playerData = col.Get();
                if (playerData != null)
                {
                    return playerData.HasPassTutorial1;
                }
            }
            return true;
        }

        private void OnDestroyButtons()
        {
        }

        /// <summary>
        /// Ignored during the first skill phase, when time is already frozen and the saved time
        /// scale is restored later. A Unity object that has been destroyed compares equal to null,
        /// so a new menu is spawned only when none exists.
        /// </summary>
        public void Pause()
        {
            if (mSkillAnimState == 1)
            {
                return;
            }
            if (uiMenu == null)
            {
                Time.timeScale = 0f;
                uiMenu = (GameObject)Instantiate(uiMenuPrefab);
                Utils.AddChild(gameObject, uiMenu);
            }
        }

        /// <summary>
        /// Puts back the time scale that matches the speed-up toggle: 2 when it is on, 1 when it is
        /// off.
        /// </summary>
        public void Resume()
        {
            if (speedUp)
            {
                Time.timeScale = 2f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        /// <summary>
        /// Restores the time scale first, then reports a loss to QuestManager.
        /// </summary>
        public void Quit()
        {
            Resume();
            Renmeto.ASingleton<QuestManager>.Instance.BattleFinish(false, null);
        }

        private UIToggle uiSpeedUp;
        private bool speedUp;

        /// <summary>
        /// Reads UIToggle.current, so it only works when called from an NGUI toggle's change
        /// callback.
        /// </summary>
        public void SpeedUp()
        {
            speedUp = UIToggle.current.value;
            RefreshSpeedUp();
        }

        private void RefreshSpeedUp()
        {
            if (speedUp)
            {
                Time.timeScale = 2f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        /// <summary>
        /// Two assignments are needed because the setter ignores an unchanged value. Null has no
        /// side effects, and InProgress rebuilds the battle.
        /// </summary>
        public void Restart()
        {
            state = State.Null;
            state = State.InProgress;
        }

        private UIToggle uiAutoFight;
        /// <summary>
        /// Reset to true by ResetGUI on every start and revive.
        /// </summary>
        public bool autoFight;

        /// <summary>
        /// Like SpeedUp, this must be called from an NGUI toggle callback.
        /// </summary>
        public void AutoFight()
        {
            autoFight = UIToggle.current.value;
        }

        private void AwakeButtons()
        {
            // Both toggles are found by name under this object. A missing name fails in
            // GetComponent on a null Transform.
            uiAutoFight = TransformUtils.FindTransform(transform, "ui_autofire").GetComponent<UIToggle>();
            uiSpeedUp = TransformUtils.FindTransform(transform, "ui_speed_up_play").GetComponent<UIToggle>();
        }

        public bool sceneInputEnabled
        {
            get
            {
                // True only in a running battle with no ending pending and all heroes entered.
                // Skill phases 1 and 2 block input, while phases 0 and 3 allow it.
                return (mState == State.InProgress && (mSkillAnimState == 0 || mSkillAnimState > 2) && delayedNextState == null && heroEnteringFinished);
            }
        }

        // GUI

        private void AwakeGUI()
        {
            AwakeButtons();
            // heroes
            texHero = TransformUtils.FindTransform(transform, "ui_hero").GetComponent<UITexture>();
            heroClassSprite = TransformUtils.FindTransform(transform, "ui_class_1").GetComponent<UISprite>();
            uiSkillMessage = TransformUtils.FindTransform(transform, "SkillMessage").GetComponent<UISkillMessage>();
            // Relies on Awake having created the teams. heroTeam2 gets a bar only in pvp.
            heroTeam1.energyBar = new EnergyBar(heroTeam1);
            if (heroTeam2 != null)
            {
                heroTeam2.energyBar = new EnergyBar(heroTeam2);
            }
        }

        /// <summary>
        /// Runs in the second loading phase, when the background texture requested from fightData
        /// is available.
        /// </summary>
        private void LoadGUI()
        {
            UnityEngine.Texture tex = FileLoader.Load<UnityEngine.Texture>("ui/" + fightData.background);
            Transform bk = TransformUtils.FindTransform(transform, "PanelBack");
            UITexture uiMapTexture = TransformUtils.FindTransform(bk, "Background").GetComponent<UITexture>();
            uiMapTexture.mainTexture = tex;
            LoadButtons();
            heroTeam1.energyBar.Load();
            if (heroTeam2 != null)
            {
                heroTeam2.energyBar.Load();
            }
        }

        /// <summary>
        /// Called on every InProgress entry. It rebuilds the skill boxes and switches auto fight
        /// on. In pvp the toggle UI is also set, so the player sees it on.
        /// </summary>
        private void ResetGUI()
        {
            fightInput.InitBoxSkills(heroTeam1);
            autoFight = true;
            if (pvp)
            {
                uiAutoFight.value = true;
            }
        }

        [NonSerialized] public Vector3 lastMousePos;
        private Vector3 lastMouseWorldPos;
        public delegate void MousePosEvent(Vector3 v3MousePos);
        public event MousePosEvent mousePosChanged;
        public event MousePosEvent mouseWorldPosChanged;

        /// <summary>
        /// Events fire only when the mouse world position changed. World listeners get the raw
        /// position, then it is converted in place to local coordinates for the other listeners and
        /// stored as lastMousePos.
        /// </summary>
        private void UpdateGUI()
        {
            Vector3 v = Utils.LastMouseWorldPos();
            if (lastMouseWorldPos != v)
            {
                if (mouseWorldPosChanged != null)
                {
                    mouseWorldPosChanged(v);
                }
                lastMouseWorldPos = v;
                Utils.WorldToLocalPos(ref v);
                if (mousePosChanged != null)
                {
                    mousePosChanged(v);
                }
                lastMousePos = v;
            }
            fightInput.UpdateInputSfx();
            // While keep is set, the friendly team gets an extra FixedUpdate call every frame.
            if (keep)
            {
                heroTeam1.FixedUpdate();
            }
        }

        private UITexture texHero;
        private UISprite heroClassSprite;

        /// <summary>
        /// A null hero clears the portrait. Otherwise the class sprite uses the tens digit of
        /// classType. Example: 23 gives "class_01_02", and 105 gives 10 % 10 = 0, so "class_01_00".
        /// </summary>
        public void UpdateHeroGUI(Hero pHero)
        {
            if (pHero == null)
            {
                texHero.mainTexture = null;
                heroClassSprite.spriteName = null;
            }
            else
            {
                texHero.mainTexture = pHero.chrData.fightTex;
                heroClassSprite.spriteName = "class_01_0" + ((pHero.chrData.classType / 10) % 10);
            }
        }

        private UISkillMessage uiSkillMessage;

        /// <summary>
        /// Passes the text to the SkillMessage widget that AwakeGUI found.
        /// </summary>
        public void PopMessage(string strMsg)
        {
            uiSkillMessage.Pop(strMsg);
        }

        // NGUI offsets: top left as origin coordinate system, with --down for y, and add world

        [HideInInspector][SerializeField]public UIFloorTile[,] floorTiles;
        /// <summary>
        /// The tile placed in the prefab. Its position, size and scale define the whole grid, and
        /// it becomes tile (0,0).
        /// </summary>
        private UIWidget refTile;
        /// <summary>
        /// Local position of tile (0,0). Columns go right by tileWidth and rows go down by
        /// tileHeight from here.
        /// </summary>
        private static Vector3 floorOrg;
        public static float tileWidth;
        public static float tileHeight;
        /// <summary>
        /// Half the screen width in pixels plus a margin of 100.
        /// </summary>
        public static float sfxMarginX;

        /// <summary>
        /// Shared by every scene object and base for unique object names.
        /// </summary>
        private int objectSerial;

        /// <summary>
        /// Measures the reference tile before cloning, because TileToPos reads floorOrg, tileWidth
        /// and tileHeight. The template is kept as (0,0), and 26 clones fill the 3x9 grid. Each
        /// clone is named "Tile" + row + column, so "Tile12" is row 1, column 2, and stores its
        /// [column, row] in offset.
        /// </summary>
        private void AwakeFloorTiles()
        {
            refTile = TransformUtils.FindTransform(transform, "Tile").GetComponent<UIWidget>();
            tileWidth = refTile.width;
            tileHeight = refTile.height;

            floorOrg = refTile.transform.localPosition;
            moveRange[0] = floorOrg.x;
            moveRange[1] = floorOrg.x + tileWidth * (numTileX - 1);
            sfxMarginX = Screen.width * 0.5f + 100f;

            GameObject tileRow = refTile.parent.gameObject;
            floorTiles = new UIFloorTile[numTileY, numTileX];
            for (int r = 0; r < numTileY; r++)
            {
                for (int c = 0; c < numTileX; c++)
                {
                    if (c == 0 && r == 0)
                    {
                        floorTiles[r, c] = refTile.GetComponent<UIFloorTile>();
                    }
                    else
                    {
                        GameObject t = NGUITools.AddChild(tileRow, refTile.gameObject);
                        t.name = "Tile" + r + c;
                        t.transform.localPosition = TileToPos(c, r);
                        t.transform.localScale = refTile.transform.localScale;
                        UIFloorTile tile = t.GetComponent<UIFloorTile>();
                        tile.offset[0] = c;
                        tile.offset[1] = r;
                        floorTiles[r, c] = tile;
                    }
                }
            }
        }

        // floor tiles

        public UIFloorTile GetFloorTile(TilePos vTilePos)
        {
            // Coordinates outside the 9x3 grid give null instead of an index error. Note the [y,
            // x] indexing.
            UIFloorTile ret = null;
            if (vTilePos.x >= 0 && vTilePos.x < numTileX && vTilePos.y >= 0 && vTilePos.y < numTileY)
            {
                ret = floorTiles[vTilePos.y, vTilePos.x];
            }
            return ret;
        }

        /// <summary>
        /// Rows grow downward. Example: floorOrg (-400, 100) with 100x80 tiles maps tile (2, 1) to
        /// (-200, 20).
        /// </summary>
        public static Vector2 TileToPos(int iX, int iY)
        {
            return new Vector2(floorOrg.x + tileWidth * iX, floorOrg.y - tileHeight * iY);
        }

        /// <summary>
        /// Inverse of TileToPos, keeping fractions. Example: with the numbers above, (-150, 20)
        /// gives (2.5, 1).
        /// </summary>
        public static Vector2 PosToTileVector(Vector3 v3Pos)
        {
            return new Vector2((v3Pos.x - floorOrg.x) / tileWidth, (v3Pos.y - floorOrg.y) / -tileHeight);
        }

        /// <summary>
        /// Turns a fractional tile vector back into a local position. The z of the argument is
        /// ignored.
        /// </summary>
        public static Vector2 TileVectorToPos(Vector3 tileVector)
        {
            return new Vector2(floorOrg.x + tileVector.x * tileWidth, floorOrg.y + tileVector.y * -tileHeight);
        }

        /// <summary>
        /// Rounds to the nearest tile without clamping, so the result can lie outside the grid.
        /// Mathf.RoundToInt rounds a .5 to the even number: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static TilePos PosToTilePos(Vector3 v3Pos)
        {
            return new TilePos(Mathf.RoundToInt((v3Pos.x - floorOrg.x) / tileWidth), Mathf.RoundToInt((v3Pos.y - floorOrg.y) / -tileHeight));
        }

        public static TilePos TileVectorToTilePos(Vector2 tileVector)
        {
            return TileVectorToTilePos(tileVector.x, tileVector.y);
        }

        /// <summary>
        /// Uses the same rounding and the same lack of bounds checking as PosToTilePos.
        /// </summary>
        public static TilePos TileVectorToTilePos(float tx, float ty)
        {
            return new TilePos(Mathf.RoundToInt(tx), Mathf.RoundToInt(ty));
        }

        // Scene objects

        public T CreateSceneObject<T>(GameObject pPrefab) where T : Component
        {
            // Instantiates, then parents, names and attaches the component through
            // SetupSceneObject.
            GameObject pObj = (GameObject)Instantiate(pPrefab);
            T ret = SetupSceneObject<T>(pObj, pPrefab);
            return ret;
        }

        public T CreateSceneObject<T>(GameObject pPrefab, Vector3 v3Pos) where T : Component
        {
            GameObject pObj = (GameObject)Instantiate(pPrefab, v3Pos, Quaternion.identity);
            T ret = SetupSceneObject<T>(pObj, pPrefab);
            return ret;
        }

        /// <summary>
        /// Only T equal to Energy exactly goes under the energy layer, and every other type goes
        /// under the fight scene. The name gets a fresh serial, and AddMissingComponent reuses a
        /// component of type T that the prefab already has.
        /// </summary>
        private T SetupSceneObject<T>(GameObject pObj, GameObject pPrefab) where T : Component
        {
            if (typeof(T) == typeof(Energy))
            {
                Utils.AddChild(energyLayer, pObj);
            }
            else
            {
                Utils.AddChild(fightScene, pObj);
            }
            pObj.name = pPrefab.name + NextObjectSerial();
            T ret = pObj.AddMissingComponent<T>();
            return ret;
        }

        /// <summary>
        /// Pre-increments, so the first serial is 1.
        /// </summary>
        public int NextObjectSerial()
        {
            return ++objectSerial;
        }

        /// <summary>
        /// Loads the prefab from Resources on every call.
        /// </summary>
        public Energy CreateEnergy()
        {
            GameObject pPrefab = (GameObject)Resources.Load("Energy");
            Energy ret = CreateSceneObject<Energy>(pPrefab);
            return ret;
        }

        public Bullet CreateBullet()
        {
            GameObject pPrefab = (GameObject)Resources.Load("Bullet");
            Bullet ret = CreateSceneObject<Bullet>(pPrefab);
            return ret;
        }

        /// <summary>
        /// Static, so characters can report themselves without an instance. The debug log only
        /// appears when a Fight exists and debugCharacter is set.
        /// </summary>
        public static void AddCharacter(Character pChr)
        {
            if (OnCharacterAdded != null)
            {
                OnCharacterAdded(pChr);
            }
            if (!Fight.IsNull() && MonoSingleton<Fight>.Instance.debugCharacter)
            {
                Debug.Log("Character " + pChr + " created");
            }
        }

        public static void RemoveCharacter(Character pChr)
        {
            if (OnCharacterRemoved != null)
            {
                OnCharacterRemoved(pChr);
            }
            if (!Fight.IsNull() && MonoSingleton<Fight>.Instance.debugCharacter)
            {
                Debug.Log("Character " + pChr + " removed");
            }
        }

        /// <summary>
        /// Null until LoadResources runs, and again after OnDestroy.
        /// </summary>
        public Characters characters
        {
            get { return mCharacters; }
        }

        /// <summary>
        /// Also drops the selected hero, so input does not keep a reference to a destroyed
        /// character.
        /// </summary>
        private void ClearCharacters()
        {
            mCharacters.ClearAndDestroy();
            fightInput.selectedHero = null;
        }

        /// <summary>
        /// Monsters always appear in the last column on the incoming's row. An unknown monster id
        /// gives null. For plusLevel &gt; 0 the table row is cloned before levelling, so the shared
        /// table data stays unchanged.
        /// </summary>
        public Monster CreateMonster(Incoming incoming, int plusLevel = 0)
        {
            int tileX = numTileX - 1;
            int tileY = incoming.iRow;
            int iCharId = incoming.iChr;
            MonsterTable.Item mTableData = DataTable<MonsterTable, MonsterTable.Item>.Instance.GetData(iCharId);
            if (mTableData == null)
            {
                return null;
            }
            if (plusLevel > 0)
            {
                var org = mTableData;
                mTableData = (MonsterTable.Item)org.Clone();
                CardLevelUp.Instance.LevelUp(mTableData, org, plusLevel);
            }
            Monster ret = mCharacters.Create<Monster>(TileToPos(tileX, tileY));
            ret.Init(mTableData, incoming);
            return ret;
        }

        /// <summary>
        /// The soldier starts untargetable with the BeHeld reason.
        /// </summary>
        public Soldier CreateSoldier(Character.ChrType cType, Skill skill, Vector3 pos)
        {
            Soldier ret = mCharacters.Create<Soldier>(pos);
            ret.Init(cType, skill.chrData);
            ret.untargetable = Character.Untargetable.BeHeld;
            return ret;
        }

        /// <summary>
        /// Places the selected skill box's soldier at the last local mouse position. With no box
        /// selected it returns null.
        /// </summary>
        public Soldier CreateSoldier()
        {
            if (fightInput.selectedBox == null)
            {
                return null;
            }
            return CreateSoldier(Character.ChrType.Friend, fightInput.selectedBox.skill, lastMousePos);
        }

        /// <summary>
        /// Same as CreateSoldier, but without setting untargetable.
        /// </summary>
        public Soldier CreateSoldier1(Character.ChrType cType, Skill skill, Vector3 pos)
        {
            Soldier ret = mCharacters.Create<Soldier>(pos);
            ret.Init(cType, skill.chrData);
            return ret;
        }

        /// <summary>
        /// Only raises the event, and nothing is stored here.
        /// </summary>
        public static void AddSkill(Skill pSkill)
        {            
            if (OnSkillAdded != null)
            {
                OnSkillAdded(pSkill);
            }
        }

        public static void RemoveSkill(Skill pSkill)
        {
            if (OnSkillRemoved != null)
            {
                OnSkillRemoved(pSkill);
            }
        }

        // skill anim

        private int mSkillAnimState;
        private float mSkillAnimStart;
        private float mOriginTimeScale;

        private Camera mFightCamera;
        private Vector3 mCameraPosFrom;
        private Vector3 mCameraPosTo;
        private Character mCaster;
        private Light mSkillLight;
        private GameObject mCasterModel;
        private Animation mSkillAnimComponent;
        private RealtimeAnimation mSkillRtAnimComponent;

        public int skillAnimState
        {
            get { return mSkillAnimState; }
        }

        /// <summary>
        /// A running animation is stopped first, so its caster is unsubscribed and its layer
        /// restored. The current time scale is saved and time frozen, the caster model moved to the
        /// focus layer, and the camera target placed 144 units right of the caster. If the caster
        /// is destroyed, its beginDestroy event ends the animation.
        /// </summary>
        public void PlaySkillAnim(Hero hero, string skillText)
        {
            if (mSkillAnimState != 0)
            {
                StopSkillAnim();
            }
            Singleton<FightInput>.Instance.ResetInputSfx();
            mSkillAnimState = 1;
            mSkillAnimStart = Time.realtimeSinceStartup;
            mOriginTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            if (mSkillLight == null)
            {
                mSkillLight = Utils.FindChildR(fightObj.transform, "SkillLight").GetComponent<Light>();
            }
            mSkillLight.gameObject.SetActive(true);
            hero.beginDestroy += SkillAnim_OnChrDestroyed;
            mCaster = hero;
            Vector3 casterPos = mCaster.transform.localPosition;
            mCasterModel = hero.GetComponentInChildren<SkinnedMeshRenderer>().transform.parent.gameObject;
            NGUITools.SetLayer(mCasterModel, skillFocusLayer);
            // The rest position is captured only when the camera is not cached. StopSkillAnim
            // restores it and clears the cache, so each animation starts from the real rest
            // position.
            if (mFightCamera == null)
            {
                Transform t = Utils.FindChildR(fightObj.transform, "FightCamera");
                mFightCamera = t.gameObject.GetComponent<Camera>();
                mCameraPosFrom = mFightCamera.transform.localPosition;
            }
            mCameraPosTo.x = casterPos.x + 144f;
            mCameraPosTo.y = casterPos.y;
            mCameraPosTo.z = mCameraPosFrom.z;
            Transform panSkill = Utils.FindChildR(fightObj.transform, "PanelSkill");
            UITexture texCard = Utils.FindChildR(panSkill, "Card").GetComponent<UITexture>();
            texCard.mainTexture = hero.preparedData.res.chatTex;
            UILabel panSkillMsg = Utils.FindChildR(panSkill, "panelskill_ui_03_writing").GetComponent<UILabel>();
            panSkillMsg.text = skillText;
            if (mSkillAnimComponent == null)
            {
                mSkillAnimComponent = GetComponent<Animation>();
            }
            mSkillAnimComponent.Rewind();
            mSkillAnimComponent.Play();
            if (mSkillRtAnimComponent == null)
            {
                mSkillRtAnimComponent = GetComponent<RealtimeAnimation>();
            }
            mSkillRtAnimComponent.PlayOnce(mSkillAnimComponent);
            Audio.PlayOneShot(acSkillCharge);
        }

        private void SkillAnim_OnChrDestroyed(Character pChr)
        {
            StopSkillAnim();
        }

        /// <summary>
        /// Uses real time, because game time is frozen in phase 1. The camera moves by (1 -
        /// orthographicSize) * 2.5, clamped by Lerp: size 1 keeps it at rest, 0.8 puts it halfway,
        /// and 0.6 or less puts it on the target. Phase 1 ends after skillTimestop and restores the
        /// time scale. Phase 3 starts after 2.4 s, and the whole animation stops after 3.5 s.
        /// </summary>
        private void UpdateSkillAnim()
        {
            if (mSkillAnimState == 0)
            {
                return;
            }
            float elapsed = Time.realtimeSinceStartup - mSkillAnimStart;

            mFightCamera.transform.localPosition = Vector3.Lerp(
                mCameraPosFrom, mCameraPosTo, (1f - mFightCamera.orthographicSize) * 2.5f);
            switch (mSkillAnimState)
            {
                case 1:
                    if (elapsed >= VariableTable.skillTimestop)
                    {
                        mSkillAnimState = 2;
                        Time.timeScale = mOriginTimeScale;
                    }
                    break;
                case 2:
                    if (elapsed > 2.4f)
                    {
                        mSkillAnimState = 3;
                    }
                    break;
                default:
                    if (elapsed > 3.5f)
                    {
                        StopSkillAnim();
                    }
                    break;
            }
        }

        /// <summary>
        /// Called by PlaySkillAnim, by the timer, and when the caster is destroyed. It unsubscribes
        /// and restores layer, camera position and animations. It does not restore the time scale,
        /// so stopping in phase 1 leaves time frozen.
        /// </summary>
        private void StopSkillAnim()
        {
            mSkillAnimState = 0;
            mSkillLight.gameObject.SetActive(false);
            mCaster.beginDestroy -= SkillAnim_OnChrDestroyed;
            mCaster = null;
            if (mCasterModel != null)
            {
                NGUITools.SetLayer(mCasterModel, defaultLayer);
                mCasterModel = null;
            }
            if (mFightCamera != null)
            {
                mFightCamera.transform.localPosition = mCameraPosFrom;
                mFightCamera = null;
            }
            if (mSkillAnimComponent != null)
            {
                mSkillAnimComponent.Stop();
            }
            if (mSkillRtAnimComponent != null)
            {
                mSkillRtAnimComponent.Stop();
            }
        }

        // Bases

        public float keepDistance = 50f;        // Escape and keep a distance mode
        public float keepDistanceSpeed = 10f;
        public float keepDistanceDeltaTime = 0.5f;
        public float targetDistance = 104f;
        public float globalCooldown = 3f;
        public float heroLifetime = 30f;
        /// <summary>
        /// Static, and rebuilt on every InProgress entry. enemyBase exists only in pvp, and
        /// CheckEnding reads both.
        /// </summary>
        public static FightBase friendBase;
        public static FightBase enemyBase;

        /// <summary>
        /// Every side's base comes from the same prefab, and the side is set through
        /// FightBase.Init.
        /// </summary>
        private void CreateBases()
        {
            var prefab = Resources.Load<GameObject>("chrBase");
            friendBase = CreateBase(prefab, Character.ChrType.Friend);
            if (pvp) { 
                enemyBase = CreateBase(prefab, Character.ChrType.Enemy);
            }
        }

        /// <summary>
        /// Names the base with the shared serial and places it under the fight scene.
        /// </summary>
        private FightBase CreateBase(UnityEngine.Object prefab, Character.ChrType cType)
        {
            GameObject go = (GameObject)Instantiate(prefab);
            go.name = "Base" + NextObjectSerial();
            Utils.AddChild(fightScene, go);
            FightBase ret = go.AddComponent<FightBase>();
            ret.Init(cType);
            return ret;
        }

        /// <summary>
        /// Destroy completes at the end of the frame, but the static fields are cleared now, so
        /// CreateBases can assign the new bases right after.
        /// </summary>
        private void DestroyBases()
        {
            if (friendBase != null)
            {
                Destroy(friendBase.gameObject);
                friendBase = null;
            }
            if (enemyBase != null)
            {
                Destroy(enemyBase.gameObject);
                enemyBase = null;
            }
        }
    }
}
