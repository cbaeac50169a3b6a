/*
 * Runs a country map panel for the player's current clan, built from child objects whose names
 * start with a country name followed by "Country". OnRequest preloads the map, music and leader
 * icon. RealInit fetches the road and clan collections, then _Init builds the country and city
 * lookups, wires city clicks and places the doll marker and camera. SetRoad draws each road with
 * its dots and one street button at the current dot. Clicking a street button animates the doll
 * along a line and then starts a battle or opens a treasure, which moves progress to the next dot
 * or completes the road. Deferred work is handed to OnKeepUpdate through isDoingAction and action.
 */
using Renmeto;
using Renmeto.UnityEngine;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AlbeRex;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// PanelCountries. 
/// </summary>
[Prefab("Game/Countries/PanelCountries")]
public class PanelCountries : BaseGamePanel<PanelCountries>, IGamePanel
{   
    /// <summary>
    /// Each name must match the prefix of a child object named "&lt;name&gt;Country", because
    /// InitCountries parses child names against this set. SetCurrentClan maps Player.Clan to these
    /// values by matching names, and no case assigns Activity.
    /// </summary>
    public enum Countries
    {
        Activity,
        body01,
        Red2,
        ytower01,
        Blue2,
        mountain01,
        White,
        village01,
        head01
    }
    /// <summary>
    /// Advances only forward: PreLoad sets Loading, and the first OnKeepUpdate after that sets
    /// Running.
    /// </summary>
    private enum State
    {
        None,
        Loading,
        Running
    }

    /// <summary>
    /// Built in CreateStreetButton, stored boxed in the button's UIItem.ItemValue, and unboxed in
    /// ClickStreetItem. pos is the doll's target, fromPos is the child name the doll starts from
    /// (the previous dot or the origin city code), and pt is the zero-based dot index. type is 0
    /// for nothing, 1 for a quest and 2 for a treasure, and context holds the quest id or item id
    /// for that dot.
    /// </summary>
    public struct ClickStreetData
    {
        public Vector3 pos;
        public string fromPos;
        public int pt;
        public string currentButton;
        public int type;
        public int context;
    }

    /// <summary>
    /// Used as the path prefix "&lt;Current&gt;Country/Cities/..." by every lookup of a city
    /// transform. It is also the key for storing the doll's position in the clan collection. If the
    /// clan matches no case in SetCurrentClan, it keeps its previous value.
    /// </summary>
    public PanelCountries.Countries Current;
    public UIAtlas Atlas;
    private GameObject next_go;
    private UISprite doll;
    private GameObject countryCamera;
    
    /// <summary>
    /// Created lazily by CountriesHash from the enum names.
    /// </summary>
    protected HashSet<string> _CountriesHash;
    /// <summary>
    /// Keyed by enum name. InitCountries fills it, and the first child found for a country is kept.
    /// </summary>
    public Dictionary<string, Transform> CountriesDic = new Dictionary<string, Transform>();
    /// <summary>
    /// Keyed by enum name. Only countries with at least one child under "Cities" get an entry.
    /// </summary>
    public Dictionary<string, List<UIItem>> CitiesDic = new Dictionary<string, List<UIItem>>();
    protected Transform _Background;
    protected Transform _MainMenu;
    protected Transform _PlayerStatus;
    protected bool _IsInitialize;


    AudioClip acCityBGM;
    /// <summary>
    /// Clone of Atlas with a gray material. InitCountries gives it to the icons of locked cities,
    /// and OverRoad switches a city back to Atlas once it is reached.
    /// </summary>
    UIAtlas grayScaleAtlas;
    private GameObject backBtn;

    /// <summary>
    /// The dictionary fields are initialized at declaration, so this is false only if something
    /// reassigns them to null.
    /// </summary>
    public bool IsExistCountriesDic
    {
        get { return !(CountriesDic == null); }
    }

    public bool IsExistCitiesDic
    {
		get { return !(CitiesDic == null); }
    }

    public HashSet<string> CountriesHash
    {
        get
        {
            if (_CountriesHash == null)
            {
                // Enum.GetNames returns every declared name, including Activity.
                _CountriesHash = new HashSet<string>(Enum.GetNames(typeof(Countries)));
            }
            return _CountriesHash;
        }
    }

    /// <summary>
    /// The loads are requested synchronously inside PreLoad, so the coroutine ends on its first
    /// step.
    /// </summary>
    protected override IEnumerator OnRequest()
    {
        //need to preload  
        PreLoad();
        yield break;
    }

    private State _State = State.None;

    CardDefense.RoadCollection roadColl;
    CardDefense.ClanCollection clanCollection;
    /// <summary>
    /// The collections must be fetched before _Init, because SetDollShow inside it reads
    /// clanCollection and SetRoad later reads roadColl.
    /// </summary>
    protected override void RealInit()
    {
        roadColl = AMonoSingleton <CardDefense.DataCollectionFactory>.Instance.GetDataCollection<CardDefense.RoadCollection>();
        clanCollection = GetCollection<CardDefense.ClanCollection>();
        _Init();
        Show();
    }

    /// <summary>
    /// Queues cached loads for the clan's map image, the world-map music and the formation leader's
    /// icon, then sets the state to Loading. Clan None leaves paramBgId null, so no map is
    /// requested for it. Every case uses the same music name.
    /// </summary>
    public void PreLoad()
    {
        string cityBgm = "bgm_worldmap";
        string paramBgId = null;
        switch (Player.Instance.CurrentClan)
        {
            case Player.Clan.None:
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.body01:
                paramBgId = "map_ghost_island_body01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.Red2:
                paramBgId = "map_ghost_island_body01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.White:
                paramBgId = "map_ghost_island_body01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.village01:
                paramBgId = "map_kappa_village01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.mountain01:
                paramBgId = "map_snow_mountain01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.ytower01:
                paramBgId = "map_ytower01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.Blue2:
                paramBgId = "map_ghost_island_body01";
                cityBgm = "bgm_worldmap";
                break;
            case Player.Clan.head01:
                paramBgId = "map_ghost_island_head01";
                cityBgm = "bgm_worldmap";
                break;
        }
        // The map id is prefixed with "Map/" to form its load path.
        if (paramBgId != null)
        {            
            CardDefense.FileLoader.CheckAndRequest("Map/" + paramBgId, CardDefense.LoadType.FromCache);
        }
        if (cityBgm != null)
        {
            CardDefense.FileLoader.CheckAndRequest("Audios/" + cityBgm, CardDefense.LoadType.FromCache);
        }
        // formationCollection calls GetCollection on each access, so this reads the current leader
        // at call time.
        CardDefense.CardTable.Item leaderInFormation = formationCollection.LeaderItem;
        if (leaderInFormation != null)
        {
            CardDefense.FileLoader.CheckAndRequest("Textures/Icons/" + leaderInFormation.smallFile, CardDefense.LoadType.FromCache);
        }
        _State = State.Loading;
    }

    /// <summary>
    /// Set by _Init, CreateNextBtn and OverRoad. OnKeepUpdate runs the pending action once and then
    /// clears both the flag and the action. If no action is set yet, the flag stays true until
    /// SetAction supplies one.
    /// </summary>
    bool isDoingAction;
    Action action;

    /// <summary>
    /// The action is not run here. It waits for the next Running update in which isDoingAction is
    /// true.
    /// </summary>
    public void SetAction(Action act)
    {
        this.action = act;
    }

    /// <summary>
    /// Loading moves to Running in a single update after recording that the player is in the
    /// country view. While Running, each update clamps the draggable camera and runs any pending
    /// action.
    /// </summary>
    protected override void OnKeepUpdate()
    {
        switch (_State)
        {
            case State.Loading:
                Player.Instance.CurrentRemain = Player.Remain.Country;
                _State = State.Running;
                break;

            case State.Running:
                // Clamping on every update keeps a dragged camera inside the map bounds.
                if (countryCamera != null)
                {
                    UIDraggableCamera dragHandle = countryCamera.GetComponent<UIDraggableCamera>();
                    dragHandle.ConstrainToBounds(true);
                }
                if (isDoingAction && action != null)
                {
                    action.Invoke();
                    action = null;
                    isDoingAction = false;
                }
                break;
        }
    }
    protected override void OnDestroy()
    {
    }

    /// <summary>
    /// This property and the two after it fetch the collection on each access instead of caching
    /// it.
    /// </summary>
    CardDefense.OwnItemCollection ownItemCollection
    {
        get { return GetCollection<CardDefense.OwnItemCollection>(); }
    }

    CardDefense.FormationCollection formationCollection
    {
        get { return GetCollection<CardDefense.FormationCollection>(); }
    }

    CardDefense.CityCollection cityCollection
    {
        get { return GetCollection<CardDefense.CityCollection>(); }
    }
    /// <summary>
    /// Function for initialize this game panel.
    /// </summary>
    public void _Init()
    {
        // The back button is cached here, and HideBack looks it up again if the cache is empty.
        backBtn = transform.Find("FeaturesLayout/BackButton").gameObject;
        // InitAtlas must run before InitCountries, which assigns grayScaleAtlas to the icons of
        // locked cities.
        InitAtlas();
        InitCountries();

        // Every country is hidden after the lookups are built. Show, called next in RealInit,
        // reactivates only Current.
        HideAllCountries();
        // The ContainActions checks keep a repeated _Init from adding the same handler twice to a
        // city. Both handlers fire on the same click.
        ForeachCities((city) =>
        {
            if (!city.ContainActions(UIItem.Trigger.OnClick, _EventClickSetCurrentPanel))
            {
                city.AddAction(UIItem.Trigger.OnClick, _EventClickSetCurrentPanel);
            }
            if (!city.ContainActions(UIItem.Trigger.OnClick, _EventClickRunQuest))
            {
                city.AddAction(UIItem.Trigger.OnClick, _EventClickRunQuest);
            }
        });
        // Order matters: SetDollShow places the doll, and SetCameraLocation then centers the
        // camera on the doll's new position.
        SetMainNextShow();
        SetDollShow();
        SetCameraLocation();
        // Lets OnKeepUpdate run any action supplied through SetAction.
        isDoingAction = true;
        _IsInitialize = true;
    }

    /// <summary>
    /// Acts only for villages in the village table whose city switch is on. It records the quest
    /// id, hides the player and the back button, and moves the stored doll position to the city.
    /// The TransformHandler broadcast then saves positions and refreshes the quest in onBegin, and
    /// shows PanelQuest in onEnd.
    /// </summary>
    private void _EventClickRunQuest(UIItem item)
    {
        var st = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(item.ItemId);
        if (st == null)
            return;

        if (!cityCollection.GetCitySwitch(st.id))
            return;

        QuestManager.currentQuest = item.ItemId;

        Player.Instance.Hide();
        HideBack(false);
        // Storing the city code before SetDollShow lets the doll be placed above that city,
        // because its name contains "City".
        clanCollection.SetDollPos(Current, st.cityCode);
        SetDollShow();
        SetCameraLocation();

        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelQuest) },
            onBegin = () =>
            {
                // UpdatePos persists the doll position stored just above.
                clanCollection.UpdatePos(Current, null);

                var questColl = GetCollection<CardDefense.QuestCollection>();
                questColl.UpdateQuest(QuestManager.currentQuest, () =>
                {
                });
            },
            onEnd = () =>
            {
                PanelQuest.Instance.Show();
            }
        });
    }

    private void _EventClickSetCurrentPanel(UIItem item)
    {
        //判斷是否有開啟
        var villageTb = CardDefense.DataTable
            <CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(item.ItemId);
        if (villageTb == null)
            return;
        if (!cityCollection.GetCitySwitch(villageTb.id))
            return;
    }

    /// <summary>
    /// Function for initialize countries.
    /// </summary>
    private void InitCountries()
    {
        // Sets Current and starts the music. Current must be set before the loop below, which only
        // checks names against the enum.
        SetCurrentClan();

        string countryName;

        int clanId = 0;

        // The background is looked up only once and kept inactive until SetBackground assigns a
        // texture and activates it.
        if (_Background == null)
        {
            Transform foundBg = transform.Find("Background");
            if (foundBg != null)
            {
                _Background = foundBg;
                if (_Background.gameObject.activeInHierarchy)
                {
                    _Background.gameObject.SetActive(false);
                }
            }
        }

        // SetBackground reads _Background without a null check, so a "Background" child must
        // exist. The returned clan id filters which villages get table data below.
        clanId = SetBackground();

        // Only direct children are scanned. For a child named "Red2Country", IndexOf returns 4 and
        // the prefix is "Red2". A name that starts with "Country" (index 0) or lacks it gives null
        // and is skipped.
        foreach (Transform country in transform)
        {
            int findIndex = country.name.IndexOf("Country");
            if (findIndex > 0)
            {
                countryName = country.name.Substring(0, findIndex);
            }
            else
            {
                countryName = null;
            }
            // HashSet.Contains returns false for null, so the order of the two checks does not
            // matter here.
            if ((CountriesHash.Contains(countryName) == true) && (String.IsNullOrEmpty(countryName) == false))
            {
                PanelCountries.Countries countryId = (Countries)Enum.Parse(typeof(Countries), countryName);

                // A second child with the same country prefix is ignored, along with its cities.
                if (!CountriesDic.ContainsKey(countryId.ToString()))
                {
                    CountriesDic[countryId.ToString()] = country;
                    
                    Transform citys = country.Find("Cities");

                    if (citys != null)
                    {
                        foreach (Transform city in citys.transform)
                        {

                            // The list is created when the first city is found, so a country whose
                            // "Cities" child is empty gets no entry and GetCities returns null for
                            // it.
                            if (!CitiesDic.ContainsKey(countryId.ToString()))
                            {
                                CitiesDic[countryId.ToString()] = new List<UIItem>();
                            }
                            // Every city gets a UIItem, so _Init can attach click handlers to it.
                            UIItem item = city.gameObject.GetComponent<UIItem>();
                            if (item == null)
                            {
                                item = city.gameObject.AddComponent<UIItem>();
                            }
   
                            // Each city is expected to hold its icon sprite at child 0 and its
                            // name label at child 1.
                            UISprite icon = city.GetChild(0).GetComponent<UISprite>();
                            CardDefense.VillageTable.Item villageInfo = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetVillageByName(city.name);
                            UILabel nameLabel = city.GetChild(1).GetComponent<UILabel>();
                            // Only villages whose clanId equals the current clan get a name, a
                            // table id and a city code. Any other city gets a placeholder id equal
                            // to its 1-based position in the list; for example, the third city
                            // gets Count 2 + 1 = 3.
                            if (villageInfo != null && villageInfo.clanId == clanId)
                            {
                                nameLabel.text = villageInfo.name;
                                item.ItemId = villageInfo.id;
                                item.ItemValue = villageInfo.cityCode;
                                // A locked city is drawn with the gray clone. An unlocked city
                                // keeps the normal atlas and gets a recolored label.
                                if (!cityCollection.GetCitySwitch(villageInfo.id))
                                {
                                    icon.atlas = grayScaleAtlas;
                                }
                                else
                                {
                                    nameLabel.color = new Color(0, 0, 255);
                                }
                            }
                            else
                            {
                                item.ItemId = CitiesDic[countryId.ToString()].Count + 1;
                            }
                            CitiesDic[countryId.ToString()].Add(item);
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the country atlas from Resources if none is assigned. It then makes a one-time gray
    /// copy of it.
    /// </summary>
    void InitAtlas()
    {
        if (Atlas == null)
        {
            Atlas = Resources.Load<UIAtlas>("Game/Countries/Atlases/Country Atlas");
            if(Atlas == null)
            {
                Debug.LogError("Country Atlas is null");
            }
        }
        if (grayScaleAtlas == null)
        {
            // Instantiate makes a separate atlas object, so replacing its material leaves the
            // original atlas unchanged. Parenting it to the panel places the copy in the panel's
            // hierarchy.
            grayScaleAtlas = (UnityEngine.GameObject.Instantiate(Atlas) as UIAtlas);
            if (Atlas == null)
            {
                Debug.LogError("grayScaleAtlas is null");
            }
            else
            {
                grayScaleAtlas.transform.parent = transform;
                grayScaleAtlas.spriteMaterial = Resources.Load<Material>("Game/Countries/Materials/WinterGray");
            }
        }
    }
    /// <summary>
    /// Maps the player's clan to the country with the same name. Clan None, or any clan without a
    /// case, leaves Current unchanged. It also loads the music and loops it if the load succeeds.
    /// </summary>
    private void SetCurrentClan()
    {
        string cityBgm = "bgm_worldmap";

        switch (Player.Instance.CurrentClan)
        {
            case Player.Clan.body01:
                Current = Countries.body01;
                break;
            case Player.Clan.Red2:
                Current = Countries.Red2;
                break;
            case Player.Clan.White:
                Current = Countries.White;
                break;
            case Player.Clan.village01:
                Current = Countries.village01;
                break;
            case Player.Clan.ytower01:
                Current = Countries.ytower01;
                break;
            case Player.Clan.Blue2:
                Current = Countries.Blue2;
                break;
            case Player.Clan.mountain01:
                Current = Countries.mountain01;
                break;
            case Player.Clan.head01:
                Current = Countries.head01;
                break;

        }
        if (cityBgm != null)
        {
            acCityBGM = CardDefense.Utils.ResouceAudioLoad(cityBgm);

            if(acCityBGM != null)
                CardDefense.Audio.PlayLoop(acCityBGM);
        }
    }

    /// <summary>
    /// The numeric value of the player's clan is used as the ClanTable key. When the row exists and
    /// has a file name, the map texture and size come from it. The clan id is returned even without
    /// a row, so InitCountries can still match villages by clanId.
    /// </summary>
    private int SetBackground()
    {
        int clanId = 0;
        string _BackGroud = null;

        UITexture bg = _Background.gameObject.GetComponent<UITexture>();

        clanId = (int)Player.Instance.CurrentClan;

        CardDefense.ClanTable.Item clanInfo
            = CardDefense.DataTable<CardDefense.ClanTable, CardDefense.ClanTable.Item>.Instance.GetData(clanId);

        if (clanInfo != null)
        {
            _BackGroud = clanInfo.fileName;
            if (_BackGroud != null)
            {
                bg.mainTexture = CardDefense.FileLoader.Load<Texture>("Map/" + _BackGroud);
                bg.width = clanInfo.sizeW;
                bg.height = clanInfo.sizeH;
                _Background.gameObject.SetActive(true);
            }
        }
        return clanId;
    }

    /// <summary>
    /// Sorts the street buttons by descending local y, so the highest button comes first, and then
    /// gives each one increasing depths. With buttons at y 100, 50 and 0, their sprites get depths
    /// 5, 6 and 7 and their labels 6, 7 and 8. The doll then gets 6 + 3 = 9 and its icon 8.
    /// </summary>
    void SortStreetBtn()
    {
        streetBtnList.Sort((x, y) =>
        {
            Vector3 xpos = x.transform.localPosition;
            // Member access binds tighter than unary minus, so the comparison result is negated,
            // which gives descending order.
            return -xpos.y.CompareTo(y.transform.localPosition.y);
        });
        int index = 0;
        streetBtnList.ForEach((btnObj) =>
        {
            var spriteArr = btnObj.transform.GetComponentsInChildren<UISprite>();
            foreach (UISprite spriteComp in spriteArr)
            {
                spriteComp.depth = 5 + index;
            }
            var labelComp = btnObj.transform.FindChild("ui_map_task 0/ui_map_task_03/Label").GetComponent<UILabel>();
            labelComp.depth = 6 + index;

            var labelComp2 = btnObj.transform.FindChild("ui_map_task 1animation/ui_map_task_03/Label").GetComponent<UILabel>();
            labelComp2.depth = 6 + index;

            index++;
            
        });

        if (doll == null)
        {
            doll = transform.Find("doll").GetComponent<UISprite>();
            doll.MakePixelPerfect();
        }
        // index now equals the number of buttons, so the doll is drawn above every button's
        // sprites and labels.
        doll.depth = 6 + index;

        UITexture iconUITexture = doll.transform.FindChild("Texture").GetComponent<UITexture>();
        iconUITexture.depth = doll.depth - 1;
    }

    /// <summary>
    /// Sets the remain to World and broadcasts a transition that releases all resources. onBegin
    /// persists the doll position. onEnd closes this panel, shows the remembered panel if there is
    /// one, and shows the player.
    /// </summary>
    public void Back()
    {
        Player.Instance.CurrentRemain = Player.Remain.World;
        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            releaseAllResource = true,
            onBegin = () =>
            {
                clanCollection.UpdatePos(Current, null);
            },
            onEnd = () =>
            {
                PanelCountries.Quit();
                if (Player.Instance.CurrentRemainPanel != null)
                {
                    Player.Instance.CurrentRemainPanel.Show();
                }
                Player.Instance.Show();
            }
        });
    }
    /// <summary>
    /// Unlike Back, this does not call UpdatePos before closing the panel.
    /// </summary>
    public void BackToMenuPage()
    {
        Player.Instance.CurrentRemain = Player.Remain.Main;
        GameEvents.Transition(() =>
        {
            PanelCountries.Quit();
        });
    }

    /// <summary>
    /// Function for hide all of the countries.
    /// </summary>
    public void HideAllCountries()
    {
        // The keys are walked from the enum names, not from the dictionary, so any dictionary
        // entry whose key is not an enum name would stay visible.
        if (IsExistCountriesDic)
        {
            // ToArray copies the set before iterating it.
            foreach (string _countryId in CountriesHash.ToArray())
            {
                if (CountriesDic.ContainsKey(_countryId))
                {
                    CountriesDic[_countryId].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Function for getting Countries Transform
    /// </summary>
    /// <returns>Countries transform</returns>
    /// <param name="countries">Specific Countries Transform</param>
    public Transform GetCountries(Countries countries)
    {
        // Returns null when the country was never found as a child during InitCountries.
        if (IsExistCountriesDic)
        {
            if (CountriesDic.ContainsKey(countries.ToString()))
            {
                return CountriesDic[countries.ToString()];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for a country that has no cities, because no list was created for it.
    /// </summary>
    public List<UIItem> GetCities(Countries countries)
    {
        if (IsExistCitiesDic)
        {
            if (CitiesDic.ContainsKey(countries.ToString()))
            {
                return CitiesDic[countries.ToString()];
            }
        }
        return null;
    }

    /// <summary>
    /// Turns on the city switch only when the village id exists in the table. It then looks for a
    /// direct child of the panel named by the decimal id and resets that child's icon tint to
    /// white.
    /// </summary>
    public void SetCityShow(int id)
    {
        var villageTb = CardDefense.DataTable
            <CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(id);
        //判斷是否有開啟
        if (villageTb != null)
        {
            cityCollection.SetCitySwitch(id);
        }

        Transform city = transform.Find(id.ToString());
        if (city != null)
        {
            UISprite icon = city.GetChild(0).GetComponent<UISprite>();
            icon.color = new Color(1f, 1f, 1f);
        }

    }

    /// <summary>
    /// Places the next_go marker above the city matching playerData.CurrentMain, at the city's y
    /// plus the height of its "Background" sprite. The marker is hidden if that city is not under
    /// the current country. If the village row is missing, the method returns and leaves the marker
    /// as it was.
    /// </summary>
    public void SetMainNextShow()
    {
        if (next_go == null)
        {
            next_go = transform.Find("next_go").gameObject;
        }

        var townInfo
            = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(playerData.CurrentMain);

        if (townInfo == null)
        {
            return;
        }
        // With Current Red2, the path is "Red2Country/Cities/" followed by the village's cityCode.
        string citytownName = Current.ToString() + "Country/Cities/" + townInfo.cityCode;

        Transform TownTransform = transform.Find(citytownName);
        if (TownTransform != null)
        {
            UISprite townSprite = TownTransform.FindChild("Background").GetComponent<UISprite>();

            next_go.SetActive(true);
            next_go.transform.localPosition = new Vector3(
                TownTransform.localPosition.x,
                TownTransform.localPosition.y + townSprite.height,
                1000f);

        }
        else
        {
            next_go.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the leader icon into the doll's texture, then positions the doll from the clan
    /// collection's stored position for Current. The doll moves only when the stored name contains
    /// "City": it is placed half the city sprite's height plus 15 above the city. A dot name leaves
    /// the doll where the last tween put it.
    /// </summary>
    public void SetDollShow()
    {
        if (doll == null)
        {
            doll = transform.Find("doll").GetComponent<UISprite>();
            doll.MakePixelPerfect();
        }
        UITexture iconUITexture = doll.transform.FindChild("Texture").GetComponent<UITexture>();
        iconUITexture.MakePixelPerfect();

        var leaderArr
            = formationCollection.LeaderItem;

        if (leaderArr != null)
        {
            iconUITexture.mainTexture 
                = CardDefense.FileLoader.Load<Texture2D>("Textures/Icons/" + leaderArr.smallFile);
        }

        string pos = clanCollection.GetDollPos(Current);

        if (pos != null)
        {
            if (clanCollection.GetDollPos(Current).IndexOf("City") != -1)
            {
                string currentName = Current.ToString() + "Country/Cities/" + clanCollection.GetDollPos(Current);
                Transform current = transform.Find(currentName);

                // Find returns null when the stored city is not under the current country, and the
                // next call then throws.
                UISprite townSprite = current.FindChild("Background").GetComponent<UISprite>();

                doll.transform.localPosition = new Vector3
                    (current.localPosition.x,
                    current.localPosition.y + townSprite.height / 2 + 15f,
                    1000f);
            }
        }
        else
        {
            Debug.Log("Country No Pos.");
        }
    }

    /// <summary>
    /// On the first call, caches the camera and sizes the background's inner "GameObject" texture
    /// to match the background, centered at the origin. Each call then moves the camera onto the
    /// doll's x and y. Press and ConstrainToBounds then clamp it inside the map.
    /// </summary>
    public void SetCameraLocation()
    {
        if (countryCamera == null)
        {
            countryCamera = transform.Find("CountryCamera").gameObject;

            UITexture realBg = Background.transform.FindChild("GameObject").GetComponent<UITexture>();

            UITexture originBg = Background.GetComponent<UITexture>();
            realBg.width = originBg.width;
            realBg.height = originBg.height;
            realBg.transform.localPosition = new Vector3(0.0f, 0.0f);
        }
        if (doll == null)
        {
            doll = transform.Find("doll").GetComponent<UISprite>();
        }
        countryCamera.transform.localPosition = new Vector3
            (doll.transform.localPosition.x,
            doll.transform.localPosition.y,
            1000f);

        UIDraggableCamera dragHandle = countryCamera.GetComponent<UIDraggableCamera>();
        dragHandle.Press(true);
        dragHandle.ConstrainToBounds(true);
    }

    /// <summary>
    /// countryCamera is set only by SetCameraLocation, so this throws if that has not run.
    /// </summary>
    public Transform GetCameraTransform()
    {
        return countryCamera.transform;
    }

    /// <summary>
    /// Draws a road between two village positions. With village1 at (0,0) and village2 at
    /// (300,400), the distance is 500 and the angle is atan2(400,300), about 53.13 degrees. The
    /// base road is right-pivoted at village2, so it extends back toward village1. The road's show
    /// type and current dot then decide whether to add dots, a street button, gray markers or a
    /// finished overlay line.
    /// </summary>
    public void SetRoad(CardDefense.RoadTable.Item road, Vector3 village1, Vector3 village2, CardDefense.VillageTable.Item city)
    {
        float x = village2.x - village1.x;
        float y = village2.y- village1.y;
        double distance = Math.Sqrt((x*x + y*y));
        double theta = Math.Atan2(y, x);
        double angle = 180.0 / Math.PI * theta;

        // The base road always uses the road's own color and is named by roadCode, which OverRoad
        // later finds by that name.
        CreateRoad(road.roadCode, village2.x, village2.y, distance, angle, road.color);

        //ShowType 0:不顯示, 1:顯示整條(沒有DOC = 0 ), 2:顯示到DOC = number + 1 的最終點
        int showType = roadColl.GetRoadShowType(road.id);
        //Doc
        int currentDoc = roadColl.GetRoadCurrentDoc(road.id);

        // 0 adds nothing beyond the base road. 1 means the road is in progress, and 2 means it is
        // finished and only needs the overlay line.
        switch (showType)
        {
            case 0:
                break;
            case 1:
                // road.number is the dot count. A road with no dots is completed at once in the
                // else branch below.
                if (road.number != 0)
                {
                    // currentDoc equal to the dot count means every dot has been passed. The road
                    // is marked finished, the destination is unlocked and the doll is stored at
                    // that city.
                    if (road.number == currentDoc)
                    {
                        //Next 
                        roadColl.SetRoadShowType(road.id, 2);
                        cityCollection.SetCitySwitch(city.id);

                        clanCollection.SetDollPos(Current, city.cityCode);

                        // Color 0 becomes overlay color -1, which CreateRoadObj maps to the "up_y"
                        // sprite. Any other color becomes 2, the "up_g" sprite.
                        if (road.color == 0)
                        {
                            CreateRoad(
                                name: road.roadCode + "Line",
                                x: village2.x,
                                y: village2.y,
                                distance: distance,
                                angle: angle,
                                color: -1);
                        }
                        else
                        {
                            CreateRoad(
                                name: road.roadCode + "Line",
                                x: village2.x,
                                y: village2.y,
                                distance: distance,
                                angle: angle,
                                color: 2);
                        }
                    }
                    else
                    {
                        //顯示整條路
                        //排列街道上的點           
                        for (int i = 0; i < road.number; i++)
                        {
                            // r = (i+1)/(number+1), and the dot is village1*r + village2*(1-r).
                            // With 3 dots, r is 0.25, 0.5 and 0.75. So between village1 at x 0 and
                            // village2 at x 400, Dot1 is at 300, Dot2 at 200 and Dot3 at 100: the
                            // dots run from village2 toward village1.
                            float r = Convert.ToSingle(Convert.ToSingle(i + 1) / Convert.ToSingle(road.number + 1));
                            // Dots are named 1-based, "Dot1" for i = 0. Later lookups by name
                            // depend on this scheme.
                            GameObject circle = new GameObject(road.roadCode + "Dot" + (i + 1));
                            circle.transform.parent = transform;
                            Vector3 dotPos = new Vector3(
                                village1.x * r + village2.x * (1 - r),
                                (village1.y + 15f) * r + (village2.y + 15f) * (1 - r),
                                1000f);
                            UISprite sprite = circle.AddComponent<UISprite>();
                            sprite.atlas = Resources.Load<UIAtlas>("Game/Countries/Atlases/Country Atlas");
                            sprite.spriteName = "ui_map_dot";
                            sprite.width = 16;
                            sprite.height = 16;
                            sprite.depth = 6;

                            circle.transform.localPosition = new Vector3(dotPos.x, dotPos.y, 1000f);
                            circle.transform.localScale = new Vector3(1f, 1f, 1f);
                            circle.transform.localRotation = Quaternion.identity;
                            //如果是目前該走的路
                            if (i == currentDoc)
                            {
                                //目前該走的點
                                CreateStreetButton(circle, dotPos, road, i);

                                //建立前一點與目前點的道路
                                if (i != 0)
                                {
                                    Transform preObj
                                        = transform.Find(road.roadCode + "Dot" + (i));
                                    if (preObj != null)
                                    {
                                        float x_c = village2.x - preObj.localPosition.x;
                                        float y_c = village2.y - preObj.localPosition.y;

                                        double distance_c = Math.Sqrt((x_c * x_c + y_c * y_c));

                                        if (road.color == 0)
                                        {
                                            CreateRoad(
                                                name: road.roadCode + "Line",
                                                x: preObj.localPosition.x,
                                                y: preObj.localPosition.y,
                                                distance: distance_c,
                                                angle: angle,
                                                color: -1,
                                                IsReverse: true);
                                        }
                                        else
                                        {
                                            CreateRoad(
                                            name: road.roadCode + "Line",
                                            x: preObj.localPosition.x,
                                            y: preObj.localPosition.y,
                                            distance: distance_c,
                                            angle: angle,
                                            color: 2,
                                            IsReverse: true);
                                        }
                                    }
                                }
                            }

                            //如果是目前該走的路得後一條
                            if (i > currentDoc)
                            {
                                // A gray marker is placed 50 units above each dot beyond the
                                // current one. GoPleasure looks for the marker named "Dot"+(pt+2)
                                // to decide whether another dot remains after the button at pt.
                                string spriteName = "StreetSprite_" + road.roadCode + "Dot" + (i + 1);
                                var spriteBtn = new GameObject(spriteName);
                                UISprite sp = spriteBtn.AddComponent<UISprite>();

                                sp.transform.parent = transform;
                                sp.transform.localPosition = new Vector3(dotPos.x, dotPos.y + 50f, 1000f);
                                sp.transform.localScale = new Vector3(1f, 1f, 1f);
                                sp.atlas = Resources.Load<UIAtlas>("Atlases/DecorationAtlas");
                                sp.spriteName = "ui_boss_mark";

                                sp.width = 30;
                                sp.height = 30;
                                sp.depth = 5;
                                sp.color = new Color(0.3f, 0.3f, 0.3f);
                            }

                        }


                    }
                }
                else
                {
                    // A road with no dots skips progress: it is marked finished, the city is
                    // unlocked and the full overlay is drawn.
                    roadColl.SetRoadShowType(road.id, 2);
                    cityCollection.SetCitySwitch(city.id);
                    if (road.color == 0)
                    {
                        CreateRoad(
                            name: road.roadCode + "Line",
                            x: village2.x,
                            y: village2.y,
                            distance: distance,
                            angle: angle,
                            color: -1);
                    }
                    else
                    {
                        CreateRoad(
                        name: road.roadCode + "Line",
                        x: village2.x,
                        y: village2.y,
                        distance: distance,
                        angle: angle,
                        color: 2);
                    }
                }
                break;
            case 2:
                if (road.color == 0)
                {
                    CreateRoad(
                        name: road.roadCode + "Line",
                        x: village2.x,
                        y: village2.y,
                        distance: distance,
                        angle: angle,
                        color: -1);
                }
                else
                {
                    CreateRoad(
                    name: road.roadCode + "Line",
                    x: village2.x,
                    y: village2.y,
                    distance: distance,
                    angle: angle,
                    color: 2);
                }
                break;
        }
    }

    /// <summary>
    /// Holds the instantiated street buttons. SortStreetBtn orders their depths, and GoPleasure
    /// removes a button from it before destroying that button.
    /// </summary>
    List<GameObject> streetBtnList = new List<GameObject>();

    /// <summary>
    /// Instantiates the street-button prefab at the dot and sets it up from the road's per-point
    /// type and content. pt indexes four-element arrays, so it must be 0 to 3. A type-1 point whose
    /// quest is missing returns before a UIItem is added or the button is listed, so that button
    /// has no click action.
    /// </summary>
    private void CreateStreetButton(GameObject dot, Vector3 dotPos, CardDefense.RoadTable.Item road, int pt)
    {
        ClickStreetData clickStreetData = new ClickStreetData();

        UnityEngine.Object obj = Resources.Load("Game/Countries/animations/ui_map_task_1");
        GameObject go = (GameObject)Instantiate(obj);
        go.name = "StreetButton_" + dot.name;
        go.transform.parent = transform;

        go.transform.localPosition = new Vector3(dotPos.x, dotPos.y, 1000f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);

        var spriteArr = go.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite spriteComp in spriteArr)
        {
            spriteComp.depth = 5;
        }

        UISprite btn = go.transform.FindChild("ui_map_task 0/ui_map_task_01").GetComponent<UISprite>();
        UILabel label = go.transform.FindChild("ui_map_task 0/ui_map_task_03/Label").GetComponent<UILabel>();
        label.depth = 6;

        UISprite btn_fin = go.transform.FindChild("ui_map_task 1animation/ui_map_task_01").GetComponent<UISprite>();
        UISprite background = go.transform.FindChild("ui_map_task 0/ui_map_task_03").GetComponent<UISprite>();
        UISprite background_fin = go.transform.FindChild("ui_map_task 1animation/ui_map_task_03").GetComponent<UISprite>();
        UILabel label_fin = go.transform.FindChild("ui_map_task 1animation/ui_map_task_03/Label").GetComponent<UILabel>();
        label_fin.depth = 6;
        GameObject hero_fin = go.transform.FindChild("ui_map_task 1animation").gameObject;
        hero_fin.SetActive(false);
        // The point fields are read by pt, so pt 0 uses point1Type and point1Content.
        int[] points = { road.point1Type, road.point2Type, road.point3Type, road.point4Type };
        int[] contexts = { road.point1Content, road.point2Content, road.point3Content, road.point4Content };

        clickStreetData.type = points[pt];
        clickStreetData.context = contexts[pt];

        UIButton box = btn.gameObject.GetComponent<UIButton>();
        CardDefense.QuestTable.Item quest = null;

        if (points[pt] == 0)
        {
            //nothing to do
        }
        else
        {
            switch (points[pt])
            {
                case 1:
                    quest = CardDefense.DataTable<CardDefense.QuestTable, CardDefense.QuestTable.Item>.Instance.GetData(clickStreetData.context);
                    if (quest == null)
                    {
                        //缺少 quest 表
                        return;
                    }
                    // The AP cost appears on both the normal label and the finished-animation
                    // label.
                    label.text = "AP " + quest.apCost;
                    label_fin.text = "AP " + quest.apCost;
                    break;
                case 2:
                    // A treasure point swaps the sprite to the box mark and hides the backgrounds
                    // and labels.
                    btn.spriteName = "ui_box_mark";
                    btn_fin.spriteName = "ui_box_mark";
                    box.normalSprite = "ui_box_mark";
                    //背景不顯示
                    background.enabled = false;
                    background_fin.enabled = false;
                    //label 不顯示
                    label.enabled = false;
                    label_fin.enabled = false;
                    break;
            }
        }

        // The road id stored here lets ClickStreetItem look up the road again.
        UIItem uiitem = box.gameObject.AddComponent<UIItem>();
        uiitem.ItemId = road.id;
        //doll target
        if (doll == null)
        {
            doll = transform.Find("doll").GetComponent<UISprite>();
        }

        clickStreetData.pos.x = dotPos.x;
        // The target is the dot raised by half the doll's height, so the doll stands on the dot.
        clickStreetData.pos.y = dotPos.y + doll.height / 2;
        clickStreetData.pos.z = 1000f;

        clickStreetData.pt = pt;
        clickStreetData.currentButton = go.name;
        string fromPosition = null;
        // pt is zero-based while dot names are one-based, so "Dot"+pt names the previous dot. For
        // pt 2 that is Dot2, the dot before this button's Dot3. For the first dot, the doll starts
        // from the origin village's city code.
        if (pt != 0)
        {
            //不是起點
            fromPosition = road.roadCode + "Dot" + clickStreetData.pt;
        }
        else
        {
            CardDefense.VillageTable.Item village 
                = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(road.from);
            if (village != null)
            {
                fromPosition = village.cityCode;
            }
        }

        clickStreetData.fromPos = fromPosition;
        uiitem.ItemValue = clickStreetData;
        // Clearing first leaves exactly one click handler on the item.
        uiitem.ClearActions();
        uiitem.AddAction(UIItem.Trigger.OnClick, (func) =>
        {
            ClickStreetItem(uiitem);
        }
            );

        streetBtnList.Add(go);
    }


    /// <summary>
    /// Maps color 0 to the main route, 1 to the branch route, 2 to the green overlay and any other
    /// value to the yellow overlay. The width is the distance rounded to an integer. Depth 2 keeps
    /// roads under the dots (6) and the buttons (5 and up). The pivot is Right normally and Left
    /// when reversed.
    /// </summary>
    private GameObject CreateRoadObj(string name, double distance, int color = -1, bool IsReverse = false)
    {
        GameObject line = new GameObject(name);
        line.transform.parent = transform;

        UISprite _UISprite = line.AddComponent<UISprite>();
        _UISprite.atlas = Resources.Load<UIAtlas>("Game/Countries/Atlases/Country Atlas"); ;
        if (color == 0)
        {
            _UISprite.spriteName = "ui_map_route_main";
        }
        else if (color == 1)
        {
            _UISprite.spriteName = "ui_map_route_branch";
        }
        else if (color == 2)
        {
            _UISprite.spriteName = "ui_map_route_up_g";
        }
        else
        {
            _UISprite.spriteName = "ui_map_route_up_y";
        }

        _UISprite.width = Convert.ToInt32(distance);
        _UISprite.height = 25;
        _UISprite.depth = 2;
        if (IsReverse == false)
        {
            _UISprite.pivot = UIWidget.Pivot.Right;
        }
        else
        {
            _UISprite.pivot = UIWidget.Pivot.Left;
        }

        return line;
    }

    /// <summary>
    /// A normal road is raised 15 units to line up with the dots, which carry the same offset. A
    /// reversed road is placed exactly at the point given, which callers take from an
    /// already-offset dot.
    /// </summary>
    private UISprite CreateRoad(string name, float x, float y, double distance, double angle, int color = -1, bool IsReverse = false)
    {
        GameObject line = CreateRoadObj(name, distance, color, IsReverse);
        line.transform.localScale = new Vector3(1f, 1f, 1f);
        // The rotation is about the z axis by the angle in degrees, turning the sprite's local x
        // toward the direction between the two points.
        line.transform.localRotation = Quaternion.AngleAxis(Convert.ToSingle(angle), Vector3.forward);
        if (IsReverse == false)
        {
            line.transform.localPosition = new Vector3(x, y + 15f, 1000f);
        }
        else
        {
            line.transform.localPosition = new Vector3(x, y, 1000f);
        }
        return line.GetComponent<UISprite>();
    }

    /// <summary>
    /// Validates the road, and for a quest point checks action points. It then resets the doll to
    /// its start, builds a zero-width line from the doll toward the target and disables all
    /// colliders. Next it switches the button to its finished look and plays the button animation.
    /// When the animation finishes, the line, doll and camera tweens run. When the doll arrives,
    /// the colliders come back and a battle or treasure starts.
    /// </summary>
    public void ClickStreetItem(UIItem item)
    {
        ClickStreetData data = (ClickStreetData)item.ItemValue;
        CardDefense.RoadTable.Item roadItem = CardDefense.DataTable<CardDefense.RoadTable, CardDefense.RoadTable.Item>.Instance.GetData(item.ItemId);
        if (roadItem == null)
        {
            return;
        }
        CardDefense.QuestTable.Item questItem = null;

        // The colliders are captured once here, so the same set is re-enabled when the move ends.
        BoxCollider[] boxList = GetComponentsInChildren<BoxCollider>();


        if (data.type == 0)
        {
            //nothing to do
        }
        else
        {
            switch (data.type)
            {
                case 1:
                    //戰鬥
                    questItem = CardDefense.DataTable<CardDefense.QuestTable, CardDefense.QuestTable.Item>.Instance.GetData(data.context);
                    if (questItem == null)
                    {
                        //缺少 quest 表
                        return;
                    }
                    // With 5 AP and a cost of 8, ap is -3 and the dialog opens. An exact match
                    // leaves 0, which is allowed.
                    int ap = playerData.ActionPoint - questItem.apCost;
                    if (ap < 0)
                    {
                        VipExchangeDailog.ApNotEnough(() =>
                        {
                            PlayerBaseStatus.Instance.RecoverAll();
                        });
                        return;
                    }
                    break;
                case 2:
                    //寶箱
                    break;
            }
        }
        //doll target
        if (doll == null)
        {
            doll = transform.Find("doll").GetComponent<UISprite>();
        }
        // For a city start, SetDollShow moves the doll to the city. For a dot start, the doll
        // stays where the last move left it.
        clanCollection.SetDollPos(Current, data.fromPos);
        SetDollShow();
        SetCameraLocation();

        float addY = 0;
        // 15 matches the vertical offset that roads and dots carry relative to cities.
        if (data.fromPos.IndexOf("City") != -1)
        {
            addY = 15f;
        }

        float x = doll.transform.localPosition.x - data.pos.x;
        float y = doll.transform.localPosition.y + addY - data.pos.y;

        Transform cur = transform.Find(Current + "Country/Cities/" + data.fromPos);
        if (data.fromPos.IndexOf("City") != -1 && cur != null)
        {
            // From a city, y is measured from the city's position instead of the doll's, because
            // SetDollShow raised the doll above the city.
            y = cur.transform.localPosition.y + addY - (data.pos.y - doll.height / 2);
        }

        double distance = Math.Sqrt((x * x + y * y));
        double theta = Math.Atan2(y, x);
        double angle = 180.0 / Math.PI * theta;
        GameObject line = null;
        if (roadItem.color == 0)
        {
            // The line starts at width 0 and is widened by the tween after the button animation.
            line = CreateRoadObj("AnimLine", 0.0f, -1, false);
        }
        else
        {
            line = CreateRoadObj("AnimLine", 0.0f, 2, false);
        }

        if (data.fromPos.IndexOf("City") != -1 && cur != null)
        {
            line.transform.localPosition = new Vector3(doll.transform.localPosition.x, cur.transform.localPosition.y + addY, 1000f);
        }
        else
        {
            line.transform.localPosition = new Vector3(doll.transform.localPosition.x, doll.transform.localPosition.y - doll.height / 2 + addY, 1000f);
        }
        line.transform.localScale = new Vector3(1f, 1f, 1f);
        line.transform.localRotation = Quaternion.AngleAxis(Convert.ToSingle(angle), Vector3.forward);

        // Disabling every collider blocks further clicks while the doll moves.
        foreach (BoxCollider box in boxList)
        {
            box.enabled = false;
        }
        Transform current = transform.Find(data.currentButton);
        Transform preObj = current.FindChild("ui_map_task 0");
        Transform nextObj = current.FindChild("ui_map_task 1animation");

        preObj.gameObject.SetActive(false);
        nextObj.gameObject.SetActive(true);
        // The prefab must contain an "AnimPlay" child with a UIPlayAnimation.
        UIPlayAnimation anim = current.FindChild("AnimPlay").GetComponent<UIPlayAnimation>();

        anim.gameObject.SetActive(true);
        anim.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
        EventDelegate.Add(anim.onFinished, () =>
        {
            //Anim Button Finish
            Debug.Log("Finished AnimPlay...");
            PlayTween.WidthAnim(line, 1f, 0, Convert.ToInt32(distance));

            // The doll stops 5 units below the computed target.
            var moveTo = new Vector3(data.pos.x, data.pos.y - 5f, 1000f);
            PlayTween.MoveingEffect(doll.gameObject, 1f, moveTo,
            () =>
            {
                foreach (BoxCollider box in boxList)
                {
                    box.enabled = true;
                }
                if (data.type == 0)
                {
                    //nothing to do
                }
                else
                {
                    switch (data.type)
                    {
                        case 1:
                            //戰鬥
                            GoBattle(roadItem, questItem.apCost, data.pt);
                            break;
                        case 2:
                            //寶箱
                            GoPleasure(roadItem, data.context, data);
                            break;
                    }
                }
            });
            PlayTween.MoveingEffect(countryCamera.gameObject, 1f, data.pos);
        });

        anim.Play(true, false);
    }
    /// <summary>
    /// Sets the remain to Country so the game returns to this view after the battle. It hides the
    /// remembered panel and the player, then passes the road, the dot index and the button's own
    /// dot name ("Dot"+(pt+1)) to the quest manager before closing this panel.
    /// </summary>
    private void GoBattle(CardDefense.RoadTable.Item roadItem, int apCost, int pt)
    {
        Player.Instance.CurrentRemain = Player.Remain.Country;
		Player.Instance.CurrentRemainPanel.Hide ();
		Player.Instance.Hide ();
        string dotName = roadItem.roadCode + "Dot" + (pt + 1);
        QuestManager.Instance.TriggerQuest(roadItem, pt, dotName);
        PanelCountries.Quit();
    }
    /// <summary>
    /// Broadcasts a transition whose onBegin requests the treasure for the road. The reply is split
    /// into item and card protos for the reward and a road proto; if several road protos arrive,
    /// the last one wins. Progress advances only when both a road proto and at least one item or
    /// card are present.
    /// </summary>
    private void GoPleasure(CardDefense.RoadTable.Item roadItem, int itemID, ClickStreetData data)
    {
        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            showType = BetterWaitPanel.ShowType.AlphaBackground,
            onBegin = () =>
            {
                roadColl.GoTreasure(roadItem.id, (itemList) =>
                {
                    List<CardDefense.DataProto> _itemProto = new List<CardDefense.DataProto>();

                    CardDefense.RoadProto _roadData = null;
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        Debug.Log("ProtoType : " + itemList[i].GetType());
                        if (itemList[i].GetType() == typeof(CardDefense.OwnItemProto))
                        {
                            _itemProto.Add(itemList[i]);
                        }
                        else if (itemList[i].GetType() == typeof(CardDefense.OwnCardProto))
                        {
                            _itemProto.Add(itemList[i]);
                        }
                        else if (itemList[i].GetType() == typeof(CardDefense.RoadProto))
                        {
                            _roadData = (CardDefense.RoadProto)itemList[i];
                        }
                    }

                    if ((_roadData != null) && (_itemProto != null) && (_itemProto.Count > 0))
                    {
                        string dotName = roadItem.roadCode + "Dot" + (data.pt + 1);
                        // Advancing the current dot by one makes the next SetRoad place the button
                        // one dot further along.
                        int currentDoc = roadColl.GetRoadCurrentDoc(roadItem.id);
                        roadColl.SetRoadCurrentDoc(roadItem.id, currentDoc + 1);
                        CardDefense.VillageTable.Item villItem = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(roadItem.from);
                        // The doll is stored at the button's own dot, under the country derived
                        // from the origin village's clan.
                        clanCollection.SetDollPos(QuestManager.GetCountry(villItem.clanId), dotName);

                        List<int> rewardItems = new List<int>();
                        rewardItems.Add(itemID);

                        PanelVReward PanelVReward = PanelVReward.Instance;
                        Player.Instance.Hide();

                        // When the reward panel closes, the used button is removed. If a gray
                        // marker exists for the next dot, it is replaced by a new button there;
                        // otherwise the road is finished through OverRoad.
                        PanelVReward.PreLoad(itemList, this, () =>
                        {
                            var go = transform.Find(data.currentButton);
                            streetBtnList.Remove(go.gameObject);
                            DestroyImmediate(go.gameObject);

                            string spriteName = "StreetSprite_" + roadItem.roadCode + "Dot" + (data.pt + 2);
                            var sp = transform.Find(spriteName);
                            if (sp != null)
                            {
                                Destroy(sp.gameObject);
                                CreateNextBtn(roadItem, data.pt + 1);
                            }
                            else
                            {
                                OverRoad(roadItem);
                            }
                            Player.Instance.Show();
                        }, 0);
                    }
                    else
                    {
                        Debug.LogError(" roadData = null || itemProto = null || itemProto.Count = 0 ");
                    }
                });
            }
        });
    }

    /// <summary>
    /// pt is the new zero-based index, so the button goes on "Dot"+(pt+1). The button list is then
    /// re-sorted, and a pending action is allowed to run.
    /// </summary>
    private void CreateNextBtn(CardDefense.RoadTable.Item road, int pt)
    {
        Transform preObj = transform.Find(road.roadCode + "Dot" + (pt + 1));
        Vector3 obPos = preObj.localPosition;
        CreateStreetButton(preObj.gameObject, obPos, road, pt);

        SortStreetBtn();

        isDoingAction = true;

    }

    /// <summary>
    /// Completes a road. It removes its dots, finds the destination city "City" plus roadCode from
    /// its first underscore (for example "R_5" gives "City_5"), and restores that city's normal
    /// atlas and label color. It then marks the road finished, unlocks the city, moves the doll
    /// there and redraws or stretches the overlay line. roadCode must contain an underscore, or
    /// Substring(-1) throws.
    /// </summary>
    void OverRoad(CardDefense.RoadTable.Item road)
    {
        //清掉所以點
        for (int i = 0; i < road.number; i++)
        {
            Transform c = transform.Find(road.roadCode + "Dot" + (i + 1));
            if (c != null)
            {
                DestroyImmediate(c.gameObject);
            }
        }

        //目的地 --- 城市
        int findIndex = road.roadCode.IndexOf("_");
        string subString = road.roadCode.Substring(findIndex);
        string to = "City" + subString;
        Transform toObj = transform.Find(Current + "Country/Cities/" + to);
        Vector3 villPos = toObj.localPosition;

        UISprite toSp = toObj.GetChild(0).GetComponent<UISprite>();
        toSp.atlas = Atlas;
        UILabel toLab = toObj.GetChild(1).GetComponent<UILabel>();
        toLab.color = new Color(255, 255, 0);

        //起始
        CardDefense.VillageTable.Item fromVill 
            = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetData(road.from);
        Transform fromObj = transform.Find(Current + "Country/Cities/" + fromVill.cityCode);
        Vector3 fomPos = fromObj.localPosition;

        // Distance between the origin and destination cities, used to stretch an existing overlay
        // line to the full length.
        float x = fomPos.x - villPos.x;
        float y = fomPos.y - villPos.y;

        double distance = Math.Sqrt((x * x + y * y));

        //覆蓋道路
        Transform roadObj = transform.Find(road.roadCode);
        // The base road created by SetRoad under the name roadCode is tinted white.
        UISprite sp = roadObj.GetComponent<UISprite>();
        sp.color = new Color(1, 1, 1);

        CardDefense.VillageTable.Item villItem 
            = CardDefense.DataTable<CardDefense.VillageTable, CardDefense.VillageTable.Item>.Instance.GetVillageByName(to);

        roadColl.SetRoadShowType(road.id, 2);
        cityCollection.SetCitySwitch(villItem.id);

        clanCollection.SetDollPos(Current, villItem.cityCode);
        SetDollShow();

        // ClickStreetItem's "AnimLine" must still exist here.
        Transform line = transform.Find("AnimLine");
        DestroyImmediate(line.gameObject);

        Transform line2 = transform.Find(road.roadCode + "Line");
        // If no overlay exists yet, SetRoad draws one, now reading show type 2. Otherwise the
        // existing overlay is stretched to the full distance.
        if (line2 == null)
        {
            SetRoad(road, villPos, fomPos, villItem);
        }
        else
        {
            UISprite resoldSp = line2.GetComponent<UISprite>();
            resoldSp.width = Convert.ToInt32(distance);
        }


        // The camera follows the doll to the destination city.
        SetCameraLocation();
        isDoingAction = true;
    }

    /// <summary>
    /// Despite the name, the argument sets the button's active state directly, so the default of
    /// false hides it.
    /// </summary>
    public void HideBack(bool IsShow = false)
    {
        if (backBtn == null)
        {
            backBtn = transform.Find("FeaturesLayout/BackButton").gameObject;
        }

        if (backBtn != null)
        {
            backBtn.SetActive(IsShow);
        }
    }

    /// <summary>
    /// Activates the panel and then the current country, if its lookup holds it.
    /// </summary>
    public override void Show()
    {
        if (gameObject.activeInHierarchy == false)
        {
            gameObject.SetActive(true);
        }

        if (IsExistCountriesDic)
        {
            Show(Current);
        }
    }

    /// <summary>
    /// Activates the panel, the background and the given country. Other countries are left as they
    /// are.
    /// </summary>
    public void Show(Countries countries)
    {
        if (IsExistCountriesDic)
        {
            string _countryId = countries.ToString();
            if (CountriesDic.ContainsKey(_countryId))
            {
                if (gameObject.activeInHierarchy == false)
                {
                    gameObject.SetActive(true);
                }

                if (_Background != null)
                {
                    _Background.gameObject.SetActive(true);
                }
                CountriesDic[_countryId].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Deactivates the panel, then the background and the current country.
    /// </summary>
    public override void Hide()
    {
        if (gameObject.activeInHierarchy == true)
        {
            gameObject.SetActive(false);
        }

        if (IsExistCountriesDic)
        {
            Hide(Current);
        }
    }

    /// <summary>
    /// Acts only when the country is in the lookup. It deactivates the panel itself as well as the
    /// background and that country.
    /// </summary>
    public void Hide(Countries countries)
    {
        if (IsExistCountriesDic)
        {
            string _countryId = countries.ToString();
            if (CountriesDic.ContainsKey(_countryId))
            {
                gameObject.SetActive(false);

                if (_Background != null)
                {
                    _Background.gameObject.SetActive(false);
                }
                CountriesDic[_countryId].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Prints the number of cities for each country in the lookup.
    /// </summary>
    public void ShowLog()
    {
        if (IsExistCitiesDic && IsExistCountriesDic)
        {
            foreach (KeyValuePair<string, Transform> data in CountriesDic)
            {
                List<UIItem> cities = CitiesDic[data.Key];
                if (cities != null)
                {
                    print(string.Format("country ({0}) has {1} cities", data.Value.name, cities.Count));
                }
            }
        }
    }

    /// <summary>
    /// Applies the action to every city of every country. _Init uses this to attach the click
    /// handlers.
    /// </summary>
    public void ForeachCities(Action<UIItem> action)
    {
        if (CitiesDic != null)
        {
            foreach (KeyValuePair<string, List<UIItem>> x in CitiesDic)
            {
                List<UIItem> items = x.Value;
                if (items != null)
                {
                    items.ForEach(action);
                }
            }
        }
    }

    /// <summary>
    /// Acts only when the name is an enum name that also has a city list.
    /// </summary>
    public void ForeachCities(string country, Action<UIItem> action)
    {
        if ((!String.IsNullOrEmpty(country)) && (CountriesHash.Contains(country)) && (CitiesDic.ContainsKey(country)))
        {
            List<UIItem> items = CitiesDic[country];
            if (items != null)
            {
                items.ForEach(action);
            }
        }
    }

    #region IGamePanel
    /// <summary>
    /// The explicit IGamePanel members forward to the base panel's Init, MonoBehaviour's
    /// StartCoroutine overloads, gameObject and IsInitialized.
    /// </summary>
    void IGamePanel.Init()
    {
        Init();
    }
    UnityEngine.Coroutine IGamePanel.StartCoroutine(System.Collections.IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return StartCoroutine(methodName);
    }

    UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return StartCoroutine(methodName, parameter);
    }

    UnityEngine.GameObject IGamePanel.gameObject
    {
        get
        {
            return gameObject;
        }
    }

    bool IGamePanel.IsInitialized
    {
        get { return IsInitialized; }
    }
    #endregion
}
