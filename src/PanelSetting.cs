/*
 * Builds the settings panel: it shows the leader's icon, nickname, rank and experience, and it
 * handles renaming, the music and sound toggles, OpenId binding and the return to the previous
 * screen. OnRequest runs PreLoad, which fetches the formation and queues the leader's small icon.
 * RealInit runs _Init, which wires the child widgets and needs the formation that PreLoad fetched.
 * The int flags IsOpenMusic and IsOpenSound are the state shared between UserSetting and the
 * toggle handlers. OpenId binding goes through a dialogue whose confirm step runs the handleOpenId
 * coroutine, which saves the id on the server and copies it into the player data and the stored
 * account.
 */
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using System.Collections;
using System.Collections.Generic;
using System;
using CardDefense;

[Prefab("Game/Setting/Setting")]
public class PanelSetting : BaseGamePanel<PanelSetting>, IGamePanel {
    #region Fields
    /// <summary>
    /// Set in PreLoad. _Init binds its Leader to the icon, so PreLoad has to run before _Init or
    /// this is still null there.
    /// </summary>
    private FormationCollection formationCollection;
    private UICardIcon characterIcon;
    private UILabel userNameLb;
    private UIButton changeNameBtn;
    private UILabel rankLb;
    private UILabel expLb;

    private UIButton musicBtn;
    private UIButton soundBtn;

    /// <summary>
    /// Root of the rename popup. The four fields below are looked up under it, and the label and
    /// the input both come from its NameValue child.
    /// </summary>
    private Transform popup;
    private UILabel reChangeNameLb;
    private UIInput reChangeNameInput;
    private UIButton reChangeNameEnter;
    private UIButton reChangeNameCancel;

    /// <summary>
    /// Loaded from UserSetting by ref in _Init. A value of 1 means on and any other value is
    /// treated as off; the toggle handlers flip them between 1 and 0.
    /// </summary>
    private int IsOpenMusic;
    private int IsOpenSound;

    private OwnItemCollection ownItemCollection;

    /// <summary>
    /// Points at the most recent instance, since Awake assigns it every time.
    /// </summary>
    private static PanelSetting self;

    /// <summary>
    /// Bind buttons assigned outside this code. They are visible only while the player has no
    /// OpenId, and each one opens the bind dialogue through OnBindOpenId.
    /// </summary>
    public UIButton[] OpenIdBtns;
    #endregion


    /// <summary>
    /// 按下Back按键要执行的动作..
    /// </summary>
    public EventDelegate.Callback OnBack { get; set; }

    #region serivce
    /// <summary>
    /// Only runs PreLoad; the coroutine yields nothing, so it finishes in the same step it starts.
    /// </summary>
    protected override IEnumerator OnRequest()
    {
        PreLoad();
        yield break;
    }
    #endregion
    protected override void RealInit() { _Init(); }

    /// <summary>
    /// Fetches the formation. When the leader and its card item both exist, it asks FileLoader to
    /// cache the leader's small icon so the icon bound in _Init can use it.
    /// </summary>
    private void PreLoad()
    {
        formationCollection = GetCollection<FormationCollection>();

        if (formationCollection.Leader != null && formationCollection.Leader.GetCardItem() != null)
        {
            // 预加载头像文件
            FileLoader.CheckAndRequest("Textures/Icons/" + formationCollection.Leader.GetCardItem().smallFile, LoadType.FromCache);
        }
    }

    #region New Methods
    /// <summary>
    /// Records this instance in self. It shows the OpenId buttons when the current player's OpenId
    /// is null or empty and hides them otherwise; with no buttons assigned it only logs an error.
    /// </summary>
    void Awake()
    {
        self = this;

        if(OpenIdBtns != null
           && OpenIdBtns.Length > 0)
        {
            PlayerData playerData = DataCollectionFactory.CurrentPlayerData;
            var isEmpty = string.IsNullOrEmpty(playerData.OpenId);

            foreach (var each in OpenIdBtns) {
                NGUITools.SetActive(each.gameObject, isEmpty);
            }
        }
        else
        {
            Debug.LogError(string.Format("{0}::Awake - missing openId btn.", this));
        }
    }

    /// <summary>
    /// Inits this instance.
    /// </summary>
    private void _Init()
    {
        // Each child is found with Find and GetComponent with no null check, so the prefab must
        // contain every one of these paths.
        characterIcon = transform.Find("cont/Part1/CharacterIcon").GetComponent<UICardIcon>();
        characterIcon.Bind(formationCollection.Leader);
        userNameLb = transform.Find("cont/Part1/NameValue").GetComponent<UILabel>();
        changeNameBtn = transform.Find("cont/Part1/BtnChangeName").GetComponent<UIButton>();
        rankLb = transform.Find("cont/Part1/Rank/Value").GetComponent<UILabel>();
        expLb = transform.Find("cont/Part1/Exp/Value").GetComponent<UILabel>();

        musicBtn = transform.Find("cont/Part2/BtnMusic").GetComponent<UIButton>();
        soundBtn = transform.Find("cont/Part2/BtnSound").GetComponent<UIButton>();

        popup = transform.Find("popup");
        reChangeNameLb = popup.Find("NameValue").GetComponent<UILabel>();
        // The label and the input are taken from the same NameValue child. PopupEnter compares
        // that label with the shown name to decide whether the name changed.
        reChangeNameInput = popup.Find("NameValue").GetComponent<UIInput>();
        reChangeNameEnter = popup.Find("BtnChangeName").GetComponent<UIButton>();
        reChangeNameCancel = popup.Find("btnCancel").GetComponent<UIButton>();

        userNameLb.text = playerData.NickName;
        rankLb.text = playerData.CurrentRank.ToString();

        // 计算rank exp
        RankTable.Item rankItem = RankTable.Instance.GetData(playerData.CurrentRank);
        // The experience text shows current experience over the rank's maxExp. For example, Exp
        // 120 at a rank whose maxExp is 300 gives 120/300.
        int num = 0;
        {
            num = rankItem.maxExp;
        }
        expLb.text = string.Format("{0}/{1}", playerData.Exp, num);

        changeNameBtn.AddClickEvent(this.ClickChangeName, false);
        reChangeNameEnter.AddClickEvent(this.PopupEnter, false);
        reChangeNameCancel.AddClickEvent(this.PopupCancel, false);

        musicBtn.AddClickEvent(SetMusic, false);
        soundBtn.AddClickEvent(SetSound, false);

        // Reads the saved flags by ref. InitAudio then only repaints the two buttons; unlike
        // SetAudio, it sets no volume and saves nothing.
        UserSetting.Instance.GetOpenAudio(ref IsOpenMusic, ref IsOpenSound);
        InitAudio(Audio.SourceDefined.BGM, IsOpenMusic);                // 对音乐开关 进行初始化
        InitAudio(Audio.SourceDefined.Effects, IsOpenSound);            // 对声音开关 进行初始化

        // Each bind button's UIEventListener.onClick is assigned, not added to, so it replaces any
        // earlier handler and passes the clicked button to OnBindOpenId.
        if (OpenIdBtns != null && OpenIdBtns.Length > 0)
        {
            foreach (var each in OpenIdBtns)
            {
                each.GetComponent<UIEventListener>().onClick = this.OnBindOpenId;
            }
        }
    }

    /// <summary>
    /// 返回游戏
    /// </summary>
    public void EventBack()
    {
        // 保存设置
        UserSetting.Instance.Save();

        // Settings are saved before the transition. The broadcast checks the remembered panel type
        // and releases all resources. Its onEnd shows that panel if one exists, shows the player,
        // runs OnBack if one is set, and quits this panel last.
        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new Type[] { Player.Instance.CurrentRemainType },
            releaseAllResource = true,
            onEnd = () =>
            {
                if (Player.Instance.CurrentRemainPanel != null)
                    Player.Instance.CurrentRemainPanel.Show();

                Player.Instance.Show();

                if (OnBack != null)
                {
                    OnBack();
                }

                PanelSetting.Quit();
            }
        });
    }

    /// <summary>
    /// 绑定OpenId显示对话框
    /// </summary>
    public void BindOpenId()
    {
        // Passes the whole panel's GameObject, so handleOpenId uses the first AOpenId found on it
        // or on its children. Unlike OnBindOpenId, this leaves the bind buttons visible after
        // success. If the dialogue table returns null, nothing happens.
        UIDialogueWindow window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.BindOpenId);

        if (window != null)
        {
            window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, (w) =>
            {
                w.Close();
            });

            window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, (w) =>
            {
                GameEvents.AlphaWait(this.handleOpenId(DataCollectionFactory.CurrentPlayerData, this.gameObject, (r) =>
                {
                    // Only a result of 1 shows the success dialogue, but the bind dialogue is
                    // closed for any result that handleOpenId reports.
                    if (r == 1)
                    {
                        DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.BindOpenIdResult, DialogueWindowTable.DefaultTriggerDic);
                    }

                    w.Close();
                }));
            });
        }
    }

    /// <summary>
    /// 绑定OpenId显示对话框
    /// </summary>
    public void OnBindOpenId(GameObject go)
    {
        // Passes the clicked button, so handleOpenId looks for the AOpenId on that button or its
        // children.
        UIDialogueWindow window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.BindOpenId);

        if (window != null)
        {
            window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, (w) =>
            {
                w.Close();
            });

            window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, (w) =>
            {
                GameEvents.AlphaWait(this.handleOpenId(DataCollectionFactory.CurrentPlayerData, go, (r) =>
                {
                    if (r == 1)
                    {
                        DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.BindOpenIdResult, DialogueWindowTable.DefaultTriggerDic);

                        // On success every bind button is hidden, which matches Awake showing them
                        // only while OpenId is empty.
                        if (OpenIdBtns != null)
                        {
                            foreach (var each in OpenIdBtns)
                            {
                                NGUITools.SetActive(each.gameObject, false);
                            }
                        }
                    }

                    w.Close();
                }));
            });
        }
    }


    /// <summary>
    /// Checks the button and the player data, finds an AOpenId under the button, starts it with
    /// Play, and waits until it reports done or error. A failed check or a service error ends the
    /// coroutine with only a log, so result is never called and the caller's dialogue stays open.
    /// </summary>
    private IEnumerator handleOpenId(PlayerProto playerProto, GameObject btn, System.Action<int> result)
    {
        if (btn == null)
        {
            Debug.LogError(string.Format("{0}::handleOpenId - missing btn.", this));
            yield break;
        }

        if (playerProto == null)
        {
            Debug.LogError(string.Format("{0}::handleOpenId - missing player data.", this));
            yield break;
        }

        AOpenId openIdService = btn.GetComponentInChildren<AOpenId>();

        if (openIdService == null)
        {
            Debug.LogError(string.Format("{0}::handleOpenId - missing open id.", this));
            yield break;
        }

        openIdService.Play();

        // Polls once per frame at WaitForEndOfFrame. If the service never sets IsDone or IsError,
        // this loop keeps waiting.
        while (!openIdService.IsDone && !openIdService.IsError)
        {
            yield return new WaitForEndOfFrame();
        }

        if (openIdService.IsDone && !openIdService.IsError)
        {
            // The server save comes first. The player data and the stored account change only when
            // the server answers 1, but result receives whatever code came back.
            AMonoSingleton<ServiceFactory>.Instance.GetService<PlayerService>().SaveOpenId(openIdService.UserId,
                                                                                            openIdService.Type, (r) =>
            {
                if (r == 1)
                {
                    playerProto.OpenId = openIdService.UserId;
                    playerProto.CurrentOpenIdType = openIdService.Type;

                    // The stored account is written back through SetCurrentAccount so it keeps the
                    // new OpenId and type. When there is no current account, only the player data
                    // changes.
                    AccountsProto.Pack account = Accounts.GetCurrentAccount();

                    if (account != null)
                    {
                        account.OpenId = openIdService.UserId;
                        account.OpenType = openIdService.Type;

                        Accounts.SetCurrentAccount(account);
                    }
                }

                if (result != null)
                {
                    result(r);
                }
            });
        }
        else
        {
            Debug.LogError(string.Format("{0}::handleOpenId - openid '{1}' has error.", this, openIdService));
            yield break;
        }
    }

    /// <summary>
    /// Copies the shown name into both the popup label and the input before showing the popup. It
    /// does nothing while popup is null.
    /// </summary>
    public void ClickChangeName()
    { 
        if (popup != null)
        {
            reChangeNameLb.text = userNameLb.text;
            reChangeNameInput.value = userNameLb.text;
            popup.gameObject.SetActive(true);
        }
    }

    private void PopupEnter()
    {
        // When the popup label still equals the shown name, no check or server call happens and
        // only a log line is written.
        if (!userNameLb.text.Equals(reChangeNameLb.text))
        {
            string newName = reChangeNameInput.value;

            // 取NoUseName表格进行比对
            if (NoUseNameTable.Instance.IsNoUseName(newName))
            {
                // A name found in NoUseNameTable shows a dialogue that closes itself on click, and
                // the method returns before any server call.
                UIDialogueWindow window = DialogueWindowTable.ShowDialogue(7003);
                window.transform.localPosition = new Vector3(0, 0, -50);
                window.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
                {
                    window.Close();
                });
                return;
            }

            PlayerData currentData = playerData;
            if (currentData != null)
            {
                PlayerService ps = AMonoSingleton<ServiceFactory>.Instance.GetService<PlayerService>();

                // On a result of 1, the nickname is stored locally and shown, the popup closes,
                // and the stored account gets the name only if its Account matches the player's. A
                // result of 0 or below shows the existing-nickname dialogue and leaves the popup
                // open. Any result above 1 does nothing.
                ps.SaveNickname(newName, (r) =>
                {
                    if (r == 1)
                    {
                        playerData.NickName = newName;
                        userNameLb.text = playerData.NickName;

                        AccountsProto.Pack account = Accounts.GetCurrentAccount();
                        if (account != null &&
                            account.Account == playerData.Account)
                        {
                            account.Nickname = newName;
                            Accounts.SetCurrentAccount(account);
                        }
                        popup.gameObject.SetActive(false);
                    }
                    else if (r <= 0)
                    {
                        DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.RegisterExistNickname, DialogueWindowTable.DefaultTriggerDic);
                        Debug.LogError(string.Format("{0}::PopupEnter - nickname '{1}' has exist.", this, newName));
                    }
                });
            }
        }
        else
        {
            Debug.Log("No change name.");
        }
    }

    private void PopupCancel()
    {
        // Closes the popup without changing the name.
        popup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Flips the music flag: 1 becomes 0 and any other value becomes 1, so a stored 0 turns into 1.
    /// SetAudio then sets the volume, repaints the button and saves the flag.
    /// </summary>
    private void SetMusic()
    { 
        int isOpen = IsOpenMusic;
        if (isOpen == 1)
            isOpen = 0;
        else
            isOpen = 1;
        IsOpenMusic = isOpen;
        SetAudio(Audio.SourceDefined.BGM, isOpen);
    }

    /// <summary>
    /// Same flip as SetMusic, applied to the effects flag through the Effects source.
    /// </summary>
    private void SetSound()
    { 
        int isOpen = IsOpenSound;
        if (isOpen == 1)
            isOpen = 0;
        else
            isOpen = 1;
        IsOpenSound = isOpen;
        SetAudio(Audio.SourceDefined.Effects, isOpen);
    }


    /// <summary>
    /// Only swaps all four sprites of one button to its On or Off set. Any source other than BGM is
    /// treated as the sound button.
    /// </summary>
    private void InitAudio(Audio.SourceDefined srcDef = Audio.SourceDefined.BGM, int isOpen = 1)
    {
        if (isOpen == 1)
        {
            if (srcDef == Audio.SourceDefined.BGM)
            {
                musicBtn.normalSprite = "BtnMusicOn_00";
                musicBtn.hoverSprite = "BtnMusicOn_00";
                musicBtn.pressedSprite = "BtnMusicOn_00";
                musicBtn.disabledSprite = "BtnMusicOn_00";
            }
            else
            {
                soundBtn.normalSprite = "BtnSoundOn_00";
                soundBtn.hoverSprite = "BtnSoundOn_00";
                soundBtn.pressedSprite = "BtnSoundOn_00";
                soundBtn.disabledSprite = "BtnSoundOn_00";
            }
        }
        else
        {
            if (srcDef == Audio.SourceDefined.BGM)
            {
                musicBtn.normalSprite = "BtnMusicOff_00";
                musicBtn.hoverSprite = "BtnMusicOff_00";
                musicBtn.pressedSprite = "BtnMusicOff_00";
                musicBtn.disabledSprite = "BtnMusicOff_00";
            }
            else
            {
                soundBtn.normalSprite = "BtnSoundOff_00";
                soundBtn.hoverSprite = "BtnSoundOff_00";
                soundBtn.pressedSprite = "BtnSoundOff_00";
                soundBtn.disabledSprite = "BtnSoundOff_00";
            }
        }
    }


    /// <summary>
    /// On sets BGM volume to 0.5 or effect volume to 1, and off sets either one to 0. It then
    /// repaints the same sprites as InitAudio and finally stores the flag for that source in
    /// UserSetting.
    /// </summary>
    private void SetAudio(Audio.SourceDefined srcDef = Audio.SourceDefined.BGM, int isOpen = 1)
    {
        if (isOpen == 1)
        {
            if (srcDef == Audio.SourceDefined.BGM)
            {
                Audio.BGMVolume = 0.5f;
                musicBtn.normalSprite = "BtnMusicOn_00";
                musicBtn.hoverSprite = "BtnMusicOn_00";
                musicBtn.pressedSprite = "BtnMusicOn_00";
                musicBtn.disabledSprite = "BtnMusicOn_00";
            }
            else
            {
                Audio.SoundEffectVolume = 1;
                soundBtn.normalSprite = "BtnSoundOn_00";
                soundBtn.hoverSprite = "BtnSoundOn_00";
                soundBtn.pressedSprite = "BtnSoundOn_00";
                soundBtn.disabledSprite = "BtnSoundOn_00";
            }
        }
        else
        {
            if (srcDef == Audio.SourceDefined.BGM)
            {
                Audio.BGMVolume = 0;
                musicBtn.normalSprite = "BtnMusicOff_00";
                musicBtn.hoverSprite = "BtnMusicOff_00";
                musicBtn.pressedSprite = "BtnMusicOff_00";
                musicBtn.disabledSprite = "BtnMusicOff_00";
            }
            else
            {
                Audio.SoundEffectVolume = 0;
                soundBtn.normalSprite = "BtnSoundOff_00";
                soundBtn.hoverSprite = "BtnSoundOff_00";
                soundBtn.pressedSprite = "BtnSoundOff_00";
                soundBtn.disabledSprite = "BtnSoundOff_00";
            }
        }
        // 设置文件配置参数
        UserSetting.Instance.SetOpenAudio(srcDef, isOpen);
    }
    #endregion
    /// <summary>
    /// These explicit IGamePanel members forward to the base panel and MonoBehaviour members of the
    /// same names.
    /// </summary>
    void IGamePanel.Init() { Init(); }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine) { return StartCoroutine(routine); }

    Coroutine IGamePanel.StartCoroutine(string methodName) { return StartCoroutine(methodName); }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter) { return StartCoroutine(methodName, parameter); }

    GameObject IGamePanel.gameObject { get { return base.gameObject; } }

    bool IGamePanel.IsInitialized
    {
        get { return IsInitialized; }
    }
}
