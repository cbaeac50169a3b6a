/*
 * Drives the login screen from a tap on the title to entering the game. Start parents the panel
 * under the NGUI root, fetches the AuthService and calls InitFront, which makes the background
 * clickable. A click on the background downloads app parameters and then data tables, or tables
 * alone. Only after the tables arrive are the login, server, nickname and version-check steps set
 * up. A login button waits on its AOpenId, then opens the server page, where the player either
 * logs in or registers a nickname. Either path stores the player data and sets doReadyGaming,
 * which Update polls to run ReadyGaming and then continue or start a new game.
 */
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using Welbetia;
using System.Collections;
using System.Collections.Generic;

namespace CardDefense
{
    [Prefab("Game/Login/PanelLogin")]
    public class PanelLogin : AMonoSingleton<PanelLogin>
    {
        /// <summary>
        /// Used together with MainTutorial: DoTutorial activates the tutorial only when this is
        /// true and a Tutorial reference exists.
        /// </summary>
        [SerializeField] private bool UseMainTutorial;
        [SerializeField] Tutorial MainTutorial;
        /// <summary>
        /// When true, EventSelectLoginMethod proceeds even if the provision check box shows no
        /// active child.
        /// </summary>
        public bool SkipProvisionFeatures;
        #region base,front
        public string DefaultBGMName = "bgm_title";
        #endregion
        #region front
        Transform Background;
        Transform Login;
        Transform StartMark;
        Transform Ver;
        /// <summary>
        /// Guards EventStart against a second click while a download sequence is being started; the
        /// AlphaWait callback clears it.
        /// </summary>
        bool isStarted;
        #endregion

        #region provision setting
        public UIButton ProvisionCheckBox;
        public UIButton ProvisionLink;
        public GameObject ProvisionPage;
        #endregion

        #region login page
        /// <summary>
        /// Set while a login method's OpenId is being awaited; DoLoginCheck clears it, and further
        /// login clicks are ignored until then.
        /// </summary>
        bool IsLoginMethodPlaying;
        protected Transform LoginPage;

        protected Transform QuickLogin;
        protected Transform FaceBookLogin;
        protected Transform GoogleLogin;
        protected Transform SolnevanLogin;

        /// <summary>
        /// The AOpenId on the clicked login button, or null for a button without one.
        /// EventConnectServer and EventApplyNickNameAndRegister treat null as quick login with a
        /// locally stored account.
        /// </summary>
        public AOpenId OpenId { get; protected set; }
        /// <summary>
        /// Holds the first-login dialogue between EventSelectLoginMethod showing it and
        /// DoLoginCheck closing it. Its non-null value also stops EventSelectLoginMethod from
        /// starting a second DoLoginCheck right away.
        /// </summary>
        UIDialogueWindow firstLoginDialogue;
        #endregion

        #region ChangeServerPage
        public UIServerInfo CurrentServInfo;
        public UIButton ChangeSerInfoBtn;
        public UIServerInfoList ServListPageObj;
        public UIButton ConnectServerBtn;
        [SerializeField] Transform ChangeServerPage;
        /// <summary>
        /// True while a connect or register request is in flight; Update will not start ReadyGaming
        /// while it is set, even if doReadyGaming is already true.
        /// </summary>
        bool isConnectionPlaying;
        #endregion

        #region Apply Nickname
        [SerializeField] UIInput NickNameInput;
        [SerializeField] UIButton GenerateNicknameBtn;
        [SerializeField] Transform ApplyNickNamePage;
        [SerializeField] UIButton ApplyNickNameAndRegisterBtn;

        bool IsPlayingApplyNickNameRegister;
        #endregion

        #region RoleMenu
        /// <summary>
        /// Set by the auth callbacks when a PlayerData arrives. Update reads it each frame and
        /// clears it before starting ReadyGaming, so the game is entered once per successful login.
        /// </summary>
        bool doReadyGaming;
        AuthService authService;
        #endregion

        /// <summary>
        /// Only when true does the Update completion callback open the leader-role menu.
        /// </summary>
        bool openSelectRoleMenu;

        protected void Start()
        {
            // The panel is moved under the NGUI root when one exists; otherwise it stays where it
            // was spawned.
            UIRoot uiroot = NGUIUtil.GetUIRoot();
            if (uiroot != null)
                AppendTo(uiroot.transform);

            authService = ServiceFactory.Instance.GetService<AuthService>();

            // A Tutorial assigned in the inspector wins. Otherwise the first Tutorial under a
            // GameObject named "Tutorial" is used, inactive ones included, or null if none is
            // found.
            if (MainTutorial == null)
            {
                var go = GameObject.Find("Tutorial");
                if (go != null)
                {
                    Tutorial[] tutorialArr = go.GetComponentsInChildren<Tutorial>(true);
                    MainTutorial = tutorialArr.Length > 0 ? tutorialArr[0] : null;
                }
            }

            Audio.PlayOnSafe(DefaultBGMName, Audio.SourceDefined.BGM);

            // InitFront only wires the front screen. Login, server and nickname pages are set up
            // later in DownloadTableFinish, because they read data tables that must be downloaded
            // first.
            InitFront();
        }

        void DownloadTableFinish()
        {
            // Unsubscribes first, so a later downloadFinished event does not repeat this setup.
            FileManager.downloadFinished -= DownloadTableFinish;
            UIEventTrigger trigger = Background.GetComponent<UIEventTrigger>();
            // Removing EventStart from the background ends the "tap to start" stage; from here on
            // the login pages take over input.
            trigger.Remove(EventTriggerBehavior.Click, EventStart);
            // The order matters: InitByTable loads the tables that InitChangeServerPage and
            // InitApplyNickname then read.
            InitByTable();
            InitLoginPage();
            InitChangeServerPage();
            InitApplyNickname();

            // The version check runs only after the tables are ready, and is skipped when
            // GameConfigDefined.SkipVerMatch is set.
            if (!GameConfigDefined.Instance.SkipVerMatch) FileManager.Instance.DownLoadVerChecker();
        }

        void DownloadAppParametersFinish()
        {
            // Clearing the callback makes this handler run once per DownLoadAppParameters request.
            FileManager.Instance.OnDownloadAppParameters = null;
            // In maintenance the flow stops here: no tables are downloaded, and the login pages
            // are never initialised.
            if (!AppParamters.IsMaintence)
            {
                FileManager.downloadFinished += DownloadTableFinish;
                FileManager.Instance.DownloadTableList();
            }

        }

        /// <summary>
        /// Entry point for a tap on the background. When AllowDownloadAppParameters is set, it
        /// chains app parameters, then tables, then DownloadTableFinish; otherwise it goes straight
        /// to tables.
        /// </summary>
        void EventStart()
        {
            if (!isStarted)
            {
                isStarted = true;

                if (GameConfigDefined.Instance.AllowDownloadAppParameters)
                {
                    FileManager.Instance.DownLoadAppParameters();
                    FileManager.Instance.OnDownloadAppParameters = DownloadAppParametersFinish;
                }
                else
                {
                    FileManager.Instance.DownloadTableList();
                    FileManager.downloadFinished += DownloadTableFinish;
                }
                // isStarted is reset only inside this callback, so a click that arrives before the
                // callback runs hits the else branch and is only logged.
                GameEvents.AlphaWait(null, () =>
                {
                    isStarted = false;
                });
            }
            else
            {
                Debug.LogError(string.Format("{0}::EventStart - still playing.", this));
            }
        }

        void InitByTable()
        {
            // Factories and tables are initialised before the Login child is shown, so its pages
            // can read table data.
            DataCollectionFactory.Instance.Init();
            GameInit.InitTables();

            Login.gameObject.SetActive(true);
            StartMark.gameObject.SetActive(false);
        }

        /// <summary>
        /// Children are found by name ("Login", "StartButton", "Ver", "Background"). A missing
        /// "Ver" or "Background" throws here, since their components are used without a null check.
        /// </summary>
        void InitFront()
        {
            Login = transform.Find("Login");
            StartMark = transform.Find("StartButton");

            Ver = transform.Find("Ver");
            Ver.GetComponent<UILabel>().text = FileManager.buildVerName;

            Background = transform.Find("Background");
            UIEventTrigger trigger = Background.GetComponent<UIEventTrigger>();
            trigger.Add(EventTriggerBehavior.Click, EventStart);
        }


        /// <summary>
        /// Switch Provision Page
        /// </summary>
        public void SwitchProvisionPage()
        {
            // Flips the page between shown and hidden on each call; nothing happens if no page is
            // assigned.
            if (ProvisionPage != null)
            {
                NGUITools.SetActive(ProvisionPage, !ProvisionPage.activeSelf);
            }
        }

        /// <summary>
        /// Check provision check box state
        /// </summary>
        bool IsProvisionChecked()
        {
            // The box counts as checked when any direct child is active. For example, a tick child
            // that is inactive makes this return false. No box at all also returns false.
            if (ProvisionCheckBox != null)
            {
                for (int i = 0; i < ProvisionCheckBox.transform.childCount; i++)
                {
                    var child = ProvisionCheckBox.transform.GetChild(i);
                    if (child.gameObject.activeSelf) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Switch Provision Checked
        /// </summary>
        public void SwitchProvisionChecked()
        {
            if (ProvisionCheckBox != null)
            {
                // The current state is read before toggling. If it was unchecked (false), all
                // children are activated and every AOpenId under LoginPage, inactive ones
                // included, is enabled; a checked box reverses both.
                bool hasChecked = IsProvisionChecked();
                NGUITools.SetActiveChildren(ProvisionCheckBox.gameObject, !hasChecked);

                if (LoginPage != null)
                {
                    var accountList = LoginPage.GetComponentsInChildren<AOpenId>(true);
                    for (int i = 0; i < accountList.Length; i++)
                    {
                        var account = accountList[i];
                        account.enabled = !hasChecked;
                    }
                }
            }
        }


        /// <summary>
        /// Active Validation To Server Page
        /// s:true -> server page
        /// </summary>
        /// <param name="s">S.</param>
        void ActiveValidationToServerPage(bool s)
        {
            // The login and server pages are mutually exclusive: true shows the server page and
            // hides the login page, false does the reverse.
            LoginPage.gameObject.SetActive(!s);
            ChangeServerPage.gameObject.SetActive(s);
        }

        protected void EventSelectLoginMethod(GameObject go)
        {
            // SkipProvisionFeatures overrides the check-box state, so login can proceed without
            // the provision being ticked.
            bool hasChecked = IsProvisionChecked();
            if (SkipProvisionFeatures) hasChecked = true;
            if (hasChecked)
            {
                if (!IsLoginMethodPlaying)
                {
                    IsLoginMethodPlaying = true;
                    OpenId = go.GetComponent<AOpenId>();
                    // A button without an AOpenId, when no local account exists, is treated as a
                    // first login. DoLoginCheck is then deferred until the player clicks the
                    // first-login dialogue.
                    if (OpenId == null && !Accounts.Exists)
                    {
                        firstLoginDialogue = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.FirstLogin);
                        if (firstLoginDialogue != null) firstLoginDialogue.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
                        {
                            GameEvents.AlphaWait(DoLoginCheck());
                        });
                    }

                    // Reached both when no dialogue was needed and when ShowDialogue returned
                    // null, so the login check still runs in either case.
                    if (firstLoginDialogue == null) GameEvents.AlphaWait(DoLoginCheck());
                }
                else
                {
                    Debug.LogWarning(string.Format("{0}::EventSelectLoginMethod - still playing.", this));
                }
            }
            else
            {
                Debug.LogWarning(string.Format("{0}::EventSelectLoginMethod -  provision not allow.", this));
            }
        }

        IEnumerator DoLoginCheck()
        {
            // With an OpenId, the coroutine polls once per frame until the provider reports done
            // or error. Without one, it moves straight to the server page.
            if (OpenId != null)
            {
                while (!OpenId.IsDone && !OpenId.IsError)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Only success opens the server page; on error the player stays on the login page
                // and can pick a method again after the flag is reset below.
                if (OpenId.IsDone && !OpenId.IsError)
                {
                    ActiveValidationToServerPage(true);
                }

                if (OpenId.IsError)
                {
                    Debug.LogError(string.Format("{0}::DoLoginCheck - check openid '{1}' error", this, OpenId));
                }

            }
            else
            {
                ActiveValidationToServerPage(true);
            }

            // Cleared on every path, success or error, so another login button can be pressed
            // afterwards.
            IsLoginMethodPlaying = false;

            // Closes the first-login dialogue that triggered this check, if any, and forgets it so
            // the next selection is evaluated afresh.
            if (firstLoginDialogue != null)
            {
                firstLoginDialogue.Close();
                firstLoginDialogue = null;
            }

            yield break;
        }

        /// <summary>
        /// Each login button found under Login/LoginPage gets EventSelectLoginMethod as its click
        /// handler; buttons that are absent are skipped. Virtual so a subclass can set up its own
        /// page.
        /// </summary>
        protected virtual void InitLoginPage()
        {
            LoginPage = transform.Find("Login/LoginPage");

            QuickLogin = LoginPage.Find("QuickBtn");
            if (QuickLogin != null) QuickLogin.gameObject.AddMissingComponent<UIEventListener>().onClick = EventSelectLoginMethod;

            FaceBookLogin = LoginPage.Find("LoginFbBtn");
            if (FaceBookLogin != null) FaceBookLogin.gameObject.AddMissingComponent<UIEventListener>().onClick = EventSelectLoginMethod;

            GoogleLogin = LoginPage.Find("LoginGoogleBtn");
            if (GoogleLogin != null) GoogleLogin.gameObject.AddMissingComponent<UIEventListener>().onClick = EventSelectLoginMethod;

            SolnevanLogin = LoginPage.Find("LoginSolnevanBtn");
            if (SolnevanLogin != null) SolnevanLogin.gameObject.AddMissingComponent<UIEventListener>().onClick = EventSelectLoginMethod;


            if (ProvisionCheckBox == null)
            {
                Debug.LogError(string.Format("{0}::InitChangeServerPage - missing provision check box.", this));
            }
        }

        void EventOnSerInfoClick(UIServerInfo servinfo)
        {
            // Entries without a Parameter are ignored, so the current server only ever takes an
            // entry that carries one.
            if (servinfo == null || servinfo.Parameter == null) return;
            if (CurrentServInfo != null)
            {
                // The chosen entry's name, state and parameter are copied into the existing
                // CurrentServInfo rather than replacing the object, so bindings on it stay in
                // place.
                CurrentServInfo.ServName = servinfo.ServName;
                CurrentServInfo.ServState = servinfo.ServState;
                CurrentServInfo.Parameter = servinfo.Parameter;
            }

            SwitchServInfoList(false);
        }

        /// <summary>
        /// True shows the server list and hides the server page, false does the reverse; either
        /// reference may be missing.
        /// </summary>
        void SwitchServInfoList(bool s)
        {
            if (ChangeServerPage != null) NGUITools.SetActive(ChangeServerPage.gameObject, !s);
            if (ServListPageObj != null) NGUITools.SetActive(ServListPageObj.gameObject, s);
        }

        public void OpenServerInfoList()
        {
            // The list opens only when the server table is awake and has at least one row;
            // otherwise only an error is logged.
            if (DataTable<ServerListTable, ServerListTable.Item>.IsAwake && DataTable<ServerListTable, ServerListTable.Item>.Instance.Count > 0)
            {
                SwitchServInfoList(true);
            }
            else
            {
                Debug.LogError(string.Format("{0}::OpenServerInfoList - doesn't any serv info.", this));
            }

        }

        void InitChangeServerPage()
        {
            // Inspector references take priority; the child-path lookup is only a fallback.
            if (ChangeServerPage == null) ChangeServerPage = transform.Find("Login/ChangeServerPage");
            if (ServListPageObj != null) ServListPageObj.OnEachServInfoClick = EventOnSerInfoClick;
            if (CurrentServInfo != null)
            {
                if (!DataTable<ServerListTable, ServerListTable.Item>.IsAwake) DataTable<ServerListTable, ServerListTable.Item>.Init();
                // The current-server widget starts bound to the table's newest item, initialising
                // the table first if needed.
                CurrentServInfo.Bind(DataTable<ServerListTable, ServerListTable.Item>.Instance.GetNewestItem());
            }
            if (ConnectServerBtn == null)
            {
                // Without an assigned connect button, a UIButton is added to the page's
                // "ConfirmBtn" child if one exists.
                var btnTemp = ChangeServerPage.Find("ConfirmBtn");
                if (btnTemp != null) ConnectServerBtn = btnTemp.gameObject.AddMissingComponent<UIButton>();
            }

            if (ConnectServerBtn != null) ConnectServerBtn.AddClickEvent(EventConnectServer);
        }


        /// <summary>
        /// Shows the not-found-account dialogue. Cancel only closes it; Confirm opens the nickname
        /// page, runs onConfirm if given, then closes.
        /// </summary>
        void ShowMissingAccountDialogue(System.Action onConfirm)
        {
            UIDialogueWindow window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.NotFoundAccount);
            if (window != null)
            {
                window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, (d) => { d.Close(); });
                window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, (d) =>
                {
                    ActiveApplyNickNamePage(true);
                    if (onConfirm != null) onConfirm();
                    d.Close();
                });
            }
        }

        public void EventConnectServer()
        {
            // Without a bound server item there is nothing to connect to, so the call returns
            // before any flag is set.
            if (CurrentServInfo == null || CurrentServInfo.GetServInfoItem() == null)
            {
                Debug.LogError(string.Format("{0}::EventConnectServer - missing [CurrentServInfo] or [ServerListTable] item.", this));
                return;
            }

            if (!isConnectionPlaying)
            {
                // doReadyGaming is reset so that a result from an earlier attempt cannot send
                // Update into the game.
                doReadyGaming = false;
                isConnectionPlaying = true;
                Debug.Log(string.Format("{0}::EventConnectServer - start connection", this));

                ServerListTable.Item sitem = CurrentServInfo.GetServInfoItem();
                var ub = sitem.GetUriBuilder();
                // A server with no UriBuilder skips both login paths, but the AlphaWait below
                // still runs and clears isConnectionPlaying.
                if (ub != null)
                {
                    // The real host is the key under which quick-login accounts are stored, so
                    // each server has its own local account.
                    string host = sitem.GetRealHost();

                    // The network is bound to the chosen server before any auth request is sent.
                    CurrentServInfo.BindNetwork();

                    if (OpenId != null)
                    {
                        // Third-party login: a null PlayerData means the OpenId has no account on
                        // this server, so the nickname page opens to register one.
                        authService.LoginOpenId(OpenId.UserId, OpenId.Type, (p) =>
                        {
                            DataCollectionFactory.CurrentPlayerData = p;
                            doReadyGaming = p != null;
                            if (!doReadyGaming)
                            {
                                Debug.LogWarning(string.Format("{0}::EventConnectServer - missing account or not with openid {1} {2}", this, OpenId.UserId, OpenId.Type));
                                ActiveApplyNickNamePage(true);
                            }
                        });
                    }
                    else
                    {
                        // Quick login looks up a locally stored account for this host. A stored
                        // account that the server rejects shows the not-found dialogue; no stored
                        // account goes straight to registration.
                        var status = Accounts.GetAccount(host);
                        if (status != null)
                        {
                            Debug.Log(string.Format("{0}::DoConnectServer - has record {1}", this, status));
                            authService.LoginQuick(status, (p) =>
                            {
                                DataCollectionFactory.CurrentPlayerData = p;
                                doReadyGaming = p != null;
                                if (!doReadyGaming)
                                {
                                    Debug.LogWarning(string.Format("{0}::EventConnectServer - missing account or not with quick login", this));
                                    ShowMissingAccountDialogue(null);
                                }
                            });
                        }
                        else
                        {
                            Debug.Log(string.Format("{0}::DoConnectServer - doesn't have {1} pack", this, host));
                            ActiveApplyNickNamePage(true);
                        }
                    }

                }

                GameEvents.AlphaWait(null, () =>
                {
                    isConnectionPlaying = false;

                });
            }
        }

        void ActiveApplyNickNamePage(bool s)
        {
            // Both pages must exist. Showing the nickname page hides the server page, and false
            // does the reverse.
            if (ApplyNickNamePage != null && ChangeServerPage != null)
            {
                NGUITools.SetActive(ApplyNickNamePage.gameObject, s);
                NGUITools.SetActive(ChangeServerPage.gameObject, !s);
            }
        }

        public void EventApplyNickNameAndRegister()
        {
            if (!IsPlayingApplyNickNameRegister)
            {
                // isConnectionPlaying is raised here as well, so Update cannot enter the game
                // while registration is pending.
                isConnectionPlaying = true;
                IsPlayingApplyNickNameRegister = true;
                doReadyGaming = false;
                Debug.Log(string.Format("{0}::EventApplyNickNameAndRegister - start", this));

                var sitem = CurrentServInfo.GetServInfoItem();

                // Assumes a bound server item; unlike EventConnectServer, there is no null guard
                // here.
                string host = sitem.GetRealHost();
                string nickname = GetNickname();
                // Without an OpenId, the registration is sent with a null id and OpenIdType.None,
                // i.e. as a quick-login account.
                string openId = OpenId != null ? OpenId.UserId : null;
                OpenIdType openIdType = OpenId != null ? OpenId.Type : OpenIdType.None;

                if (!string.IsNullOrEmpty(nickname))
                {
                    // Names listed in NoUseNameTable are refused locally with a dialogue that sits
                    // at z -50 and closes on click, and no request is sent.
                    if (DataTable<NoUseNameTable, NoUseNameTable.Item>.Instance.IsNoUseName(nickname))
                    {
                        var window = DialogueWindowTable.ShowDialogue(7003);
                        window.transform.localPosition = new Vector3(0, 0, -50);
                        window.AddEventClick(UIDialogueWindow.EventUsage.Self, () => { window.Close(); });
                        IsPlayingApplyNickNameRegister = false;
                        return;
                    }
                }
                else
                {
                    Debug.LogWarning(string.Format("{0}::EventApplyNickNameAndRegister - missing nickname.", this));
                    IsPlayingApplyNickNameRegister = false;
                    return;
                }


                // The callback receives the player and a code string. An empty code, or a code
                // other than "0", "1" or "2", falls through to the player checks below.
                authService.Register(nickname, openId, openIdType, (p, code) =>
                {
                    Debug.Log(string.Format("{0}::EventApplyNickNameAndRegister - register callback -> {1} code '{2}'", this, p, code));

                    if (!string.IsNullOrEmpty(code))
                    {
                        UIDialogueWindow dialogueWindow = null;

                        switch (code)
                        {
                            // Codes "0" and "2" show a generic error window, and "1" shows the
                            // nickname-taken dialogue. Each case returns without setting
                            // doReadyGaming, so the player stays on the nickname page.
                            case "0":
                                dialogueWindow = UIDialogueWindow.Create(DialogueWindowTable.FrameType.Message, 1);
                                if (dialogueWindow != null)
                                {
                                    dialogueWindow.TitleText = "error";
                                    dialogueWindow.MessageText = "register server error 0";
                                    dialogueWindow.AddEventClick(UIDialogueWindow.EventUsage.Self, (w) => { w.Close(); });
                                }
                                Debug.LogError(string.Format("PanelLogin::EventApplyNickNameAndRegister - {0} register abnormal for [nickname:{1}, openId:{2}, openIdType:{3}]", code, nickname, openId, openIdType));
                                return;

                            case "1":
                                DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.RegisterExistNickname, DialogueWindowTable.DefaultTriggerDic);
                                Debug.LogError(string.Format("PanelLogin::EventApplyNickNameAndRegister - {0} nickname '{1}' is exist", code, nickname));
                                return;

                            case "2":
                                dialogueWindow = UIDialogueWindow.Create(DialogueWindowTable.FrameType.Message, 1);
                                if (dialogueWindow != null)
                                {
                                    dialogueWindow.TitleText = "error";
                                    dialogueWindow.MessageText = "register server error 2";
                                    dialogueWindow.AddEventClick(UIDialogueWindow.EventUsage.Self, (w) => { w.Close(); });
                                }

                                Debug.LogError(string.Format("PanelLogin::EventApplyNickNameAndRegister - {0} error crash", code));
                                return;
                        }
                    }

                    if (p == null)
                    {
                        Debug.LogError(string.Format("PanelLogin::EventApplyNickNameAndRegister - Register fail => playerName:{0}, openId:{1}, openIdType:{2}", nickname, openId, openIdType));
                        return;
                    }

                    // Only quick-login registrations are stored locally: the account is keyed by
                    // host, made current and saved, which lets EventConnectServer find it on the
                    // next connect to this server.
                    if (OpenId == null)
                    {
                        var status = Accounts.AddAccount(p.Id, p.Account, p.NickName, p.Salt, host);
                        Accounts.SetCurrentAccount(status);
                        Accounts.Save();
                        Debug.Log(string.Format("{0}::EventApplyNickNameAndRegister - record {1}", this, status));
                    }

                    // p is non-null here, so this always arms Update to enter the game once the
                    // AlphaWait callback clears the busy flags.
                    doReadyGaming = p != null;
                    DataCollectionFactory.CurrentPlayerData = p;
                });

                GameEvents.AlphaWait(null, () =>
                {
                    IsPlayingApplyNickNameRegister = false;
                    isConnectionPlaying = false;
                });
            }
            else
            {
                Debug.LogError(string.Format("{0}::EventApplyNickNameAndRegister - still running", this));
            }
        }

        public void EventGenerateNickname()
        {
            // The auto-name table is initialised on first use. An empty random name leaves the
            // current input unchanged.
            if (!DataTable<AutoNameTable, AutoNameTable.Item>.IsAwake) DataTable<AutoNameTable, AutoNameTable.Item>.Init();
            string nickname = DataTable<AutoNameTable, AutoNameTable.Item>.Instance.Random();
            if (!string.IsNullOrEmpty(nickname)) SetNickname(nickname);
        }

        void InitApplyNickname()
        {
            if (ApplyNickNamePage == null) ApplyNickNamePage = transform.Find("Login/ChangeNicknamePage");
            if (ApplyNickNameAndRegisterBtn == null)
            {
                var temp = ApplyNickNamePage.Find("ConfirmBtn");
                ApplyNickNameAndRegisterBtn = (temp != null ? temp.gameObject.AddMissingComponent<UIButton>() : null);
            }

            // Inspector references win; otherwise the confirm button, input and generate button
            // are looked up under the nickname page.
            if (ApplyNickNameAndRegisterBtn != null) ApplyNickNameAndRegisterBtn.AddClickEvent(EventApplyNickNameAndRegister);


            if (NickNameInput == null)
            {
                var temp = ApplyNickNamePage.Find("RegisterPageTxt/Account/Input");
                NickNameInput = (temp != null ? temp.gameObject.AddMissingComponent<UIInput>() : null);
            }

            if (GenerateNicknameBtn == null)
            {
                var temp = ApplyNickNamePage.Find("RegisterPageTxt/Account/ChangeBtn");
                GenerateNicknameBtn = temp.gameObject.AddMissingComponent<UIButton>();
            }

            if (GenerateNicknameBtn != null) GenerateNicknameBtn.AddClickEvent(EventGenerateNickname);

            // The input and the generator are enabled, and the input is prefilled with a random
            // name, so the player can register without typing.
            ActiveNickNameAndGenerator(true);
            SetNickname(DataTable<AutoNameTable, AutoNameTable.Item>.Instance.Random());
        }

        /// <summary>
        /// Returns null when there is no input, which the register path treats as a missing
        /// nickname.
        /// </summary>
        string GetNickname()
        {
            if (NickNameInput != null)
            {
                return NickNameInput.value;
            }

            return null;
        }

        void SetNickname(string n)
        {
            if (NickNameInput != null)
            {
                NickNameInput.value = n;
            }
        }


        /// <summary>
        /// The input is toggled through its BoxCollider, which controls whether it receives clicks,
        /// while the generator button's component itself is enabled or disabled.
        /// </summary>
        void ActiveNickNameAndGenerator(bool s)
        {
            if (NickNameInput != null)
            {
                var coll = NickNameInput.GetComponent<BoxCollider>();
                if (coll != null) coll.enabled = s;
            }

            if (GenerateNicknameBtn != null) GenerateNicknameBtn.enabled = s;
        }

        /// <summary>
        /// New-player path: SelectLeadRoleTable row 1 supplies the lead role and its leader card,
        /// and the server records that guild and returns the starting cards.
        /// </summary>
        IEnumerator NewGame(PlayerData playerData)
        {
            PlayerCollection playerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();
            PlayerService playerService = ServiceFactory.Instance.GetService<PlayerService>();

            FormationCollection formationCollection = DataCollectionFactory.Instance.GetDataCollection<FormationCollection>();
            Player player = Player.Instance;

            var leadItem = DataTable<SelectLeadRoleTable, SelectLeadRoleTable.Item>.Instance.GetData(1);
            var leaderCardItem = leadItem.GetLeaderCardItem();
            Debug.Log(string.Format("{0}::NewGame - select {1} and leader {2} ", this, leadItem.id, leaderCardItem.id));
            playerService.RecordGuild(leadItem.id, (ownCardArr) =>
            {
                if (ownCardArr != null)
                {
                    OwnCardData eCardData = null;
                    for (int i = 0; i < ownCardArr.Length; i++)
                    {
                        OwnCardData card = ownCardArr[i];

                        if (card.CardItem == null)
                        {
                            Debug.LogError(string.Format("{0}::NewGame - own card '{1}' lost card item '{2}'", this.ToString(), card.Id, card.CardId));
                        }

                        // AddItem is the left operand, so it runs for every card. The leader is
                        // the first successfully added card whose CardId matches the leader card,
                        // and it is placed in slot 1 of the World formation.
                        if (playerCollection.AddItem(card) && eCardData == null)
                        {
                            if (leaderCardItem.id == card.CardId) eCardData = card;
                        }
                    }

                    player.CurrentRemain = Player.Remain.World;
                    playerData.Guild = leadItem.color;
                    if (eCardData != null) formationCollection.Get().SetPosition(FormationGroup.World, 1, eCardData.Id);

                    LongBattleService.Instance.GetAllCharacters();

                    TutorialSchool(1);
                }

                // Quit runs inside the callback whether or not cards came back. Only a non-null
                // card array sets up the world and the tutorial school.
                PanelLogin.Quit();

            });
            // Called right after RecordGuild is issued; the coroutine does not wait for the
            // callback.
            Caching.CleanCache();

            yield break;
        }

        /// <summary>
        /// Returning-player path: the world panel and player are shown, and the coroutine polls
        /// each frame until the panel reports isFullyDone before leaving the login screen.
        /// </summary>
        IEnumerator ContinueGame(PlayerData playerData)
        {
            Player player = Player.Instance;
            player.CurrentRemain = Player.Remain.World;

            LongBattleService.Instance.GetAllCharacters();

            player.CurrentRemainPanel.Show();

            player.Show();

            while (!player.CurrentRemainPanel.isFullyDone)
            {
                yield return new WaitForEndOfFrame();
            }

            PanelLogin.Quit();

            yield break;
        }

        /// <summary>
        /// The currentQuest parameter is not read; the method only switches the player to the world
        /// remain and shows its panel and the player.
        /// </summary>
        void TutorialSchool(int currentQuest = 1)
        {
            Player.Instance.CurrentRemain = Player.Remain.World;
            Player.Instance.CurrentRemainPanel.Show();
            Player.Instance.Show();
        }

        /// <summary>
        /// Builds the leader selection menu under the UI root rather than under this panel, so it
        /// stays on screen after Quit below.
        /// </summary>
        void OpenRoleMenu()
        {
            PlayerCollection playerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();
            PlayerService playerService = ServiceFactory.Instance.GetService<PlayerService>();
            FormationCollection formationCollection = DataCollectionFactory.Instance.GetDataCollection<FormationCollection>();
            UIRoot uiRoot = NGUIUtil.GetUIRoot();
            Player player = Player.Instance;
            PlayerData playerData = DataCollectionFactory.CurrentPlayerData;
            UISelectLeadRoleMenu menu = UISelectLeadRoleMenu.Create();
            menu.Panel.depth = 10;
            menu.Background.depth = 1;
            menu.transform.AppendTo(uiRoot.transform);
            menu.BeginLeaderRelateDic = CardEntities.Instance.BeginLeaderDic;
            // On confirm, the chosen role's guild is recorded and the returned cards are handled
            // as in NewGame. The menu destroys itself only when cards came back.
            menu.OnConfirmPlayerRole = (leaderRelateData, selectMenu) =>
            {
                playerService.RecordGuild(leaderRelateData.Relate.id, (ownCardArr) =>
                {
                    if (ownCardArr != null)
                    {
                        OwnCardData eCardData = null;
                        for (int i = 0; i < ownCardArr.Length; i++)
                        {
                            OwnCardData card = ownCardArr[i];

                            if (card.CardItem == null)
                            {
                                Debug.LogError(string.Format("{0}::NewGame - own card '{1}' lost card item '{2}'", this.ToString(), card.Id, card.CardId));
                            }

                            if (playerCollection.AddItem(card) && eCardData == null)
                            {
                                if (leaderRelateData.Leader.id == card.CardId) eCardData = card;
                            }
                        }

                        player.CurrentRemain = Player.Remain.World;
                        playerData.Guild = leaderRelateData.Guild;
                        if (eCardData != null) formationCollection.Get().SetPosition(FormationGroup.World, 1, eCardData.Id);

                        LongBattleService.Instance.GetAllCharacters();

                        TutorialSchool(1);

                        selectMenu.gameObject.Destroy();
                    }
                });

            };


            DoTutorial(playerData);
            menu.RepositionNow = true;

            PanelLogin.Quit();
        }

        void DoTutorial(PlayerData playerData)
        {
            PlayerService playerService = ServiceFactory.Instance.GetService<PlayerService>();
            // The tutorial is activated only when UseMainTutorial is set and a Tutorial exists.
            // The finish hook is added only for players who have not passed tutorial 1.
            if (UseMainTutorial && MainTutorial != null)
            {
                if (!playerData.HasPassTutorial1)
                {
                    MainTutorial.AddFinishAction(t =>
                    {
                        // Only completion of this Tutorial's own table marks tutorial 1 as passed,
                        // both locally and on the server; the server result is ignored.
                        if (t.table == MainTutorial.table)
                        {
                            playerData.HasPassTutorial1 = true;
                            playerService.RecordPassTutorial1(r => { });
                        }
                    });
                }
                NGUITools.SetActive(MainTutorial.gameObject, true);
            }
        }

        IEnumerator ReadyGaming(PlayerData playerData)
        {
            Debug.Log(string.Format("{0}::ReadyGaming", this));

            NetworkFrame frame = null;

            // Without player data, the coroutine ends before any download or player setup.
            if (playerData == null)
            {
                Debug.LogError(string.Format("{0}::ReadyGaming - missing player data.", this));
                yield break;
            }

            if (!FileManager.IsNull()) frame = FileManager.Instance.DownloadServerList();
            // When FileManager exists and returns a frame, the coroutine waits until the server
            // list is done or has failed; either outcome continues.
            if (frame != null) while (!frame.isDone && !frame.isError) yield return new WaitForEndOfFrame();

            // The Player singleton is created, initialised and hidden only once; later runs reuse
            // it.
            if (!Player.IsAwake)
            {
                Player player = Player.Instance;
                player.Init();
                player.Hide();
            }

            // All three random sources are seeded from the player's Seed, so they are tied to the
            // logged-in player.
            GameDefines.StrengthenSuccessRatio = new PickupRatio<bool>(100, playerData.Seed);
            GameDefines.ShopAppearCommodityRatio = new PickupRatio<bool>(1000, playerData.Seed);
            GameDefines.PetRandom = new FastRandom(playerData.Seed);

            DataCollectionFactory.Instance.LoadAll();
            // The wait is skipped when no collection frames were queued, since there is nothing to
            // finish.
            if (DataCollectionFactory.FrameCount > 0) while (!DataCollectionFactory.IsDone) yield return new WaitForEndOfFrame();

            // HasPassTutorial1 picks the branch: true continues in the world, false runs the
            // new-player setup. The nested coroutine is awaited before this one ends.
            if (playerData.HasPassTutorial1)
            {
                yield return StartCoroutine(ContinueGame(playerData));
            }
            else
            {
                yield return StartCoroutine(NewGame(playerData));
            }

            yield break;
        }

        protected void Update()
        {
            // Polled every frame. The game starts only when a login produced player data, no
            // connect or register is in flight, and the wait panel has finished.
            if (!isConnectionPlaying && doReadyGaming && !BetterWaitPanel.Instance.isPlaying)
            {
                // Cleared before anything else so the next frame does not start a second
                // ReadyGaming.
                doReadyGaming = false;

                var pdata = DataCollectionFactory.CurrentPlayerData;

                if (!pdata.HasPassTutorial1) DoTutorial(pdata);
                // ReadyGaming runs under the wait panel with the character fill style. The role
                // menu opens afterwards only when openSelectRoleMenu is set.
                GameEvents.AlphaWait(new IEnumerator[] { ReadyGaming(pdata) }, BetterWaitPanel.ShowType.FillWithCharacter, () =>
                {
                    if (openSelectRoleMenu) OpenRoleMenu();
                });
            }
        }

        void OnEnable()
        {
            // Each time the panel is enabled, the padding on all four sides is turned off.
            Padding padding = MonoSingleton<Padding>.Instance;
            if (padding != null)
            {
                padding.Active(Padding.PaddingPosition.Left, false);
                padding.Active(Padding.PaddingPosition.Right, false);
                padding.Active(Padding.PaddingPosition.Bottom, false);
                padding.Active(Padding.PaddingPosition.Top, false);
            }
        }

        void OnDestroy()
        {
            // When the panel is destroyed, both flags are switched on: Network.UseCheckUserAlive
            // and FileManager.UseVerCheckerAfterLogin.
            Network.UseCheckUserAlive = true;
            FileManager.UseVerCheckerAfterLogin = true;
        }
    }
}
