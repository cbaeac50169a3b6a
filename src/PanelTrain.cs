/*
 * Runs a pet-raising scene panel. It preloads audio, icons and pet models, then wires five mode
 * buttons and 24 plot objects so the player can plant seeds, feed pets and harvest them by
 * pressing, dragging across or clicking plots. Each action changes local state at once and is
 * queued in one of three pending lists. SendActionToServer sends those lists through PetCollection
 * when a touch ends, when a held touch times out, or on harvest-all. OnKeepUpdate does the
 * per-frame work: it tracks the bonus-hour window, updates pets, spawns and cleans up drop
 * animations, refreshes the counters and plays queued scene-experience bar animations.
 */
using CardDefense;
using System;
using System.Collections;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

[Prefab("Game/Train/Panel_Train")]
public class PanelTrain : BaseGamePanel<PanelTrain>, IGamePanel
{
    /// <summary>
    /// The current mode. Every plot handler checks it and returns early unless its own mode is
    /// active, so one gesture on a plot only does what the current mode allows.
    /// </summary>
    private ButtonState buttonState = ButtonState.None;
    /// <summary>
    /// Live pets keyed by plot number, the N in the scene object "DumpN". ReSetPet uses
    /// petProto.petId as that number, so a pet id and its plot number are the same value.
    /// </summary>
    private Dictionary<int, Pet> m_petManager = new Dictionary<int, Pet>();
    /// <summary>
    /// Reused scratch list for keys to delete from a dictionary after a foreach over it, since
    /// removing entries during enumeration throws. It is cleared after each of its three uses in
    /// OnKeepUpdate.
    /// </summary>
    private List<int> m_removeList = new List<int>();
    /// <summary>
    /// Drop animators that wait for the player to collect them through GetItem, keyed by plot.
    /// While a plot has an entry, AddMonster will not plant there.
    /// </summary>
    private Dictionary<int, Animator> m_itemDict = new Dictionary<int, Animator>();
    /// <summary>
    /// Drop animators for items that were credited at once, keyed by plot. While a plot has an
    /// entry, FeedFood, ShowBar and ShowInfo ignore it, which limits feeding to one food per
    /// animation.
    /// </summary>
    private Dictionary<int, Animator> m_propertyItemDict = new Dictionary<int, Animator>();
    /// <summary>
    /// Item id and count of an uncollected drop per plot, read and removed by GetItem.
    /// </summary>
    private Dictionary<int, int> m_itemIdDict = new Dictionary<int, int>();
    private Dictionary<int, int> m_itemCountDict = new Dictionary<int, int>();

    /// <summary>
    /// Index of the pressed mode button, or -1 when none is pressed.
    /// </summary>
    private int select = -1;
    private UISprite[] button;
    private GameObject subGroup;

    private UITexture foodTexture;
    private UILabel foodCount;

    private UITexture seedTexture;
    private UILabel seedCount;

    private AudioClip acTrainBGM;
    private AudioClip acTrainPlant;
    private AudioClip acTrainPull;
    private AudioClip acTrainTouch;

    private int getItemId;
    private int UIOutputHash;
    private int UITouchItemHash;
    /// <summary>
    /// Drop id that CreateItem rolls on. Each call resets it to DefaultSeedID before choosing the
    /// pet's own drop.
    /// </summary>
    private int TempItemID = DefaultSeedID;
    private const int DefaultSeedID = 30300011;
    private UITexture _background;
    private UITexture _Container;
    private UIItem selectItem;
    private TrainTable.Item backgroundItem;
    private TrainTable.Item containerItem;
    /// <summary>
    /// 速度
    /// </summary>
    public static float speedPlus = 0;
    /// <summary>
    /// 毛发
    /// </summary>
    private float fullPlus = 0;
    /// <summary>
    /// 开心值
    /// </summary>
    private float happyPlus = 0;

    private UILabel petCountLb;
    private UILabel petHungryLb;
    private UILabel petRipeLb;
    private UILabel petDeadLb;
    private UILabel backgroundLb;
    private UILabel containerLb;
    private UILabel happyPlusLb;
    private GameObject petInfoBarPanel;
    private GameObject petInfoBar;
    private bool IsInfoBar = false;
    private Pet showInfoPet = null;
    private UILabel petName;
    private UISprite fullSlider;
    private UISprite happySlider;
    private UISprite matureSlider;
    private UILabel fullLabel;
    private UILabel happyLabel;
    private UILabel matureLabel;
    /// <summary>
    /// Seconds the pet info bar stays visible. ShowInfo resets it to 3 and OnKeepUpdate counts it
    /// down by Time.deltaTime.
    /// </summary>
    private float CD_ShowBar_Time = 3f;
    /// <summary>
    /// Static happiness settings loaded from system variables in _Init. Being static, they are
    /// shared by all instances and readable without a panel reference.
    /// </summary>
    public static int happiness_time, happiness_die, seedHappyGrow, happiness_start;
    private UILabel sceneLevelLb;
    private UILabel sceneExpLb;
    private UISprite sceneExpSp;
    private bool isExpBarAnim = false;
    /// <summary>
    /// Results of SetSceneLvExp waiting to be animated. OnKeepUpdate starts one only while
    /// isExpBarAnim is false, so the bar animations never overlap.
    /// </summary>
    private Queue<SceneExpInfo> expInfoQueue = new Queue<SceneExpInfo>();
    /// <summary>
    /// Assigned in the LoadFarm callback and passed to DropTreasure.GetDropItem for each drop roll.
    /// </summary>
    private FastRandom _random;

    private GameObject top_prolific_info;
    private UILabel top_prolific_periodLb;
    private UILabel top_prolific_timeLb;
    private UILabel prolific_periodLb;
    private UILabel prolific_time_startLb;
    private UILabel prolific_time_endLb;
    /// <summary>
    /// Six hours of the day, read from the system values train_time1 to train_time6.
    /// </summary>
    private int[] train_time = new int[6];
    private int prolific_period = 1;
    /// <summary>
    /// End tick of the active bonus hour. The countdown in OnKeepUpdate runs against it.
    /// </summary>
    private long prolific_timeTicks = 0;
    /// <summary>
    /// Tick at which UpdataProlificInfo next recomputes the period. It starts at 0, so the first
    /// call always recomputes.
    /// </summary>
    private long prolific_nextTimeTick = 0;
    private bool IsProlific_period = false;
    /// <summary>
    /// True while a harvest-all is being resolved. During that time AllHarvesting will not run
    /// again and CreateItem credits every drop directly. OnKeepUpdate clears the flag.
    /// </summary>
    private bool IsAllHarvesting = false;

    private VipExchangeDailog vipExchangeD;
    /// <summary>
    /// Set when a pet is fed or harvested for experience. When it is set, Back asks Notification to
    /// schedule pet notifications.
    /// </summary>
    private bool IsDidSomething = false;
    private OwnItemCollection ownItemCollection;
    private PetCollection petCollection;
    /// <summary>
    /// Background and container ids from the farm record, stored by LoadFarm for InitTrainScene.
    /// </summary>
    private int firstBackground;
    private int firstContainer;
    /// <summary>
    /// Level and experience shown on the bar. ExpBarAnim raises _lv once per animated level-up, and
    /// UpdateSceneLvExp overwrites both.
    /// </summary>
    private int _lv = 1;
    private int _exp = 0;

    public float FullPlus
    {
        get { return fullPlus; }
    }

    public float HappyPlus
    {
        get { return happyPlus; }
    }

    /// <summary>
    /// Requests into the cache every asset the panel may need, before the panel is built. For the
    /// four train subtypes only owned items get icons. Owned pets also get their model textures,
    /// the textures of their changeId row and the icons of both their drop tables. The method ends
    /// by fetching the farm and setting state to Loading, which the first OnKeepUpdate turns into
    /// Running.
    /// </summary>
    public void PreLoad()
    {
        FileLoader.CheckAndRequest("Audios/bgm_spirithouse", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/spirit_plant", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/spirit_pull", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/spirit_touch", LoadType.FromCache);

        // Cost icons of every shop entry are preloaded, owned or not, because the buy dialogue in
        // ItemUseFinished can show any of them.
        var shopEntry = DataTable<ShopTable, ShopTable.Item>.Instance.GetEnumerator();
        while (shopEntry.MoveNext())
        {
            ShopTable.Item shopItem = shopEntry.Current.Value;
            if (shopItem.costItem.smallFile != null && !Utils.IsBlank(shopItem.costItem.smallFile))
            {
                FileLoader.CheckAndRequest("Textures/Icons/" + shopItem.costItem.smallFile, LoadType.FromCache);
            }
        }

        FileLoader.CheckAndRequest("Game/Train/wispbud_dead", LoadType.FromCache);
        FileLoader.CheckAndRequest("wispbud_bud_01", LoadType.FromCache);
        ownItemCollection = GetCollection<OwnItemCollection>();

        // TrainType values run from 61 to 64 with no gaps, so this loop from Food to Background
        // covers all four subtypes.
        for (int subType = (int)TrainType.Food; subType <= (int)TrainType.Background; subType++)
        {
            List<ItemTable.Item> items = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(subType);
            foreach (ItemTable.Item item in items)
            {
                if (item == null || Utils.IsBlank(item.smallFile))
                    continue;

                // Items owned zero times, or reported as -1, get nothing preloaded.
                if (ownItemCollection.Count(item.id) <= 0)
                    continue;

                FileLoader.CheckAndRequest("Textures/Icons/" + item.smallFile, LoadType.FromCache);

                if (subType != (int)TrainType.Pet)
                    continue;

                TrainTable.Item petItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(item.id);
                if (petItem == null)
                    continue;

                if (!Utils.IsBlank(petItem.modelName))
                {
                    RequestPetModel(petItem);

                    // The row that changeId points to is preloaded the same way, but only when the
                    // pet has a model of its own.
                    TrainTable.Item changeItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(petItem.changeId);
                    if (changeItem != null && !Utils.IsBlank(changeItem.modelName))
                    {
                        RequestPetModel(changeItem);
                    }
                }

                RequestDropIcons(petItem.drop1);
                RequestDropIcons(petItem.drop2);
            }
        }

        LoadFarm();
        mState = State.Loading;
    }

    /// <summary>
    /// Builds asset paths from the model name. For a model name m it requests "Game/Train/m_p01"
    /// and "Game/Train/m_baby_01", then the base, baby, happy and hungry textures. The accessory
    /// and weapon textures are added only when their flags are nonzero.
    /// </summary>
    private void RequestPetModel(TrainTable.Item petItem)
    {
        string modelName = petItem.modelName;
        FileLoader.CheckAndRequest("Game/Train/" + modelName + "_p01", LoadType.FromCache);
        FileLoader.CheckAndRequest("Game/Train/" + modelName + "_baby_01", LoadType.FromCache);
        FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName, LoadType.FromCache);
        FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName + "_baby", LoadType.FromCache);
        FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName + "_happy", LoadType.FromCache);
        FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName + "_hungry", LoadType.FromCache);

        if (petItem.modelAccesory != 0)
        {
            FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName + "_b01", LoadType.FromCache);
            FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName + "_baby_b01", LoadType.FromCache);
        }

        if (petItem.modelWeapon != 0)
        {
            FileLoader.CheckAndRequest("Game/Train/Textures/" + modelName + "_wp01", LoadType.FromCache);
        }
    }

    private void RequestDropIcons(int dropId)
    {
        DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(dropId);
        // An unset (0) or unknown drop id has no row, so there is nothing to preload.
        if (drop == null)
            return;
        // A drop row has five item slots. Empty slots hold 0 and are skipped below.
        int[] dropItemIds = new int[] { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id, drop.item5Id };
        foreach (int dropItemId in dropItemIds)
        {
            if (dropItemId == 0)
                continue;

            ItemTable.Item dropItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(dropItemId);
            if (dropItem != null && !Utils.IsBlank(dropItem.smallFile))
            {
                FileLoader.CheckAndRequest("Textures/Icons/" + dropItem.smallFile, LoadType.FromCache);
            }
        }
    }

    /// <summary>
    /// Queues the scene textures for a background id and a container id. A null row or a blank
    /// cardFile is skipped, so an unknown id requests nothing.
    /// </summary>
    public void LoadTrainRes(int backgroundID, int containerID)
    {
        ItemTable.Item background = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(backgroundID);
        PreLoadTrainScene(background);
        ItemTable.Item container = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(containerID);
        PreLoadTrainScene(container);
    }

    private void PreLoadTrainScene(ItemTable.Item item)
    {
        if (item != null && !Utils.IsBlank(item.cardFile))
        {
            FileLoader.CheckAndRequest("Textures/TrainScene/" + item.cardFile, LoadType.FromCache);
        }
    }

    /// <summary>
    /// petCollection has to be set before PreLoad, because PreLoad ends in LoadFarm, which calls
    /// into it.
    /// </summary>
    protected override IEnumerator OnRequest()
    {
        petCollection = GetCollection<PetCollection>();
        PreLoad();
        yield break;
    }

    protected override void RealInit()
    {
        ownItemCollection = GetCollection<OwnItemCollection>();
        _Init();
    }

    /// <summary>
    /// Binds the scene's UI objects by fixed child paths and loads the system values. It registers
    /// input handlers on the mode buttons, plots and sub-buttons, loads and starts the audio,
    /// computes the animator hashes and rewires the gem button. Every path it looks up has to exist
    /// in the prefab.
    /// </summary>
    public void _Init()
    {
        happiness_start = VariableTable.GetSystemValue<int>("happiness_start");
        seedHappyGrow = VariableTable.GetSystemValue<int>("happiness_grow");
        happiness_time = VariableTable.GetSystemValue<int>("happiness_time");
        happiness_die = VariableTable.GetSystemValue<int>("happiness_die");
        petInfoBarPanel = transform.Find("Front_Panel/DumpInfoPanel").gameObject;
        petInfoBar = transform.Find("Front_Panel/DumpInfoPanel/DumpInfo").gameObject;
        petName = petInfoBar.transform.Find("Name").GetComponent<UILabel>();
        fullSlider = petInfoBar.transform.Find("ValueBarBg03/ValueBar").GetComponent<UISprite>();
        happySlider = petInfoBar.transform.Find("ValueBarBg02/ValueBar").GetComponent<UISprite>();
        matureSlider = petInfoBar.transform.Find("ValueBarBg01/ValueBar").GetComponent<UISprite>();
        fullLabel = petInfoBar.transform.Find("ValueBarBg03/Value").GetComponent<UILabel>();
        happyLabel = petInfoBar.transform.Find("ValueBarBg02/Value").GetComponent<UILabel>();
        matureLabel = petInfoBar.transform.Find("ValueBarBg01/Value").GetComponent<UILabel>();

        _background = transform.Find("Background").GetComponent<UITexture>();
        _Container = transform.Find("PanelContainer").GetComponent<UITexture>();
        subGroup = transform.Find("PanelFront/SubGroup").gameObject;

        // The array order gives each button's index: 0 harvest, 1 feeding, 2 container, 3 seeding,
        // 4 background. PushButton's switch and the sprite name letters a to e use the same order.
        string[] names = new string[] { "HarvestButton", "FeedingButton", "ContainerButton", "SeedingButton", "BackgroundButton" };

        button = new UISprite[5];

        for (int i = 0; i < 5; i++)
        {
            string name = "PanelFront/ButtonObjs/" + names[i];
            button[i] = transform.Find(name).GetComponent<UISprite>();

            // btnItem is declared inside the loop, so each click closure captures its own button,
            // and ItemId carries the index to PushButton.
            UIItem btnItem = button[i].gameObject.AddComponent<UIItem>();
            btnItem.ItemId = i;
            btnItem.ClearActions();
            btnItem.AddAction(UIItem.Trigger.OnClick, (UIItem func) =>
            {
                PushButton(btnItem.ItemId);
            });

            // The feeding button (index 1) shows the chosen food, and the seeding button (index 3)
            // shows the chosen seed. AddMonster, FeedFood, SelectFood and ItemUseFinished update
            // these four fields.
            if (i == 1)
            {
                foodTexture = button[i].transform.Find("Food").GetComponent<UITexture>();
                foodCount = button[i].transform.Find("count").GetComponent<UILabel>();
            }

            if (i == 3)
            {
                seedTexture = button[i].transform.Find("Seed").GetComponent<UITexture>();
                seedCount = button[i].transform.Find("count").GetComponent<UILabel>();
            }
        }

        // Plot numbers ending in 9 or 0 are skipped, which leaves 1 to 8, 11 to 18 and 21 to 28.
        // That is three rows of eight, named "Dump" plus the number.
        for (int i = 1; i < 30; i++)
        {
            if (i % 10 > 8 || i % 10 == 0)
                continue;

            string name = "Dump" + i;
            UIItem item = transform.Find(name).gameObject.AddComponent<UIItem>();
            item.ItemId = i;

            Vector3 pos = item.gameObject.transform.localPosition;
            // The tens digit is the row. Depth goes 10 units further back per row, and even plots
            // sit 5 units behind odd ones. For example, Dump12 is row 1 and even, so z is -8 - 10
            // = -18, and Dump13 gets -13.
            int plusZ = i / 10;
            if (i % 10 == 0)
                plusZ--;

            if (i % 2 == 0)
                item.ItemValue = new Vector3(pos.x, pos.y, -8 - plusZ * 10);
            else
                item.ItemValue = new Vector3(pos.x, pos.y, -3 - plusZ * 10);

            item.ClearActions();
            // Press and drag-over run all four handlers, so sweeping a finger across plots plants,
            // feeds or harvests each plot it touches. Each handler returns early outside its own
            // mode.
            item.AddAction(UIItem.Trigger.OnDragOver, (UIItem func) =>
            {
                AddMonster(item);
                FeedFood(item);
                DoHarvesting(item);
                ShowBar(item);
            });
            item.AddAction(UIItem.Trigger.OnPress, (UIItem func) =>
            {
                AddMonster(item);
                FeedFood(item);
                DoHarvesting(item);
                ShowBar(item);
            });
            // Dragging out of a plot or releasing it passes IsTouch false, which resets the touch
            // state of an existing pet, but only in seeding mode.
            item.AddAction(UIItem.Trigger.OnDragOut, (UIItem func) =>
            {
                AddMonster(item, false);
            });

            item.AddAction(UIItem.Trigger.OnRelease,
                (UIItem func) =>
                {
                    AddMonster(item, false);
                });

            // A click calls DoHarvesting with IsDrag true, so clicking an empty plot in harvest
            // mode collects its pending drop through GetItem. ShowInfo acts only when no mode is
            // active.
            item.AddAction(UIItem.Trigger.OnClick, (UIItem func) =>
            {
                DoHarvesting(item, true, true);
                ShowBar(item);
                ShowInfo(item);
            });
        }

        // Each of the 40 sub-buttons gets a UIItem and is hidden. UpdateSubGroup fills and shows
        // them later.
        for (int i = 1; i < 41; i++)
        {
            string name = "SubButton" + i;
            UIButton subBtn = subGroup.transform.Find(name).GetComponent<UIButton>();

            subBtn.gameObject.AddComponent<UIItem>();
            subBtn.gameObject.SetActive(false);
        }

        GameObject conPageBG = transform.Find("PanelFront/ContainerPageBG").gameObject;
        for (int i = 2; i < 10; i++)
        {
            string name = "ContainerPage" + i;
            UIButton containerPage = conPageBG.transform.Find(name).GetComponent<UIButton>();
            containerPage.isEnabled = false;
        }


        // Animator hashes: getItemId is the trigger fired when a drop is collected. UIOutputHash
        // marks the end state of uncollected drops, and UITouchItemHash marks that of drops
        // credited at once. OnKeepUpdate compares against both to destroy finished drops.
        getItemId = Animator.StringToHash("getItem");
        UIOutputHash = Animator.StringToHash("Base Layer.ui_foster_output 1");
        UITouchItemHash = Animator.StringToHash("Base Layer.ui_foster_output");
        acTrainBGM = Utils.ResouceAudioLoad("bgm_spirithouse");
        acTrainPlant = Utils.ResouceAudioLoad("spirit_plant");
        acTrainPull = Utils.ResouceAudioLoad("spirit_pull");
        acTrainTouch = Utils.ResouceAudioLoad("spirit_touch");
        Audio.PlayLoop(acTrainBGM);

        petCountLb = transform.Find("PanelFront/lnfo_list/txt01").GetComponent<UILabel>();
        petHungryLb = transform.Find("PanelFront/lnfo_list/txt02").GetComponent<UILabel>();
        petRipeLb = transform.Find("PanelFront/lnfo_list/txt03").GetComponent<UILabel>();
        petDeadLb = transform.Find("PanelFront/lnfo_list/txt04").GetComponent<UILabel>();

        petCountLb.text = "0";
        petHungryLb.text = "0";
        petRipeLb.text = "0";
        petDeadLb.text = "0";

        backgroundLb = transform.Find("PanelFront/lnfo_list/txt05").GetComponent<UILabel>();
        containerLb = transform.Find("PanelFront/lnfo_list/txt06").GetComponent<UILabel>();

        backgroundLb.text = "0";
        containerLb.text = "0";

        happyPlusLb = transform.Find("PanelFront/lnfo_list/txt08").GetComponent<UILabel>();
        happyPlusLb.text = "0";

        sceneLevelLb = transform.Find("PanelFront/lnfo_list/lv").GetComponent<UILabel>();
        sceneExpLb = transform.Find("PanelFront/lnfo_list/exp/Label").GetComponent<UILabel>();
        sceneExpSp = transform.Find("PanelFront/lnfo_list/exp/bar").GetComponent<UISprite>();

        top_prolific_info = transform.Find("TimeInfo").gameObject;
        top_prolific_periodLb = transform.Find("TimeInfo/Info01/Value").GetComponent<UILabel>();
        top_prolific_timeLb = transform.Find("TimeInfo/Info01/time").GetComponent<UILabel>();
        prolific_periodLb = transform.Find("PanelFront/lnfo_list/txt09").GetComponent<UILabel>();
        prolific_time_startLb = transform.Find("PanelFront/lnfo_list/TxtTimeStart").GetComponent<UILabel>();
        prolific_time_endLb = transform.Find("PanelFront/lnfo_list/TxtTimeEnd").GetComponent<UILabel>();

        for (int i = 0; i < 6; i++)
        {
            string time_key = "train_time" + (i + 1);
            int time = VariableTable.GetSystemValue<int>(time_key);
            train_time[i] = time;
        }
        // The bonus banner starts hidden. The call below shows it only if the current hour is
        // inside a bonus window.
        top_prolific_info.SetActive(false);
        UpdataProlificInfo(DateTime.Now);

        vipExchangeD = transform.Find("PlayerStatus").GetComponent<VipExchangeDailog>();


        // The gem button's click events are cleared and replaced. The pets are hidden before the
        // deposit panel opens and shown again from its OnBack, together with the panel and a
        // refreshed top bar.
        var gemBtn = vipExchangeD.GetGemButton;
        gemBtn.ClearClickEvent();

        vipExchangeD.EventGemBtn = new EventDelegate(() =>
        {
            foreach (var item in m_petManager)
            {
                var pet = item.Value;
                pet.Hide();
            }

            Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
            {

                checkGamePanelIsInstantiate = new Type[] { typeof(PanelDeposit) },
                onEnd = () =>
                {
                    AMonoSingleton<PanelTrain>.Instance.Hide();
                    AMonoSingleton<PanelDeposit>.Instance.OnBack = () =>
                    {
                        AMonoSingleton<PanelDeposit>.Quit();
                        foreach (var item in m_petManager)
                        {
                            var pet = item.Value;
                            pet.Show();
                        }
                        AMonoSingleton<PanelTrain>.Instance.Show();
                        vipExchangeD.UpdateTopBar();
                    };

                }
            });

        });
        gemBtn.AddClickEvent(vipExchangeD.EventGemBtn);
    }

    /// <summary>
    /// Fetches the farm asynchronously. Background, container, level and experience are stored only
    /// when a farm record arrives, and _random is assigned either way. InitTrainScene depends on
    /// the values stored here.
    /// </summary>
    public void LoadFarm()
    {
        petCollection.GetFarm((FarmProto farm) =>
        {
            if (farm != null)
            {
                LoadTrainRes(farm.currentBackground, farm.currentContainer);

                firstBackground = farm.currentBackground;
                firstContainer = farm.currentContainer;
                _lv = farm.SceneLevel;
                _exp = farm.SceneExp;
            }

            _random = GameDefines.PetRandom;
        });
    }

    /// <summary>
    /// Needs both the LoadFarm callback and _Init to have run, since it uses the stored ids and the
    /// level labels.
    /// </summary>
    public void InitTrainScene()
    {
        ResetTrainScene(firstBackground, firstContainer);
        InitSceneLvExp();
    }

    /// <summary>
    /// The callback adds the reloaded pets to the caller's list, so the list stays unchanged until
    /// PetCollection invokes it.
    /// </summary>
    public void ReLoadPet(List<PetProto> listProto)
    {
        if (petCollection == null)
        {
            petCollection = GetCollection<PetCollection>();
        }

        petCollection.ReLoadPet((List<PetProto> list) =>
        {
            if (list != null && list.Count > 0)
            {
                listProto.AddRange(list);
            }
        });
    }

    /// <summary>
    /// A proto with ItemId 0 describes an empty plot and is skipped. Each pet is placed at the
    /// position _Init stored on its plot, so _Init must run first, and a repeated petId makes
    /// Dictionary.Add throw.
    /// </summary>
    public void ReSetPet(List<PetProto> list)
    {
        if (list != null && list.Count > 0)
        {
            foreach (PetProto petProto in list)
            {
                if (petProto.ItemId != 0)
                {
                    string name = "Dump" + petProto.petId;
                    UIItem dump = transform.Find(name).gameObject.GetComponent<UIItem>();
                    Vector3 pos = (Vector3)dump.ItemValue;
                    Pet pet = new Pet(petProto, pos, transform);
                    m_petManager.Add(petProto.petId, pet);
                    Debug.Log("ReLoadPet : " + petProto.petId);
                }
            }
        }
    }

    /// <summary>
    /// Both ids need ItemTable rows, because SetEnvironment reads the row without a null check.
    /// SetEnvironmentValue runs last, once both rows are set.
    /// </summary>
    public void ResetTrainScene(int backgroundId, int containerId)
    {
        ItemTable.Item background = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(backgroundId);
        SetEnvironment(background);
        ItemTable.Item container = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(containerId);
        SetEnvironment(container);
        SetEnvironmentValue();
    }

    /// <summary>
    /// 舞台关卡、经验
    /// </summary>
    private void SetSceneLvExp(int addExp)
    {
        // Works out the level-ups caused by addExp without changing _lv or _exp, and queues the
        // result for ExpBarAnim. For example, at level 3 with a threshold of 100, 80 exp and 50
        // added, the total of 130 passes 100 once. That leaves 30 exp, one level-up, and the
        // level-4 threshold for the next check.
        int lv = _lv;
        int exp = _exp;

        TrainExpTable.Item expItem = DataTable<TrainExpTable, TrainExpTable.Item>.Instance.GetData(lv);
        int times = 0;
        exp += addExp;

        while (exp >= expItem.exp)
        {
            exp -= expItem.exp;
            times++;
            lv++;
            expItem = DataTable<TrainExpTable, TrainExpTable.Item>.Instance.GetData(lv);
        }

        SceneExpInfo info = new SceneExpInfo();
        info.exp = exp;
        info.times = times;
        expInfoQueue.Enqueue(info);
    }

    /// <summary>
    /// Plays the queued result, one level-up at a time. Each level-up fills the bar over 0.5
    /// seconds, then resets it, raises _lv and recurses with one fewer. The last step fills to exp
    /// divided by the current level's threshold, for example 30/150 = 0.2, and clears isExpBarAnim
    /// so the next queued entry can play.
    /// </summary>
    private void ExpBarAnim(int exp, int times)
    {
        if (times > 0)
        {
            times--;
            PlayTween.BarAnim(sceneExpSp.gameObject, 0.5f, sceneExpSp.fillAmount, 1f, () =>
            {
                sceneExpSp.fillAmount = 0f;
                PlayTween.BarAnim(sceneExpSp.gameObject, 0.01f, 0f, 0f, null);
                _lv++;
                sceneLevelLb.text = _lv.ToString();
                ExpBarAnim(exp, times);
            });
        }
        else
        {
            TrainExpTable.Item expItem = DataTable<TrainExpTable, TrainExpTable.Item>.Instance.GetData(_lv);
            float pe = Convert.ToSingle(exp) / Convert.ToSingle(expItem.exp);
            PlayTween.BarAnim(sceneExpSp.gameObject, 0.5f, sceneExpSp.fillAmount, pe, null);
            sceneExpSp.fillAmount = pe;
            sceneExpLb.text = string.Format("{0} / {1}", exp, expItem.exp);
            isExpBarAnim = false;
        }
    }

    /// <summary>
    /// Shows the stored level and experience without animation, using the threshold of the current
    /// level, for example 40 / 100 and a fill of 0.4.
    /// </summary>
    public void InitSceneLvExp()
    {
        sceneLevelLb.text = _lv.ToString();
        TrainExpTable.Item expItem = DataTable<TrainExpTable, TrainExpTable.Item>.Instance.GetData(_lv);
        sceneExpLb.text = string.Format("{0} / {1}", _exp, expItem.exp);
        sceneExpSp.fillAmount = Convert.ToSingle(_exp) / Convert.ToSingle(expItem.exp);
    }

    /// <summary>
    /// Overwrites level and experience, for example from a server value, and redraws the bar at
    /// once.
    /// </summary>
    public void UpdateSceneLvExp(int lv, int exp)
    {
        _lv = lv;
        sceneLevelLb.text = _lv.ToString();
        _exp = exp;

        TrainExpTable.Item expItem = DataTable<TrainExpTable, TrainExpTable.Item>.Instance.GetData(_lv);
        sceneExpLb.text = string.Format("{0} / {1}", _exp, expItem.exp);
        sceneExpSp.fillAmount = Convert.ToSingle(_exp) / Convert.ToSingle(expItem.exp);
    }

    /// <summary>
    /// 限时
    /// </summary>
    private void UpdataProlificInfo(DateTime now)
    {
        // train_time holds six hours of the day. Period i runs from train_time[i] up to the next
        // entry, and only its first hour is the bonus window. Example with the first two hours 8
        // and 12: at 8:30 period 1 is active until 9:00; at 10:15 the labels show the coming
        // window 12:00 to 13:00 as period 2. The sixth period wraps to train_time[0] on the next
        // day. A period is found when its hour is below the next entry, or for the sixth, across
        // midnight.
        if (now.Ticks > prolific_nextTimeTick)
        {
            for (int i = 0; i < 6; i++)
            {
                int time = train_time[i];
                int next = 0;
                int plusDay = 0;

                if (i != 5)
                {
                    next = train_time[i + 1];
                }
                else
                {
                    next = train_time[0];
                    if (now.Hour >= time)
                        plusDay = 1;
                }

                if ((now.Hour >= time && now.Hour < next) || (i == 5 && (now.Hour >= time || now.Hour < next)))
                {
                    if (now.Hour >= time && now.Hour < time + 1)
                    {
                        prolific_time_startLb.text = string.Format("{0}:00", time);
                        prolific_time_endLb.text = string.Format("{0}:00", time + 1);
                        IsProlific_period = true;
                        // The bonus hour ends at the start of the next hour on today's date. The
                        // label that follows shows the remaining time as hours:minutes without
                        // zero padding, for example "0:5" for five minutes.
                        prolific_timeTicks = now.Date.AddHours(time + 1).Ticks;
                        top_prolific_periodLb.text = (i + 1).ToString();
                        TimeSpan span = new TimeSpan(prolific_timeTicks - now.Ticks);
                        top_prolific_timeLb.text = string.Format("{0}:{1}", span.Hours, span.Minutes);
                        prolific_period = i + 1;
                        top_prolific_info.SetActive(true);
                    }
                    else
                    {
                        prolific_time_startLb.text = string.Format("{0}:00", next);
                        prolific_time_endLb.text = string.Format("{0}:00", next + 1);
                        // Outside the bonus hour the labels point to the next period, and 7 wraps
                        // to 1, so after the sixth period the first is shown.
                        prolific_period = i + 2;
                        if (prolific_period == 7)
                        {
                            prolific_period = 1;
                        }
                    }

                    // Recomputes at the hour of the next period. For the sixth period, once its
                    // hour has passed, plusDay moves that time to tomorrow.
                    prolific_nextTimeTick = now.Date.AddDays(plusDay).AddHours(next).Ticks;
                    prolific_periodLb.text = prolific_period.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Plantings and feedings made on the client and not yet sent, one PetFeed per plot and item.
    /// SendActionToServer sends and clears them.
    /// </summary>
    private List<PetFeed> petCreateList = new List<PetFeed>();
    private List<PetFeed> petFeedList = new List<PetFeed>();

    /// <summary>
    /// 增加一只宠物（种子）
    /// </summary>
    /// <param name="item"></param>
    /// <param name="IsTouch"></param>
    public void AddMonster(UIItem item = null, bool IsTouch = true)
    {
        // Acts only in seeding mode and skips plots that still have an uncollected drop.
        if (buttonState != ButtonState.Seeding || m_itemDict.ContainsKey(item.ItemId))
        {
            return;
        }

        // A plot already planted in the current unsent batch is ignored, so dragging over it again
        // does not plant twice.
        PetFeed curCreateData = petCreateList.Find((PetFeed petFeed) =>
        {
            return petFeed._petId == item.ItemId;
        });
        if (curCreateData != null)
        {
            return;
        }

        // An occupied plot is not replanted. Touching it only toggles the pet's touch state and
        // plays the plant sound.
        if (m_petManager.ContainsKey(item.ItemId))
        {
            Pet pet = m_petManager[item.ItemId];
            if (pet != null)
            {
                pet.SetTouch(IsTouch);
                Audio.PlayOneShot(acTrainPlant);
            }
            return;
        }
        else
        {
            // Planting needs a selected sub-button with a positive count. Without one, the seed
            // icon and count are cleared.
            if (selectItem != null && selectItem.ItemId != 0 && (int)selectItem.ItemValue > 0)
            {
                ItemTable.Item seedItemConsume = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(selectItem.ItemId);

                if (seedItemConsume.subType == (int)TrainType.Pet)
                {
                    TrainTable.Item seedItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(seedItemConsume.id);
                    petCreateList.Add(new PetFeed(item.ItemId, seedItemConsume.id));

                    // The pet is created locally right away, using the scene's current background
                    // and container rows. The server learns of it only when SendActionToServer
                    // sends petCreateList.
                    Pet pet = new Pet(item.ItemId, (Vector3)item.ItemValue, transform, seedItem, backgroundItem, containerItem);
                    m_petManager.Add(item.ItemId, pet);

                    // The sub-button's count and the owned count both drop by one. When the last
                    // seed is used, the icon is hidden and ItemUseFinished offers to buy more.
                    int value = (int)selectItem.ItemValue - 1;
                    selectItem.ItemValue = value;

                    ownItemCollection.Increment(seedItemConsume.id, -1);
                    seedCount.text = selectItem.ItemValue.ToString();

                    if ((int)selectItem.ItemValue <= 0)
                    {
                        seedTexture.mainTexture = null;
                        seedCount.gameObject.SetActive(false);
                        ItemUseFinished(seedItemConsume);
                    }
                }
            }
            else
            {
                seedTexture.mainTexture = null;
                seedCount.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 喂食
    /// </summary>
    /// <param name="item"></param>
    /// <param name="IsTouch"></param>
    public void FeedFood(UIItem item = null, bool IsTouch = true)
    {
        // Acts only in feeding mode. A plot whose credited drop is still animating is skipped, so
        // one feed per animation is the most a plot gets.
        if (buttonState != ButtonState.Feeding || m_propertyItemDict.ContainsKey(item.ItemId))
        {
            return;
        }

        if (!m_petManager.ContainsKey(item.ItemId))
            return;
        Pet pet = m_petManager[item.ItemId];
        // Empty plots and dying pets cannot be fed.
        if (pet == null || pet.petType == PetProto.PetType.Dying)
            return;

        // Without a selected food with a positive count, the food icon and count are cleared and
        // nothing happens.
        if (selectItem == null || selectItem.ItemId == 0 || (int)selectItem.ItemValue <= 0)
        {
            foodTexture.mainTexture = null;
            foodCount.gameObject.SetActive(false);
            return;
        }

        ItemTable.Item farmItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(selectItem.ItemId);
        if (farmItem == null)
        {
            Debug.Log(string.Format("FeedFood : ItemTable.Item is null. id : {0}", selectItem.ItemId));
            return;
        }

        // Only Food-subtype items are fed, and only if they have a TrainTable row for the drop
        // rates used below.
        if (farmItem.subType != (int)TrainType.Food)
            return;

        TrainTable.Item petFeedItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(farmItem.id);
        if (petFeedItem == null)
        {
            Debug.Log(string.Format("FeedFood : TrainTable.Item is null. id : {0}", farmItem.id));
            return;
        }

        pet.SetTouch(IsTouch, petFeedItem);
        Audio.PlayOneShot(acTrainTouch);

        // Feeding rolls a drop at once, using the food's TrainTable row for the rates. The drop is
        // credited straight away by CreateItem.
        CreateItem(item.ItemId, pet.GetModelTran(), ButtonState.Feeding, petFeedItem);

        // The local and owned counts drop by one and the feeding is queued. Running out opens the
        // buy dialogue, as in AddMonster.
        int value = (int)selectItem.ItemValue - 1;
        selectItem.ItemValue = value;

        ownItemCollection.Increment(farmItem.id, -1);
        foodCount.text = selectItem.ItemValue.ToString();
        petFeedList.Add(new PetFeed(item.ItemId, farmItem.id));
        IsDidSomething = true;

        if ((int)selectItem.ItemValue <= 0)
        {
            foodTexture.mainTexture = null;
            foodCount.gameObject.SetActive(false);
            ItemUseFinished(farmItem);
        }
    }

    /// <summary>
    /// Opens a buy dialogue for the item that just ran out, using its shop row in the Cultivation
    /// category. On confirm the owned currency is compared with costAmount: if it is short, a
    /// not-enough dialogue opens; otherwise BuyPetItem is sent behind a wait screen, and a reply of
    /// 1 adds stackPerPackage to the item and deducts the cost.
    /// </summary>
    private void ItemUseFinished(ItemTable.Item seedItem)
    {
        ShopTable.Item shopItem = DataTable<ShopTable, ShopTable.Item>.Instance.GetShopRelate(ShopTable.StoreCategory.Cultivation, seedItem.id);
        UIDialogueWindow window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.BuyingTips, new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>()
                {
                    {UIDialogueWindow.EventUsage.Confirm, (UIDialogueWindow __self) =>
                        {
                            // For example, with costAmount 50 and 40 owned, money is false and the
                            // not-enough dialogue opens above this one.
                            bool money = ownItemCollection.Count(shopItem.costItem.id) >= shopItem.costAmount;
                            if (!money)
                            {
                                UIDialogueWindow senceWindow = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.ResourceNotEnough,DialogueWindowTable.DefaultTriggerDic);         
                                senceWindow.ReplaceSymbolOfMessageText(new string[] { shopItem.costItem.name });
                                senceWindow.GetPanel().depth = 11;
                                senceWindow.GetPanel().transform.localPosition = new Vector3(0, 0, -50);

                            }
                            else
                            {
                                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
                                {
                                    showType=BetterWaitPanel.ShowType.AlphaBackground,
                                    onBegin = () => petCollection.BuyPetItem(seedItem.id, (int r) =>
                                    {
                                        if (r == 1)
                                        {
                                            // Only food and seed purchases update the button icon.
                                            // For example, with stackPerPackage 10 the matching
                                            // label shows "10", the owned count rises by 10, and
                                            // the currency drops by costAmount.
                                            if (seedItem.subType == (int)TrainType.Food || seedItem.subType == (int)TrainType.Pet)
                                            {
                                                UITexture theTexture = null;
                                                UILabel theLabel = null;
                                                if (seedItem.subType == (int)TrainType.Food)
                                                {
                                                    theTexture = foodTexture;
                                                    theLabel = foodCount;
                                                }
                                                else
                                                {
                                                    theTexture = seedTexture;
                                                    theLabel = seedCount;
                                                }

                                                ownItemCollection.Increment(seedItem.id, shopItem.stackPerPackage);
                                                theTexture.mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + seedItem.smallFile);
                                                theTexture.TexturePixelSize(new Vector2(88, 88));
                                                theLabel.gameObject.SetActive(true);
                                                theLabel.text = shopItem.stackPerPackage.ToString();

                                                // The selected sub-button's count is set to the new
                                                // package size, so planting or feeding can continue
                                                // without picking the item again.
                                                selectItem.ItemValue = shopItem.stackPerPackage;

                                                ownItemCollection.Increment(shopItem.costItem.id, -shopItem.costAmount);

                                                // plus false makes the top bar show the cost as
                                                // spent.
                                                SetMaterialValueLabel(shopItem.costItem.id, shopItem.costAmount, false);
                                            }
                                        }
                                    })
                                });

                            }
                            __self.Close();
                        }
                    },
                    {UIDialogueWindow.EventUsage.Cancel, (UIDialogueWindow __self) => __self.Close()}
                }
        );
        window.RenderMaterialIcon(seedItem.id);
        window.Message2Text = seedItem.name + " * " + shopItem.stackPerPackage.ToString();
        window.RenderCost(shopItem.costItem, shopItem.costAmount);
        window.GetPanel().depth = 30;
        window.GetPanel().transform.localPosition = new Vector3(0, 0, -50);
    }

    /// <summary>
    /// Raises the pet's status bar in every mode except harvest, unless the plot's credited drop is
    /// still animating.
    /// </summary>
    public void ShowBar(UIItem item = null, bool IsTouch = true)
    {
        if (buttonState == ButtonState.Harvest || m_propertyItemDict.ContainsKey(item.ItemId))
        {
            return;
        }
        if (m_petManager.ContainsKey(item.ItemId))
        {
            Pet pet = m_petManager[item.ItemId];
            if (pet != null)
            {
                pet.ShowBar();
            }
        }
    }

    /// <summary>
    /// Acts only when no mode is active. It places the info bar 30 right and 90 above the plot and
    /// keeps it for 3 seconds; the contents are filled every frame by UpdateShowPetInfo.
    /// </summary>
    public void ShowInfo(UIItem item = null, bool IsTouch = true)
    {
        if (buttonState != ButtonState.None || m_propertyItemDict.ContainsKey(item.ItemId))
        {
            return;
        }
        if (m_petManager.ContainsKey(item.ItemId))
        {
            Pet pet = m_petManager[item.ItemId];
            if (pet != null)
            {
                Vector3 pos = (Vector3)item.ItemValue;
                petInfoBar.transform.localPosition = new Vector3(pos.x + 30, pos.y + 90, 0);

                showInfoPet = pet;
                IsInfoBar = true;
                CD_ShowBar_Time = 3f;
            }
        }
    }

    /// <summary>
    /// Runs every frame while the bar is visible, so the three bars and their texts follow the
    /// pet's live values.
    /// </summary>
    private void UpdateShowPetInfo()
    {
        if (showInfoPet != null)
        {
            petName.text = showInfoPet.PetName;
            float fullValue = showInfoPet.GetPhaseOfGrowingValue();
            float happyValue = showInfoPet.GetHappySliderValue();
            float matureValue = showInfoPet.GetMatureSliderValue();
            string fullText = showInfoPet.GetPhaseOfGrowingText();
            string happyText = showInfoPet.GetHappySliderText();
            string matureText = showInfoPet.GetMatureSliderText();

            petInfoBarPanel.SetActive(true);
            fullSlider.fillAmount = fullValue;
            happySlider.fillAmount = happyValue;
            matureSlider.fillAmount = matureValue;
            fullLabel.text = fullText;
            happyLabel.text = happyText;
            matureLabel.text = matureText;
        }
    }

    /// <summary>
    /// Switches the touch state only when GetCurrentAnim returns true for the pet on that plot.
    /// </summary>
    public void CancelTouch(UIItem item = null, bool IsTouch = true)
    {
        if (m_petManager.ContainsKey(item.ItemId))
        {
            Pet pet = m_petManager[item.ItemId];
            if (pet != null && pet.GetCurrentAnim() == true)
            {
                pet.SetTouch(IsTouch);
            }
            return;
        }
    }

    private List<PetFeed> petHarvestList = new List<PetFeed>();
    private Dictionary<int, int> petAllHarvestDict = new Dictionary<int, int>();

    /// <summary>
    /// 收获
    /// </summary>
    /// <param name="item"></param>
    /// <param name="IsTouch"></param>
    /// <param name="IsDrag"></param>
    public void DoHarvesting(UIItem item = null, bool IsTouch = true, bool IsDrag = false)
    {
        // Acts only in harvest mode, and each plot is queued at most once per unsent batch.
        if (buttonState != ButtonState.Harvest)
        {
            return;
        }

        PetFeed curCreateData = petHarvestList.Find((PetFeed petFeed) =>
        {
            return petFeed._petId == item.ItemId;
        });

        if (curCreateData != null)
        {
            return;
        }

        if (m_petManager.ContainsKey(item.ItemId))
        {
            Pet pet = m_petManager[item.ItemId];
            if (pet != null)
            {
                // Only ripe or dying pets are harvested. A ripe pet gives twice its table exp and
                // a dying one gives it once; with exp 15 that is 30 or 15. The drop itself is
                // created later, when the pet reports PreRemove in OnKeepUpdate.
                if (pet.petType == PetProto.PetType.Ripe || pet.petType == PetProto.PetType.Dying)
                {
                    TrainTable.Item _petItem = pet.GetPetItem();

                    if (_petItem != null)
                    {
                        int addExp = 0;
                        if (pet.petType != PetProto.PetType.Dying)
                        {
                            addExp = _petItem.exp * 2;
                        }
                        else
                        {
                            addExp = _petItem.exp;
                        }
                        SetSceneLvExp(addExp);
                        IsDidSomething = true;
                    }
                    // Harvest entries carry no item id, so _useItem stays 0.
                    petHarvestList.Add(new PetFeed(item.ItemId));
                    pet.SetUprooted(IsTouch);
                    Audio.PlayOneShot(acTrainPull);
                }
                else
                {
                    pet.ShowNotHarvest();
                }
            }
            return;
        }

        // An empty plot clicked in harvest mode collects its uncollected drop, if it has one.
        if (IsDrag)
            GetItem(item.ItemId);
    }

    /// <summary>
    /// Harvests every ripe or dying pet at once, whatever the mode. petAllHarvestDict holds the
    /// plots whose drops are not yet created; CreateItem, or a RemoveImmediate in OnKeepUpdate,
    /// removes them, and OnKeepUpdate ends the harvest-all once it is empty.
    /// </summary>
    public void AllHarvesting()
    {
        if (IsAllHarvesting)
            return;

        foreach (var entry in m_petManager)
        {
            Pet pet = entry.Value;
            if (pet != null)
            {
                if (pet.petType == PetProto.PetType.Ripe || pet.petType == PetProto.PetType.Dying)
                {
                    TrainTable.Item _petItem = pet.GetPetItem();

                    if (_petItem != null)
                    {
                        int addExp = 0;
                        if (pet.petType != PetProto.PetType.Dying)
                        {
                            addExp = _petItem.exp * 2;
                        }
                        else
                        {
                            addExp = _petItem.exp;
                        }
                        SetSceneLvExp(addExp);
                        IsDidSomething = true;
                    }

                    if (!IsAllHarvesting)
                        IsAllHarvesting = true;

                    petHarvestList.Add(new PetFeed(entry.Key));
                    petAllHarvestDict.Add(entry.Key, 0);
                    pet.SetUprooted(true);
                    Audio.PlayOneShot(acTrainPull);
                }
                else
                {
                    pet.ShowNotHarvest();
                }
            }

        }

        if (petHarvestList.Count > 0)
        {
            // Times are kept as Time.fixedTime * 10. OnKeepUpdate's threshold of 0.5 in these
            // units is therefore 0.05 seconds.
            IsAllHarvestingTime = Time.fixedTime * 10;
            // isAllHarvesting true sends the harvest list whatever mode is active.
            SendActionToServer(true);
        }
    }

    /// <summary>
    /// Spawns a drop of TempItemID at the plot's stored position, adds one to the owned count, and
    /// registers it for pickup through GetItem.
    /// </summary>
    private void CreateItem(UIItem item)
    {
        UnityEngine.Object obj = Resources.Load("Animations/ui_foster_output/ui_foster_output_obj");

        GameObject go = (GameObject)GameObject.Instantiate(obj);
        UITexture tex = go.transform.Find("ui_foster_Sprite").GetComponent<UITexture>();

        ItemTable.Item tmpItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(TempItemID);
        ownItemCollection.Increment(tmpItem.id, 1);
        tex.mainTexture = FileLoader.Load<Texture>(GameConfigDefined.PathConfig.FindValue("icon") + "/" + tmpItem.smallFile);
        tex.depth = 15;
        go.transform.parent = transform;
        Vector3 pos = (Vector3)item.ItemValue;
        go.transform.localPosition = new Vector3(pos.x, pos.y, -50);
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = new Vector3(1, 1, 1);

        Animator anim = go.GetComponent<Animator>();
        m_itemDict.Add(item.ItemId, anim);

        m_itemIdDict.Add(item.ItemId, tmpItem.id);
    }

    /// <summary>
    /// Builds the drop animation for a plot and rolls its item. Feeding uses the pet's feed drop
    /// and the food's rates. A harvest uses the pet's harvest drop, one rate slot chosen by
    /// happiness, and bonus rates from the pet's background and container rows. The result is
    /// either credited at once or left for pickup.
    /// </summary>
    private void CreateItem(int Id, Transform tran, ButtonState itemType = ButtonState.Harvest, TrainTable.Item seedItem = null)
    {
        UnityEngine.Object obj = Resources.Load("Animations/ui_foster_output/ui_foster_output_obj");

        GameObject go = (GameObject)GameObject.Instantiate(obj);
        UITexture tex = go.transform.Find("ui_foster_Sprite").GetComponent<UITexture>();
        UILabel itemCount = go.transform.Find("ui_foster_Sprite/ui_foster_Sprite2").GetComponent<UILabel>();

        DropTreasure.DropLevel dropItemLevel = DropTreasure.DropLevel.High;
        int[] PerDropRates = new int[5];
        int[] AddDropRates = new int[5];
        TempItemID = DefaultSeedID;

        if (itemType == ButtonState.Feeding)
        {
            if (m_petManager[Id].GetFeedDrop() != 0)
            {
                TempItemID = m_petManager[Id].GetFeedDrop();
            }

            // Feeding drops are drawn at half size with a smaller count font.
            tex.height = Convert.ToInt32(tex.height * 0.5f);
            tex.width = Convert.ToInt32(tex.width * 0.5f);
            itemCount.fontSize = 16;

            PerDropRates[0] = Convert.ToInt32(seedItem.harbestDropRate1);
            PerDropRates[1] = Convert.ToInt32(seedItem.harbestDropRate2);
            PerDropRates[2] = Convert.ToInt32(seedItem.harbestDropRate3);
            PerDropRates[3] = Convert.ToInt32(seedItem.harbestDropRate4);
            PerDropRates[4] = Convert.ToInt32(seedItem.harbestDropRate5);

        }
        else
        {
            if (m_petManager[Id].GetHarvestDrop() != 0)
            {
                TempItemID = m_petManager[Id].GetHarvestDrop();

                // Happiness picks which of the five rate slots is set, and the others stay 0. For
                // example, 90 uses slot 1 (harbestDropRate2), 150 uses slot 3, and anything below
                // 60 sets none.
                float happyValue = m_petManager[Id].GetCurrentHappyValue();
                if (happyValue >= 60f && happyValue < 80f)
                {
                    PerDropRates[0] = Convert.ToInt32(m_petManager[Id].GetPetItem().harbestDropRate1);
                }
                else if (happyValue >= 80f && happyValue < 100f)
                {
                    PerDropRates[1] = Convert.ToInt32(m_petManager[Id].GetPetItem().harbestDropRate2);
                }
                else if (happyValue >= 100f && happyValue < 150f)
                {
                    PerDropRates[2] = Convert.ToInt32(m_petManager[Id].GetPetItem().harbestDropRate3);
                }
                else if (happyValue >= 150f && happyValue < 180f)
                {
                    PerDropRates[3] = Convert.ToInt32(m_petManager[Id].GetPetItem().harbestDropRate4);
                }
                else if (happyValue >= 180f)
                {
                    PerDropRates[4] = Convert.ToInt32(m_petManager[Id].GetPetItem().harbestDropRate5);
                }


                TrainTable.Item backgroundItem = m_petManager[Id].GetBackgroundItem();
                TrainTable.Item containerItem = m_petManager[Id].GetContainerItem();

                // The bonus rates add the background and container values slot by slot. For
                // example, 2 and 3 in slot 0 give 5.
                AddDropRates[0] = Convert.ToInt32(backgroundItem.harbestDropRate1 + containerItem.harbestDropRate1);
                AddDropRates[1] = Convert.ToInt32(backgroundItem.harbestDropRate2 + containerItem.harbestDropRate2);
                AddDropRates[2] = Convert.ToInt32(backgroundItem.harbestDropRate3 + containerItem.harbestDropRate3);
                AddDropRates[3] = Convert.ToInt32(backgroundItem.harbestDropRate4 + containerItem.harbestDropRate4);
                AddDropRates[4] = Convert.ToInt32(backgroundItem.harbestDropRate5 + containerItem.harbestDropRate5);
            }
        }

        // A pet whose drop id is 0 rolls on DefaultSeedID, set above.
        int drop = TempItemID;

        ItemTable.Item itemDrop = null;
        int itemCountDrop = 1;

        if (m_petManager[Id].petType != PetProto.PetType.Dying)
        {
            long dropSeed = DropTreasure.DropSeed;
            DropTreasure.DropInfo info = DropTreasure.GetDropItem(dropSeed, drop, dropItemLevel, true, _random, PerDropRates, AddDropRates);
            // A roll that returns nothing spawns no drop. The plot still leaves petAllHarvestDict,
            // so a harvest-all can finish.
            if (info == null)
            {
                petAllHarvestDict.Remove(Id);
                return;
            }
            itemDrop = info.item as ItemTable.Item;
            itemCountDrop = info.count;

            if (itemType == ButtonState.Harvest)
            {
                // In the bonus window, harvested items of cardType 30 are multiplied by the
                // train_foison value and rounded down. For example, count 3 with 1.5 gives 4.
                if (IsProlific_period && itemDrop.cardType == 30)
                {
                    float prolific_foison = VariableTable.GetSystemValue<float>("train_foison");
                    itemCountDrop = Convert.ToInt32(Math.Floor(Convert.ToSingle(itemCountDrop * prolific_foison)));
                }
            }

            Debug.Log("Item : " + itemDrop.id + " , Count is " + info.count);
        }
        else
        {
            // Dying pets skip the roll and always give this fixed item with a count of 10.
            itemDrop = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300004);
            itemCountDrop = 10;
        }

        itemCount.text = "+" + itemCountDrop.ToString();

        tex.mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + itemDrop.smallFile);
        // The texture depth rises by one per row, so drops from later rows draw above earlier
        // ones. Plot 23, for example, gets depth 17.
        int tmp = Id / 10;
        tex.depth = 15 + tmp;
        go.transform.parent = transform.FindChild("Front_Panel");
        Vector3 pos = tran.localPosition;
        // The drop appears 40 units above the pet model, under Front_Panel.
        go.transform.localPosition = new Vector3(pos.x, pos.y + 40, pos.z);
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = new Vector3(1, 1, 1);

        Animator anim = go.GetComponent<Animator>();
        // Outside harvest-all, harvest drops of subtypes 32 to 36 are credited at once. Other
        // harvest drops wait in m_itemDict for pickup, and feeding drops are always credited.
        // During harvest-all every drop is credited at once.
        if (!IsAllHarvesting)
        {
            if (itemType == ButtonState.Harvest)
            {
                if (itemDrop.subType == 32 || itemDrop.subType == 33 || itemDrop.subType == 34 || itemDrop.subType == 35 || itemDrop.subType == 36)
                {
                    SetMaterialValueLabel(itemDrop.id, itemCountDrop);
                    m_propertyItemDict.Add(Id, anim);
                }
                else
                {
                    m_itemDict.Add(Id, anim);
                    m_itemIdDict.Add(Id, itemDrop.id);
                    m_itemCountDict.Add(Id, itemCountDrop);
                }
            }

            if (itemType == ButtonState.Feeding)
            {
                SetMaterialValueLabel(itemDrop.id, itemCountDrop);
                m_propertyItemDict.Add(Id, anim);
            }
        }
        else
        {
            SetMaterialValueLabel(itemDrop.id, itemCountDrop);
            m_propertyItemDict.Add(Id, anim);
            if (petAllHarvestDict.ContainsKey(Id))
            {
                petAllHarvestDict.Remove(Id);
            }
        }
    }

    /// <summary>
    /// Collects a plot's uncollected drop. The id and count entries are removed first, so a second
    /// click does nothing. Confirming the dialogue passes the count to SetMaterialValueLabel and
    /// fires the getItem trigger, and OnKeepUpdate then destroys the drop when its animation ends.
    /// </summary>
    private void GetItem(int Pos)
    {
        if (m_itemIdDict.ContainsKey(Pos))
        {
            Animator anim = m_itemDict[Pos];
            int itemId = m_itemIdDict[Pos];
            int count = 1;

            if (m_itemCountDict.ContainsKey(Pos))
            {
                count = m_itemCountDict[Pos];
            }


            if (anim != null)
            {
                ItemTable.Item itemG = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(itemId);
                m_itemIdDict.Remove(Pos);
                m_itemCountDict.Remove(Pos);

                UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1010);
                window.GetPanel().depth = 11;
                window.transform.localPosition = new Vector3(0, 0, -50);
                window.RenderMaterialIcon(itemG);
                window.ReplaceSymbolOfMessageText(itemG.name, itemG.itemMemo);
                window.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
                {
                    window.Close();
                    SetMaterialValueLabel(itemG.id, count);
                    anim.SetTrigger(getItemId);
                });
            }
        }
    }

    /// <summary>
    /// 按钮点击处理
    /// </summary>
    /// <param name="index"></param>
    public void PushButton(int index)
    {
        // Every press clears the selected item and both icons, so food or seed must be chosen
        // again after a mode change.
        selectItem = null;
        if (button[index] == null)
            return;

        string[] namesUp = new string[] { "ui_foster_bt_a_00", "ui_foster_bt_b_00", "ui_foster_bt_c_00", "ui_foster_bt_d_00", "ui_foster_bt_e_00" };
        string[] namesDown = new string[] { "ui_foster_bt_a_01", "ui_foster_bt_b_01", "ui_foster_bt_c_01", "ui_foster_bt_d_01", "ui_foster_bt_e_01" };

        // The previously pressed button, if any, is shown raised again.
        if (select != index)
        {
            if (select != -1)
            {
                button[select].spriteName = namesUp[select];
            }
            else
                select = index;
        }

        foodTexture.mainTexture = null;
        foodCount.gameObject.SetActive(false);
        seedTexture.mainTexture = null;
        seedCount.gameObject.SetActive(false);

        // Each case switches its mode on, or back to None if that mode is already active. Every
        // mode except harvest shows the sub-button list, filled by UpdateSubGroup with type 0
        // food, 1 seed, 2 background or 3 container.
        switch (index)
        {
            case 0:
                if (buttonState != ButtonState.Harvest)
                {
                    buttonState = ButtonState.Harvest;
                    button[index].spriteName = namesDown[index];
                    select = index;

                    if (subGroup.gameObject.activeSelf)
                    {
                        subGroup.SetActive(false);
                    }
                }
                else
                {
                    buttonState = ButtonState.None;
                    button[index].spriteName = namesUp[index];
                    select = -1;
                }
                break;
            case 1:
                if (buttonState != ButtonState.Feeding)
                {
                    buttonState = ButtonState.Feeding;
                    button[index].spriteName = namesDown[index];
                    select = index;

                    subGroup.SetActive(true);
                    UpdateSubGroup();

                }
                else
                {
                    buttonState = ButtonState.None;
                    button[index].spriteName = namesUp[index];
                    subGroup.SetActive(false);
                    select = -1;
                }
                break;
            case 2:
                if (buttonState != ButtonState.Container)
                {
                    buttonState = ButtonState.Container;
                    button[index].spriteName = namesDown[index];
                    select = index;

                    subGroup.SetActive(true);
                    UpdateSubGroup(3);
                }
                else
                {
                    buttonState = ButtonState.None;
                    button[index].spriteName = namesUp[index];
                    select = -1;
                    subGroup.SetActive(false);
                }
                break;
            case 3:
                if (buttonState != ButtonState.Seeding)
                {
                    buttonState = ButtonState.Seeding;
                    button[index].spriteName = namesDown[index];
                    select = index;

                    subGroup.SetActive(true);
                    UpdateSubGroup(1);
                }
                else
                {
                    buttonState = ButtonState.None;
                    button[index].spriteName = namesUp[index];
                    select = -1;
                    subGroup.SetActive(false);
                }
                break;
            case 4:
                if (buttonState != ButtonState.Background)
                {
                    buttonState = ButtonState.Background;
                    button[index].spriteName = namesDown[index];
                    select = index;

                    subGroup.SetActive(true);
                    UpdateSubGroup(2);
                }
                else
                {
                    buttonState = ButtonState.None;
                    button[index].spriteName = namesUp[index];
                    subGroup.SetActive(false);
                    select = -1;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles a click on a sub-button. Food and seeds become the selection shown on their mode
    /// button. A background or container different from the current one is sent to the server and
    /// applied to the scene if the server returns 1.
    /// </summary>
    public void SelectFood(UIItem uiitem)
    {
        subGroup.SetActive(false);
        selectItem = uiitem;

        ItemTable.Item item = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(uiitem.ItemId);
        if (item.subType == (int)TrainType.Food || item.subType == (int)TrainType.Pet)
        {
            UITexture theTexture = null;
            UILabel theLabel = null;
            if (item.subType == (int)TrainType.Food)
            {
                theTexture = foodTexture;
                theLabel = foodCount;
            }
            else
            {
                theTexture = seedTexture;
                theLabel = seedCount;
            }
            theTexture.mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + item.smallFile);
            theTexture.TexturePixelSize(new Vector2(88, 88));
            theLabel.gameObject.SetActive(true);
            theLabel.text = uiitem.ItemValue.ToString();
        }
        else if (item.subType == (int)TrainType.Background || item.subType == (int)TrainType.Contain)
        {
            select = -1;
            if (item.subType == (int)TrainType.Background)
            {
                button[4].spriteName = "ui_foster_bt_e_00";
                // Picking the background already in use only raises the button again.
                if (item.id == backgroundItem.id)
                {
                    return;
                }

                ItemTable.Item background = null;
                // background stays null unless the server reply is 1 and the row exists, so onEnd
                // changes nothing after a failed request.
                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
                {
                    showType = BetterWaitPanel.ShowType.AlphaBackground,
                    onBegin = () => petCollection.SetBackground(item.id, (int r) =>
                    {
                        if (r == 1)
                        {
                            int id = item.id;
                            background = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(id);
                            if (background != null)
                            {
                                PreLoadTrainScene(background);
                            }
                        }
                        // item.id r == 1的时候，代表更换背景成功                      
                    }),
                    onEnd = () =>
                    {
                        if (background != null)
                        {
                            SetEnvironment(background);
                            SetEnvironmentValue();
                        }
                    }
                });
            }
            else
            {
                button[2].spriteName = "ui_foster_bt_c_00";
                if (item.id == containerItem.id)
                {
                    return;
                }

                ItemTable.Item container = null;

                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
                {
                    showType = BetterWaitPanel.ShowType.AlphaBackground,
                    onBegin = () => petCollection.SetContainner(item.id, (int r) =>
                    {
                        if (r == 1)
                        {
                            int id = item.id;
                            container = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(id);
                            if (container != null)
                            {
                                PreLoadTrainScene(container);
                            }
                        }
                        // item.id r == 1的时候，代表更换容器成功    
                    }),
                    onEnd = () =>
                   {
                       if (container != null)
                       {
                           SetEnvironment(container);
                           SetEnvironmentValue();
                       }
                   }
                });
            }
        }
    }

    /// <summary>
    /// Sets the scene texture and the TrainTable row for a background or container. Items of any
    /// other subtype are ignored. The texture was queued earlier by PreLoadTrainScene.
    /// </summary>
    private void SetEnvironment(ItemTable.Item item)
    {
        if (item.subType == (int)TrainType.Background)
        {
            _background.mainTexture = FileLoader.Load<Texture2D>("Textures/TrainScene/" + item.cardFile);
            backgroundItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(item.id);
        }
        else if (item.subType == (int)TrainType.Contain)
        {
            _Container.mainTexture = FileLoader.Load<Texture2D>("Textures/TrainScene/" + item.cardFile);
            containerItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(item.id);
        }
    }

    /// <summary>
    /// Combines the background and container rows into the scene bonuses, and shows the growTime
    /// values as percentages.
    /// </summary>
    private void SetEnvironmentValue()
    {
        if (backgroundItem == null || containerItem == null)
        {
            Debug.LogError("backgroundItem or containerItem is null.");
            return;
        }
        // The growth bonus is capped at 0.7. For example, 0.3 + 0.5 = 0.8 becomes 0.7. speedPlus
        // is static and shared by every instance.
        speedPlus = backgroundItem.growTime + containerItem.growTime;//速度
        if (speedPlus >= 0.7f)
        {
            speedPlus = 0.7f;
        }

        fullPlus = backgroundItem.fullHappiness + containerItem.fullHappiness;//毛发
        happyPlus = backgroundItem.moreHappiness + containerItem.moreHappiness;//开心值

        // growTime is shown times 100, so 0.3 reads as "30".
        backgroundLb.text = (backgroundItem.growTime * 100f).ToString();
        containerLb.text = (containerItem.growTime * 100f).ToString();
        happyPlusLb.text = happyPlus.ToString();
    }

    /// <summary>
    /// Rebuilds the list of 40 sub-buttons for one item subtype. All buttons are reset and hidden
    /// first, then owned items fill them from SubButton1 upward, in the dictionary's enumeration
    /// order. Counts of 0 or -1 are left out.
    /// </summary>
    public void UpdateSubGroup(int type = 0)
    {
        for (int i = 1; i < 41; i++)
        {
            string name = "SubButton" + i;
            UIButton subBtn = subGroup.transform.Find(name).GetComponent<UIButton>();
            UIItem uiitem = subBtn.gameObject.GetComponent<UIItem>();
            uiitem.ItemId = 0;
            uiitem.ItemValue = 0;
            uiitem.ClearActions();
            subBtn.gameObject.SetActive(false);
        }

        int trainSubType = (int)TrainType.Food;


        if (type == 0)
        {
            trainSubType = (int)TrainType.Food;
        }
        else if (type == 1)
        {
            trainSubType = (int)TrainType.Pet;
        }
        else if (type == 2)
        {
            trainSubType = (int)TrainType.Background;
        }
        else
        {
            trainSubType = (int)TrainType.Contain;
        }

        List<ItemTable.Item> foodItems = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(trainSubType);

        Dictionary<int, int> itemDict = new Dictionary<int, int>();

        for (int i = 1; i < foodItems.Count + 1; i++)
        {
            int count = ownItemCollection.Count(foodItems[i - 1].id);
            if (count != 0 && count != -1)
            {
                itemDict.Add(foodItems[i - 1].id, count);
            }
        }

        var entry = itemDict.GetEnumerator();
        int n = 1;
        while (entry.MoveNext())
        {
            ItemTable.Item item = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(entry.Current.Key);
            int value = entry.Current.Value;
            if (value == 0 || value == -1)
            {
                continue;
            }
            string name = "SubButton" + n;
            UIButton subBtn = subGroup.transform.Find(name).GetComponent<UIButton>();
            subBtn.gameObject.SetActive(true);

            UITexture[] theTextures = subBtn.transform.GetComponentsInChildren<UITexture>();
            foreach (UITexture tex in theTextures)
            {
                switch (tex.name)
                {
                    case "Front":
                        tex.mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + item.smallFile);
                        break;
                }
            }
            UILabel[] theLabels = subBtn.transform.GetComponentsInChildren<UILabel>();
            foreach (UILabel label in theLabels)
            {
                switch (label.name)
                {
                    case "Label":
                        label.text = value.ToString();
                        break;
                }
            }

            UIItem uiitem = subBtn.gameObject.GetComponent<UIItem>();
            uiitem.ItemId = item.id;
            uiitem.ItemValue = value;
            uiitem.ClearActions();
            // Each shown button selects its own UIItem, which carries the item id and the owned
            // count.
            uiitem.AddAction(UIItem.Trigger.OnClick, (UIItem func) =>
            {
                SelectFood(uiitem);
            });

            ++n;
        }
    }

    /// <summary>
    /// Destroys the local pets and switches to the store, loading the shop resources. Once the
    /// store panel exists, the remaining panel and this panel are destroyed, and the store opens on
    /// the Cultivation category with IsTrainPanel set.
    /// </summary>
    public void Store()
    {
        Pet pet;
        foreach (var entry in m_petManager)
        {
            pet = entry.Value;
            pet.Destory();
            pet = null;
        }

        m_petManager.Clear();

        List<string> resource = new List<string>();
        resource.AddRange(GameConfigDefined.AllShoppingResourcePaths);
        resource.AddRange(GameConfigDefined.CommonPropsResourcePaths);

        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            loadResources = resource.ToArray(),
            checkGamePanelIsInstantiate = new Type[] { typeof(PanelStore) },
            onEnd = () =>
            {
                if (Player.Instance.CurrentRemainPanel != null)
                {
                    Debug.Log(string.Format("destroy panel {0}", Player.Instance.CurrentRemainPanel.gameObject.name));
                    Player.Instance.CurrentRemainPanel.gameObject.Destroy();
                }

                this.gameObject.Destroy();
                PanelStore panelStore = AMonoSingleton<PanelStore>.Instance;
                panelStore.CheckInitValid();
                panelStore.currentStoreCategory = ShopTable.StoreCategory.Cultivation;
                panelStore.IsTrainPanel = true;
                panelStore.Refresh();
            }
        });
    }

    /// <summary>
    /// Destroys the local pets and returns to the panel type in Player.CurrentRemainType, releasing
    /// all resources. If anything was fed or harvested, pet notifications are scheduled before this
    /// panel quits.
    /// </summary>
    public void Back()
    {
        foreach (var entry in m_petManager)
        {
            var pet = entry.Value;
            pet.Destory();
            pet = null;
        }

        m_petManager.Clear();

        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new Type[] { Player.Instance.CurrentRemainType },
            releaseAllResource = true,
            onEnd = () =>
            {
                if (IsDidSomething && !Notification.IsNull())
                {
                    Notification.Instance.SettingPetNotification();
                }
                Quit();
                Player mainPlayer = AMonoSingleton<Player>.Instance;
                if (mainPlayer.CurrentRemainPanel != null)
                {
                    mainPlayer.CurrentRemainPanel.Show();
                }
                mainPlayer.Show();
            }
        });
    }

    /// <summary>
    /// 计时
    /// </summary>
    private float touchTime;
    /// <summary>
    /// True from the first Began phase until the Ended phase. While it is set, OnKeepUpdate flushes
    /// pending actions at intervals.
    /// </summary>
    private bool IsTouching = false;
    private float IsAllHarvestingTime = 0f;
    /// <summary>
    /// 30 units of Time.fixedTime * 10, that is 3 seconds between flushes while a touch is held.
    /// </summary>
    private float waittingTime = 30f;
    /// <summary>
    /// 判断手指摸到屏幕
    /// </summary>
    /// <returns></returns>
    public bool TouchBegin()
    {
        bool isTouch = false;
        if (Input.touchCount > 0)
        {
            isTouch = (Input.touches[0].phase == TouchPhase.Began);

            if (isTouch && !IsTouching)
            {
                touchTime = Time.fixedTime * 10;
                IsTouching = true;
            }
        }
        return isTouch;
    }

    //判断手指是否脱离屏幕
    public bool TouchRelease()
    {
        bool isRelease = false;
        if (Input.touchCount > 0)
        {
            isRelease = (Input.touches[0].phase == TouchPhase.Ended);
            if (isRelease)
            {
                SendActionToServer();
                touchTime = 0f;
                IsTouching = false;
            }
        }
        return isRelease;
    }

    private void SendActionToServer(bool isAllHarvesting = false)
    {
        // Only the current mode's list is sent, or the harvest list for harvest-all. Lists of other
        // modes wait until a release happens in that mode.
        if (buttonState == ButtonState.Seeding && !isAllHarvesting)
        {
            if (petCreateList.Count > 0)
            {
                Debug.Log("Release");
                List<PetProto> petList = new List<PetProto>();

                foreach (var petFeed in petCreateList)
                {
                    // The proto comes from PetCollection by plot id and gets the seed's color, the
                    // Immature type and the seed item id before it is sent.
                    PetProto petProto = petCollection.GetPetData(petFeed._petId);
                    TrainTable.Item petItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(petFeed._useItem);
                    petProto.petColor = (PetProto.PetColor)petItem.color;
                    petProto.petType = PetProto.PetType.Immature;
                    petProto.ItemId = petFeed._useItem;

                    petList.Add(petProto);
                }

                if (petList.Count > 0)
                {
                    petCollection.CreatePet(petList, (List<int> list) =>
                    {
                        if (list.Count > 0)
                        {
                            foreach (int key in list)
                            {
                                Debug.Log("AddMonsterBack : " + key);
                                if (m_petManager.ContainsKey(key))
                                {
                                    // Pets whose ids come back in the reply are flagged
                                    // RemoveImmediate, and OnKeepUpdate then removes them without
                                    // creating a drop.
                                    m_petManager[key].RemoveImmediate = true;
                                }
                            }
                        }
                    });
                }

                // The list is cleared right after the request is made, without waiting for the
                // reply, so actions added later form a new batch.
                petCreateList.Clear();
            }
        }
        else if (buttonState == ButtonState.Feeding && !isAllHarvesting)
        {
            if (petFeedList.Count > 0)
            {
                Debug.Log("Release");
                List<PetProto> petList = new List<PetProto>();

                foreach (var petFeed in petFeedList)
                {
                    // Feeding sends only the pet id and the food id. The reply refreshes the pet's
                    // data from PetCollection and lets it change model.
                    PetProto petProto = new PetProto();
                    petProto.petId = petFeed._petId;
                    petProto.ItemId = petFeed._useItem;

                    petList.Add(petProto);
                }

                if (petList.Count > 0)
                {
                    petCollection.FeedFood(petList, (List<int> list) =>
                    {
                        if (list.Count > 0)
                        {
                            foreach (int key in list)
                            {
                                Debug.Log("AddMonsterBack : " + key);
                                if (m_petManager.ContainsKey(key))
                                {
                                    PetProto pp = petCollection.GetPetData(key);
                                    m_petManager[key].SetPetInfo(pp);
                                    m_petManager[key].CheckModelChange();
                                }
                            }
                        }
                    });
                }

                petFeedList.Clear();
            }
        }
        else if (buttonState == ButtonState.Harvest || isAllHarvesting)
        {
            if (petHarvestList.Count > 0)
            {
                Debug.Log("Release");
                List<PetProto> petList = new List<PetProto>();

                foreach (var petFeed in petHarvestList)
                {
                    PetProto petProto = petCollection.GetPetData(petFeed._petId);
                    petProto.ItemId = petFeed._useItem;

                    petList.Add(petProto);
                }

                if (petList.Count > 0)
                {
                    petCollection.Harvesting(petList, (List<int> list) =>
                    {
                        if (list.Count > 0)
                        {
                            foreach (int key in list)
                            {
                                Debug.Log("AddMonsterBack : " + key);
                                if (m_petManager.ContainsKey(key) && m_petManager[key].PreRemoveAnim)
                                {
                                    // Pets still in their pre-remove animation when the reply
                                    // arrives get SetUprooted called again.
                                    m_petManager[key].SetUprooted(true);
                                }
                            }
                        }
                    });
                }

                petHarvestList.Clear();
            }
        }
    }

    /// <summary>
    /// Loading is set by PreLoad, and the first OnKeepUpdate after it switches to Running. Nothing
    /// runs per frame before that.
    /// </summary>
    private enum State
    {
        None,
        Loading,
        Running
    }

    private State mState = State.None;

    protected override void OnKeepUpdate()
    {
        switch (mState)
        {
            case State.Loading:
                {
                    mState = State.Running;
                }
                break;

            case State.Running:
                {
                    DateTime now = DateTime.Now;

                    if (IsProlific_period)
                    {
                        // The bonus countdown is redrawn every frame, and the banner is hidden
                        // once the end tick has passed.
                        if (now.Ticks < prolific_timeTicks)
                        {
                            TimeSpan span = new TimeSpan(prolific_timeTicks - now.Ticks);
                            top_prolific_timeLb.text = string.Format("{0}:{1}", span.Hours, span.Minutes);
                        }
                        else
                        {
                            IsProlific_period = false;
                            top_prolific_info.SetActive(false);
                        }
                    }

                    if (now.Ticks > prolific_nextTimeTick)
                    {
                        UpdataProlificInfo(now);
                    }

                    TouchBegin();
                    TouchRelease();

                    // A held touch flushes pending actions every 3 seconds. For example, a touch
                    // starting at fixedTime 12.0 is recorded as 120; at 15.1 the value is 151, the
                    // difference of 31 exceeds 30, so actions are sent and the timer restarts at
                    // 151.
                    if (IsTouching && touchTime > 0)
                    {
                        float time = Time.fixedTime * 10;
                        if (time - touchTime > waittingTime)
                        {
                            SendActionToServer();
                            touchTime = Time.fixedTime * 10;
                            Debug.Log("Touch over Time.");
                        }
                    }

                    // Harvest-all ends once every harvested plot has been resolved and a further
                    // 0.05 seconds have passed.
                    if (IsAllHarvesting && petAllHarvestDict.Count == 0)
                    {
                        float time = Time.fixedTime * 10;
                        if (time - IsAllHarvestingTime > 0.5)
                        {
                            IsAllHarvesting = false;
                            IsAllHarvestingTime = 0f;
                        }
                    }

                    if (IsInfoBar)
                    {
                        UpdateShowPetInfo();
                        CD_ShowBar_Time -= Time.deltaTime;
                        if (CD_ShowBar_Time < 0)
                        {
                            IsInfoBar = false;
                            petInfoBarPanel.SetActive(false);
                            showInfoPet = null;
                        }
                    }

                    int ClearCount = 0,
                        RipeCount = 0,
                        HungryCount = 0;
                    // Each pet updates first. A pet flagged PreRemove gets its drop and is then
                    // removed, and one flagged RemoveImmediate is removed without a drop. The
                    // others are counted in one category each, with dying first, then ripe, then
                    // hungry.
                    foreach (var entry in m_petManager)
                    {
                        Pet pet = entry.Value;
                        pet.Update();

                        if (pet.PreRemove)
                        {
                            CreateItem(pet.Id, pet.GetModelTran());
                            m_removeList.Add(entry.Key);
                            pet.Destory();
                            pet = null;
                        }
                        else if (pet.RemoveImmediate)
                        {
                            petAllHarvestDict.Remove(entry.Key);
                            m_removeList.Add(entry.Key);
                            pet.Destory();
                            pet = null;
                        }
                        else
                        {
                            if (pet.petType == PetProto.PetType.Dying)
                            {
                                ++ClearCount;
                            }
                            else if (pet.petType == PetProto.PetType.Ripe)
                            {
                                ++RipeCount;
                            }
                            else if (pet.IsHungry)
                            {
                                ++HungryCount;
                            }
                        }
                    }

                    // The pet count is taken before the removal loop below, so pets removed this
                    // frame are still included.
                    if (petCountLb != null)
                        petCountLb.text = m_petManager.Count.ToString();
                    if (petDeadLb != null)
                        petDeadLb.text = ClearCount.ToString();
                    if (petRipeLb != null)
                        petRipeLb.text = RipeCount.ToString();
                    if (petHungryLb != null)
                        petHungryLb.text = HungryCount.ToString();

                    foreach (int key in m_removeList)
                    {
                        m_petManager.Remove(key);
                    }

                    m_removeList.Clear();

                    // Uncollected drops are destroyed once their animation reaches 90% of the
                    // state hashed as UIOutputHash, and their keys are removed after the loop.
                    foreach (var entry in m_itemDict)
                    {
                        Animator anim = entry.Value;
                        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
                        if (info.nameHash == UIOutputHash)
                        {
                            if (info.normalizedTime >= 0.9f)
                            {
                                m_removeList.Add(entry.Key);
                                Destroy(anim.gameObject);
                                anim = null;
                            }
                        }
                    }

                    foreach (int key in m_removeList)
                    {
                        m_itemDict.Remove(key);
                    }

                    m_removeList.Clear();

                    // Credited drops are destroyed in the same way once they reach 90% of the
                    // state hashed as UITouchItemHash.
                    foreach (var entry in m_propertyItemDict)
                    {
                        Animator anim = entry.Value;
                        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
                        if (info.nameHash == UITouchItemHash)
                        {
                            if (info.normalizedTime >= 0.9f)
                            {
                                m_removeList.Add(entry.Key);
                                DestroyImmediate(anim.gameObject);
                                anim = null;
                            }
                        }
                    }

                    foreach (int key in m_removeList)
                    {
                        m_propertyItemDict.Remove(key);
                    }

                    m_removeList.Clear();

                    // Only one experience result is animated at a time. ExpBarAnim clears
                    // isExpBarAnim when it finishes, which lets the next entry start.
                    if (!isExpBarAnim && expInfoQueue.Count != 0)
                    {
                        SceneExpInfo info = expInfoQueue.Dequeue();
                        isExpBarAnim = true;
                        ExpBarAnim(info.exp, info.times);
                    }
                }
                break;

            default:
                break;
        }
    }
    
    /// <summary>
    /// Passes the change on to the top bar dialogue. plus false shows the value as spent rather
    /// than gained.
    /// </summary>
    public bool SetMaterialValueLabel(int itemId, int value, bool plus = true)
    {
        return vipExchangeD.SetMaterialValueLabel(itemId, value, plus);
    }
    #region IGamePanel 成员

    /// <summary>
    /// Explicit IGamePanel members that forward to the base panel and MonoBehaviour.
    /// </summary>
    void IGamePanel.Init()
    {
        Init();
    }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
    {
        return base.StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return base.StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return base.StartCoroutine(methodName, parameter);
    }

    GameObject IGamePanel.gameObject
    {
        get { return base.gameObject; }
    }

    bool IGamePanel.IsInitialized
    {
        get { return IsInitialized; }
    }

    #endregion

    /// <summary>
    /// Same handling as the seeding reply in SendActionToServer: the returned pets are flagged for
    /// removal without a drop.
    /// </summary>
    private void AddSelfData(List<int> list)
    {
        if (list.Count > 0)
        {
            foreach (int key in list)
            {
                Debug.Log("AddMonsterBack : " + key);
                if (m_petManager.ContainsKey(key))
                {
                    m_petManager[key].RemoveImmediate = true;
                }
            }
        }
    }

    /// <summary>
    /// Same handling as the feeding reply: each returned pet reloads its data from PetCollection
    /// and can change model.
    /// </summary>
    private void FeedFoodFunc(List<int> list)
    {
        if (list.Count > 0)
        {
            foreach (int key in list)
            {
                Debug.Log("AddMonsterBack : " + key);
                if (m_petManager.ContainsKey(key))
                {
                    PetProto pp = petCollection.GetPetData(key);
                    m_petManager[key].SetPetInfo(pp);
                    m_petManager[key].CheckModelChange();
                }
            }
        }
    }

    /// <summary>
    /// Same handling as the harvest reply: returned pets still in their pre-remove animation are
    /// uprooted again.
    /// </summary>
    private void HarvestingFunc(List<int> list)
    {
        if (list.Count > 0)
        {
            foreach (int key in list)
            {
                Debug.Log("AddMonsterBack : " + key);
                if (m_petManager.ContainsKey(key) && m_petManager[key].PreRemoveAnim)
                {
                    m_petManager[key].SetUprooted(true);
                }
            }
        }
    }
    /// <summary>
    /// The modes that PushButton switches between. The values differ from the button indices: the
    /// container button is index 2 and the seeding button is index 3.
    /// </summary>
    enum ButtonState
    {
        None = 0,
        Harvest,
        Feeding,
        Container,
        Seeding,
        Background
    }
    /// <summary>
    /// These values equal ItemTable subType values, which is how items are filtered by kind
    /// throughout the panel.
    /// </summary>
    enum TrainType
    {
        Food = 61,
        Contain = 62,
        Pet = 63,
        Background = 64,
    }

    /// <summary>
    /// A pending action for one plot, holding the plot id and the item used. Harvest entries leave
    /// _useItem at 0.
    /// </summary>
    private class PetFeed
    {
        public int _petId;
        public int _useItem;
        public PetFeed(int petId, int useItem = 0)
        {
            this._petId = petId;
            this._useItem = useItem;
        }
    }

    /// <summary>
    /// One queued experience result: the leftover exp at the final level and the number of
    /// level-ups to animate.
    /// </summary>
    class SceneExpInfo
    {
        public int exp;
        public int times;
    }
}
