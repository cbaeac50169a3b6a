/*
 * Shows the player's currency counters in a top bar and runs the dialogs for buying more of a
 * currency with gems. Awake picks child paths for the chosen layout, finds the labels and buttons
 * under this transform, wires the buttons, then fills the counters through UpdateTopBar.
 * SetTopBarButton checks the remaining VIP purchase times, asks for confirmation, compares the gem
 * balance with the cost and calls the matching VipCollection method, whose callback refreshes the
 * bar and shows a result dialog. A gem shortfall opens a tip that can lead to the deposit panel.
 * The static ApNotEnough, ShowTipDialog2 and GoToDeposit2 repeat the AP purchase flow without an
 * instance and never touch the bar.
 */
using System;
using Renmeto.UnityEngine;
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto;
using Renmeto.UnityEngine.Extensions;

public class VipExchangeDailog : MonoBehaviour
{
    public static int coinType;
    #region TOP_BAR PANEL

    /// <summary>
    /// Chosen in the inspector and read in Awake to decide which child paths are used; changing it
    /// after Awake has no effect on the components already found.
    /// </summary>
    [SerializeField]
    private TOP_BAR_PANEL _top_bar_panel;

    /// <summary>
    /// Default only fills gem, gold and rune paths that were left empty, while Train overwrites
    /// every path and also adds token and AP.
    /// </summary>
    public enum TOP_BAR_PANEL
    {
        Default,
        Train
    }

    #endregion

    #region Value

    /// <summary>
    /// Backing values for the counter properties; they are written only through those properties,
    /// so they stay zero or above.
    /// </summary>
    protected int _Gem;
    protected int _Rune;
    protected int _Gold;
    protected int _Token;
    protected int _AP;
    /// <summary>
    /// Paths are relative to this transform; a label is found at path + "/" + VALUELABEL and a
    /// button at path + "/" + VALUEBUTTON, e.g. "Grid/Gem/txt" and "Grid/Gem/btn" in the Default
    /// layout.
    /// </summary>
    public string GEM_CHILD_PATH;
    public string RUNE_CHILD_PATH;
    public string GOLD_CHILD_PATH;
    public string TOKEN_CHILD_PATH;
    public string AP_CHILD_PATH;
    public string VALUELABEL;
    public string VALUEBUTTON;

    #endregion

    //component
    Transform TopBar;
    /// <summary>
    /// Any of these can stay null when the child is not found; the setters and Awake check for null
    /// before using them.
    /// </summary>
    UILabel GemLb;
    UILabel GoldLb;
    UILabel RuneLb;
    UILabel TokenLb;
    UILabel APLb;
    UIButton GemBtn;
    UIButton GoldBtn;
    UIButton RuneBtn;
    UIButton TokenBtn;

    OwnItemCollection ownItemCollection;
    PlayerData playerData;
    /// <summary>
    /// When set, it replaces GoToDeposit as the action run by the confirm button of the
    /// not-enough-gems tip in ShowTipDialog.
    /// </summary>
    private EventDelegate _eventDelegate;
    #region Attribute

    public TOP_BAR_PANEL top_bar_panel
    {
        get { return _top_bar_panel; }
        protected set { _top_bar_panel = value; }
    }

    /// <summary>
    /// The setter stores negatives as 0 and writes the value to its label, e.g. Gem = -5 stores 0
    /// and shows "0"; Gold, Rune and Token work the same way.
    /// </summary>
    public int Gem
    {
        get { return _Gem; }
        set
        {
            if (value < 0)
                value = 0;
            _Gem = value;
            _SetItemValue(GemLb, value);
        }
    }

    public int Rune
    {
        get { return _Rune; }
        set
        {
            if (value < 0)
                value = 0;
            _Rune = value;
            _SetItemValue(RuneLb, value);
        }
    }

    public int Token
    {
        get { return _Token; }
        set
        {
            if (value < 0)
                value = 0;
            _Token = value;
            _SetItemValue(TokenLb, value);
        }
    }

    public int Gold
    {
        get { return _Gold; }
        set
        {
            if (value < 0)
                value = 0;
            _Gold = value;
            _SetItemValue(GoldLb, value);
        }
    }

    /// <summary>
    /// Unlike the other counters, AP is shown through _SetAPValue, so its label has no upper cap
    /// and each change re-renders the player's base status.
    /// </summary>
    public int AP
    {
        get { return _AP; }
        set
        {
            if (value < 0)
                value = 0;
            _AP = value;
            _SetAPValue(APLb, value);
        }
    }

    /// <summary>
    /// The cap only affects the text: a stored 12000000 is kept in the field but shown as
    /// "9999999".
    /// </summary>
    private void _SetItemValue(UILabel label, int amount)
    {
        if (amount < 0) amount = 0;
        if (amount > 9999999)
            amount = 9999999;

        if (label != null)
        {
            label.text = string.Format("{0}", amount);
        }
    }

    private void _SetAPValue(UILabel label, int amount)
    {
        if (amount < 0) amount = 0;
        // Runs on every AP change, even when the label is null.
        Player.Instance.BaseStatus.Render();
        if (label != null)
        {
            label.text = string.Format("{0}", amount);
        }
    }

    /// <summary>
    /// Null when no gem button was found under the configured path.
    /// </summary>
    public UIButton GetGemButton
    {
        get { return GemBtn; }
    }

    /// <summary>
    /// Callers set this to take over the deposit step after a failed gem check.
    /// </summary>
    public EventDelegate EventGemBtn
    {
        get { return _eventDelegate; }
        set { _eventDelegate = value; }
    }
    #endregion

    #region Method

    /// <summary>
    /// Components must be found before UpdateTopBar runs at the end, because the counter setters
    /// write into the labels found here.
    /// </summary>
    void Awake()
    {
        TopBar = transform;
        //find value

        ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance
            .GetDataCollection<OwnItemCollection>();

        playerData = DataCollectionFactory.CurrentPlayerData;

        // In Default, Equals is called on the path fields, so they must be non-null here;
        // TOKEN_CHILD_PATH and AP_CHILD_PATH get no defaults in this layout.
        if (System.Enum.Equals((top_bar_panel), (TOP_BAR_PANEL.Default)))
        {
            if (GEM_CHILD_PATH.Equals(string.Empty))
                GEM_CHILD_PATH = "Grid/Gem";
            if (GOLD_CHILD_PATH.Equals(string.Empty))
                GOLD_CHILD_PATH = "Grid/Gold";
            if (RUNE_CHILD_PATH.Equals(string.Empty))
                RUNE_CHILD_PATH = "Grid/Rune";
            if (VALUELABEL.Equals(string.Empty))
                VALUELABEL = "txt";
            if (VALUEBUTTON.Equals(string.Empty))
                VALUEBUTTON = "btn";
        }
        else if (System.Enum.Equals((top_bar_panel), (TOP_BAR_PANEL.Train)))
        {
            GEM_CHILD_PATH = "Offers/Gem";
            RUNE_CHILD_PATH = "Offers/Rune";
            GOLD_CHILD_PATH = "Offers/Gold";
            TOKEN_CHILD_PATH = "Offers/Token";
            AP_CHILD_PATH = "Offers/Ap";
            VALUELABEL = "Label_Value";
            VALUEBUTTON = "btn";
        }

        //1. first initialize the component
        GemLb = transform.FindChildComponent<UILabel>(GEM_CHILD_PATH + "/" + VALUELABEL);
        GoldLb = transform.FindChildComponent<UILabel>(GOLD_CHILD_PATH + "/" + VALUELABEL);
        RuneLb = transform.FindChildComponent<UILabel>(RUNE_CHILD_PATH + "/" + VALUELABEL);

        // Only the Train layout looks up token and AP labels, so in Default the Token and AP
        // setters store values without showing them.
        if (System.Enum.Equals((top_bar_panel), (TOP_BAR_PANEL.Train)))
        {
            TokenLb = transform.FindChildComponent<UILabel>(TOKEN_CHILD_PATH + "/" + VALUELABEL);
            APLb = transform.FindChildComponent<UILabel>(AP_CHILD_PATH + "/" + VALUELABEL);
        }

        GemBtn = transform.FindChildComponent<UIButton>(GEM_CHILD_PATH + "/" + VALUEBUTTON);
        GoldBtn = transform.FindChildComponent<UIButton>(GOLD_CHILD_PATH + "/" + VALUEBUTTON);
        RuneBtn = transform.FindChildComponent<UIButton>(RUNE_CHILD_PATH + "/" + VALUEBUTTON);
        // The token button is looked up in both layouts, using whatever TOKEN_CHILD_PATH holds.
        TokenBtn = transform.FindChildComponent<UIButton>(TOKEN_CHILD_PATH + "/" + VALUEBUTTON);

        //2. Add event handler to the specified component
        if (GemBtn != null)
            GemBtn.AddClickEvent(new EventDelegate(() => { GoToDeposit(); }));

        if (GoldBtn != null)
            GoldBtn.AddClickEvent(new EventDelegate(() => { SetTopBarButton(0); }));

        if (TokenBtn != null)
            TokenBtn.AddClickEvent(new EventDelegate(() => { SetTopBarButton(1); }));

        if (RuneBtn != null)
            RuneBtn.AddClickEvent(new EventDelegate(() => { SetTopBarButton(2); }));

        //3. refresh the value of attribute and component
        UpdateTopBar();
    }

    /// <summary>
    /// coinType 0, 1, 2 and 3 select gold, token, rune and AP; each branch takes the remaining
    /// purchase times from VipCollection, and the gem cost and amount from VariableTable system
    /// values.
    /// </summary>
    public void SetTopBarButton(int coinType)
    {
        VipCollection vip = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance
            .GetDataCollection<VipCollection>();
        var itemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance
            .GetDataCollection<OwnItemCollection>();

        // The AP branch sets only times and gemCost, so content, unableContent and count keep
        // these zero values for it.
        int content = 0;
        int unableContent = 0;
        int count = 0;
        int gemCost = 0;
        int times = vip.GetGoldTimes();
        if (coinType == 0)
        {
            times = vip.GetGoldTimes();
            content = 1063;
            unableContent = 1065;
            gemCost = VariableTable.GetSystemValue<int>("buy_gold_gem");
            count = VariableTable.GetSystemValue<int>("buy_gold_amount");
        }
        else if (coinType == 1)
        {
            times = vip.GetTokenTimes();
            content = 1064;
            unableContent = 1066;
            gemCost = VariableTable.GetSystemValue<int>("buy_token_gem");
            count = VariableTable.GetSystemValue<int>("buy_token_amount");
        }
        else if (coinType == 2)
        {
            times = vip.GetRuneTimes();
            content = 1072;
            unableContent = 1073;
            gemCost = VariableTable.GetSystemValue<int>("buy_rune_gem");
            count = VariableTable.GetSystemValue<int>("buy_rune_amount");
        }
        else if (coinType == 3)
        {
            times = vip.GetApTimes();
            gemCost = VariableTable.GetSystemValue<int>("buy_en_gem");
        }

        // With purchases left, the content dialog shows the remaining times; otherwise the
        // unableContent tip shows them, e.g. times 0 shows "0".
        if (times > 0)
        {
            var Window = DialogueWindowTable.ShowDialogue(content);
            Window.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
            Window.ReplaceSymbolOfMessageText(times.ToString());

            // The gem balance is read when Confirm is clicked, not when the dialog opened, so a
            // balance change in between is taken into account.
            Window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, delegate()
            {
                int gem = itemCollection.GetSoulGem();
                if (gem >= gemCost)
                {
                    ItemTable.Item resItem = null;
                    if (coinType == 0)
                    {
                        // A non-null, non-empty list in the callback counts as success; then the
                        // bar is refreshed from the collection and dialog 1067 names the item with
                        // "x " + count, e.g. count 5000 gives "x 5000". A null or empty list shows
                        // nothing and leaves the bar as it was.
                        vip.addGoldTimes(gemCost, (List) =>
                        {
                            if (List != null && List.Count > 0)
                            {
                                UpdateTopBar();
                                // The same id SetMaterialValueLabel maps to Gold.
                                resItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300004);

                                var Window2 = DialogueWindowTable.ShowDialogue(1067);
                                Window2.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
                                Window2.ReplaceSymbolOfMessageText(resItem.name, "x " + count);
                                Window2.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
                                {
                                    Window2.Close();
                                });
                            }
                        });
                    }
                    else if (coinType == 1)
                    {
                        vip.addTokenTimes(gemCost, (List) =>
                        {
                            if (List != null && List.Count > 0)
                            {
                                UpdateTopBar();
                                // The same id SetMaterialValueLabel maps to Token.
                                resItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300003);
                                var Window2 = DialogueWindowTable.ShowDialogue(1067);
                                Window2.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
                                Window2.ReplaceSymbolOfMessageText(resItem.name, "x " + count);
                                Window2.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
                                {
                                    Window2.Close();
                                });
                            }
                        });
                    }
                    else if (coinType == 2)
                    {
                        vip.addRuneTimes(gemCost, (List) =>
                        {
                            if (List != null && List.Count > 0)
                            {
                                UpdateTopBar();
                                // The same id SetMaterialValueLabel maps to Rune.
                                resItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300002);
                                var Window2 = DialogueWindowTable.ShowDialogue(1067);
                                Window2.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
                                Window2.ReplaceSymbolOfMessageText(resItem.name, "x " + count);
                                Window2.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
                                {
                                    Window2.Close();
                                });
                            }
                        });
                    }
                    else if (coinType == 3)
                    {
                        vip.addApTimes(gemCost, (List) =>
                        {
                            if (List != null && List.Count > 0)
                            {
                                UpdateTopBar();
                                // The same id SetMaterialValueLabel maps to AP.
                                resItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300010);
                                var Window2 = DialogueWindowTable.ShowDialogue(1067);
                                Window2.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
                                Window2.ReplaceSymbolOfMessageText(resItem.name, "x " + count);
                                Window2.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
                                {
                                    Window2.Close();
                                });
                            }
                        });
                    }
                }
                else
                {
                    // The yes/no tip's confirm runs _eventDelegate if set, else GoToDeposit.
                    ShowTipDialog(1007, null, true);
                }
                // The confirm dialog closes as soon as the request is sent or the tip is shown;
                // any result dialog opens later from the callback.
                Window.Close();
            });
            Window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, delegate() { Window.Close(); });
        }
        else
        {
            ShowTipDialog(unableContent, times.ToString(), false);
        }
    }

    /// <summary>
    /// Static AP purchase path that needs no top bar: it opens dialog 1024 without checking whether
    /// purchase times remain. After a successful purchase, action runs only when the player clicks
    /// the result dialog, and no counters are refreshed here.
    /// </summary>
    public static void ApNotEnough(Action action)
    {
        VipCollection vip = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance
            .GetDataCollection<VipCollection>();

        OwnItemCollection itemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance
            .GetDataCollection<OwnItemCollection>();

        int times = vip.GetApTimes();
        int gemCost = VariableTable.GetSystemValue<int>("buy_en_gem");
        var Window = DialogueWindowTable.ShowDialogue(1024);
        Window.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
        Window.ReplaceSymbolOfMessageText(times.ToString());

        Window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, delegate()
        {
            int gem = itemCollection.GetSoulGem();
            if (gem >= gemCost)
            {
                vip.addApTimes(gemCost, (List) =>
                {
                    if (List != null && List.Count > 0)
                    {
                        ItemTable.Item resItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(30300010);
                        // The amount shown is the player's maximum action points, e.g. 60 gives "x
                        // 60", rather than a VariableTable value.
                        int count =
                            DataCollectionFactory.CurrentPlayerData.MaxActionPoint;
                        var Window2 = DialogueWindowTable.ShowDialogue(1067);
                        Window2.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
                        Window2.ReplaceSymbolOfMessageText(resItem.name, "x " + count);
                        Window2.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
                        {
                            if (action != null)
                                action();
                            Window2.Close();
                        });
                    }
                });
            }
            else
            {
                // The static tip is used because no instance exists here to read _eventDelegate
                // from; its confirm always goes to GoToDeposit2.
                ShowTipDialog2(1007, null, true);
            }
            Window.Close();
        });
        Window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, delegate() { Window.Close(); });
    }

    /// <summary>
    /// With YesNo false, the window only closes on a click on itself; with true, confirm runs
    /// _eventDelegate or GoToDeposit and cancel just closes. A null times leaves the message text
    /// unchanged.
    /// </summary>
    void ShowTipDialog(int messageId, String times, bool YesNo = false)
    {
        var Window = DialogueWindowTable.ShowDialogue(messageId);
        Window.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
        if(times!=null)
            Window.ReplaceSymbolOfMessageText(times);
        if (!YesNo)
        {
            Window.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
            {
                Window.Close();
            });
        }
        else
        {
            Window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, delegate()
            {
                if (_eventDelegate != null)
                {
                    _eventDelegate.Execute();
                }
                else
                {
                    GoToDeposit();
                }
                Window.Close();
            });
            Window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, delegate() { Window.Close(); });
        }
    }

    /// <summary>
    /// The collection and player data are fetched again if still null, so this works even before
    /// Awake. Values go through the properties, so clamping and label updates apply; a source that
    /// is still null leaves its counters unchanged.
    /// </summary>
    public void UpdateTopBar()
    {
        if (ownItemCollection == null)
        {
            ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance
                .GetDataCollection<OwnItemCollection>();
        }
        if (playerData == null)
        playerData = DataCollectionFactory.CurrentPlayerData;

        if (ownItemCollection != null)
        {
            Gem = ownItemCollection.GetSoulGem();
            Gold = ownItemCollection.GetGold();
            Token = ownItemCollection.GetToken();
            Rune = ownItemCollection.GetRune();
        }
        if (playerData != null)
        {
            AP = playerData.ActionPoint;
        }
    }
    /// <summary>
    /// The broadcast asks the "TransformHandler" listener to bring up PanelDeposit; onEnd then
    /// hides the quest panel, player UI and this bar, and only then installs OnBack, since
    /// PanelDeposit.Instance is used after the transition.
    /// </summary>
    void GoToDeposit()
    {
        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new Type[] { typeof(PanelDeposit) },
            onEnd = () =>
            {
                if (PanelQuest.IsAwake)
                {
                    PanelQuest.Quit();
                }
                Player.Instance.Hide();
                // TopBar is this object's transform, so the bar stays hidden until OnBack shows it
                // again.
                TopBar.gameObject.SetActive(false);
                Player.Instance.CurrentRemainPanel.Hide();
                PanelDeposit.Instance.OnBack = () =>
                {
                    PanelDeposit.Quit();
                    TopBar.gameObject.SetActive(true);
                    Player.Instance.Show();
                    Player.Instance.CurrentRemainPanel.Show();
                    Player.Instance.Show();
                    // After the restore, whichever of PanelCountries or PanelSpecialMap is awake
                    // gets HideBack(true), with PanelCountries checked first; the special map also
                    // hides the base status again.
                    if (PanelCountries.IsAwake)
                    {
                        PanelCountries.Instance.HideBack(true);
                    }
                    else if (PanelSpecialMap.IsAwake)
                    {
                        PanelSpecialMap.Instance.HideBack(true);
                        Player.Instance.BaseStatus.Hide();
                    }
                };
            }
        });
    }

    /// <summary>
    /// Same transition as GoToDeposit, but with no instance it neither hides nor restores a top
    /// bar.
    /// </summary>
    static void GoToDeposit2()
    {
        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new Type[] { typeof(PanelDeposit) },
            onEnd = () =>
            {
                if (PanelQuest.IsAwake)
                {
                    PanelQuest.Quit();
                }
                Player.Instance.Hide();
                Player.Instance.CurrentRemainPanel.Hide();
                PanelDeposit.Instance.OnBack = () =>
                {
                    PanelDeposit.Quit();
                    Player.Instance.Show();
                    Player.Instance.CurrentRemainPanel.Show();
                    Player.Instance.Show();
                    if (PanelCountries.IsAwake)
                    {
                        PanelCountries.Instance.HideBack(true);
                    }
                    else if (PanelSpecialMap.IsAwake)
                    {
                        PanelSpecialMap.Instance.HideBack(true);
                        Player.Instance.BaseStatus.Hide();
                    }
                };
            }
        });
    }

    /// <summary>
    /// Mirrors ShowTipDialog, except that confirm always calls GoToDeposit2, as a static method
    /// cannot read _eventDelegate.
    /// </summary>
    static void ShowTipDialog2(int messageId, String times, bool YesNo = false)
    {
        var Window = DialogueWindowTable.ShowDialogue(messageId);
        Window.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
        if (times != null)
            Window.ReplaceSymbolOfMessageText(times);
        if (!YesNo)
        {
            Window.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
            {
                Window.Close();
            });
        }
        else
        {
            Window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, delegate()
            {
                GoToDeposit2();
                Window.Close();
            });
            Window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, delegate() { Window.Close(); });
        }
    }

    /// <summary>
    /// Adjusts one displayed counter by item id and returns whether the id matched; a zero,
    /// negative or unknown id returns false and changes nothing. Only the local values and labels
    /// change, not the item collection, and the next UpdateTopBar overwrites them.
    /// </summary>
    public bool SetMaterialValueLabel(int itemId, int value, bool plus = true)
    {
        if (itemId > 0)
        {
            if (plus)
            {
                //currency
                if ((int) itemId == 30300001)
                {
                    Gem += value;
                }
                else if ((int) itemId == 30300004)
                {
                    Gold += value;
                }
                else if ((int) itemId == 30300002)
                {
                    Rune += value;
                }
                else if ((int) itemId == 30300003)
                {
                    Token += value;
                }
                else if ((int) itemId == 30300010)
                {
                    AP += value;
                }
                else
                    return false;
                return true;
            }
            else
            {
                //currency
                if ((int) itemId == 30300001)
                {
                    Gem -= value;
                }
                else if ((int) itemId == 30300004)
                {
                    Gold -= value;
                }
                else if ((int) itemId == 30300002)
                {
                    Rune -= value;
                }
                else if ((int) itemId == 30300003)
                {
                    Token -= value;
                }
                else if ((int) itemId == 30300010)
                {
                    AP -= value;
                }
                else
                    return false;
                return true;
            }
        }

        return false;
    }


    #endregion

}
