/*
 * Drives the main menu page. It preloads card artwork and the leader icon for the formation, fills
 * up to four character slots from the first team in the formation, shows the player's name, rank
 * and action points, and lights notification prompts from quest and calendar state. PreLoad, run
 * from OnRequest, fills teamNumberList, which _Init reads, so it must run before initialization. A
 * horizontal swipe rotates a character carousel through an Animator and steps over empty slots;
 * pos, posX, movingOffer and showCharacter carry the carousel state between moves. GoToWorld and
 * OpenChat hand scene changes to a broadcast TransformHandler message.
 */
using System;
using System.Collections.Generic;

using Renmeto;
using Renmeto.UnityEngine;

using UnityEngine;

[Prefab("Game/MenuPage/MenuPage")]
public class PanelMenuPage : BaseGamePanel<PanelMenuPage>, IGamePanel
{
    /// <summary>
    /// Party numbers in the order PreLoad meets them; only entry 0 is read, to pick the team whose
    /// cards fill the slots.
    /// </summary>
    private List<int>       teamNumberList       = new List<int>();
    private List<UITexture> myCharacters         = new List<UITexture>();
    /// <summary>
    /// Start slot of the current carousel move, kept as a float and converted with Convert.ToInt32
    /// wherever it is used.
    /// </summary>
    private float           pos                  = 0;
    /// <summary>
    /// Number of slots the last move advanced, counting the empty slots it skipped.
    /// </summary>
    private float           movingOffer          = 1;
    private List<UILabel>   nameText             = new List<UILabel>();
    private List<GameObject>MainProperty         = new List<GameObject>();
    private List<GameObject>MainCamp             = new List<GameObject>();
    private List<UIPanel>   characterPanel       = new List<UIPanel>();
    private Animator        anim;
    private bool            IsRunning;
    private Animator        infoAnim;
    private int             showCharacter;
    /// <summary>
    /// Card data keyed by slot index, which is seat number minus one; only filled slots have a key,
    /// so the move methods use it to skip empty ones.
    /// </summary>
    private Dictionary<int, CardDefense.CardTable.Item> charactersItem = new Dictionary<int, CardDefense.CardTable.Item>();
    /// <summary>
    /// Clip names CharacterPanel_01 to CharacterPanel_08; MovingRight indexes them with posX, and
    /// MovingLeft with 8 - posX.
    /// </summary>
    private string[]        animString          = new string[8];
    /// <summary>
    /// Carousel position the next move starts from; both moves wrap it between 0 and 4 before using
    /// it.
    /// </summary>
    private int             posX                = 3;
    /// <summary>
    /// Pointer positions at press and release, compared in ButtonUp to detect a swipe.
    /// </summary>
    private Vector3         mouseStartPos       = new Vector3();
    private Vector3         mouseEndPos         = new Vector3();
    /// <summary>
    /// Runs PreLoad, which only queues texture requests, and ends the coroutine in the same step.
    /// </summary>
    protected override System.Collections.IEnumerator OnRequest()
    {
        this.PreLoad();
        yield break;
    }

    private CardDefense.FormationCollection formationCollection
    {
        get { return GetCollection<CardDefense.FormationCollection>(); }
    }
    
    protected override void RealInit()
    {
        this._Init();
    }

    /// <summary>
    /// Walks every formation seat and queues card artwork, then the leader's small icon, through
    /// CheckAndRequest from cache; iconList keeps a file from being requested twice, and the name
    /// "0" is never requested.
    /// </summary>
    private void PreLoad()
    {
        var iconList = new System.Collections.Generic.List<string>();
        int partyNumber = 0;
        this.formationCollection.Foreach((party,seatNo,oc)=>{
            if (oc == null)
                return;
            
            var teamNumber = (int)party;
            // A party is recorded whenever it differs from the previous seat's; partyNumber starts
            // at 0, so a leading party 0 is not recorded, and a party that comes back after
            // another is added again.
            if (partyNumber != teamNumber)
            {
                this.teamNumberList.Add(teamNumber);
                partyNumber = teamNumber;
            }
            var character = oc.CardItem;
            if (character != null)
            {
                if (!iconList.Contains(character.cardFile) && !character.cardFile.Equals("0"))
                {
                    CardDefense.FileLoader.CheckAndRequest("Textures/Artworks/" + character.cardFile, CardDefense.LoadType.FromCache);
                    iconList.Add(character.cardFile);
                }
            }
            else
            {   
                Debug.LogError("character is null");
            }
        });

        var leaderItem = this.formationCollection.LeaderItem;
        if (leaderItem != null)
        {
            if (!iconList.Contains(leaderItem.smallFile) && !leaderItem.smallFile.Equals("0"))
            {
                CardDefense.FileLoader.CheckAndRequest("Textures/Icons/" + leaderItem.smallFile, CardDefense.LoadType.FromCache);
                iconList.Add(leaderItem.smallFile);
            }
        }
        else
        {
            Debug.LogError("leaderItem is null");
        }
    }
        
    /// <summary>
    /// Reads teamNumberList[0] inside the second Foreach, so PreLoad must have recorded at least
    /// one team first, or the index throws.
    /// </summary>
    private void _Init()
    {
        // leader pic
        CardDefense.CardTable.Item leaderItem = this.formationCollection.LeaderItem;
        if (leaderItem != null)
        {
            UITexture leaderIcon = this.transform.Find("FrontPanel/CharacterFrameS/CharacterPic").GetComponent<UITexture>();
            leaderIcon.mainTexture =  CardDefense.FileLoader.Load<Texture2D>("Textures/Icons/" + leaderItem.smallFile);;
        }
        
        UILabel playerName = this.transform.Find("FrontPanel/CharacterFrameS/Name").GetComponent<UILabel>();
        playerName.text = playerData.NickName;

        UILabel playerLevel = this.transform.Find("FrontPanel/CharacterFrameS/Rank").GetComponent<UILabel>();
        playerLevel.text = playerData.CurrentRank.ToString();
        
        UILabel en = this.transform.Find("FrontPanel/CharacterFrameS/En/Num").GetComponent<UILabel>();
        // Action points show as current/max, e.g. 12/60.
        en.text = string.Format("{0}/{1}", playerData.ActionPoint, playerData.MaxActionPoint);

        this.infoAnim = this.transform.Find("FrontPanel/Info").GetComponent<Animator>();

        // Collects the widgets of CharacterPanel/01 to 04; list index i - 1 is the slot index used
        // as the charactersItem key.
        for (int i = 1; i < 5; i++)
        {
            this.myCharacters.Add(this.transform.Find("CharacterPanel/0" + i + "/Pic").GetComponent<UITexture>());
            this.characterPanel.Add(this.transform.Find("CharacterPanel/0" + i).GetComponent<UIPanel>());
            this.nameText.Add(this.transform.Find("CharacterPanel/0" + i + "/Name").GetComponent<UILabel>());
            this.MainProperty.Add(this.transform.Find("CharacterPanel/0" + i + "/MainProperty").gameObject);
            this.MainCamp.Add(this.transform.Find("CharacterPanel/0" + i + "/MainCamp").gameObject);
        }

        this.formationCollection.Foreach((party, seatNo, oc) =>{
            int teamNumber = (int) party;
            if (oc == null)
                return;
            CardDefense.CardTable.Item character = oc.CardItem;
            if (this.teamNumberList[0] == teamNumber && character != null && seatNo != -1)
            {
                // Seats 0 and 1 both land in slot 0, and seats 2 to 4 in slots 1 to 3; seat -1 is
                // skipped by the check above.
                if (seatNo == 0)
                {
                    seatNo = 1;
                }
                CardDefense.CardTable.Item data = character;
                if (data != null)
                {
                    // When two seats share a slot, charactersItem keeps the first card, while the
                    // widgets below are overwritten by the later one.
                    if (!this.charactersItem.ContainsKey(seatNo - 1))
                    {
                        this.charactersItem.Add(seatNo - 1, data);
                    }

                    if (this.myCharacters[seatNo - 1] != null)
                    {
                        this.myCharacters[seatNo - 1].mainTexture = CardDefense.FileLoader.Load<Texture2D>("Textures/Artworks/" + data.cardFile);;
                        this.nameText[seatNo - 1].gameObject.SetActive(true);
                        this.nameText[seatNo - 1].text = data.title;
                        // Integer division picks the sprite: a classType of 23 opens
                        // MainProperty_02.
                        var mainProperty = this.MainProperty[seatNo - 1].transform.Find("MainProperty_0" + data.classType / 10).GetComponent<UISprite>();
                        mainProperty.gameObject.SetActive(true);
                        var clanData = CardDefense.ClanNameTable.Instance.GetData(data.color);
                        var mainCamp = this.MainCamp[seatNo - 1].transform.Find("MainCamp_" + clanData.color).GetComponent<UISprite>();
                        mainCamp.gameObject.SetActive(true);
                        var rarity = this.transform.Find("CharacterPanel/0" + seatNo + "/Rarity/Rarity0" + data.rarity);
                        rarity.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Debug.LogError("character is null");
                }
            }

        });
        
        for (int i = 0; i < 8; i++)
        {
            this.animString[i] = "CharacterPanel_0" + (i + 1);
        }
        this.anim = this.transform.Find("CharacterPanel").GetComponent<Animator>();
        // Start state: clip animString[3] plays and posX moves on to 4, so the first right move
        // wraps posX to 0 and the first left move starts from 4.
        this.pos = 3;
        this.anim.Play(this.animString[this.posX], 0, 0);
        this.posX++;

        this.SetInfoText(0);
        Player.Instance.BaseStatus.Hide();
        UpdatePanelInfo();
        Player.Instance.TopBar.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Index 4 wraps to slot 0. For a filled slot this restarts the info animation from its first
    /// frame, lifts that slot's panel to render queue 3505, above the 3500 the moves give panels,
    /// and records it in showCharacter; for an empty slot nothing changes.
    /// </summary>
    private void SetInfoText(int infoPos)
    {
        if (infoPos == 4)
        {
            infoPos = 0;
        }
        if (this.charactersItem.ContainsKey(infoPos))
        {
            this.infoAnim.Play(0, 0, 0);
            this.characterPanel[infoPos].startingRenderQueue = 3505;
            this.showCharacter = infoPos;
        }
    }

    public void UpdatePanelInfo()
    {
        Player.Instance.vipExchangeD.UpdateTopBar();
        GatherQuest.Instance.InitGatherQuest(false);
        GatherQuest.Instance.CheckRewardNeedToPush();
        // The prompt setters run after the GatherQuest calls, so they read quest state as it
        // stands after them.
        SetQuestStar();
        SetAwardStar();
    }


     /// <summary>
     /// Each prompt's visibility copies a GatherQuest flag: Prompt03 follows IsNewMission1,
     /// Prompt02 follows IsNewReward2.
     /// </summary>
     public void SetQuestStar()
    {
        Transform Prompt03 = this.transform.Find("FrontPanel/RoundBtn/Prompt03");

        if (GatherQuest.Instance.IsNewMission1 == true)
        {
            Prompt03.gameObject.SetActive(true);
        }
        else
        {
            Prompt03.gameObject.SetActive(false);
        }
        Transform Prompt02 = this.transform.Find("FrontPanel/RoundBtn/Prompt02");

        if (GatherQuest.Instance.IsNewReward2 == true)
        {
            Prompt02.gameObject.SetActive(true);
        }
        else
        {
            Prompt02.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the calendar prompt exactly when AwardsCalendarPanel.CheckNeedToShowStar returns true.
    /// </summary>
    public void SetAwardStar()
    {
        Transform Prompt = this.transform.Find("FrontPanel/LeftBtn/UiBtnSign/Prompt06");

        if (AwardsCalendarPanel.CheckNeedToShowStar())
        {
            Prompt.gameObject.SetActive(true);
        }
        else
        {
            Prompt.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Steps to the next filled slot in descending order, since temp stands for slot 4 - temp. From
    /// posX 4 after _Init: posX wraps to 0, pos = 0, temp = 1 checks slot 3; if it is empty,
    /// movingOffer becomes 2, Trigger1 fires and slot 2 is checked. If slot 2 is filled the loop
    /// stops, animString[0] plays, posX becomes 2, and SetInfoText(4 - 2) shows slot 2.
    /// </summary>
    public void MovingRight()
    {
        if (this.IsRunning)
        {
            return;
        }
        this.anim.enabled = true;
        this.anim.speed = 1;
        // A pos of 4, as MovingLeft can leave it, makes the animator Rebind before the new move.
        if (this.pos == 4)
        {
            this.pos = 0;
            this.anim.Rebind();
        }
        if (this.posX == 4)
        {
            this.posX = 0;
        }
        this.pos = this.posX;
        this.characterPanel[this.posX].startingRenderQueue = 3500;
        this.movingOffer = 1;
        // Each skipped empty slot adds 1 to movingOffer and fires one Trigger; the search stops at
        // temp 4 or after three skips.
        if (this.charactersItem.Count > 1)
        {
            int temp = Convert.ToInt32(this.pos) + Convert.ToInt32(this.movingOffer);
            while (temp < 4 && !this.charactersItem.ContainsKey(4 - temp))
            {
                this.movingOffer++;
                temp = Convert.ToInt32(this.pos) + Convert.ToInt32(this.movingOffer);
                string trigger = "Trigger" + (temp - 1).ToString();
                this.anim.SetTrigger(trigger);
                if (this.movingOffer > 3 || temp == 4)
                {
                    break;
                }
            }
        }
        else
        {
            // With one card or none, the move goes a full turn: Trigger1 to Trigger3 fire, and
            // from pos 0 the info index is 4 - 4 = 0.
            this.movingOffer = 4;
            for (int i = 1; i < 4; i++)
            {
                string trigger = "Trigger" + i.ToString();
                this.anim.SetTrigger(trigger);
            }
        }
        this.anim.Play(this.animString[this.posX], 0, 0);

        this.posX += Convert.ToInt32(this.movingOffer);
        int infoTemp = 4 - (Convert.ToInt32(this.pos) + Convert.ToInt32(this.movingOffer));
        // Lowers the previously shown panel to 3500 before SetInfoText may raise the new one.
        this.characterPanel[this.showCharacter].startingRenderQueue = 3500;
        this.SetInfoText(infoTemp);
    }

    /// <summary>
    /// Mirrors MovingRight, visiting slots in ascending order and playing the second half of
    /// animString. From posX 4: pos = 4, temp = 3 checks slot 1; if it is filled the loop is
    /// skipped, animString[4] plays, posX becomes 3, and SetInfoText(4 - 3) shows slot 1.
    /// </summary>
    public void MovingLeft()
    {
        if (this.IsRunning)
        {
            return;
        }
        this.anim.enabled = true;
        if (this.pos == 0)
        {
            this.pos = 4;
        }
        if (this.posX == 0)
        {
            this.posX = 4;
        }
        this.pos = this.posX;
        this.movingOffer = 1;
        if (this.charactersItem.Count > 1)
        {
            // temp 0 is treated as 4, that is slot 0, where the search stops.
            int temp = Convert.ToInt32(this.pos) - Convert.ToInt32(this.movingOffer);
            if (temp == 0)
            {
                temp = 4;
            }
            while (temp < 4 && !this.charactersItem.ContainsKey(4 - temp))
            {
                this.movingOffer++;
                temp = Convert.ToInt32(this.pos) - Convert.ToInt32(this.movingOffer);
                // The trigger number is 7 - temp, so Trigger5 to Trigger7 fire as temp falls from
                // 2 to 0, the counterparts of Trigger1 to Trigger3 on the right.
                string trigger = "Trigger" + (8 - (temp + 1)).ToString();
                this.anim.SetTrigger(trigger);
                if (this.movingOffer > 3 || temp == 0)
                {
                    break;
                }
            }
        }
        else
        {
            // A lone card turns a full circle: Trigger5 to Trigger7 fire, and from pos 4 the info
            // index is 4 - 0 = 4, which SetInfoText wraps to slot 0.
            this.movingOffer = 4;
            for (int i = 1; i < 4; i++)
            {
                string trigger = "Trigger" + (4 + i).ToString();
                this.anim.SetTrigger(trigger);
            }
        }
        this.anim.Play(this.animString[8 - this.posX], 0, 0);

        this.posX -= Convert.ToInt32(this.movingOffer);
        int infoTemp = 4 - (Convert.ToInt32(this.pos) - Convert.ToInt32(this.movingOffer));
        this.characterPanel[this.showCharacter].startingRenderQueue = 3500;
        this.SetInfoText(infoTemp);
    }

    /// <summary>
    /// Marks the world as the current remain and quits this panel before broadcasting the
    /// transition; onEnd shows the remembered remain panel, if any, and then the player.
    /// </summary>
    public void GoToWorld()
    {
        Player.Instance.CurrentRemain = Player.Remain.World;
        PanelMenuPage.Quit();
        Messenger.Broadcast<EventArgs>("TransformHandler", 
            new TransformParameter()
            {
                releaseAllResource = true,
                onEnd = () =>
                {
                    if (Player.Instance.CurrentRemainPanel != null)
                    {
                        Player.Instance.CurrentRemainPanel.Show();
                    }
                    Player.Instance.Show();
                }
            });
    }
    
    /// <summary>
    /// Broadcasts a transition that names PanelChat in checkGamePanelIsInstantiate and hides the
    /// player when it ends; this panel is not quit here.
    /// </summary>
    public void OpenChat()
    {
        Messenger.Broadcast<EventArgs>("TransformHandler",
            new TransformParameter()
            {
                checkGamePanelIsInstantiate = new[] {typeof(PanelChat)},
                onEnd = () =>
                {
                    Player.Instance.Hide();
                }
            }); 
    }

    /// <summary>
    /// Replays the clip of the current position without moving: a posX of 0 counts as 4, so right
    /// after _Init animString[3] plays again. anim stays null until _Init, so a Show before it
    /// skips the clip.
    /// </summary>
    public override void Show()
    {
        base.Show();

        if (this.posX == 0)
        {
            this.posX = 4;
        }
        if (this.anim != null)
        {
            this.anim.Play(this.animString[this.posX-1], 0, 0);
        }
    }

    /// <summary>
    /// Refreshes the quest prompts whenever GatherQuest.CheckQuestTime returns true.
    /// </summary>
    protected override void OnKeepUpdate()
    {
        if (GatherQuest.Instance.CheckQuestTime())
        {
            this.SetQuestStar();
        }
    }

    public void ButtonDown()
    {
        this.mouseStartPos = Input.mousePosition;
    }

    /// <summary>
    /// A horizontal drag of at least 100 pixels counts as a swipe: start x 500 and end x 380 give
    /// 120 and call MovingRight, a rightward drag calls MovingLeft, and both positions are cleared
    /// first. Shorter drags do nothing.
    /// </summary>
    public void ButtonUp()
    {
        this.mouseEndPos = Input.mousePosition;
        if (this.mouseStartPos.x > this.mouseEndPos.x)
        {
            if (this.mouseStartPos.x - this.mouseEndPos.x >= 100)
            {
                this.mouseStartPos = new Vector3();
                this.mouseEndPos = new Vector3();
                this.MovingRight();
            }
        }
        else if (this.mouseStartPos.x < this.mouseEndPos.x)
        {
            if (this.mouseEndPos.x - this.mouseStartPos.x >= 100)
            {
                this.mouseStartPos = new Vector3();
                this.mouseEndPos = new Vector3();
                this.MovingLeft();
            }
        }

    }

    #region IGamePanel

    /// <summary>
    /// The explicit IGamePanel members forward to the base panel's own Init, StartCoroutine
    /// overloads, gameObject and IsInitialized.
    /// </summary>
    void IGamePanel.Init()
    {
        this.Init();
    }

    Coroutine IGamePanel.StartCoroutine(System.Collections.IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return StartCoroutine(methodName, parameter);
    }

    GameObject IGamePanel.gameObject { get { return base.gameObject; } }

    bool IGamePanel.IsInitialized { get { return IsInitialized; } }

    #endregion
}
