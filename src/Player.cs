/*
 * Singleton UI root for the player. It holds the player model, the current screen region and clan,
 * and shows or hides its child UI. Awake re-parents it under the 2D UI root and appends the base
 * status and main menu panels as children. Init must run before Show: it creates the model and
 * takes the VIP dialog from the top bar, and Show calls that dialog. CurrentRemain decides which
 * panel and panel type are reported, and which child Show hides.
 */
using UnityEngine;
using System;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

[Prefab("Game/Player/Player")]
public class Player : AMonoSingleton<Player>
{
    #region field define
    /// <summary>
    /// Each region maps to one panel in CurrentRemainPanel and CurrentRemainType.
    /// </summary>
    public enum Remain
    {
        Main,
        World,
        Country,
        City,
        Party,
        SpecialMap,
    }
    public enum Clan
    {
        None,
        body01,
        Red2,
        ytower01,
        Blue2,
        mountain01,
        White,
        village01,
        head01,
    }
    public const string DEFAULT_RESOURCE_AFFECTSTATUS = "Game/Player/PlayerEffectStatus";
    public const string TOP_BAR_NAME = "ui_world_collect_top";
    /// <summary>
    /// Starts in the World region.
    /// </summary>
    public Remain CurrentRemain = Remain.World;
    public Clan CurrentClan;
    PlayerModel _Data;
    /// <summary>
    /// Settable from outside. Init creates a model only when none has been set.
    /// </summary>
    public PlayerModel Data { get { return _Data; } set { _Data = value; } }
    public OwnItemCollection ownItemCollection { get { return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>(); } }
    public static CardDefense.AccountsProto.Pack loginPack;
    bool _IsInitialize = false;
    public bool IsInitialize { get { return _IsInitialize; } }

    /// <summary>
    /// Reading or writing these flags reads or sets the active state of the singleton panels'
    /// GameObjects.
    /// </summary>
    public bool OpenMainMenu { get { return MainMenu.Instance.gameObject.activeSelf; } set { MainMenu.Instance.gameObject.SetActive(value); } }
    public bool OpenBaseStatus { get { return PlayerBaseStatus.Instance.gameObject.activeSelf; } set { PlayerBaseStatus.Instance.gameObject.SetActive(value); } }
    protected bool OpenBaffInfo
    {
        get
        {
            PlayerBaffInfo info = GetBaffInfo();
            // Reports false when the info panel is missing.
            return info != null ? info.gameObject.activeSelf : false;
        }
        set
        {
            PlayerBaffInfo info = GetBaffInfo();
            if (info != null)
            {
                NGUITools.SetActive(info.gameObject, value);
                // Resources are requested only when the panel is switched on.
                if (value) info.RequestResources();
            }
        }
    }
    public IGamePanel CurrentRemainPanel
    {
        get
        {
            IGamePanel temp = null;
            switch (CurrentRemain)
            {
                case Remain.Main: temp = PanelMenuPage.Instance; break;
                case Remain.World: temp = PanelWorld.Instance; break;
                case Remain.Country: temp = PanelCountries.Instance; break;
                case Remain.City: temp = PanelQuest.Instance; break;
                case Remain.Party: temp = PanelParty.Instance; break;
                case Remain.SpecialMap: temp = PanelSpecialMap.Instance; break;
            }
            // Logs an error but still returns temp, so callers can receive null.
            if (temp == null || temp.gameObject == null) Debug.LogError(string.Format("{0}::CurrentRemainPanel - can`t defined player current panel '{1}'", this.ToString(), CurrentRemain.ToString()));
            return temp;
        }
    }
    /// <summary>
    /// Same mapping as CurrentRemainPanel, but it returns types, so no panel instance is needed.
    /// </summary>
    public System.Type CurrentRemainType
    {
        get
        {
            System.Type temp = null;
            switch (CurrentRemain)
            {
                case Remain.Main: temp = typeof(PanelMenuPage); break;
                case Remain.World: temp = typeof(PanelWorld); break;
                case Remain.Country: temp = typeof(PanelCountries); break;
                case Remain.City: temp = typeof(PanelQuest); break;
                case Remain.Party: temp = typeof(PanelParty); break;
                case Remain.SpecialMap: temp = typeof(PanelSpecialMap); break;
            }
            return temp;
        }
    }
    public PlayerBaffInfo GetBaffInfo()
    {
        PlayerBaffInfo info = PlayerBaffInfo.Instance;
        if (info == null)
        {
            // Only a warning is logged, so callers must check for null themselves.
            Debug.LogWarning(string.Format("{0}::GetBaffInfo - baff info missing.", this));
        }
        return info;
    }
    #endregion
    public Transform TopBar
    {
        // Finds a child by name. The result is null when no such child exists.
        get { return transform.Find(TOP_BAR_NAME); }
    }
    
    #region UnityEngine

    void Awake()
    {
        SetParent("UI Root (2D)");
        // Falls back to the singleton panels when the fields were not assigned. AppendToRoot is
        // turned off before the status panel is appended to this transform.
        if (BaseStatus == null) BaseStatus = PlayerBaseStatus.Instance;
        BaseStatus.AppendToRoot = false;
        BaseStatus.transform.AppendTo(transform);
        if (Menu == null) Menu = MainMenu.Instance;
        Menu.transform.AppendTo(transform);
    }

    #endregion

    public void Init()
    {
        Debug.Log(string.Format("{0}::Init", this.ToString()));
        if (Data == null) Data = new PlayerModel();
        // The guard makes repeated Init calls skip child data that is already set up.
        if (!Data.HasInitChildsData) Data.InitChildsData();
        // Show depends on this field, so Init has to come first.
        vipExchangeD = TopBar.GetComponent<VipExchangeDailog>();
        _IsInitialize = true;
    }

    public override void Show()
    {
        // Example: in City every child except the top bar is active. In Main every child except
        // the base status is active. In any other region all children are active.
        gameObject.ForEachChild(delegate(GameObject g)
        {
            if (CurrentRemain == Remain.City)
            {
                if (g.transform == TopBar) NGUITools.SetActive(g, false);
                else NGUITools.SetActive(g, true);
            }
            else if (CurrentRemain == Remain.Main)
            {
                if (g.transform == BaseStatus.transform) NGUITools.SetActive(g, false);
                else NGUITools.SetActive(g, true);
            }
            else NGUITools.SetActive(g, true);
        });
        vipExchangeD.UpdateTopBar();
        // Children are switched first, then the base Show runs.
        base.Show();
    }
    public override void Hide()
    {
        // Only the children are deactivated, through SetActiveChildren. base.Hide is not called.
        gameObject.SetActiveChildren(false);
    }
    public void ActiveAllCollder(bool active)
    {
        // The true argument also collects buttons on inactive children, so hidden buttons are
        // switched as well.
        UIButton[] allbtn = gameObject.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton btn in allbtn)
        {
            btn.isEnabled = active;
        }
    }

    public void SetDollPos(PanelCountries.Countries country, string pos)
    {
        // The indexer adds a new entry or overwrites the existing position for that country.
        Data.DollPos[country] = pos;
    }
    public string GetDollPos(PanelCountries.Countries country)
    {
        // Null when no position has been stored for the country.
        if (!Data.DollPos.ContainsKey(country)) return null;
        return Data.DollPos[country];
    }

    /// <summary>
    /// Public fields. Init sets vipExchangeD, and Awake fills Menu and BaseStatus when they are
    /// unassigned.
    /// </summary>
    public VipExchangeDailog vipExchangeD;
    public MainMenu Menu;
    public PlayerBaseStatus BaseStatus;
}
