/*
 * Runs the pre-battle screen where the player first picks a helper card and then one of their
 * formation parties for a quest. PreLoad requests the icons, _Init finds the widgets and
 * subscribes to page recentering, and Run fills the helper grid from a friend list, falling back
 * to the teacher card. Clicking a helper calls GoToParty, and RunParty builds one page per party
 * and swaps the two views. Paging keeps m_selectTeam current. Enter installs the battle callback,
 * which sets the battle group and partner and then closes the panel. Reset and ClosingPanelNoClear
 * tear down pages and the static recenter subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardDefense;
using System;
using Renmeto.UnityEngine.NGUI.Extensions;

[Renmeto.UnityEngine.Prefab("Game/Party/PanelParty")]
public class PanelParty : BaseGamePanel<PanelParty>, IGamePanel
{
    private enum State
    {
        None,
        Loading,
    }

    GameObject selectPartyObj;
    GameObject SelectHelperObj;

    /// <summary>
    /// teamList and teamNo are parallel: index i holds the page object and the party number of the
    /// i-th page, and m_selectTeam indexes both.
    /// </summary>
    List<GameObject> teamList = new List<GameObject>();
    List<int> teamNo = new List<int>();

    GameObject itemA;

    UIGrid partyGrid;

    UIGrid friendGrid;

    UILabel questName;

    UILabel level;

    UITexture questIcon;

    UISprite Right;

    UISprite Left;

    int m_selectTeam = 0;

    public int SelectTeam
    {
        get { return m_selectTeam; }
    }

    int mItemId;
    string mNameStr;
    string mLvStr;
    string mIconStr;

    int mApCost;

    /// <summary>
    /// The chosen helper card, the friend's id, and whether the friend flag was set. GoBattle reads
    /// all three, and Reset clears the card and the flag.
    /// </summary>
    CardDefense.CardTable.Item selectHelper = null;
    int selectedFriendId = 0;
    private bool _selecthelperIsFriend = false;

    /// <summary>
    /// Three card ids whose small icons PreLoad requests ahead of time.
    /// </summary>
    int[] cha = new int[] { 10103200,
                            10103200,
                            10103200};
    int teacher_id;

    public List<FightFriendProto> fightFriends;

    FormationCollection formationCollection
    {
        get
        {
            return GetCollection<FormationCollection>();
        }
    }

    /// <summary>
    /// Decides where ClosingPanelNoClear goes: 1 or 2 broadcasts a return to the map panels.
    /// GoBattle sets 3 so that return is skipped.
    /// </summary>
    int BackToPanel = 0;

    /// <summary>
    /// Kept so the static OnRecenterAdded handler can be removed again. A second subscription would
    /// call ChangePage twice per recenter.
    /// </summary>
    UICenterOnChildPlus.RecenterEvent recenterAction;

    #region ActionName

    State mState;

    #region Delegate

    protected override System.Collections.IEnumerator OnRequest()
    {
        PreLoad();
        yield break;
    }

    protected override void RealInit()
    {
        _Init();
    }

    #endregion

    /// <summary>
    /// The quest background icon is requested only when the icon field is not "0", which marks no
    /// file.
    /// </summary>
    public void PreLoad(CardDefense.QuestTable.Item itemQuest, int panel = 1)
    {
        // bg icon
        if (!itemQuest.icon.Equals("0"))
            CardDefense.FileLoader.CheckAndRequest("Textures/Icons/" + itemQuest.icon, LoadType.FromCache);

        PreLoad();

        // Loading lasts one frame: OnKeepUpdate switches it back to None on its next call.
        mState = State.Loading;
    }

    public void PreLoad()
    {
        List<string> iconList = new List<string>();

        //friend icon
        for (int i = 0; i < 3; i++)
        {
            // iconList dedupes requests by file name, so three identical ids cause one request.
            CardDefense.CardTable.Item itemChara = CardDefense.DataTable<CardDefense.CardTable, CardDefense.CardTable.Item>.Instance.GetData(cha[i]);
            if (itemChara != null && !itemChara.smallFile.Equals("0"))
            {
                if (!iconList.Contains(itemChara.smallFile))
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + itemChara.smallFile, LoadType.FromCache);
                    iconList.Add(itemChara.smallFile);
                }
            }
            else
            {
                Debug.Log("No item or smallFile : id " + cha[i]);
            }
        }

        // chara icon
        formationCollection.Foreach((party, seat, oc) =>
        {            
            if (oc != null)
            {
                var item = oc.CardItem;
                if (item != null && !iconList.Contains(item.smallFile) && !item.smallFile.Equals("0"))
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + item.smallFile, LoadType.FromCache);
                    iconList.Add(item.smallFile);
                }
            }            
        });
    }

    protected override void OnKeepUpdate()
    {
        switch (mState)
        {
            case State.Loading:
                {
                    mState = State.None;
                }
                break;
        }
    }

    #endregion

    public void _Init()
    {
        // The teacher card is the fallback helper when there are no friends, and the fallback
        // partner in GoBattle.
        teacher_id = VariableTable.GetSystemValue<int>("teacher_id");

        selectPartyObj = transform.Find("SelectParty").gameObject;
        SelectHelperObj = transform.Find("FriendHelp").gameObject;

        Right = transform.Find("SelectParty/Front/Right").GetComponent<UISprite>();
        if (Right != null)
        {
            Right.alpha = 0;
        }

        Left = transform.Find("SelectParty/Front/Left").GetComponent<UISprite>();
        if (Left != null)
        {
            Left.alpha = 0;
        }

        // The template page placed in the scene is destroyed, so pages exist only as clones made
        // by RunParty.
        Transform originalItem = transform.Find("SelectParty/Scroll View/Grid/Item");
        if (originalItem != null)
        {
            itemA = originalItem.gameObject;
            Destroy(itemA);
        }

        partyGrid = selectPartyObj.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        friendGrid = SelectHelperObj.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();

        questName = transform.Find("SelectParty/name").GetComponent<UILabel>();

        level = transform.Find("SelectParty/Level").GetComponent<UILabel>();

        questIcon = transform.Find("SelectParty/questIcon").GetComponent<UITexture>();

        UICenterOnChildPlus.RecenterEvent action = new UICenterOnChildPlus.RecenterEvent((int number) =>
        {

            ChangePage(number);

        });

        // Removes any earlier handler before subscribing, so calling _Init again leaves exactly
        // one handler on the static event.
        if (recenterAction != null)
            UICenterOnChildPlus.OnRecenterAdded -= recenterAction;
        recenterAction = action;
        UICenterOnChildPlus.OnRecenterAdded += action;

        // Both views stay active: the party view fades out and the helper view shows at full
        // alpha, so helper selection comes first.
        selectPartyObj.SetActive(true);
        PlayTween.AlphaFadeOut(selectPartyObj, 0.1f, null);

        SelectHelperObj.SetActive(true);
        SelectHelperObj.SetAlpha(1f);
    }

    public void Run(QuestTable.Item item, List<FightFriendProto> friendData, int panel = 1)
    {
        // The AP cost is kept for Enter, which consumes it after starting the battle flow.
        mApCost = item.apCost;

        Run(item.id, item.name, item.level, item.icon, friendData, panel);
    }

    public void Run(int itemId, string nameStr, string lvStr, string iconStr, List<FightFriendProto> friendData, int panel = 1)
    {
        fightFriends = friendData;
        // A null or empty friend list produces one entry for the teacher card.
        if (fightFriends != null && fightFriends.Count != 0)
        {
            foreach (var data in fightFriends)
            {
                SetHelpers(data);
            }
        }
        else
        {
            SetupHelper();
        }

        friendGrid.Reposition();
        
        // Quest data is stored for RunParty, which runs later when a helper is clicked.
        mItemId = itemId;
        mNameStr = nameStr;
        mLvStr = lvStr;
        mIconStr = iconStr;
        BackToPanel = panel;
    }

    private void SetupHelper()
    {
        CardTable.Item itemFriend = CardTable.Instance.GetData(teacher_id);

        SetHelpers(itemFriend);
    }

    void SetHelpers(CardTable.Item friendItem)
    {
        GameObject clone = null;
        // Each call clones a new ItemFriend into the grid. Run does not clear earlier entries, and
        // the caller repositions the grid.
        GameObject prefab = Resources.Load<GameObject>("Game/Party/ItemFriend");
        clone = (GameObject)Instantiate(prefab);

        clone.transform.parent = friendGrid.transform;
        clone.transform.localPosition = new Vector3(0, 0, 0);
        clone.transform.localScale = new Vector3(1, 1, 1);

        Transform characterItem = clone.transform.FindChild("CharacterIcon");

        if (characterItem != null)
        {
            UICardIcon uiCharacterIcon = characterItem.GetComponent<UICardIcon>();

            // The icon is bound only when the card has a small file other than "0". The name label
            // is set either way.
            if (friendItem != null && !friendItem.smallFile.Equals("0"))
            {
                if (uiCharacterIcon != null)
                {
                    uiCharacterIcon.Bind(friendItem);

                    uiCharacterIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
                }
            }
        }

        UILabel labName = clone.transform.FindChild("PlayerName").GetComponent<UILabel>();
        labName.text = friendItem.name;

        UIImageButton imgButton = clone.transform.FindChild("Image Button").GetComponent<UIImageButton>();
        // The card travels on a UIItem added to the button. ClearActions first leaves exactly one
        // click action.
        UIItem uiitem = imgButton.gameObject.AddComponent<UIItem>();
        uiitem.ItemValue = friendItem;
        uiitem.ClearActions();
        uiitem.AddAction(UIItem.Trigger.OnClick, func =>
        {
            GoToParty((CardDefense.CardTable.Item)uiitem.ItemValue);
        });
    }

    void SetHelpers(FightFriendProto friendData)
    {
        // The friend's card data is mapped to OwnCardData. Binding the icon to it, not to the bare
        // table item, lets _ShowCardInfo read it back from Parameter.
        CardDefense.OwnCardData oc = friendData.FriendCard.MappingGet<CardDefense.OwnCardData>();
        var item = oc.CardItem;

        GameObject clone = null;
        GameObject prefab = Resources.Load<GameObject>("Game/Party/ItemFriend");
        clone = (GameObject)Instantiate(prefab);

        clone.transform.parent = friendGrid.transform;
        clone.transform.localPosition = new Vector3(0, 0, 0);
        clone.transform.localScale = new Vector3(1, 1, 1);

        Transform characterItem = clone.transform.FindChild("CharacterIcon");

        if (characterItem != null)
        {
            UICardIcon uiCharacterIcon = characterItem.GetComponent<UICardIcon>();

            if (item != null && !item.smallFile.Equals("0"))
            {
                if (uiCharacterIcon != null)
                {
                    uiCharacterIcon.Bind(oc);

                    uiCharacterIcon.ActiveComposition(UICardIcon.Composition.Cost, false);

                    // Tapping the icon opens card details, while the button below picks the
                    // helper.
                    uiCharacterIcon.eventListener.onClick += _ShowCardInfo;
                }
            }
        }

        UILabel labName = clone.transform.FindChild("PlayerName").GetComponent<UILabel>();
        labName.text = friendData.FriendName;

        long hour;
        long min;
        // The last login time is split into hour and minute values for the two labels.
        SocialUtility.ParseUnixTime(friendData.FriendLastLoginTime, out hour, out min);
        UILabel labHr = clone.transform.FindChild("TIME/HR").GetComponent<UILabel>();
        UILabel labMin = clone.transform.FindChild("TIME/MIN").GetComponent<UILabel>();
        labHr.text = hour.ToString();
        labMin.text = min.ToString();

        UIImageButton imgButton = clone.transform.FindChild("Image Button").GetComponent<UIImageButton>();
        UIItem uiitem = imgButton.gameObject.AddComponent<UIItem>();
        // ItemId holds the friend id cast to int, and ItemValue holds the whole proto for
        // GoToParty.
        uiitem.ItemId = (int)friendData.FriendId;
        uiitem.ItemValue = friendData;
        uiitem.ClearActions();
        uiitem.AddAction(UIItem.Trigger.OnClick, func =>
        {
            GoToParty(uiitem);
        });
    }

    private void _ShowCardInfo (GameObject item)
    {
        UICardIcon cardIcon = item.GetComponent<UICardIcon>();

        if (cardIcon != null)
        {
            // Assumes the icon was bound to an OwnCardData, as SetHelpers(FightFriendProto) does.
            OwnCardData ownCard = ((OwnCardData)cardIcon.Parameter);

            CardDefense.CardTable.Item card = ownCard.CardItem;

            // Artwork and model are requested, and the card and its weapon card are loaded, before
            // the card-info panel is shown.
            if (!Utils.IsBlank(card.cardFile))
            {
                FileLoader.CheckAndRequest("Textures/Artworks/" + card.cardFile, LoadType.FromCache);
            }

            if (!Utils.IsBlank(card.modelFile1))
            {
                FileLoader.CheckAndRequest(card.modelFile1, LoadType.FromCache);
            }

            card.Load(0);

            if (card.weaponCardid != 0)
            {
                CardDefense.CardTable.Item equip = DataTable<CardDefense.CardTable, CardDefense.CardTable.Item>.Instance.GetData(card.weaponCardid);
                if (equip != null)
                    equip.Load(0);
            }

            // onBegin hides this panel and fills PanelCardInfo with the equip button switched off.
            // onEnd then activates the info panel.
            Renmeto.UnityEngine.Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter
            {
                checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelCardInfo) },
                onBegin = () =>
                {
                    Hide();
                    PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.EquipButton, false);
                    PanelCardInfo.Instance.BindCurrentPlayerCard(((OwnCardData)cardIcon.Parameter));
                    PanelCardInfo.Instance.Render();
                },
                onEnd = () =>
                {
                    NGUITools.SetActive(PanelCardInfo.Instance.gameObject, true);
                }
            });
        }
    }

    public void GoToParty(CardTable.Item helper)
    {
        // The teacher path: the friend flag and id are not set here, so GoBattle sends no friend
        // selection.
        selectHelper = helper;
        RunParty(mItemId, mNameStr, mLvStr, mIconStr, helper);
    }

    public void GoToParty(UIItem uiitem)
    {
        var friendData = (FightFriendProto)uiitem.ItemValue;

        // Records the friend flag and id so GoBattle can report the chosen friend once the battle
        // starts.
        _selecthelperIsFriend = friendData.IsFriend;

        selectedFriendId = (int)friendData.FriendId;

        CardDefense.OwnCardData oc = friendData.FriendCard.MappingGet<CardDefense.OwnCardData>();

        selectHelper = oc.CardItem;

        RunParty(mItemId, mNameStr, mLvStr, mIconStr, selectHelper, friendData);
    }

    /// <summary>
    /// Parties opened.
    /// </summary>
    void RunParty(int ItemId, string nameStr, string lvStr, string iconStr, CardDefense.CardTable.Item helperItem, FightFriendProto friendData = null)
    {
        // Drops everything up to the first ")", so "(3)Forest" becomes "Forest". A name with no
        // ")" is shown unchanged.
        if (nameStr != null && nameStr.Contains(")"))
            nameStr = nameStr.Substring(nameStr.IndexOf(")") + 1);

        if (questName != null)
            questName.text = nameStr;

        if (level != null)
            level.text = "Lv. " + lvStr;

        // The icon path uses the stored mIconStr, not the iconStr parameter. If the texture fails
        // to load, the current texture is kept.
        Texture textureQuestIcon = FileLoader.Load<Texture>("Textures/Icons/" + mIconStr);
        if (textureQuestIcon != null)
        {
            questIcon.mainTexture = textureQuestIcon;
        }
        int old_party = 0;

        int number = 0;

        GameObject PartyItem = null;

        // Null when the helper came from the teacher path.
        QuestManager.Instance.ChoseHelper = friendData;

        // A new page starts whenever the party value differs from the previous entry. This starts
        // from 0, so entries must arrive grouped by party. Each page is offset 792 units along x
        // per earlier page: the third page sits at 1584.
        formationCollection.Foreach((party, seat, oc) =>
        {
            int winParty = (int)party;
            int npos = seat;

            if (old_party != winParty)
            {
                old_party = winParty;

                GameObject clone = null;
                GameObject prefab = Resources.Load<GameObject>("Game/Party/Item");
                clone = (GameObject)Instantiate(prefab);

                PartyItem = clone;

                clone.transform.parent = partyGrid.transform;
                clone.transform.localPosition = new Vector3(number * 792, 0, 0);
                clone.transform.localScale = new Vector3(1, 1, 1);

                teamList.Add(clone);
                teamNo.Add(winParty);

                UILabel PartyNumberLabel = clone.transform.Find("PartyNumber").GetComponent<UILabel>();
                if (PartyNumberLabel != null)
                {
                    PartyNumberLabel.text = old_party.ToString();
                }

                // Slot CharacterIcon5 of every page shows the chosen helper. The Name and Rank
                // labels come from the friend proto, or from the card's name and lv when there is
                // no proto.
                Transform selectItem = clone.transform.FindChild("CharacterIcon5");
                if (selectItem != null)
                {
                    UICardIcon uiCharacterIcon = selectItem.GetComponent<UICardIcon>();
                    if (uiCharacterIcon != null && helperItem != null)
                    {
                        uiCharacterIcon.Bind(helperItem);

                        uiCharacterIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
                    }
                }

                UILabel npcName = clone.transform.Find("Name").GetComponent<UILabel>();
                UILabel npcLevel = clone.transform.Find("Rank").GetComponent<UILabel>();

                if (npcName != null && npcLevel != null)
                {
                    if (friendData != null)
                    {
                        npcName.text = friendData.FriendName;
                        npcLevel.text = friendData.FriendRank.ToString();
                    }
                    else
                    {
                        npcName.text = helperItem.name;
                        npcLevel.text = helperItem.lv.ToString();
                    }
                }

                number++;
            }

            if (oc != null)
            {
                var item = oc.CardItem;

                // Seat -1 is skipped. Seat 0 is mapped to 1, so seats 0 and 1 both fill
                // CharacterIcon1 and LV1, while seat 3 fills CharacterIcon3 and LV3.
                if (item != null && npos != -1)
                {
                    if (npos == 0)
                        npos = 1;

                    CardDefense.CardTable.Item itemUnit = item;

                    string charaN = "CharacterIcon" + npos.ToString();

                    Transform selectItem = PartyItem.transform.FindChild(charaN);

                    if (selectItem != null)
                    {
                        selectItem.gameObject.SetActive(true);

                        UICardIcon uiCharacterIcon = selectItem.GetComponent<UICardIcon>();
                        if (uiCharacterIcon != null)
                        {
                            uiCharacterIcon.Bind(itemUnit);

                            uiCharacterIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
                        }
                    }

                    // Every label on the page is scanned, and only the one named for this seat
                    // gets the card's level.
                    UILabel[] labelList = PartyItem.GetComponentsInChildren<UILabel>();



                    foreach (UILabel label in labelList)
                    {
                        string LName = "LV" + npos;
                        if (label.name.Equals(LName))
                        {
                            label.text = "Lv. " + itemUnit.lv.ToString();
                        }
                    }
                }
            }
            
        });

        // Recentering the grid selects a page, and the fade then shows the party view in place of
        // the helper view.
        UICenterOnChildPlus child = partyGrid.GetComponent<UICenterOnChildPlus>();
        if (child != null)
        {
            child.Recenter();
        }

        PlayTween.AlphaFadeIn(selectPartyObj, 0.5f, null);

        PlayTween.AlphaFadeOut(SelectHelperObj, 0.5f, null);
    }

    /// <summary>
    /// Go affirm.
    /// </summary>
    public void Enter()
    {
        // mItemId stays 0 until Run stores a quest, so Enter does nothing before Run.
        if (mItemId == 0)
        {
            Debug.Log("mItemId = 0.");
            return;
        }

        int SelectPartyNumber = teamNo[m_selectTeam];
        Debug.Log("SelectTeam : " + SelectPartyNumber);

        // GoBattle assigns PlayerBaseStatus.Instance.OnFinish before the AP cost is consumed.
        GoBattle();

        PlayerBaseStatus.Instance.Consume(mApCost);
    }

    /// <summary>
    /// Go battle.
    /// </summary>
    void GoBattle()
    {
        QuestManager.Instance.IsParty = true;

        // Disabling every collider under the party view blocks further taps while the battle flow
        // starts.
        BoxCollider[] BoxColliderList = selectPartyObj.GetComponentsInChildren<BoxCollider>();

        foreach (BoxCollider child in BoxColliderList)
        {
            child.enabled = false;
        }

        PlayerBaseStatus.Instance.OnFinish = () =>
        {
            CardTable.Item itemFriend = selectHelper;

            // A valid page index picks that page's party as the battle group. Otherwise the master
            // group is used.
            if (m_selectTeam >= 0 && m_selectTeam < teamNo.Count)
            {
                formationCollection.SelectBattleGroup = AlbeRex.EnumUtils.GetEnumValue<FormationGroup>(teamNo[m_selectTeam]);
            }
            else
            {
                formationCollection.SelectBattleGroup = formationCollection.MasterGroup;
            }

            // With no helper chosen, the teacher card is used. The partner gets a clone of the
            // card item, not the table entry itself.
            if (itemFriend == null)
                itemFriend = CardTable.Instance.GetData(teacher_id);

            formationCollection.JoinBattlePartner(new OwnCardData[] { 
                new CardDefense.OwnCardData 
                { CardId = itemFriend.id, CardItem = itemFriend.CloneItem()}});
            if (_selecthelperIsFriend && selectedFriendId != 0)
            {
                FightFriendCollection fightFriendCollection = DataCollectionFactory.Instance.GetDataCollection<FightFriendCollection>();
                fightFriendCollection.SelectFightFriendCommand(selectedFriendId, null);
            }
            Hide();

            Player.Instance.Hide();

            QuestManager.Instance.IsParty = false;

            // Setting 3 makes ClosingPanelNoClear skip the return-to-map broadcast, because the
            // quest event runs next.
            BackToPanel = 3;

            ClosingPanelNoClear();

            QuestManager.Instance.RunEvent();
        };
    }

    /// <summary>
    /// Chs the page.
    /// </summary>
    /// <param name="number">Number.</param>
    void ChangePage(int number)
    {
        // With 3 pages: page 0 shows only the right arrow, page 1 shows both, and page 2 shows
        // only the left arrow. With no pages both stay hidden.
        if (teamList.Count != 0 && teamList.Count - 1 > number)
        {
            Right.alpha = 1;
        }
        else
        {
            Right.alpha = 0;
        }
        if (teamList.Count != 0 && number > 0)
        {
            Left.alpha = 1;
        }
        else
        {
            Left.alpha = 0;
        }

        m_selectTeam = number;
    }

    public void ReturnFriendHelp()
    {
        // Destroys the party pages and goes back to the helper list, which is kept as it was.
        Reset();
        UICenterOnChildPlus child = partyGrid.GetComponent<UICenterOnChildPlus>();
        if (child != null)
        {
            child.Recenter();
        }
        PlayTween.AlphaFadeOut(selectPartyObj, 0.5f, null);
        PlayTween.AlphaFadeIn(SelectHelperObj, 0.5f, null);
    }

    /// <summary>
    /// Closings the panel no clear.
    /// </summary>
    public void ClosingPanelNoClear()
    {
        Reset();

        gameObject.SetActive(false);

        // Only values 1 and 2 trigger the broadcast. It reopens the special map or the countries
        // panel, based on Player.CurrentRemain, and releases all resources.
        if (BackToPanel == 1 || BackToPanel == 2)
        {
            Renmeto.UnityEngine.Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter
            {
                checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelQuest), Player.Instance.CurrentRemainType },
                releaseAllResource = true,
                onEnd = () =>
                {
                    if (Player.Instance.CurrentRemain == Player.Remain.SpecialMap)
                    {
                        PanelSpecialMap.Instance.Show();
                        PanelSpecialMap.Instance.HideBack(false);
                    }
                    else
                    {
                        PanelCountries.Instance.Show();
                        PanelCountries.Instance.HideBack(false);
                    }
                    Player.Instance.Hide();
                }
            });
        }

        BackToPanel = 0;

        // Unsubscribes the static recenter handler so a closed panel no longer receives ChangePage
        // calls.
        if (recenterAction != null)
        {
            UICenterOnChildPlus.OnRecenterAdded -= recenterAction;
            recenterAction = null;
        }

        PanelCardInfo.Quit();
        PanelParty.Quit();
    }

    /// <summary>
    /// Closings the panel.
    /// </summary>
    public void ClosingPanel()
    {
        // Unlike ClosingPanelNoClear, this also clears the QuestManager queue first.
        QuestManager.Instance.ClearQueue();

        ClosingPanelNoClear();
    }

    /// <summary>
    /// Reset data.
    /// </summary>
    void Reset()
    {
        // Destroys the page clones and empties both parallel lists so the next RunParty starts
        // from index 0.
        teamList.ForEach(obj => Destroy(obj));
        teamList.Clear();

        teamNo.Clear();

        m_selectTeam = 0;

        selectHelper = null;
        _selecthelperIsFriend = false;
    }

    #region Interface

    /// <summary>
    /// Explicit interface members that forward to the inherited MonoBehaviour and base-panel
    /// members.
    /// </summary>
    void IGamePanel.Init()
    {
        Init();
    }

    UnityEngine.Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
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
