/*
 * Runs the PVP screen. It lets the player cycle through their formation parties, shows up to three
 * rival teams with one visible at a time, and starts a PVP battle against the selected rival.
 * PreLoad collects party numbers and requests icon textures, then _Init finds the UI elements and
 * shows a first party. ChangeRivalsTeam fetches rivals inside a "TransformHandler" transition,
 * SetRivals turns them into RivalsInfo records and requests their icons, and OnKeepUpdate calls
 * ShowRivals once the file loader is idle. GoChallenge creates a fight whose callback, PVPBattle,
 * asks the server to start and, on success, passes the rival's heroes on and closes the panel.
 */
using UnityEngine;
using System.Collections;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using CardDefense;
using System.Collections.Generic;
using System;
using AlbeRex;
using Renmeto.UnityEngine.Extensions;

[Prefab("Game/Pvp/PVP")]
public class PanelPVP : BaseGamePanel<PanelPVP>, IGamePanel
{
    /// <summary>
    /// Party numbers found by PreLoad, in the order Foreach reports them; teamNumber is an index
    /// into this list, not a party number.
    /// </summary>
    private List<int> teamNumberList = new List<int>();
    private UITexture myCharacterLeader;
    private UICardIcon[] myCharacters;
    private int teamNumber = 0;

    /// <summary>
    /// Shown in myFightRankLb each time SetRivals(pvpList) finishes; this class only reads it.
    /// </summary>
    public static long piace = 0;

    UILabel myRankLb;
    UILabel myFightRankLb;
    UILabel teamNumberLb;

    /// <summary>
    /// Keyed 0..2, the same index used by rivalsObj, rivalsIconList and the rival label lists, so
    /// one index selects a rival's data and its widgets together.
    /// </summary>
    private Dictionary<int, RivalsInfo> rivalsTeamList = new Dictionary<int, RivalsInfo>();
    private Dictionary<int, List<UICardIcon>> rivalsIconList = new Dictionary<int, List<UICardIcon>>();
    private List<Transform> rivalsObj = new List<Transform>();
    private List<UISprite> rivalsFoucs = new List<UISprite>();
    /// <summary>
    /// Index of the rival team currently shown and focused, starting at the middle entry (1);
    /// PVPBattle uses it to choose the opponent.
    /// </summary>
    private int selectRivalsTeam = 1;

    /// <summary>
    /// Set by SetRivals when new rival data is ready and cleared by OnKeepUpdate just before
    /// ShowRivals, so each batch of rivals is drawn once.
    /// </summary>
    bool rivalIsFinished = false;
    /// <summary>
    /// Number of rivalsTeamList entries that ShowRivals fills, matching the count the last
    /// SetRivals produced.
    /// </summary>
    int rivalCount = 0;

    private List<UITexture> rivalLeader = new List<UITexture>();
    private List<UILabel> rivalName = new List<UILabel>();
    private List<UILabel> rivalRank = new List<UILabel>();
    private List<UILabel> rivalFightRank = new List<UILabel>();

    /// <summary>
    /// One rival's data. The hero list feeds the fight and the card list feeds the icons, and
    /// leaderItem is the first card that was kept.
    /// </summary>
    public class RivalsInfo
    {
        public long playerId = 0;
        public CardTable.Item leaderItem;
        public int Rank;
        public int fight_rank;
        public string Name;
        public List<HeroPreparedData> pvpHeroPreparedDatas;
        public List<CardTable.Item> rivalsCharacterList = new List<CardTable.Item>();
    }

    #region Properties

    /// <summary>
    /// Looked up through GetCollection on every access rather than stored in a field.
    /// </summary>
    CardDefense.FormationCollection formationCollection { get { return GetCollection<CardDefense.FormationCollection>(); } }

    #endregion

    #region BaseGameSence

    /// <summary>
    /// PreLoad runs synchronously, so the coroutine finishes at once with the party list filled and
    /// icon requests queued.
    /// </summary>
    protected override IEnumerator OnRequest()
    {
        PreLoad();
        yield break;
    }

    /// <summary>
    /// _Init reads teamNumberList, so PreLoad must have filled it first.
    /// </summary>
    protected override void RealInit()
    {
        _Init();
    }

    /// <summary>
    /// Adds a party number whenever it differs from the previous one seen. Because the tracker
    /// starts at 0, a leading party 0 is never added. Each distinct icon file other than "0" is
    /// requested once.
    /// </summary>
    public void PreLoad()
    {
        List<string> iconList = new List<string>();

        int partyNumber = 0;

        formationCollection.Foreach((party, seat, oc) =>
        {
            if ((int)party != partyNumber)
            {
                teamNumberList.Add((int)party);
                partyNumber = (int)party;
            }

            var cdata = oc.CardItem;
            if (!iconList.Contains(cdata.smallFile) && !cdata.smallFile.Equals("0"))
            {
                FileLoader.CheckAndRequest("Textures/Icons/" + cdata.smallFile, LoadType.FromCache);
                iconList.Add(cdata.smallFile);
            }
        });
    }

    #endregion

    #region Init

    /// <summary>
    /// Looks up every widget by hierarchy path, so renaming a child in the prefab breaks these Find
    /// calls. It shows the first listed party when the list contains 0 and party 1 otherwise, then
    /// wires three rival slots, each with four icons.
    /// </summary>
    public void _Init()
    {
        UIButton changeTeamBtn = transform.Find("PVPBg/MyTeamChangeBtn").GetComponent<UIButton>();
        changeTeamBtn.AddClickEvent(ChangeMyTeamNumber);

        teamNumberLb = transform.Find("PVPBg/MyTeamsTxt").GetComponent<UILabel>();

        //---Player My Leader Information-----
        UILabel myCharacterName = transform.Find("PVPBg/MyLeaderInfo/CharacterName").GetComponent<UILabel>();
        myCharacterName.text = "Player 1";
        myRankLb = transform.Find("PVPBg/MyLeaderInfo/RankTxt").GetComponent<UILabel>();
        myRankLb.text = playerData.Rank.ToString();
        myFightRankLb = transform.Find("PVPBg/MyLeaderInfo/OrderTxt").GetComponent<UILabel>();
        myFightRankLb.text = Player.Instance.Data.FightRank.ToString();
        myCharacterLeader = transform.Find("PVPBg/MyLeaderInfo/CharacterPic").GetComponent<UITexture>();    

        //---Player My Team Information-----
        myCharacters = new UICardIcon[4];
        // Icons are named CharacterIcon01..04, so slot i uses the suffix i + 1.
        for (int i = 0; i < 4; i++)
        {
            myCharacters[i] = transform.Find("PVPBg/MyTeamList/CharacterIcon0" + (i + 1)).GetComponent<UICardIcon>();           
        }
        if(teamNumberList.Contains(0))
            SetMyTeam(teamNumberList[0]);
        else
            SetMyTeam();

        // Each rival slot q (0..2) maps to the objects Opponent(q+1) and Team0(q+1).
        for (int q = 0; q < 3; q++)
        {
            var path = "PVPBg/PlayersCharacterTab/Opponent" + (q + 1);

            //---Player Rival Information-----

            rivalLeader.Add(transform.Find(path + "/CharacterPic").GetComponent<UITexture>());
            rivalName.Add(transform.Find(path + "/CharacterName").GetComponent<UILabel>());
            rivalRank.Add(transform.Find(path + "/RankTxt").GetComponent<UILabel>());
            rivalFightRank.Add(transform.Find(path + "/OrderTxt").GetComponent<UILabel>());

            rivalsFoucs.Add(transform.Find(path + "/Focus").GetComponent<UISprite>());

            UIButton tmpBtn = transform.Find(path).GetComponent<UIButton>();
            // A per-iteration copy, so each button's lambda keeps its own index rather than the
            // loop variable's final value.
            int selectNumber = q;
            tmpBtn.AddClickEvent(() =>
            {
                SelectRivalsTeam(selectNumber);
            });


            //---Player Rival Team-----
            List<UICardIcon> rivIcons = new List<UICardIcon>();


            path = "PVPBg/PlayersTeamList/Team0" + (q + 1);
            rivalsObj.Add(this.transform.Find(path));

            for (int c = 0; c < 4; c++)
                rivIcons.Add(transform.Find(path + "/CharacterIcon0" + (c + 1)).GetComponent<UICardIcon>());

            rivalsIconList.Add(q, rivIcons);
        }

    }

    #endregion

    #region MyTeamInformation

    /// <summary>
    /// Steps the index forward and wraps to the start after the last entry, so with three parties
    /// index 2 goes back to 0.
    /// </summary>
    void ChangeMyTeamNumber()
    {
        if (teamNumber >= teamNumberList.Count - 1)
            teamNumber = 0;
        else
            teamNumber++;

        SetMyTeam(teamNumberList[teamNumber]);
    }

    /// <summary>
    /// Hides all four icons, then shows only the seats of the matching party. Seat -1 is skipped
    /// and seat 0 is treated as seat 1, so both fill the first icon and set the leader picture.
    /// Seat 3 goes to myCharacters[2].
    /// </summary>
    void SetMyTeam(int number = 1)
    {
        for (int i = 0; i < 4; i++)
            myCharacters[i].gameObject.SetActive(false);

        teamNumberLb.text = "Team" + number;

        formationCollection.Foreach((party, seatNo, oc) =>
        {
            var g = (int)party;
            var cardData = oc.CardItem;

            if (number == g)
            {
                if (cardData != null)
                {
                    if (seatNo != -1)
                    {
                        if (seatNo == 0)
                            seatNo = 1;

                        var icon = cardData;

                        if (seatNo == 1)
                            myCharacterLeader.mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + icon.smallFile);

                        if (myCharacters[seatNo - 1] != null)
                        {
                            myCharacters[seatNo - 1].gameObject.SetActive(true);

                            myCharacters[seatNo - 1].Bind(icon);
                            myCharacters[seatNo - 1].ActiveComposition(UICardIcon.Composition.Lv, false);
                            myCharacters[seatNo - 1].ActiveComposition(UICardIcon.Composition.Cost, false);
                        }
                    }
                }
            }
        });

    }
    #endregion

    #region Rivals
    /// <summary>
    /// onEnd reads protoList, so it depends on GetRivals's callback having assigned it by the time
    /// the transition ends. onEnd moves the selection back to the middle rival, clears old data and
    /// icons, then rebuilds.
    /// </summary>
    public void ChangeRivalsTeam()
    {
        List<PvpProto> protoList = null;

        var p = new TransformParameter()
        {
            showType = BetterWaitPanel.ShowType.AlphaBackground,
            onBegin = delegate
            {
                PvpCollection pvpCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PvpCollection>();
                pvpCollection.GetRivals((list) =>
                {
                    protoList = list;
                });
            },
            onEnd = delegate
            {
                rivalsObj[selectRivalsTeam].gameObject.SetActive(false);
                rivalsFoucs[selectRivalsTeam].gameObject.SetActive(false);
                selectRivalsTeam = 1;
                rivalsObj[selectRivalsTeam].gameObject.SetActive(true);
                rivalsFoucs[selectRivalsTeam].gameObject.SetActive(true);

                rivalsTeamList.Clear();

                for (int j = 0; j < 3; j++)
                {
                    var char_list = rivalsIconList[j];

                    for (int i = 0; i < 4; i++)
                        char_list[i].Clear();
                }

                SetRivals(protoList);
            },
        };

        Messenger.Broadcast<EventArgs>("TransformHandler", p);
    }

    /// <summary>
    /// Builds three generated rivals with random names. A rank from frandom.Next(1, 101) selects a
    /// FakePlayerTable entry, which supplies the fight rank, hero rarities and hero levels.
    /// </summary>
    void SetRivals()
    {
        for (int q = 0; q < 3; q++)
        {
            rivalsObj[q].gameObject.SetActive(true);

            RivalsInfo rivalsData = new RivalsInfo();

            //Name

            string tmpName = AutoNameTable.Instance.Random();

            rivalsData.Name = tmpName;

            System.DateTime nowTime = System.DateTime.Now;
            FastRandom frandom;

            frandom = new FastRandom(nowTime.Millisecond);

            int rank = frandom.Next(1, 101);
            int deckMaxCount = 20;

            rivalsData.Rank = rank;

            //fightrank
            var fakePlayerData = FakePlayerTable.Instance.Random(rank);

            Debug.Log(string.Format("id {0}  rank {1}  fightRank {2}", fakePlayerData.id, fakePlayerData.rank, fakePlayerData.fightRank));
            rivalsData.fight_rank = fakePlayerData.fightRank;
            rivalFightRank[q].text = rivalsData.fight_rank.ToString();

            List<HeroPreparedData> dataList = new List<HeroPreparedData>();
            // Counts cards per class digit; the digit is the tens digit of classType, so classType
            // 123 gives 123 / 10 % 10 = 2.
            var counts = new int[10];
            int failCount = 0;
            int maxFailCount = 0;

            int pos = 0;

            var characterList = rivalsData.rivalsCharacterList;

            for (var i = 0; i < fakePlayerData.heroRarities.Length; i++)
            {

                var rarity = fakePlayerData.heroRarities[i];

                var cdata = CardTable.Instance.RandomByRarity(rarity);
                if (cdata == null)
                {
                    Debug.LogError(string.Format("cdata == null rarity {0}", rarity));
                    continue;
                }
                int idx = cdata.classType / 10 % 10;
                // A repeated class retries the same slot: --i undoes the loop's increment.
                // failCount is not reset between slots, so after 20 retries in total for this
                // rival the duplicate is accepted and the counter restarts.
                if (counts[idx] >= 1)
                {
                    if (failCount >= deckMaxCount)
                    {
                        Debug.LogError(string.Format("Always the same class"));
                        failCount = 0;
                    }
                    else
                    {
                        --i;
                        failCount++;
                        maxFailCount = Mathf.Max(maxFailCount, failCount);
                        continue;
                    }
                }

                counts[idx]++;

                cdata = cdata.CloneItem();

                FileLoader.CheckAndRequest("Textures/Icons/" + cdata.smallFile, LoadType.FromCache);
                // Raises the cloned card by the difference between the target level and its
                // current level, so a level 1 card with target 5 gains 4.
                CardLevelUp.Instance.LevelUp(cdata, (int)fakePlayerData.heroLevels[i] - cdata.lv);
                Debug.Log(string.Format("{0} r {1} lv {2} classType {3}", cdata.name, cdata.rarity, cdata.lv, cdata.classType));
                // pos only counts cards that were kept, so skipped slots leave no gaps.
                dataList.Add(new HeroPreparedData() { pos = pos++, chrData = cdata, weaponData = CardTable.Instance.GetData(cdata.weaponCardid) });
                characterList.Add(cdata);
                rivalsData.pvpHeroPreparedDatas = dataList;
            }

            rivalsData.leaderItem = characterList[0];

            rivalsTeamList.Add(q, rivalsData);
            Debug.Log(string.Format("retry {0}", maxFailCount));


        }


        // Only the middle team stays visible, matching the default selection.
        rivalsObj[0].gameObject.SetActive(false);
        rivalsObj[2].gameObject.SetActive(false);
        rivalIsFinished = true;
        rivalCount = 3;
    }

    /// <summary>
    /// Builds one RivalsInfo per server entry with the server's player id, rank and piace as the
    /// fight rank, but with a random name. Empty card slots are skipped and each card is cloned.
    /// </summary>
    public void SetRivals(List<PvpProto> pvpList)
    {
        Debug.Log("pvpList.Count = " + pvpList.Count);
        rivalCount = pvpList.Count;

        for (int q = 0; q < pvpList.Count; q++)
        {
            rivalsObj[q].gameObject.SetActive(true);

            RivalsInfo rivalsData = new RivalsInfo();

            //Name

            string tmpName = AutoNameTable.Instance.Random();

            rivalsData.Name = tmpName;

            rivalsData.playerId = pvpList[q].rivalPlayer.Id;

            int rivalRankData = pvpList[q].rivalPlayer.Rank;

            rivalsData.Rank = rivalRankData;

            rivalsData.fight_rank = pvpList[q].piace;
            rivalFightRank[q].text = rivalsData.fight_rank.ToString();

            OwnCardData card1 = null;
            OwnCardData card2 = null;
            OwnCardData card3 = null;
            OwnCardData card4 = null;

            // Each of the four card fields may be null and is mapped to OwnCardData only when
            // present.
            if (pvpList[q].card1 != null)
                card1 = pvpList[q].card1.MappingGet<OwnCardData>();

            if (pvpList[q].card2 != null)
                card2 = pvpList[q].card2.MappingGet<OwnCardData>();

            if (pvpList[q].card3 != null)
                card3 = pvpList[q].card3.MappingGet<OwnCardData>();

            if (pvpList[q].card4 != null)
                card4 = pvpList[q].card4.MappingGet<OwnCardData>();

            OwnCardData[] ownArray = { card1, card2, card3, card4 };


            List<HeroPreparedData> dataList = new List<HeroPreparedData>();

            int pos = 0;

            var characterList = rivalsData.rivalsCharacterList;

            // Null cards and cards without a CardItem are skipped, so characterList and the hero
            // positions hold only the cards that are present, packed from 0.
            for (var i = 0; i < 4; i++)
            {
                if (ownArray[i] == null)
                {
                    Debug.Log(string.Format("ownCards == null pos {0}", i));
                    continue;
                }
                var cdata = ownArray[i].CardItem;

                if (cdata == null)
                {
                    Debug.Log(string.Format("cdata == null pos {0}", i));
                    continue;
                }

                cdata = cdata.CloneItem();

                FileLoader.CheckAndRequest("Textures/Icons/" + cdata.smallFile, LoadType.FromCache);
                Debug.Log(string.Format("{0} r {1} lv {2} classType {3}", cdata.name, cdata.rarity, cdata.lv, cdata.classType));
                dataList.Add(new HeroPreparedData() { pos = pos++, chrData = cdata, weaponData = CardTable.Instance.GetData(cdata.weaponCardid) });
                characterList.Add(cdata);
                rivalsData.pvpHeroPreparedDatas = dataList;
            }

            rivalsData.leaderItem = characterList[0];

            Debug.Log("index = " + q);
            rivalsTeamList.Add(q, rivalsData);
        }

        // Hides the first and third team objects, leaving the middle one shown to match the
        // selection reset in ChangeRivalsTeam.
        rivalsObj[0].gameObject.SetActive(false);
        rivalsObj[2].gameObject.SetActive(false);

        myFightRankLb.text = piace.ToString();
       

        rivalIsFinished = true;
    }

    /// <summary>
    /// Writes the name and rank labels and binds icons for the first rivalCount rivals. The leader
    /// picture uses the first card's icon, loaded with FileLoader.Load, which is why OnKeepUpdate
    /// waits for the loader. Icons are filled in order from slot 0.
    /// </summary>
    void ShowRivals()
    {
        Debug.Log("Show Rivals");

        for (int i = 0; i < rivalCount; i++)
        {
            rivalName[i].text = rivalsTeamList[i].Name;
            rivalRank[i].text = rivalsTeamList[i].Rank.ToString();
            var charList = rivalsTeamList[i].rivalsCharacterList;
            var playersIconList = rivalsIconList[i];

            rivalLeader[i].mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + charList[0].smallFile);

            for (int j = 0; j < charList.Count; j++)
            {

                if (charList[j] != null)
                {
                    playersIconList[j].Bind(charList[j]);
                    playersIconList[j].ActiveComposition(UICardIcon.Composition.Lv, false);
                    playersIconList[j].ActiveComposition(UICardIcon.Composition.Cost, false);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the index is already selected; otherwise swaps the team object and focus
    /// sprite from the old index to the new one.
    /// </summary>
    public void SelectRivalsTeam(int index = 1)
    {
        if (selectRivalsTeam == index)
            return;
        Debug.Log("index : " + index);
        Debug.Log("selectRivalsTeam : " + selectRivalsTeam);

        rivalsObj[selectRivalsTeam].gameObject.SetActive(false);
        rivalsObj[index].gameObject.SetActive(true);
        rivalsFoucs[selectRivalsTeam].gameObject.SetActive(false);
        rivalsFoucs[index].gameObject.SetActive(true);

        selectRivalsTeam = index;
    }

    #endregion

    /// <summary>
    /// Quest 117's battle1 goes to Fight.Create together with PVPBattle as its callback.
    /// </summary>
    public void GoChallenge()
    {
        
        QuestTable.Item qt = QuestTable.Instance.GetData(117);
        Fight.Create(
            qt.battle1,
            null,
            PVPBattle
        );
    }

    /// <summary>
    /// Sends the chosen party number and the selected rival's player id to BattleStart. Only a
    /// result of 1 passes the rival's heroes and the chosen formation group on, calls
    /// QuestManager.PVPBattle, runs the callback and closes this panel; any other result leaves
    /// everything unchanged.
    /// </summary>
    public void PVPBattle(System.Action callback = null)
    {
        var pid = rivalsTeamList[selectRivalsTeam].playerId;
        PvpCollection pvpCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PvpCollection>();
        pvpCollection.BattleStart(teamNumberList[teamNumber], pid, (result) =>
        {

            if (result == 1)
            {
                Fight.pvpHeroPreparedDatas = rivalsTeamList[selectRivalsTeam].pvpHeroPreparedDatas;
                var cFormationCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<FormationCollection>();
                cFormationCollection.SelectBattleGroup = teamNumberList[teamNumber].GetEnumValue<FormationGroup>();

                QuestManager.Instance.PVPBattle(selectRivalsTeam, rivalsTeamList);
                if (callback != null)
                    callback();
                PanelPVP.Quit();
            }
        });
    }

    /// <summary>
    /// When the transition ends, this panel is destroyed and the panel stored in
    /// Player.Instance.CurrentRemainPanel is shown again, along with the player.
    /// </summary>
    public void Back()
    {
        var p = new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] {
                    Player.Instance.CurrentRemainType
                },
            releaseAllResource = true,
            onEnd = delegate
            {
                this.gameObject.Destroy();
                Player.Instance.CurrentRemainPanel.Show();
                Player.Instance.Show();
            },
        };

        Messenger.Broadcast<EventArgs>("TransformHandler", p);
    }

    /// <summary>
    /// Polled every update. The flag is cleared before ShowRivals so the rivals are drawn only once
    /// per SetRivals call, and only after pending file loads finish.
    /// </summary>
    protected override void OnKeepUpdate()
    {
        if (FileLoader.isDone && rivalIsFinished)
        {
            rivalIsFinished = false;
            ShowRivals();
        }

        base.OnKeepUpdate();
    }

    /// <summary>
    /// Fetches records in onBegin and, in onEnd, builds the record list from them, so this relies
    /// on the fetch callback having run before the transition ends.
    /// </summary>
    public void OpenBattleRecord()
    {
        List<BattleRecordProto> recordList = null;
        var p = new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] {
                    typeof(PanelBattleRecord)
                },
            onBegin = delegate
            {
                PvpCollection pvpCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PvpCollection>();
                pvpCollection.GetBattleRecord((list) =>
                {
                    recordList = list;
                });
            },
            onEnd = delegate
            {
                PanelBattleRecord.Instance.CreateRivalItem(recordList);
                PanelBattleRecord.Instance.Show();
            },
        };

        Messenger.Broadcast<EventArgs>("TransformHandler", p);
    }

    /// <summary>
    /// Makes sure the leaderboard panel exists before showing it, with no data request of its own.
    /// </summary>
    public void OpenLeaderboard()
    {
        var p = new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] {
                    typeof(PanelLeaderBoard)
                },
            onEnd = delegate
            {
                PanelLeaderBoard.Instance.Show();
            },
        };

        Messenger.Broadcast<EventArgs>("TransformHandler", p);
    }
}
