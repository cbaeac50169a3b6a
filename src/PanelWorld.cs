/*
 * Runs the world-map panel. It loads the map background texture and builds a gray-material copy of
 * the map atlas. For each clan table row it writes the row's name onto the matching country node,
 * and if that clan's switch is off it grays the node out and disables its collider. After setup it
 * moves the goal marker above the player's next clan, centres the draggable camera on it, and
 * keeps the camera inside its bounds on each update. Country handlers set the player's clan and
 * broadcast a TransformHandler transition that quits this panel and shows the country panel, while
 * SetCountryAnim plays a grow-and-shrink tween on one country. That tween ends by setting a flag
 * that OnKeepUpdate turns into a two-second wait, the stored callback, a return to the city state
 * and destruction of this panel.
 */
using UnityEngine;
using Welbetia;
using System.Collections;
using Renmeto.UnityEngine;
using System.Collections.Generic;
using CardDefense;

[Prefab("Game/World/Panel_World")]

public class PanelWorld : BaseGamePanel<PanelWorld>,IGamePanel
{
    /// <summary>
    /// The "Goal" child marker; RealInit assigns it before SetNextGoal positions it and
    /// SetCameraLocation uses it as the camera target, so that order must hold.
    /// </summary>
    GameObject NextGoal;
    /// <summary>
    /// Null until the first SetCameraLocation call finds it, which is why OnKeepUpdate and
    /// ShowCountryAnim check it before use.
    /// </summary>
    GameObject worldCamera;
    UIAtlas Atlas;//Map Atlas,全彩色图集
    UIAtlas grayScaleAtlas;//Map Atlas的一个克隆对象,图集被置为初始颜色灰白色
    /// <summary>
    /// Set by the second tween's completion in ShowCountryAnim; OnKeepUpdate reads it and clears it
    /// once the two-second wait ends.
    /// </summary>
    bool ClanAnimFinished = false;
    EventDelegate.Callback m_CountryAnimCallback;
    
    /// <summary>
    /// Seconds accumulated while ClanAnimFinished is set; at 60 fps the 2-second threshold is
    /// passed after roughly 120 frames.
    /// </summary>
    float _secondsTime = 0f;

    protected override void OnKeepUpdate()
    {
        if (worldCamera != null)
        {
            UIDraggableCamera dragCamera = worldCamera.GetComponent<UIDraggableCamera>();
            dragCamera.ConstrainToBounds(true);
        }

        if (ClanAnimFinished)
        {
            _secondsTime += Time.deltaTime;      
            Debug.Log(_secondsTime);
            if (_secondsTime > 2f)
            {
                ClanAnimFinished = false;
                if (m_CountryAnimCallback != null)
                {
                    // Execute takes a list, so the single callback is wrapped in a one-entry
                    // EventDelegate list; clearing it afterwards makes it run once.
                    EventDelegate.Execute(new List<EventDelegate>() { new EventDelegate(m_CountryAnimCallback) });
                    m_CountryAnimCallback = null;
                }

                // The quest panel and player were hidden by SetCountryAnim; they are shown again
                // here with the player back in the city state before this panel destroys itself.
                Player.Instance.CurrentRemain = Player.Remain.City;
                PanelQuest.Instance.Show();
                Player.Instance.Show();
                PanelQuest.Instance.Reflash();
                Destroy(this.gameObject);

            }

        }

    }

    public void SetCameraLocation()
    {
        if (worldCamera == null)
        {
            // The first call caches the camera and sizes the inner "GameObject" texture to the
            // Background texture and centres it; later calls only move the camera.
            worldCamera = transform.Find("WorldCamera").gameObject;
            UITexture BG = Background.transform.FindChild("GameObject").GetComponent<UITexture>();
            UITexture BG2 = Background.GetComponent<UITexture>();
            BG.width = BG2.width;
            BG.height = BG2.height;
            BG.transform.localPosition = new Vector3(0f, 0f);
        }
        // Puts the camera on the goal's x and y at z 1000; Press and ConstrainToBounds then pull
        // it back inside the drag limits when the goal lies near a map edge.
        worldCamera.transform.localPosition = new Vector3(NextGoal.transform.localPosition.x, NextGoal.transform.localPosition.y, 1000);
        UIDraggableCamera dragCamera = worldCamera.GetComponent<UIDraggableCamera>();
        dragCamera.Press(true);
        dragCamera.ConstrainToBounds(true);
    }

    public Transform GetCameraTransform()
    {
        return worldCamera.transform;
    }

    protected override void OnEnable()
    {
        // Enabling the panel marks the player as being on the world map and re-shows the player
        // object only when it is inactive.
        Player.Instance.CurrentRemain = Player.Remain.World;

        if (!Player.Instance.gameObject.activeSelf)
        {
            Player.Instance.Show();
        }
    }

    void Awake()
    {

        // A null background name becomes string.Empty, and the BGM falls back to "bgm_worldmap"
        // only when no name was set.
        if (string.IsNullOrEmpty(DefaultBackgroundName))
        {
            DefaultBackgroundName = string.Empty;
        }

        if (string.IsNullOrEmpty(DefaultBGMName))
        {
            DefaultBGMName = "bgm_worldmap";
        }
    }


    protected override IEnumerator OnRequest()
    {
        // Only starts the cache request and ends at once, without waiting for the load.
        PreLoad();

        yield break;
    }

    public void PreLoad()
    {
        // RealInit later loads this same path through FileLoader.Load for the background.
        FileLoader.CheckAndRequest("Map/ui_world_map_01", LoadType.FromCache);
    }

    protected override void RealInit()
    {
        //设置背景
        UITexture bg = transform.Find("Background").GetComponent<UITexture>();
        bg.mainTexture = CardDefense.FileLoader.Load<Texture2D>("Map/ui_world_map_01");
        //创建灰白图集
        InitAtlas();

        ClanCollection clanCollection = DataCollectionFactory.Instance.GetDataCollection<ClanCollection>();
        List<ClanTable.Item> itemList = ClanTable.Instance.GetValueList();
        //遍历阵营列表，检查各阵营之间的开关状态
        foreach (var item in itemList)
        {
            // A false switch means the clan is closed; clans without a child under Countries are
            // skipped entirely.
            var clan = clanCollection.GetClanSwitch(item.clanName);
            string path = "Countries/" + item.clanName;
            Transform country = transform.Find(path);
            if (country != null)
            {
                //当阵营关闭时，把原色图集图集设置为灰色背景对应的图集
                if (clan == false)
                {
                    UISprite sp = country.Find("Background").GetComponent<UISprite>();
                    sp.atlas = grayScaleAtlas;
                    BoxCollider bc = country.GetComponent<BoxCollider>();
                    bc.enabled = false;
                }
                //设置阵营的名字显示
                UILabel label = country.FindChild("Name").GetComponent<UILabel>();
                // The name label is set for every found country, whether open or closed.
                label.text = item.name;
            }
        }
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

        NextGoal = transform.Find("Goal").gameObject;
        // The goal is placed first so that SetCameraLocation centres on its new position.
        SetNextGoal();
        SetCameraLocation();

        //show top and bottom bar
        UpdatePanelInfo();
    }

    private void InitAtlas()
    {
        //Map Atlas:地图画面原始图集
        if (Atlas == null)
        {
            // Loaded once from Resources; a missing asset is only logged.
            Atlas = Resources.Load<UIAtlas>("Game/World/Atlases/Map Atlas");
            if (Atlas == null)
            {
                Debug.LogError("Map Atlas is null");
            }
        }
        //克隆Map Atlas图集，放入PanelWorld中
        //主要修改位置：克隆对象的图集中的材质
        if (grayScaleAtlas == null)
        {
            // The copy keeps the atlas's sprite layout but renders with the WinterGray material,
            // and it is parented under this panel.
            grayScaleAtlas = (UIAtlas)Instantiate(Atlas);
            if (Atlas == null)
            {
                Debug.LogError("grayScaleAtlas is null");
            }
            else
            {
                grayScaleAtlas.transform.parent = this.transform;
                grayScaleAtlas.spriteMaterial = Resources.Load<Material>("Game/World/Materials/WinterGray");
            }
        }
    }

    public void UpdatePanelInfo()
    {
        Player.Instance.vipExchangeD.UpdateTopBar();
    }

    public void SetNextGoal()
    {
        string goalPath = null;

        // Nothing moves when the next clan has no table row or the goal marker is missing.
        ClanTable.Item data = ClanTable.Instance.GetData(playerData.NextClan);
        if (data != null && NextGoal != null)
        {
            string clanName = data.clanName;
            goalPath = string.Format("Countries/{0}", clanName);

            Transform countryTran = transform.Find(goalPath);
            if (countryTran != null)
            {
                // The marker sits 63 units above the country; a country at (120, -40) puts it at
                // (120, 23, 1000).
                NextGoal.transform.localPosition = new Vector3(countryTran.localPosition.x, countryTran.localPosition.y + 63f, 1000);
            }
        }
    }

    public override void Show()
    {
        base.Show();
        // Refreshes the top bar on every Show, not only at init.
        UpdatePanelInfo();
    }

    public static  void GoToSelectedCountry(PanelCountries.Countries countries, bool IsSpecialMap = false)
    {
        // Set before the broadcast because the parameter object reads CurrentRemainType when it is
        // built.
        Player.Instance.CurrentRemain = Player.Remain.Country;

        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { Player.Instance.CurrentRemainType },
            releaseAllResource = true,
            onEnd =() => 
            {
                // IsSpecialMap chooses which panel to quit; then the chosen country is stored, the
                // current remain panel is shown if present, and the player is shown.
                if (IsSpecialMap)
                {
                    PanelSpecialMap.Quit();
                }
                else
                {
                    PanelWorld.Quit();
                }
                PanelCountries.Instance.Current = countries;
                if (Player.Instance.CurrentRemainPanel != null)
                {
                    Player.Instance.CurrentRemainPanel.Show();
                }
                Player.Instance.Show();
            }
        });
    }


    /// <summary>
    /// 设置阵营状态动画
    /// </summary>
    /// <param name="clanName">在世界地图上的阵营名</param>
    /// <param name="call">动画结束之后要执行的动作</param>
    public static  void SetCountryAnim(string clanName,EventDelegate.Callback call=null)
    {
        // Both are shown again by OnKeepUpdate after the animation and its wait.
        PanelQuest.Instance.Hide();
        Player.Instance.Hide();

        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelWorld) },
            onEnd = delegate { PanelWorld.Instance.ShowCountryAnim(clanName,call); }
        });  

        
    }

    /// <summary>
    /// 动画放大阵营
    /// </summary>
    /// <param name="clanName">在世界地图上的阵营名</param>
    /// <param name="call">动画结束之后要执行的动作</param>
    public void ShowCountryAnim(string clanName,EventDelegate.Callback call=null)
    {
        // Stored here and run by OnKeepUpdate two seconds after both tweens finish.
        m_CountryAnimCallback = call;
        string path = "Countries/" + clanName;
        // clanName must name a child under Countries; the Find result is used without a null
        // check.
        Transform clanTran = transform.Find(path);

        UISprite worldBG = clanTran.Find("Background").GetComponent<UISprite>();
        //设置灰白图集，使阵营合理充满灰白背景
        worldBG.atlas = grayScaleAtlas;

        //清除PanelWorld上的BoxCollider，使动画阵营不再响应地图点击事件
        BoxCollider[] boxColliders = transform.GetComponentsInChildren<BoxCollider>();
        foreach (var box in boxColliders)
        {
            box.enabled = false;
        }

        if (worldCamera != null)
        {
            // Only x follows the clan; y is forced to 0.
            worldCamera.transform.localPosition = new Vector3(clanTran.localPosition.x, 0f);
        }
        // Grows x and y by 0.5 over 0.5 s, restores the colour atlas at the peak, then shrinks by
        // 0.5 over 0.2 s, reading the scale at that moment: 1 becomes 1.5, then 1.
        PlayTween.Scale(clanTran.gameObject, 0.5f, new Vector3(clanTran.localScale.x + 0.5f, clanTran.localScale.y + 0.5f, clanTran.localScale.z), () =>
            {

                worldBG.atlas = Atlas;
                PlayTween.Scale(clanTran.gameObject, 0.2f, new Vector3(clanTran.localScale.x - 0.5f, clanTran.localScale.y - 0.5f, clanTran.localScale.z), () =>
                    {
                        ClanAnimFinished = true;

                    });
            
            });
    }

    public  void GoToRed1Country()
    {
        print("go to red1 country");
        // Each GoTo method pairs a Player.Clan value with the same-named PanelCountries.Countries
        // value and calls GoToSelectedCountry with IsSpecialMap false.
        Player.Instance.CurrentClan = Player.Clan.body01;
        GoToSelectedCountry(PanelCountries.Countries.body01);
        
    }
    public  void GoToRed2Country()
    {
        print("go to red2 country");
        Player.Instance.CurrentClan = Player.Clan.Red2;
        GoToSelectedCountry(PanelCountries.Countries.Red2);
    }
    public  void GoToGreen1Country()
    {
        print("go to green1 country");
        Player.Instance.CurrentClan = Player.Clan.mountain01;
        GoToSelectedCountry(PanelCountries.Countries.mountain01);
    }
   
    public  void GoToBlue1Country()
    {
        print("go to blue1 country");
        Player.Instance.CurrentClan = Player.Clan.ytower01;
        GoToSelectedCountry(PanelCountries.Countries.ytower01);
    }
    public  void GoToBlue2Country()
    {
        print("go to blue2 country");
        Player.Instance.CurrentClan = Player.Clan.Blue2;
        GoToSelectedCountry(PanelCountries.Countries.Blue2);
    }
    public  void GoToWhiteCountry()
    {
        print("go to white country");
        Player.Instance.CurrentClan = Player.Clan.White;
        GoToSelectedCountry(PanelCountries.Countries.White);
    }
    public  void GoToBlackCountry()
    {
        print("go to black country");
        Player.Instance.CurrentClan = Player.Clan.village01;
        GoToSelectedCountry(PanelCountries.Countries.village01);
    }
    public  void GoToSchoolCountry()
    {
        print("go to black country");
        Player.Instance.CurrentClan = Player.Clan.head01;
        GoToSelectedCountry(PanelCountries.Countries.head01);
    }
    public  void GoToActivities()
    {

    }

    public void BackToMenuPage()
    {
        // The Main state is set before the transition, whose callback only quits this panel.
        Player.Instance.CurrentRemain = Player.Remain.Main;
        GameEvents.Transition(() => 
        {
            PanelWorld.Quit();
        }, null);    
    }

    #region IGamePanel impl.

    /// <summary>
    /// The IGamePanel members forward directly to this component's own Init, StartCoroutine,
    /// gameObject and IsInitialized.
    /// </summary>
    void IGamePanel.Init()
    {
        this.Init();
    }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
    {
        return this.StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return this.StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return this.StartCoroutine(methodName, parameter);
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
}
