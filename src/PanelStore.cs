/*
 * Lists shop commodities fetched over the network, shows details for the selected one and sends
 * purchase requests as message broadcasts. Awake starts the fetch, and isFullyDone stays false
 * until that fetch reports success. RealInit wires the gem button, the confirm button, the detail
 * labels and the tab group. The category setter and tab clicks set allowUpdateOnce, and
 * OnOnceUpdate rebuilds the icon list from _currentStoreCategory and the player's rank. Clicking
 * an icon stores it in SelectCommodity, which EventConfirmPurchasing reads; Back and GoDeposit
 * hide the panel and route to other panels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

using CardDefense;
using AlbeRex;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;



using ProtoBuf;

[Renmeto.UnityEngine.Prefab("Game/Store/Panel_Store")]
public class PanelStore : BaseGamePanel< PanelStore >, IGamePanel
{
    #region Field & Properties
    /// <summary>
    /// Only element 0 is played, after a successful purchase or a successful warehouse-handler
    /// action, so the array needs at least one clip.
    /// </summary>
    public AudioClip[] SoundEffects;

    /// <summary>
    /// Paths are relative to this panel's transform and feed the lookup properties below, so
    /// renaming a node in the prefab breaks the matching lookup.
    /// </summary>
    public const string DECORATION_CHARACTER_CHILD_PATH = "Decorations/Character";
    public const string CONFIRMBUTTON_CHILD_PATH = "Buttons/Button_Confirm";
    public const string LEAVEBUTTON_CHILD_PATH = "Buttons/Button_Leave";
    public const string PREPAIDBUTTON_CHILD_PATH = "Buttons/Button_Prepaid";
    public const string COMMODITYLIST_CHILD_PATH = "CommodityList";
    public const string GEM_CHILD_PATH = "PlayerStatus/Offers/Gem";
    public const string RUNE_CHILD_PATH = "PlayerStatus/Offers/Rune";
    public const string GOLD_CHILD_PATH = "PlayerStatus/Offers/Gold";
    public const string TOKEN_CHILD_PATH = "PlayerStatus/Offers/Token";
    public const string VALUELABEL = "Label_Value";
    public const string COMMODITY_NAME_CHILD_PATH = "CommodityList/Label_Name";
    public const string COMMODITY_SELLLABEL_CHILD_PATH = "CommodityList/Label_SellAmount";
    public const string COMMODITY_PLAYERHASAMOUNT_CHILD_PATH = "CommodityList/Label_PlayerHasAmount";
    public const string COMMODITY_COMMENT_CHILD_PATH = "CommodityList/Label_CommodityComment";
    public const string COMMODITY_PRICEICON_CHILD_PATH = "CommodityList/PriceIcon";

    /// <summary>
    /// EventOnSelectTab writes this field directly and skips the setter's tab-index sync, since the
    /// clicked tab is already the one shown.
    /// </summary>
    private ShopTable.StoreCategory _currentStoreCategory = ShopTable.StoreCategory.General;
    public ShopTable.StoreCategory currentStoreCategory
    {
        get
        {
            return _currentStoreCategory;
        }

        // Maps General, Tour and Cultivation to tab indices 0, 1 and 2; any other category leaves
        // the index as it was but still requests a rebuild.
        set
        {
            _currentStoreCategory = value;

            switch( _currentStoreCategory )
            {
                case ShopTable.StoreCategory.General:
                    tabGroupContainer.DefaultOnSelectTabIdx = 0;
                    break;
                case ShopTable.StoreCategory.Tour:
                    tabGroupContainer.DefaultOnSelectTabIdx = 1;
                    break;
                case ShopTable.StoreCategory.Cultivation:
                    tabGroupContainer.DefaultOnSelectTabIdx = 2;
                    break;
            }
            
            allowUpdateOnce = true;
        }
    }

    /// <summary>
    /// Backing value for CommodityPlayerHasAmount, kept as an int so reading it never depends on
    /// parsing the label.
    /// </summary>
    protected int _CommodityPlayerHasAmount;

    public GameObject SelectCommodity
    {
        get;
        set;
    }

    /// <summary>
    /// Each of these properties runs the child lookup again on every access instead of caching the
    /// component.
    /// </summary>
    UISprite DecorationCharacter
    {
        get { return gameObject.transform.FindChildComponent<UISprite>( DECORATION_CHARACTER_CHILD_PATH ); }
    }

    UIEventTrigger ConfirmTrigger
    {
        get { return gameObject.transform.FindChildComponent<UIEventTrigger>( CONFIRMBUTTON_CHILD_PATH ); }
    }

    UIEventTrigger LeaveTrigger
    {
        get { return gameObject.transform.FindChildComponent<UIEventTrigger>( LEAVEBUTTON_CHILD_PATH ); }
    }

    UIEventTrigger PrepaidTrigger
    {
        get { return gameObject.transform.FindChildComponent<UIEventTrigger>( PREPAIDBUTTON_CHILD_PATH ); }
    }

    ExampleScrollViewBox CommodityListBox
    {
        get { return gameObject.transform.FindChildComponent<ExampleScrollViewBox>( COMMODITYLIST_CHILD_PATH ); }
    }

    UILabel CommodityNameLabel
    {
        get { return gameObject.transform.FindChildComponent<UILabel>( COMMODITY_NAME_CHILD_PATH ); }
    }

    UILabel CommoditySellAmountLabel
    {
        get { return gameObject.transform.FindChildComponent<UILabel>( COMMODITY_SELLLABEL_CHILD_PATH ); }
    }

    UILabel CommodityPlayerHasAmountLabel
    {
        get { return gameObject.transform.FindChildComponent<UILabel>( COMMODITY_PLAYERHASAMOUNT_CHILD_PATH ); }
    }

    UILabel CommodityCommentLabel
    {
        get { return gameObject.transform.FindChildComponent<UILabel>( COMMODITY_COMMENT_CHILD_PATH ); }
    }

    UITexture CommodityPriceIcon
    {
        get { return gameObject.transform.FindChildComponent<UITexture>( COMMODITY_PRICEICON_CHILD_PATH ); }
    }

    /// <summary>
    /// The getter parses the label text, so it yields a number only after the setter has run;
    /// RealInit writes "-------" and Clear writes null there, and int.Parse rejects both with an
    /// exception.
    /// </summary>
    int CommoditySellAmount
    {
        get
        {
            return int.Parse( CommoditySellAmountLabel.text );
        }

        // Negative prices are clamped, so -5 is shown as "0".
        set
        {
            if( value < 0 )
                value = 0;

            CommoditySellAmountLabel.text = value.ToString();
        }
    }

    int CommodityPlayerHasAmount
    {
        get
        {
            return _CommodityPlayerHasAmount;
        }

        // Clamps negatives to 0 and writes both the field and the label so they always agree.
        set
        {
            if( value < 0 )
                value = 0;

            this._CommodityPlayerHasAmount = value;

            CommodityPlayerHasAmountLabel.text = value.ToString();
        }
    }

    /// <summary>
    /// GetCommodityPromptMark both searches for and creates the prompt child under this name, so
    /// the two must match.
    /// </summary>
    private const string SalePromptMarkName = "salePromptMark";

    /// <summary>
    /// Looked up under "StoreCategory" on every access; RealInit, the category setter and
    /// OnOnceUpdate all depend on it existing.
    /// </summary>
    ExampleTabGroup tabGroupContainer
    {
        get
        {
            return transform.FindChildComponent<ExampleTabGroup>( "StoreCategory" );
        }
    }

    /// <summary>
    /// Invoked only by Back's default route, inside the transition callback and before the store
    /// singleton quits.
    /// </summary>
    public EventDelegate.Callback OnBack
    {
        get;
        set;
    }

    /// <summary>
    /// 當跳轉到其它面板需要做額外利用的預置值。
    /// </summary>
    ///
    public bool IsTrainPanel = false;
    /// <summary>
    /// These flags pick Back's route; IsTrainPanel is tested first, so it wins when both are true.
    /// </summary>
    public bool IsVIPPanel = false;

    /// <summary>
    /// Taken from the PlayerStatus child in RealInit; purchase and deposit callbacks call
    /// UpdateTopBar on it, so they need RealInit to have run.
    /// </summary>
    VipExchangeDailog vipExchangeD;

    #endregion

    #region Events

    /// <summary>
    /// Tab names "01", "02" and "03" map to General, Tour and Cultivation; any other name leaves
    /// None. The rebuild is requested by setting allowUpdateOnce.
    /// </summary>
    private void EventOnSelectTab( ExampleTab tab )
    {
        ShopTable.StoreCategory toStoreCategory = ShopTable.StoreCategory.None;
        switch( tab.name )
        {
            case "01":
                toStoreCategory = ShopTable.StoreCategory.General;
                break;
            case "02":
                toStoreCategory = ShopTable.StoreCategory.Tour;
                break;
            case "03":
                toStoreCategory = ShopTable.StoreCategory.Cultivation;
                break;
        }

        Debug.Log( string.Format( "{0}::EventOnSelectTab - on select category {1} ({2})", ToString(), toStoreCategory.ToString(), (int)toStoreCategory ) );
        this._currentStoreCategory = toStoreCategory;
        allowUpdateOnce = true;
    }

    #endregion

    #region Helper

    /// <summary>
    /// Clamps negatives to 0 and does nothing for a null label.
    /// </summary>
    private void _SetItemValue( UILabel label, int amount )
    {
        if( amount < 0 )
            amount = 0;

        if( label != null )
            label.text = amount.ToString();
    }

    #endregion

    /// <summary>
    /// Written only by the network callback in Awake; a failed fetch leaves it false, which holds
    /// isFullyDone false.
    /// </summary>
    bool fetchShopCommodityFinish;

    OwnCardCollection ownCardCollection;
    OwnItemCollection ownItemCollection;
    ShopCommodityCollection shoppingCollection;

    /// <summary>
    /// ShopTable is initialised before any shop data is read, and the default music and background
    /// names are filled only when the inspector left them empty.
    /// </summary>
    private void Awake()
    {
        if( !ShopTable.IsAwake )
            ShopTable.Init();

        if( string.IsNullOrEmpty( DefaultBGMName ) )
            DefaultBGMName = "bgm_shop";

        if( string.IsNullOrEmpty( DefaultBackgroundName ) )
            DefaultBackgroundName = "background01";

        ownCardCollection = GetCollection<OwnCardCollection>();
        ownItemCollection = GetCollection<OwnItemCollection>();
        shoppingCollection = GetCollection<ShopCommodityCollection>();

        // The fetch runs asynchronously; its success flag feeds isFullyDone, and a failure is
        // logged.
        shoppingCollection.AttachNewestFromNet( ( bool r ) => {
            fetchShopCommodityFinish = r;
            if( !r ) {
                Debug.LogError( string.Format( "{0}::Awake - attach newest commodity error.", this ) );
            }
        } );
    }

    public override bool isFullyDone
    {
        // The panel counts as done only when the base panel is ready and the commodity fetch
        // succeeded.
        get { return base.isFullyDone && fetchShopCommodityFinish; }
    }

    protected override void RealInit()
    {
        var indicateFont = Resources.Load<Font>( "Font/msjhbd" );
        var commodityAtlas = Resources.Load<UIAtlas>( "Game/Store/Atlases/Store Atlas" );

        if( DecorationCharacter != null ) {
            DecorationCharacter.SetIfMissingAtlas( commodityAtlas );
        }

        // A missing PlayerStatus child or VipExchangeDailog component makes the next lines throw,
        // so the prefab must provide both.
        vipExchangeD = transform.Find( "PlayerStatus" ).GetComponent<VipExchangeDailog>();

        UIButton btnGem = vipExchangeD.GetGemButton;
        // Existing click handlers are cleared first, so the gem button ends up with GoDeposit as
        // its only handler; the delegate is also kept on the dialog as EventGemBtn.
        btnGem.ClearClickEvent();
        vipExchangeD.EventGemBtn = new EventDelegate( GoDeposit );
        btnGem.AddClickEvent( vipExchangeD.EventGemBtn );


        if( ConfirmTrigger != null ) {
            ConfirmTrigger.Add( EventTriggerBehavior.Click, EventConfirmPurchasing );
        }

        if( CommodityListBox != null ) {
            CommodityListBox.CheckInitValid();
            CommodityListBox.Clear();
        }

        // Dash placeholders stay in the name, price and owned-count labels until a commodity is
        // selected.
        if( CommodityNameLabel != null ) {
            CommodityNameLabel.SetIfMissingFont( indicateFont );
            CommodityNameLabel.text = "-------";
        }

        if( CommoditySellAmountLabel != null ) {
            CommoditySellAmountLabel.SetIfMissingFont( indicateFont );
            CommoditySellAmountLabel.text = "-------";
        }

        if( CommodityPlayerHasAmountLabel != null ) {
            CommodityPlayerHasAmountLabel.SetIfMissingFont( indicateFont );
            CommodityPlayerHasAmountLabel.text = "-------";
        }

        if( CommodityCommentLabel != null ) {
            CommodityCommentLabel.SetIfMissingFont( indicateFont );
            CommodityCommentLabel.text = null;
        }

        if( CommodityPriceIcon != null ) {
            CommodityPriceIcon.mainTexture = null;
        }

        tabGroupContainer.AllowInvokeOnSelectEventInRefresh = false;
        // Tab clicks go to EventOnSelectTab, which switches the category and requests a list
        // rebuild.
        tabGroupContainer.OnSelect = this.EventOnSelectTab;
        Debug.Log( string.Format( "{0}::{1} - complete", ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name ) );
    }

    protected override void OnOnceUpdate()
    {
        // Nothing is touched until player data exists, since the rank filter below reads it.
        if( playerData == null )
            return;

        if( CommodityListBox == null )
            return;

        // Selection and list are cleared before the empty-collection check, so stale icons
        // disappear even when there is nothing to show.
        SelectCommodity = null;
        CommodityListBox.Clear();

        if( shoppingCollection.dataCount == 0 )
            return;

        foreach( var proto in shoppingCollection.ToArray() ) {
            var commodity = proto.GetShopItem();
            if( commodity == null )
                continue;

            var itemData = commodity.Commodity;
            // Skips commodities outside the current category.
            if( commodity.categoryId != (int)_currentStoreCategory )
                continue;
            
            // Skips commodities above the player's rank: at rank 5, a limit of 8 is skipped and a
            // limit of 5 is shown.
            if( playerData.CurrentRank < (int)commodity.playerLevelLimit )
                continue;
            
            if( itemData != null ) {
                string itemId = itemData.id.ToString();

                // The icon object is named after the item id, and the cost and level parts of the
                // icon are hidden.
                var cardIcon = new GameObject( itemId ).AddMissingComponent<UICardIcon>();

                /* Display state setting */
                cardIcon.ActiveComposition( UICardIcon.Composition.Cost, false );
                cardIcon.ActiveComposition( UICardIcon.Composition.Lv, false );

                // The ShopCommodity is stored as the listener parameter; EventSelectCommodity and
                // EventConfirmPurchasing cast it back from there.
                cardIcon.eventListener.parameter = proto;
                cardIcon.eventListener.onClick = this.EventSelectCommodity;
                cardIcon.CheckInitValid();
                cardIcon.Bind( itemData );

                AmountTipGroup amountTipGroup = cardIcon.GetAmountTipGroup();
                if( amountTipGroup != null ) {
                    // The amount tip shows how many units one package gives.
                    amountTipGroup.CurrentAmountTip[0] = commodity.stackPerPackage;
                    amountTipGroup.Depth = 10;
                }

                SalePromptMark promptMark = GetCommodityPromptMark( cardIcon.gameObject );
                // Sold-out commodities are still listed, but marked EndSale and disabled;
                // otherwise the mark takes the status from the shop table.
                if( proto.RemainingCount <= 0 ) {
                    promptMark.Status = CommodityStatus.EndSale;
                    cardIcon.disabled = true;
                }else {
                    promptMark.Status = commodity.Status;
                }

                cardIcon.RefreshImmediate();

                // The first icon that passes every filter is selected automatically, so the detail
                // labels are filled without a click.
                if( SelectCommodity == null )
                    EventSelectCommodity( cardIcon.gameObject );

                CommodityListBox.AddElement( cardIcon.transform );
            }
        }

        // Re-syncs the default tab index with the category, using the same mapping as the
        // currentStoreCategory setter.
        switch( currentStoreCategory ) {
            case ShopTable.StoreCategory.General:
                tabGroupContainer.DefaultOnSelectTabIdx = 0;
                break;
            case ShopTable.StoreCategory.Tour:
                tabGroupContainer.DefaultOnSelectTabIdx = 1;
                break;
            case ShopTable.StoreCategory.Cultivation:
                tabGroupContainer.DefaultOnSelectTabIdx = 2;
                break;
        }

        // The scroll position is reset after the rebuild so the new list starts from its
        // beginning.
        CommodityListBox.ResetPosition();
        CommodityListBox.RefreshImmediate();

        Debug.Log( string.Format( "{0}::OnRealUpdate - category '{1}'({2}) is complete for '{3}' item", this, _currentStoreCategory, (int)_currentStoreCategory, CommodityListBox.GetElementCount() ) );
    }

    protected override void OnDestroy()
    {
        // A deposit panel still open when the store is destroyed is quit along with it.
        if( PanelDeposit.IsAwake )
            PanelDeposit.Quit();
    }

    /// <summary>
    /// Triggered event for any item, include general and props.
    /// </summary>
    public void EventConfirmPurchasing()
    {
        // Purchase flow: end-of-sale check, then warehouse capacity check, then the purchase
        // broadcast; each failed check returns without buying.
        if( SelectCommodity == null || playerData == null )
            return;

        UICardIcon uiCard = SelectCommodity.GetComponent<UICardIcon>();
        
        SalePromptMark mark = GetCommodityPromptMark( this.SelectCommodity );
        UIEventListener eListener = this.SelectCommodity.GetComponent<UIEventListener>();

        // The icon's Parameter is cast to ItemTable.Item, and the listener's parameter to the
        // ShopCommodity attached in OnOnceUpdate.
        ItemTable.Item itemData = (ItemTable.Item)uiCard.Parameter;
        ShopCommodity sc = (ShopCommodity)eListener.parameter;
        if( uiCard == null || eListener == null || itemData == null || sc == null )
            return;
        
        ShopTable.Item shopData = sc.GetShopItem();
        if( shopData == null )
            return;

        // A purchase adds one package, so the quantity passed to the warehouse check is
        // stackPerPackage.
        int amount = shopData.stackPerPackage;
        int costAmount = shopData.costAmount;
        if( shopData.hasDiscount ) {
        }

        bool? isprop = itemData.IsProps();
        // A commodity marked EndSale sends no request.
        if( mark.Status == CommodityStatus.EndSale )
            return;

        Debug.Log( string.Format( "{0}::EventConfirmPurchasing - will add {1} {2}", this, amount, itemData ) );

        // Any option other than None sends the item to the warehouse handler and returns, so no
        // purchase is broadcast in that case.
        var result2 = WareHouseNotEnoughHandler.CheckWarehouseOnForecastIsOver(itemData, amount);
        if( result2 != WarehouseParameter.Option.None ) {
            Messenger.Broadcast<System.EventArgs>(
                "WareHouseNotEnoughHandler",
                new WarehouseParameter()
                {
                    option = result2,
                    onSuccess = () =>
                    {
                        vipExchangeD.UpdateTopBar();
                        Audio.PlayOneShot( SoundEffects[ 0 ] );
                    }
                }
            );
            return;
        }

        // mark and uiCard were captured when Confirm was clicked, so the sold-out marking below
        // applies to the icon bought from even if the selection has since changed.
        Messenger.Broadcast<System.EventArgs>(
            "BuyCommodityHandler",
            new BuyCommodityParameter(){
                ShopItem = shopData,
                onSuccess = () =>
                {
                    Debug.Log(string.Format("{0}::Event - success.", this.ToString()));
                    
                    vipExchangeD.UpdateTopBar();

                    // Owned count is recounted after purchase: props by item id in the item
                    // collection, cards by counting owned cards whose id equals the item's cardId.
                    if(isprop != null && isprop.Value) {
                        this.CommodityPlayerHasAmount = this.ownItemCollection.Count(itemData.id);
                    }else {
                        this.CommodityPlayerHasAmount = this.ownCardCollection.FindAllCardItem(c => c.id == itemData.cardId).Count;
                    }

                    Audio.PlayOneShot(SoundEffects[0]);

                    // Decrements the stock on the same ShopCommodity that OnOnceUpdate and the
                    // icon's listener hold; going from 1 to 0 marks the icon EndSale and disables
                    // it.
                    sc.RemainingCount --;

                    if( SelectCommodity != null && sc.RemainingCount <= 0 ) {
                        mark.Status = CommodityStatus.EndSale;
                        uiCard.disabled = true;
                    }
                },
                onFail = ( bool willDeposit ) =>
                {
                    // When the failure leads to a deposit, the store is hidden.
                    if( willDeposit ) {
                        base.Hide();
                    }

                    Debug.LogWarning(string.Format("{0}::Event - fail.", this.ToString()));
                },
            }
        );
    }

    /// <summary>
    /// Finds the prompt-mark child or creates it, reapplies depth and pixel settings on every call,
    /// and returns null for a null object.
    /// </summary>
    private SalePromptMark GetCommodityPromptMark( GameObject go )
    {
        if( go != null ) {
            var promptMark = go.transform.FindChildComponent<SalePromptMark>( SalePromptMarkName );
            if( promptMark == null ) {
                promptMark = go.AddNewChild<SalePromptMark>( SalePromptMarkName );
            }

            promptMark.Depth = 10;
            promptMark.MakePerfectPixel = true;

            return promptMark;
        }
        return null;
    }

    /// <summary>
    /// Marks the clicked icon selected, clears the previous one, and fills the name, comment,
    /// price, owned count and price icon from the shop and item data.
    /// </summary>
    public void EventSelectCommodity( GameObject go )
    {
        if( go == null || playerData == null )
            return;

        UIEventListener eListener = go.GetComponent<UIEventListener>();
        UICardIcon uiCard = go.GetComponent<UICardIcon>();

        // Same casts as in EventConfirmPurchasing; an early return leaves the previous selection
        // untouched.
        ItemTable.Item itemData = (ItemTable.Item)uiCard.Parameter;
        ShopCommodity sc = (ShopCommodity)eListener.parameter;
        if( uiCard == null || itemData == null || eListener == null || sc == null )
            return;

        ShopTable.Item shopData = sc.GetShopItem();
        bool? isprop = itemData.IsProps();

        if( this.SelectCommodity != null ) {
            UICardIcon prevCard = this.SelectCommodity.GetComponent<UICardIcon>();
            if( prevCard != null )
                prevCard.selected = false;
        }
        
        /* 将指定的UICardIcon设置为Selected状态 */
        uiCard.selected = true;

        CommodityNameLabel.text = itemData.name;
        CommodityCommentLabel.text =Utils.ChangeKeywordToColor( itemData.itemMemo );

        CommoditySellAmount = shopData.costAmount;

        if( isprop != null && isprop.Value ) {
            // Props are counted by the shop entry's CommodityId here, while cards are counted by
            // the item's cardId.
            CommodityPlayerHasAmount = ownItemCollection.Count( shopData.CommodityId );
        }else {
            CommodityPlayerHasAmount = ownCardCollection.FindAllCardItem( c => c.id == itemData.cardId ).Count;
        }

        // An empty small-file name clears the price icon; otherwise the texture is tried from
        // Resources first, then through FileLoader on the same path.
        if( string.IsNullOrEmpty( shopData.costItem.smallFile ) ) {
            CommodityPriceIcon.mainTexture = null;
        }else {
            string resourcePath = GameConfigDefined.IconDir + shopData.costItem.smallFile;
            CommodityPriceIcon.mainTexture = Resources.Load<Texture>( resourcePath );
            if( CommodityPriceIcon.mainTexture == null ) {
                CommodityPriceIcon.mainTexture = FileLoader.Load<Texture>( resourcePath );
            }
        }

        // Set last, so the step above that deselects the old icon still sees the previous
        // selection.
        SelectCommodity = go;
    }

    /// <summary>
    /// Hides the store and opens the deposit flow; its callback quits the deposit panel, shows the
    /// store again and refreshes the currency bar.
    /// </summary>
    public void GoDeposit()
    {
        Hide();

        GameEvents.GotoDeposit( () =>{
            AMonoSingleton<PanelDeposit>.Quit();

            Show();

            vipExchangeD.UpdateTopBar();
        });
    }

    public void Back()
    {
        // Textures loaded through FileLoader are released before leaving.
        FileLoader.ReleaseAll();
        Hide();

        if( IsTrainPanel ) {
            // 做一次假的。
            var ss = new System.Collections.Generic.List<PetProto>();
            // The train route passes the same empty pet list to ReLoadPet and ReSetPet, and quits
            // the store before rebuilding the train scene.
            GameEvents.Goto( false, false, true, new System.Type[] { typeof( PanelTrain ) },
                () => {
                    PanelTrain.Instance.ReLoadPet( ss );
                },
                () => {
                    AMonoSingleton<PanelStore>.Quit();
                    PanelTrain.Instance.InitTrainScene();
                    PanelTrain.Instance.ReSetPet( ss );
                });
        }else if( IsVIPPanel ) {
            //PanelVIP
            GameEvents.Goto( false, false, true, new System.Type[] { typeof( PanelSetting ) },null,() => {

                AMonoSingleton<PanelStore>.Quit();
                AMonoSingleton<PanelVIP>.Instance.Show();

            }   );
        }else {
            // The default route runs OnBack, if one is set, before quitting the store singleton.
            GameEvents.Transition(null, () =>{
                if( OnBack != null )
                    OnBack();

                AMonoSingleton<PanelStore>.Quit();
            } );
        }
    }
    
    /// <summary>
    /// Clears the selection, list, price icon and detail labels before base cleanup; the null
    /// sell-amount text left here makes the CommoditySellAmount getter throw until a commodity is
    /// selected again.
    /// </summary>
    public override void Clear()
    {
        this.SelectCommodity = null;

        if( this.CommodityListBox != null ) {
            this.CommodityListBox.Clear();
        }

        if( this.CommodityPriceIcon != null ) {
            this.CommodityPriceIcon.mainTexture = null;
        }

        if( this.CommodityNameLabel != null ) {
            this.CommodityNameLabel.text = null; 
        }

        if( this.CommoditySellAmountLabel != null ) {
            this.CommoditySellAmountLabel.text = null;
        }

        if( this.CommodityPlayerHasAmountLabel != null ) {
            this.CommodityPlayerHasAmountLabel.text = null;
        }

        if( this.CommodityCommentLabel != null ) {
            this.CommodityCommentLabel.text = null;
        }
        
        base.Clear();
        Debug.Log( string.Format( "{0}::{1} - complete", ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name ) );
    }

    public void Reset()
    {
    }
    #region IGamePanel
    /// <summary>
    /// Explicit interface member that forwards to the panel's own Init.
    /// </summary>
    void IGamePanel.Init() { Init(); }
    #endregion
}
