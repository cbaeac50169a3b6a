/*
 * Runs a card-draw reveal screen. A PreLoad overload queues sounds, artwork and icons with the
 * file loader and sets the Loading state; Update waits for the loader, then calls Init and shows
 * the first card. The first card is scratched open by dragging a mask: drag distance collected in
 * DragingCard is checked in Update, which calls BrokenCard to step the mask and finally reveal the
 * card. After each reveal, Update either waits a fixed time for low-rarity cards or plays a rare
 * or super rare effect whose finish callback continues, and later cards in a multi-card draw are
 * revealed at once. Once every card has been shown, ShowCardInfo hands off to another panel and
 * quits this one.
 */
using System;
using System.Collections.Generic;
using CardDefense;
using Renmeto.UnityEngine;
using UnityEngine;
using System.Linq;

/// <summary>
/// The singleton's fields hold one draw's progress; CardCount is never reset in this class, and
/// cardArray is cleared only by the item-based PreLoad overloads.
/// </summary>
[Prefab("Game/Kacha/Panel_DrawCard")]
public class PanelDrawCard : AMonoSingleton<PanelDrawCard> , IGamePanel
{
    /// <summary>
    /// Phase driven by Update: None does nothing and is the default until a PreLoad overload sets
    /// Loading, Loading polls the file loader, and Running handles reveals and drags.
    /// </summary>
    enum State
    {
        None,
        Loading,
        Running,
    }
    /// <summary>
    /// Scratch-off mask the player drags; BrokenCard swaps its sprite through the crack stages and
    /// hides it on reveal.
    /// </summary>
    public UISprite cardMask;
    /// <summary>
    /// Time of the last reveal, in units of Time.fixedTime multiplied by 10, so the threshold of 30
    /// in Update equals 3 seconds.
    /// </summary>
    private float orginTime = 0;
    /// <summary>
    /// Set by BrokenCard on reveal and consumed by the next Running Update, which destroys cardObj
    /// and starts the rarity handling.
    /// </summary>
    private bool waitting = false;   
    /// <summary>
    /// Hidden artwork icon built for the current card; Update destroys it after the reveal.
    /// </summary>
    private GameObject cardObj;
    /// <summary>
    /// Cards shown so far, which is also the index of the next card in cardArray; CardCount - 1 is
    /// the card just revealed.
    /// </summary>
    private int CardCount;
    /// <summary>
    /// Crack stage of the mask: it starts at 1 and each BrokenCard adds one; stages 2 to 4 swap the
    /// sprite, and reaching 5 reveals the card and resets the stage to 1.
    /// </summary>
    private int BrokenCount = 1;
    private GameObject dragCard_1;

    UIPanel mShowCardPanel;
    UICardIcon cardArtwork;
    Animator showCardAnim;
    private bool IsDraging = false;
    /// <summary>
    /// Sum of capped squared drag deltas, kept across frames until it reaches the threshold in
    /// Update.
    /// </summary>
    private float dragingDelta = 0;
    /// <summary>
    /// Number of cards in the draw; it stays 1 on the single-id path and is set to cardArray.Count
    /// by the array ShowCard.
    /// </summary>
    int maxCard = 1;

    private GameObject arrow;
    private UIPlayAnimation rareAnimCtrl;
    private UIPlayAnimation superrareAnimCtrl;
    /// <summary>
    /// True from the frame after a reveal until Update has either started a rarity effect or waited
    /// out the low-rarity delay.
    /// </summary>
    private bool getRare = false;
    AudioClip acDrawCard, acShatter;
    /// <summary>
    /// Cards of this draw in reveal order; ShowCardInfo picks the follow-up screen from its count.
    /// </summary>
    List<CardTable.Item> cardArray = new List<CardTable.Item>();
    /// <summary>
    /// Panel the draw started from: 0 means Kacha and 1 means the Combine and Exchange pair;
    /// ShowCardInfo's fallback treats any value other than 1 like 0.
    /// </summary>
    private int _panel;

    private State mState;
    /// <summary>
    /// Single card id from the int PreLoad; when it is nonzero, Update shows it in preference to
    /// _cardIdArray.
    /// </summary>
    private int _cardId;
    private int[] _cardIdArray;

    /// <summary>
    /// True when the caller supplied CardTable.Item objects, so ShowCard uses cardArray as given
    /// instead of creating items from the table.
    /// </summary>
    private bool usedCardItem = false;

    /// <summary>
    /// Both properties always report true; the panel tracks its own readiness through mState.
    /// </summary>
    public bool IsInitialized {
        get {
            return true;
        }
    }

    public bool isFullyDone {
        get {
            return true;
        }
    }

    public void Refresh()
    {

    }
    
    /// <summary>
    /// Makes the caller's item the only entry of cardArray, then queues its files by id through the
    /// int overload.
    /// </summary>
    public void PreLoad(CardTable.Item cardItem, int panel = 0)
    {
        usedCardItem = true;
        cardArray.Clear();
        cardArray.Add(cardItem);
        PreLoad(cardItem.id, panel);
    }
    /// <summary>
    /// Queues the draw and shatter sounds, the card's artwork and icon, and its weapon card's icon;
    /// it also calls Load on the items and arms Update by setting Loading. An id missing from the
    /// table is only logged, and ShowCard then builds no card. An id of 0 is treated by Update as
    /// no single card.
    /// </summary>
    public void PreLoad(int cardId, int panel = 0)
    {
        _panel = panel;
        FileLoader.CheckAndRequest("Audios/kacha", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/shatter", LoadType.FromCache);
        List<int> tempList = new List<int>();
        List<int> tempWeaponList = new List<int>();

        CardTable.Item cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(cardId);
        if (cardItem != null)
        {
            if (!tempList.Contains(cardItem.id))
            {
                if (!Utils.IsBlank(cardItem.cardFile))
                {
                    FileLoader.CheckAndRequest("Textures/Artworks/" + cardItem.cardFile, LoadType.FromCache);
                }
                if(!Utils.IsBlank(cardItem.smallFile))
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + cardItem.smallFile, LoadType.FromCache);
                }
                cardItem.Load();

                // A weapon id of 0 means the card has no weapon.
                if (cardItem.weaponCardid != 0)
                {
                    CardTable.Item weaponItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(cardItem.weaponCardid);
                    if (weaponItem != null)
                    {
                        if (!tempWeaponList.Contains(weaponItem.id))
                        {
                            FileLoader.CheckAndRequest("Textures/Icons/" + weaponItem.smallFile, LoadType.FromCache);
                            tempWeaponList.Add(weaponItem.id);
                        }
                        weaponItem.Load();
                    }
                }
                tempList.Add(cardItem.id);
            }
        }
        else
        {
            Debug.LogError(string.Format("No Card Item : {0}", cardId));
        }

        _cardId = cardId;
        mState = State.Loading;
    }

    /// <summary>
    /// Copies the items into cardArray in order and forwards their ids; ShowCard later uses these
    /// items instead of creating new ones.
    /// </summary>
    public void PreLoad(List<CardTable.Item> cardItem, int panel = 0)
    {
        usedCardItem = true;

        List<int> listId = new List<int>();
        cardArray.Clear();
        foreach (CardTable.Item card in cardItem)
        {
            listId.Add(card.id);
            cardArray.Add(card);
        }
        PreLoad(listId.ToArray(), panel);
    }
    /// <summary>
    /// Queues the same files as the single-id overload for each id. tempList makes a repeated id
    /// request and load its card files only once: for ids {5, 5}, the second 5 is skipped.
    /// </summary>
    public void PreLoad(int[] cardIdArray, int panel = 0)
    {
        _panel = panel;
        FileLoader.CheckAndRequest("Audios/kacha", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/shatter", LoadType.FromCache);
        List<int> tempList = new List<int>();
        List<int> tempWeaponList = new List<int>();

        foreach (var cardId in cardIdArray)
        {

            CardTable.Item cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(cardId);
            if (cardItem != null)
            {
                if (!tempList.Contains(cardItem.id))
                {
                    if (!Utils.IsBlank(cardItem.cardFile))
                    {
                        FileLoader.CheckAndRequest("Textures/Artworks/" + cardItem.cardFile, LoadType.FromCache);
                    }
                    if (!Utils.IsBlank(cardItem.smallFile))
                    {
                        FileLoader.CheckAndRequest("Textures/Icons/" + cardItem.smallFile, LoadType.FromCache);
                    }
                    cardItem.Load();

                    if (cardItem.weaponCardid != 0)
                    {
                        CardTable.Item weaponItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(cardItem.weaponCardid);
                        if (weaponItem != null)
                        {
                            if (!tempWeaponList.Contains(weaponItem.id))
                            {
                                FileLoader.CheckAndRequest("Textures/Icons/" + weaponItem.smallFile, LoadType.FromCache);
                                tempWeaponList.Add(weaponItem.id);
                            }
                            weaponItem.Load();
                        }
                    }
                    tempList.Add(cardItem.id);
                }
            }
            else
            {
                Debug.LogError(string.Format("No Card Item : {0}", cardId));
            }
        }

        // The array is stored as given, so a repeated id still becomes two cards in ShowCard.
        _cardIdArray = cardIdArray;
        mState = State.Loading;
    }

    /// <summary>
    /// Passes the 2D UI root's name to SetParent; Start runs before this object's first Update, so
    /// this happens before Init.
    /// </summary>
    void Start()
    {
        SetParent("UI Root (2D)");
    }

    /// <summary>
    /// Called once from Update when loading finishes. It finds the prefab's children by path, so
    /// renaming DragCard_1, CardMask, ui_random_card_arrow, RareAnimCtrl or SuperRareAnimCtrl
    /// breaks it.
    /// </summary>
    public void Init()
    {
        dragCard_1 = transform.Find("DragCard_1").gameObject;
        cardMask = transform.Find("DragCard_1/CardMask").GetComponent<UISprite>();
        // Sets the mask's starting position before the tween in ShowCard or DragAnim runs on it.
        cardMask.transform.localPosition = new Vector3(-440.0f, 2.2f);
        UIItem uiItem = cardMask.gameObject.AddComponent<UIItem>();
        // Clears any existing actions, then routes every drag event on the mask into DragingCard.
        uiItem.Clear();
        uiItem.AddAction(UIItem.Trigger.OnDrag, (func) => 
        {
            DragingCard(func.OnDragDelta);
        });

        UnityEngine.Object resObj = UnityEngine.Resources.Load("Animations/ui_show_card/ui_show_card");
        mShowCardPanel = ((GameObject)GameObject.Instantiate(resObj)).GetComponent<UIPanel>();
        // Setting the parent keeps the world transform, so the local scale is reset to 1
        // afterwards.
        mShowCardPanel.transform.parent = transform;
        mShowCardPanel.gameObject.SetActive(false);
        mShowCardPanel.transform.localScale = new Vector3(1, 1, 1);
        // The artwork image inside the reveal animation; each shown card is bound to it.
        cardArtwork = mShowCardPanel.transform.Find("CharacterArtwork").GetComponent<UICardIcon>();

        showCardAnim = mShowCardPanel.GetComponent<Animator>();

        arrow = transform.Find("ui_random_card_arrow").gameObject;
        rareAnimCtrl = transform.Find("RareAnimCtrl").GetComponent<UIPlayAnimation>();
        // The rare and super rare effects report back through these callbacks, which continue the
        // draw.
        EventDelegate.Add(rareAnimCtrl.onFinished, RareAnimFinished);

        superrareAnimCtrl = transform.Find("SuperRareAnimCtrl").GetComponent<UIPlayAnimation>();
        EventDelegate.Add(superrareAnimCtrl.onFinished, SuperRareAnimFinished);

        acDrawCard = Utils.ResouceAudioLoad("kacha");
        acShatter = Utils.ResouceAudioLoad("shatter");

    }
    /// <summary>
    /// Hides the originating panel and runs the mask tween. In the tween's callback it builds the
    /// hidden icon and binds the artwork for a single card. CardCount then becomes 1, which equals
    /// the default maxCard, so this card ends the draw.
    /// </summary>
    public void ShowCard(int cardId)
    {
        if (_panel == 0)
        {
            PanelKacha.Instance.Hide();
        }
        else if (_panel == 1)
        {
            PanelCombine.Instance.BackgroundHide();
            PanelExchange.Instance.Hide();
        }

        PlayTween.MoveingEffect(cardMask.gameObject, 0.5f, 428, 0, () => 
        {
            var cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(cardId);
            if (cardItem != null)
            {
                CardTable.Item item = cardItem;
                // Items given through PreLoad are used directly; otherwise a new item is created
                // from the table row and appended.
                if (usedCardItem && cardArray.Count > 0)
                {
                    item = cardArray[0];
                }
                else
                {
                    item = CardTable.Create(cardItem);
                    cardArray.Add(item);
                }
                GameObject obj = new GameObject();
                UICardIcon cardIcon = obj.AddComponent<UICardIcon>();
                cardIcon.style = UICardIcon.Style.Artwork;
                cardIcon.Bind(item);
                cardIcon.transform.parent = transform;
                cardIcon.Scaling(415, 623);
                cardIcon.transform.localPosition = new Vector3(0f, 0f);
                cardIcon.RefreshImmediate();

                cardObj = obj;
                cardObj.SetActive(false);

                CardCount++;

                // The arrow shows that the mask can now be dragged; BrokenCard hides it on reveal.
                arrow.SetActive(true);

                cardArtwork.Bind(item);
            }
        });
    }
    /// <summary>
    /// Fills cardArray from the ids unless items were supplied, records the total in maxCard and
    /// starts with the card at CardCount. CardCount is 0 on a fresh draw, so cardArray must hold at
    /// least one card.
    /// </summary>
    public void ShowCard(int[] cardIdArray)
    {
        if (_panel == 0)
        {
            PanelKacha.Instance.Hide();
        }
        else if (_panel == 1)
        {
            PanelCombine.Instance.BackgroundHide();
            PanelExchange.Instance.Hide();
        }

        if (!usedCardItem || cardArray.Count() <= 0)
        {
            foreach (int cardId in cardIdArray)
            {
                var cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(cardId);
                if (cardItem != null)
                {
                    CardTable.Item item = CardTable.Create(cardItem);
                    cardArray.Add(item);
                }
            }
        }

        maxCard = cardArray.Count;
        DragAnim(cardArray[CardCount]);
    }

    /// <summary>
    /// Prepares the next card. The first card (CardCount 0) goes through the mask tween and waits
    /// for the player to drag. Every later card restarts the show animation and is revealed at
    /// once: BrokenCount is set to 5, and BrokenCard raises it to 6, past the reveal threshold.
    /// </summary>
    public void DragAnim(CardTable.Item item)
    {
        if (CardCount > 0)
        {
            GameObject obj = new GameObject();
            UICardIcon cardIcon = obj.AddComponent<UICardIcon>();
            cardIcon.style = UICardIcon.Style.Artwork;
            cardIcon.Bind(item);
            cardIcon.transform.parent = transform;
            cardIcon.Scaling(415, 623);
            cardIcon.transform.localPosition = new Vector3(0f, 0f);
            cardIcon.RefreshImmediate();

            Audio.PlayOneShot(acDrawCard);

            // Restarting at normalized time 0 matters because Update waits for normalizedTime
            // above 0.5 before playing a rare effect.
            showCardAnim.Play("Base Layer.ui_show_card", 0, 0f);
            cardArtwork.Bind(item);

            cardObj = obj;
            cardObj.SetActive(false);

            CardCount++;
            BrokenCount = 5;
            BrokenCard();
        }
        else
        {
            PlayTween.MoveingEffect(cardMask.gameObject, 0.5f, 428, 0, () =>
            {
                GameObject obj = new GameObject();
                UICardIcon cardIcon = obj.AddComponent<UICardIcon>();
                cardIcon.style = UICardIcon.Style.Artwork;
                cardIcon.Bind(item);
                cardIcon.transform.parent = transform;
                cardIcon.Scaling(415, 623);
                cardIcon.transform.localPosition = new Vector3(0f, 0f);
                cardIcon.RefreshImmediate();

                cardArtwork.Bind(item);
                arrow.SetActive(true);

                cardObj = obj;
                cardObj.SetActive(false);

                CardCount++;
            });
        }
    }
    /// <summary>
    /// Advances the mask one crack stage and plays the shatter sound. Starting from 1, the first
    /// three calls show sprites ui_random_card_c_02 to _04, and the fourth reveals the card. A
    /// reveal stamps orginTime, sets waitting for Update, hides the mask, card object, drag card
    /// and arrow, and shows the reveal panel.
    /// </summary>
    public void BrokenCard()
    {
        BrokenCount++;
        Audio.PlayOneShot(acShatter);
        if (BrokenCount > 4)
        {
            // Scaled by 10 to match the now value and the threshold of 30 in Update.
            orginTime = Time.fixedTime * 10.0f;
            waitting = true;
            // Reset so that the next dragged card starts again from the first crack stage.
            BrokenCount = 1;
            if (cardMask != null)
            {
                cardMask.gameObject.SetActive(false);
            }
            Audio.PlayOneShot(acDrawCard);
            if (cardObj != null)
            {
                cardObj.SetActive(false);
            }
            if (dragCard_1 != null)
            {
                dragCard_1.gameObject.SetActive(false);
            }
            if (mShowCardPanel != null)
            {
                mShowCardPanel.gameObject.SetActive(true);
            }
            if (arrow != null)
            {
                arrow.SetActive(false);
            }
        }
        else
        {
            string nChange = "ui_random_card_c_0" + BrokenCount;
            if (cardMask != null)
            {
                cardMask.spriteName = nChange;
            }
        }
    }

    /// <summary>
    /// Adds one drag event's squared length, capped at 3000, to the running total, which Update
    /// checks once per frame. Because of the cap, at least seven events (7 × 3000 = 21000) are
    /// needed to reach 20000 and crack the mask one stage, however fast the drag.
    /// </summary>
    void DragingCard(Vector2 dragDelta)
    {
        float magnitude = dragDelta.sqrMagnitude;
        if (magnitude > 3000)
        {
            magnitude = 3000;
        }
        dragingDelta += magnitude;
        IsDraging = true;
    }

    /// <summary>
    /// Where the draw ends. A lone card of cardType 10 opens its details, exactly 10 cards open the
    /// summary, and anything else goes back to the panel the draw started from.
    /// </summary>
    public void ShowCardInfo()
    {
        if (cardArray != null)
        {
            Debug.Log("cardArray.Count = " + cardArray.Count);
            if (cardArray.Count == 1 && cardArray[0].cardType == 10)
            {
                // A lone card of this type preloads its model and its weapon's icon before the
                // card info panel opens.
                CardTable.Item GetCardItem = cardArray[0];
                if (!Utils.IsBlank(GetCardItem.modelFile1))
                {
                    FileLoader.CheckAndRequest(GetCardItem.modelFile1, LoadType.FromCache);
                }
                GetCardItem.Load();
                if (GetCardItem.weaponCardid != 0)
                {
                    var weaponCardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(GetCardItem.weaponCardid);
                    if (weaponCardItem != null)
                    {
                        FileLoader.CheckAndRequest("Textures/Icons/" + weaponCardItem.smallFile, LoadType.FromCache);
                        weaponCardItem.Load();
                    }
                }
                // The reveal animation is jumped to its end and destroyed before the transition.
                DestoryCardAnim();
                // The TransformHandler message names the panel to instantiate and carries an onEnd
                // callback that sets it up; this panel quits inside that callback.
                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter() { checkGamePanelIsInstantiate = new Type[] { typeof(PanelCardInfo) }, onEnd = () =>
                    {
                        if (_panel == 0)
                        {
                            // Leaving card info re-shows Kacha, quits the info panel and releases
                            // this card's icon and artwork files.
                            PanelCardInfo.Instance.SetPrePanel(PanelKacha.Instance, () =>
                            {
                                PanelKacha.Instance.Show();
                                PanelKacha.Instance.UpdateCardInfo();

                                PanelCardInfo.Quit();

                                FileLoader.Release(new List<string> { GetCardItem.smallFile, GetCardItem.cardFile });
                            });
                        }
                        else if (_panel == 1)
                        {
                            PanelCardInfo.Instance.SetPrePanel(PanelCombine.Instance, () =>
                            {
                                GoBackExchange();
                            });
                        }
                        // The equip and deck buttons are hidden on the info panel for the drawn
                        // card.
                        PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.EquipButton, false);
                        PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.DeckButton, false);
                        PanelCardInfo.Instance.BindCurrentPlayerCard(cardArray[0]);
                        PanelCardInfo.Instance.Render();

                        PanelDrawCard.Quit();
                    }
                });
            }
            else if (cardArray.Count == 10)
            {
                // Artwork files of all ten cards are released before the summary opens; their
                // small icons stay loaded until the summary is left for Kacha.
                DestoryCardAnim();
                List<string> nameList = new List<string>();
                foreach (CardTable.Item card in cardArray)
                {
                    nameList.Add(card.cardFile);
                }
                FileLoader.Release(nameList);

                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter() { checkGamePanelIsInstantiate = new Type[] { typeof(PanelShowCards) }, onEnd = () =>
                    {
                        // Card info opened from the summary returns to the summary.
                        PanelCardInfo.Instance.SetPrePanel(PanelShowCards.Instance, () => 
                        {
                            PanelShowCards.Instance.ReleaseCard();
                            PanelShowCards.Instance.Show();

                            PanelCardInfo.Instance.Hide();
                        });
                        PanelShowCards.Instance.SetPrePanel(PanelKacha.Instance, () => 
                        {
                            List<string> smallNameList = new List<string>();
                            foreach (CardTable.Item card in cardArray)
                            {
                                smallNameList.Add(card.smallFile);
                            }
                            FileLoader.Release(smallNameList);

                            PanelKacha.Instance.Show();
                            PanelKacha.Instance.UpdateCardInfo();

                            PanelCardInfo.Quit();
                            PanelShowCards.Quit();
                        });
                        PanelCardInfo.Instance.Hide();
                        PanelShowCards.Instance.DataDeckBind(cardArray);

                        PanelDrawCard.Quit();
                    }});
            }
            else
            {
                // Any other count returns straight to the originating panel.
                if (_panel == 1)
                {
                    PanelCombine.Instance.BackgroundShow();
                    PanelExchange.Instance.Show();
                    PanelExchange.Instance.UpdateCardListShow();
                }
                else
                {
                    PanelKacha.Instance.Show();
                    PanelKacha.Instance.UpdateCardInfo();
                }

                PanelDrawCard.Quit();
            }
        }
    }
    /// <summary>
    /// Jumps the show animation to its end (normalized time 1) and destroys its panel, which also
    /// destroys cardArtwork inside it.
    /// </summary>
    private void DestoryCardAnim()
    {
        if (showCardAnim != null)
        {
            showCardAnim.Play("Base Layer.ui_show_card", 0, 1.0f);
        }
        if (mShowCardPanel != null)
        {
            UnityEngine.Object.Destroy(mShowCardPanel.gameObject);
        }
    }
    /// <summary>
    /// Inside the transition's onBegin, restores the Combine background and re-enables the Retrieve
    /// part's tabs. It then shows and refreshes Exchange and hides card info.
    /// </summary>
    public void GoBackExchange()
    {
        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter() { onBegin = () => 
            {
                PanelCombine.Instance.BackgroundShow();
                Retrieve exchange = (Retrieve)PanelCombine.Instance.GetPart(PanelCombine.Part.Retrieve);
                exchange.EnableAllTab();
                PanelExchange.Instance.Show();
                PanelExchange.Instance.UpdateCardListShow();
                PanelCardInfo.Instance.Hide();
            }
        });
    }

    /// <summary>
    /// Re-activates the effect's object and sets resetOnPlay so the next Play restarts it. It then
    /// ends the draw if every card has been shown, or otherwise prepares the card at CardCount.
    /// </summary>
    private void RareAnimFinished()
    {
        this.rareAnimCtrl.gameObject.SetActive(true);
        rareAnimCtrl.resetOnPlay = true;
        if (CardCount == maxCard)
        {
            ShowCardInfo();
        }
        else
        {
            DragAnim(cardArray[CardCount]);
        }
    }

    /// <summary>
    /// Same as RareAnimFinished, for the super rare effect.
    /// </summary>
    private void SuperRareAnimFinished()
    {
        this.superrareAnimCtrl.gameObject.SetActive(true);
        superrareAnimCtrl.resetOnPlay = true;
        if (CardCount == maxCard)
        {
            ShowCardInfo();
        }
        else
        {
            DragAnim(cardArray[CardCount]);
        }
    }

    void Update()
    {
        switch (mState)
        {
            case State.Loading:
                // Init and the first ShowCard wait for every queued file, so the artwork and
                // sounds exist when they are bound.
                if (FileLoader.isDone)
                {
                    Init();

                    mState = State.Running;

                    if (_cardId != 0)
                    {
                        ShowCard(_cardId);
                    }
                    else if(_cardIdArray != null)
                    {
                        ShowCard(_cardIdArray);
                    }
                }
                break;
            case State.Running:
                // First Running frame after a reveal: the hidden icon is destroyed and rarity
                // handling begins.
                if (waitting)
                {
                    waitting = false;
                    GameObject.Destroy(cardObj);
                    cardObj = null;
                    getRare = true;

                }
                // The rarity of the last revealed card (CardCount - 1) picks the path. Rarity 3 or
                // 4 plays the rare effect and 5 or more the super rare effect, once the show
                // animation passes its halfway point. Below 3, the draw continues once now minus
                // orginTime exceeds 30. For example, a reveal at fixedTime 12.0 gives orginTime
                // 120, and the draw continues once fixedTime passes 15.0.
                if (showCardAnim != null && getRare)
                {
                    float now = Time.fixedTime * 10.0f;
                    AnimatorStateInfo info = showCardAnim.GetCurrentAnimatorStateInfo(0);
                    if (cardArray[CardCount - 1].rarity >= 3 && info.normalizedTime > 0.5f)
                    {
                        // getRare is cleared at once so that the effect is started only one time.
                        getRare = false;
                        if (cardArray[CardCount - 1].rarity >= 3 && cardArray[CardCount - 1].rarity < 5)
                        {
                            rareAnimCtrl.Play(true);
                        }
                        else if (cardArray[CardCount - 1].rarity >= 5)
                        {
                            superrareAnimCtrl.Play(true);
                        }
                    }
                    else
                        if (cardArray[CardCount - 1].rarity < 3 && now - orginTime > 30.0f)
                        {
                            orginTime = 0;
                            getRare = false;

                            if (CardCount == maxCard)
                            {
                                ShowCardInfo();
                            }
                            else
                            {
                                DragAnim(cardArray[CardCount]);
                            }
                        }
                }

                // A crack needs the total to reach 20000; the total then restarts at 0, while a
                // smaller total carries over to later frames.
                if (IsDraging)
                {
                    if (dragingDelta >= 20000)
                    {
                        dragingDelta = 0;
                        BrokenCard();
                    }
                    IsDraging = false;
                }
                break;                
        }
    }

    /// <summary>
    /// The explicit IGamePanel members forward to the MonoBehaviour's own coroutine methods and
    /// gameObject.
    /// </summary>
    Coroutine IGamePanel.StartCoroutine (System.Collections.IEnumerator routine) {
        return StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine (string methodName) {
        return StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine (string methodName, object parameter) {
        return StartCoroutine(methodName,parameter);
    }

    GameObject IGamePanel.gameObject {
        get {
            return gameObject;
        }
    }
}
