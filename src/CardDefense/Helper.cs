/*
 * Holds helpers for the card game. MergeAnimateHelper fills a target icon and material icon slots
 * from DataItem data before its base animation plays. ExpHelper reads the experience needed per
 * level from an injected table, as one int field per rarity named "star" plus the rarity, and
 * turns it into progress ratios and level-up counts. PlayerResourceBundleHelper splits owned
 * evolution items into stacks of at most VariableTable.StackPerMaterial. Each stack is a
 * PlayerResourceBundle that owns a UICardIcon and fires OnRelease when emptied. AbstractIABService
 * declares the store operations and the success and failure Action fields through which
 * implementations report them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using UnityEngine;

namespace CardDefense {
/// <summary>
/// Shows a merge. Target and materials are set as data, and RealPlay copies them into the icon
/// objects before the base play runs.
/// </summary>
public class MergeAnimateHelper : BaseAnimateHelper {
    public const string TARGET_OBJECT = "target";
    public const string MATERIAL_OBJECT = "material";

    public static MergeAnimateHelper Create(string resources) {
        MergeAnimateHelper o = UnityUtil.Create<MergeAnimateHelper>(resources);
        return o;
    }

    public GameObject TargetCardIcon;
    /// <summary>
    /// A fixed set of material slots; materials may be shorter, and the extra slots are hidden.
    /// </summary>
    public GameObject[] MaterialCardIcons;
    /// <summary>
    /// target and materials are read only when RealPlay runs, so they must be assigned before
    /// playing.
    /// </summary>
    public DataItem target;
    public DataItem[] materials;

    private void renderMaterial(int idx, DataItem d) {
        if(MaterialCardIcons == null || idx >= MaterialCardIcons.Length) return;

        var icon = MaterialCardIcons[idx];
        if(icon == null) return;

        // Passing true also finds an inactive UICardIcon, which matters because ActiveAllObj hides
        // every slot before rendering.
        var iconUI = icon.GetComponentInChildren<UICardIcon>(true);
        if(iconUI == null) return;

        if(d!=null) {
            iconUI.Bind(d);
            NGUITools.SetActive(icon, true);
        } else {
            iconUI.Clear();
            iconUI.mainTexture = null;
            NGUITools.SetActive(icon, false);
        }
    }

    private void renderTarget(DataItem d) {
        if(TargetCardIcon!=null) {
            var iconUI = TargetCardIcon.GetComponentInChildren<UICardIcon>(true);
            if(iconUI == null) return;

            if(d!=null) {
                iconUI.Bind(d);
                NGUITools.SetActive(TargetCardIcon, true);
            } else {
                iconUI.Clear();
                iconUI.mainTexture = null;
                NGUITools.SetActive(TargetCardIcon, false);
            }
        }
    }

    private void ActiveAllObj(bool s) {
        if(TargetCardIcon != null) {
            NGUITools.SetActive(TargetCardIcon, s);
        }

        if(MaterialCardIcons != null && MaterialCardIcons.Length > 0) {
            for(int i=0, count = MaterialCardIcons.Length; i < count; ++i) {
                NGUITools.SetActive(MaterialCardIcons[i], s);
            }
        }
    }

    protected override void RealPlay() {
        // Everything is hidden first, so only the slots that receive data are shown again by
        // renderTarget and renderMaterial.
        ActiveAllObj(false);
        
        renderTarget(target);

        if(MaterialCardIcons != null && MaterialCardIcons.Length > 0) {
            for(int i=0, count = MaterialCardIcons.Length; i < count; ++i) {
                // Example: three slots and two materials render materials 0 and 1, then clear and
                // hide slot 2.
                if(materials != null && i < materials.Length) {
                    renderMaterial(i, materials[i]);
                } else {
                    renderMaterial(i, null);
                }
            }
        }

        base.RealPlay();
    }

    /// <summary>
    /// Unlike the null path in RealPlay, clearing leaves the icons' active state and textures
    /// untouched.
    /// </summary>
    public override void Clear() {
        target = null;
        materials = null;

        ClearTargetIcon();
        ClearMaterialIcons();
    }

    private void ClearTargetIcon() {
        if(TargetCardIcon != null) {
            var iconUI = TargetCardIcon.GetComponentInChildren<UICardIcon>(true);
            if(iconUI!=null) {
                iconUI.Clear();
            }
        }
    }

    private void ClearMaterialIcons() {
        if(MaterialCardIcons != null) {
            for(int i=0, count = MaterialCardIcons.Length; i < count; ++i) {
                var iconUI = MaterialCardIcons[i].GetComponentInChildren<UICardIcon>(true);
                if(iconUI != null) {
                    iconUI.Clear();
                }
            }
        }
    }

    protected override void Awake() {
        base.Awake();
    }
}}




/// <summary>
/// 經驗值輔助工具。(ex:角色、卡片獲得經驗值時，會用到)
/// </summary>
public class ExpHelper
{
    /// <summary>
    /// Rows are looked up by level, and their fields star1 through star7 are read by reflection.
    /// </summary>
    private IExpAssistance mExpTable;

    public ExpHelper(IExpAssistance expTable)
    {
        mExpTable = expTable;
    }

    /// <summary>
    /// 取得目標卡所需經驗值(達到下個等級)
    /// </summary>
    /// <param name="cardData">卡牌資訊</param>
    /// <returns>目標經驗值</returns>
    public int GetTargetExp(CardDefense.CardTable.Item cardData)
    {
        if (cardData != null)
        {
            return GetTargetExp(cardData.lv, cardData.rarity);
        }
        return 0;
    }

    /// <summary>
    /// 取得目標卡所需經驗值(達到下個等級)
    /// </summary>
    /// <param name="lv">卡牌等級</param>
    /// <param name="rarity">卡牌稀有度</param>
    /// <returns>目標經驗值</returns>
    public int GetTargetExp(int lv, int rarity)
    {
        // A non-positive level or rarity returns 0. A rarity above 7 is clamped, so rarity 9 reads
        // star7.
        if (lv > 0 && rarity > 0)
        {
            if (rarity < 0)
            {
                rarity = 1;
            }
            if (rarity > 7)
            {
                rarity = 7;
            }

            // Example: lv 5 and rarity 3 read field star3 of the row for level 5; that value is
            // the experience needed to go from level 5 to 6.
            CardDefense.DataItem expItem = mExpTable.Find(lv);
            if (expItem != null)
            {
                string targetExpPropertyName = "star" + rarity;   // 目前稀有度就是固定所需經驗值 (稀有度編號和名稱前綴一樣，星數只是好記，其實=稀有度)
                System.Reflection.FieldInfo expTypeField = expItem.GetType().GetField(targetExpPropertyName);
                if (expTypeField != null)
                {
                    // The unboxing cast requires the field to be declared int. A missing row or
                    // field yields 0, which the callers treat as having no target.
                    return (int)expTypeField.GetValue(expItem);
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// 取得當前經驗值相對於目標經驗值的比率
    /// </summary>
    /// <param name="cardData">卡牌資訊</param>
    /// <returns>當前經驗值相對於目標經驗值的比率(EX:100/200=0.5)</returns>
    public float GetCurrentExpInTargetPercentage(CardDefense.CardTable.Item cardData)
    {
        if (cardData != null)
        {
            int targetExp = GetTargetExp(cardData);
            if (targetExp > 0)
            {
                return (float)cardData.exp / (float)targetExp;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// 取得當前經驗值相對於目標經驗值的比率
    /// </summary>
    /// <param name="currentExp">卡牌當前經驗值</param>
    /// <param name="lv">卡牌等級</param>
    /// <param name="rarity">卡牌稀有度</param>
    /// <returns>當前經驗值相對於目標經驗值的比率(EX:100/200=0.5)</returns>
    public float GetCurrentExpInTargetPercentage(int currentExp, int lv, int rarity)
    {
        if (currentExp >= 0)
        {
            int targetExp = GetTargetExp(lv, rarity);
            if (targetExp > 0)
            {
                return (float)currentExp / (float)targetExp;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// 取得在加經驗值後，相對於目標經驗值的比率
    /// </summary>
    /// <param name="cardData">卡牌資訊，需確保等級等於加經驗值前的等級</param>
    /// <param name="extraExp">預計要加入的經驗值，負值時等於是0，不會減少經驗值</param>
    /// <returns>加入的經驗值後的相對目標經驗值比率(EX:100/200=0.5)</returns>
    public float GetCurrentExpInTargetPercentage(CardDefense.CardTable.Item cardData, int extraExp)
    {
        if (cardData != null)
        {
            int targetExp = GetTargetExp(cardData);
            if (extraExp < 0)
            {
                extraExp = 0;
            }
            if (targetExp > 0)
            {
                // Example: exp 150, extraExp 100 and target 200 give 250 / 200 = 1.25, so the
                // ratio can exceed 1 when the added experience spans a level.
                return (float)(cardData.exp + extraExp) / (float)targetExp;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// [Backward Compatible] 當增加經驗值時，決定是否能升等
    /// </summary>
    /// <param name="cardData">卡牌資訊</param>
    /// <param name="increaseExp">目標經驗值</param>
    /// <returns>可升級的等數</returns>
    public int GetGainingLevels(CardDefense.CardTable.Item cardData, int increaseExp)
    {
        int useless;
        // The remaining-experience output is discarded.
        return GetGainingLevels(cardData, increaseExp, out useless);
    }

    /// <summary>
    /// 當增加經驗值時，決定是否能升等
    /// </summary>
    /// <param name="cardData">卡牌資訊</param>
    /// <param name="increaseExp">目標經驗值</param>
    /// <param name="lastSurplusExp">最後多餘的經驗值(當無法升到滿等，或無法在升到下一級時，會產生多餘的經驗值溢出)</param>
    /// <returns>可升級的等數</returns>
    public int GetGainingLevels(CardDefense.CardTable.Item cardData, int increaseExp, out int lastSurplusExp)
    {
        // Returns 0 when cardData is null or when a level row's starN field is missing, even if
        // some levels were already counted in the loop.
        lastSurplusExp = 0;
        bool isCalcSucceed = true;
        if (cardData != null)
        {
            int treatLevel = 0; // 可升級的等數
            // Example with a target of 100 at the current level and 200 at the next: exp 50 plus
            // 200 gives 250. 250 - 100 = 150 counts one level and becomes the new current value.
            // 150 - 200 = -50, so the loop stops with 1 level and lastSurplusExp 50.
            int treatCurrentExp = cardData.exp + increaseExp;   // 計算目前總經驗值
            int treatTargetExp = GetTargetExp(cardData);

            do
            {
                // Each pass compares what is left against the cost of the level being left, so one
                // call can count several levels.
                int subtraction = treatCurrentExp - treatTargetExp;
                if (subtraction >= 0)    // 代表經驗值足夠了，檢查是否可以升等
                {
                    // Past the top of the table the level about to be reached has no row of its
                    // own: the count stops at the last row, with no experience missing.
                    int gainingLevel = cardData.lv + (++treatLevel);// 要檢查的下一個等級
                    CardDefense.DataItem expItem = mExpTable.Find(gainingLevel);
                    if(expItem != null)
                    {
                        treatCurrentExp = lastSurplusExp = subtraction;  // 產生出來的多餘經驗值(理論上可以用在下一次的等級)
                        // As in GetTargetExp, rarity is clamped to 7, so a rarity above 7 reads
                        // field "star7".
                        string targetExpPropertyName = "star" + Mathf.Min(cardData.rarity, 7);
                        FieldInfo expTypeField = expItem.GetType().GetField(targetExpPropertyName);
                        if (expTypeField != null)
                        {
                            treatTargetExp = (int)expTypeField.GetValue(expItem);   // 要檢查的下一個等級所需經驗值(一次判斷以上層層檢查)
                        }
                        else
                        {
                            isCalcSucceed = false;
                            break;
                        }
                    }
                    else
                    {
                        treatLevel--;
                        lastSurplusExp = 0;
                        break;
                    }
                }
                else
                {
                    // On this exit the out value is the experience still missing to reach the next
                    // level; in the example above that is 50.
                    lastSurplusExp = Mathf.Abs(subtraction);    // 負值轉正
                    break;
                }
            } while (true);

            if (isCalcSucceed)
            {
                return treatLevel;
            }
        }

        return 0;
    }

    /// <summary>
    /// 當增加經驗值時，決定是否能升等
    /// </summary>
    /// <param name="cardData">卡牌資訊</param>
    /// <param name="extraExp">額外經驗值</param>
    /// <param name="lastSurplusExp">最後多餘的經驗值(當無法升到滿等，或無法在升到下一級時，會產生多餘的經驗值溢出)</param>
    /// <param name="gainingLevels">可升級的等級(副作用)</param>
    /// <returns>是否要升等</returns>
    public bool TryGetCurrentExpAndGainingLevels(CardDefense.CardTable.Item cardData, int extraExp, out int lastSurplusExp, out int gainingLevels)
    {
        lastSurplusExp = 0;
        gainingLevels = 0;
        if (cardData != null)
        {
            bool show = true;
            int surplusExp = 0;
            gainingLevels = GetGainingLevels(cardData, extraExp, out surplusExp);
            // GetGainingLevels returns the shortfall, so subtracting it from the new level's
            // target gives the experience held within that level. With the example numbers, 200 -
            // 50 = 150.
            lastSurplusExp = GetTargetExp(cardData.lv + gainingLevels, cardData.rarity) - surplusExp;
            if (gainingLevels <= 0)
            {
                show = false;
            }
            // If the experience lands exactly on a level boundary, the shortfall equals the next
            // target. This value is then 0, and the method returns false even though gainingLevels
            // is positive. The top-of-table exit leaves the shortfall at 0, so this value is the
            // full target instead.
            if (lastSurplusExp <= 0)
            {
                show = false;
            }
            return show;
        }
        return false;
    }
}

namespace CardDefense
{
    /// <summary>
    /// 玩家資源組合輔助器
    /// </summary>
    public static class PlayerResourceBundleHelper
    {
        /// <summary>
        /// 取得符合ItemsTable數量規則的素材組合
        /// </summary>
        /// <param name="list">玩家目前持有的道具資訊</param>
        /// <param name="match">道具是否可使用屬性(可依此狀態進行過濾)</param>
        /// <returns>符合ItemsTable數量規則的素材組合</returns>
        public static PlayerResourceBundle[] GetItemBundles(IList<OwnItemData> list, UseTypeOfProps match)
        {
            // Null or empty input returns an empty array rather than null.
            if (list != null && list.Count > 0)
            {
                int bundleCount = 0;
                int stackPerMaterial = VariableTable.StackPerMaterial;
                List<PlayerResourceBundle> bundles = new List<PlayerResourceBundle>();
                PlayerResourceBundle itemBundle = null;

                for (int i = 0; i < list.Count; ++i)   // 遍歷玩家背包的所有道具
                {
                    OwnItemData playerItem = list[i];
                    int itemId = playerItem.ItemId;
                    int ownAmount = playerItem.Count;
                    
                    // 過濾：排除無效ItemId的道具
                    ItemTable.Item tableItem = ItemTable.Find(itemId);
                    if(tableItem == null)
                    {
                        continue; // 排除無效道具
                    }

                    // 過濾：排除CardType!=30的道具，與OwnItemData.CardId無效的道具
                    if(tableItem.cardType != CARD_TYPE.EVOLUTION_PROP)
                    {
                        continue;   // 排除CardType!=30的道具
                    }

                    // 過濾：排除金幣或體力道具
                    if(GameDefines.ContainCommonItems(tableItem.id))
                    {
                        continue;   // 排除金幣或體力，因為道具只有消耗金幣才能換成金幣
                    }

                    // 過濾：排除CardId不合符規定
                    int cardId = tableItem.GetMainSubType();
                    if (cardId <= 0)
                    {
                        continue;   // 排除異常的CardId
                    }

                    // 過濾：依道具可使用屬性進行排除
                    switch(match)
                    {
                        case UseTypeOfProps.Unavailable:
                            if(ItemTable.ContainAvailableItem(cardId))
                            {
                                continue;   // 排除可用道具
                            }
                            break;
                        case UseTypeOfProps.Available:
                            if(!ItemTable.ContainAvailableItem(cardId))
                            {
                                continue;   // 排除不可用道具
                            }
                            break;
                    }

                    // 取得道具包(池)數量
                    bundleCount = (int)Mathf.Ceil(ownAmount / (float)stackPerMaterial);

                    // 製作道具包
                    for (int j = 0; j < bundleCount; ++j)
                    {
                        // Example: with StackPerMaterial 20 and 45 owned, bundleCount is
                        // ceil(2.25) = 3. j = 0 and 1 give temp -25 and -5, so two full bundles of
                        // 20, and j = 2 gives temp 15, so a last bundle of 5. An owned count of 0
                        // yields no bundles.
                        int temp = ((j + 1) * stackPerMaterial) - ownAmount;    // 取得餘數。(EX:21=1*20-1, 要取得1))
                        if (temp <= 0)
                        {
                            itemBundle = new PlayerResourceBundle(playerItem, stackPerMaterial);
                        }
                        else
                        {
                            int bundleAmount = stackPerMaterial - temp;
                            itemBundle = new PlayerResourceBundle(playerItem, bundleAmount);
                        }
                        bundles.Add(itemBundle);
                    }
                }

                return bundles.ToArray();
            }
            return new PlayerResourceBundle[]{};
        }
    }

    /// <summary>
    /// 玩家資源包(池)。(EX:道具、動物)
    /// </summary>
    public class PlayerResourceBundle
    {
        /// <summary>
        /// Release invokes this after the icon is destroyed and the fields are reset.
        /// </summary>
        public EventDelegate.Callback OnRelease;
        /// <summary>
        /// IncrementAmount keeps this in step with the icon's amount tip.
        /// </summary>
        public int Amount;

        /// <summary>
        /// Icon, AmountGroup and Resource stay null until MakeIcon is called.
        /// </summary>
        public PlayerResourceBundle()
        {
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="resource">玩家資源</param>
        /// <param name="amount">資源包數量</param>
        public PlayerResourceBundle(IPlayerResource resource, int amount)
        {
            // Amount must be set before MakeIcon, because MakeIcon copies it into the amount tip.
            Amount = amount;
            MakeIcon(resource);
        }

        /// <summary>
        /// 卡牌圖示
        /// </summary>
        public UICardIcon Icon { get; private set; }

        /// <summary>
        /// 卡牌圖示的數量提示群組
        /// </summary>
        public AmountTipGroup AmountGroup { get; private set; }

        /// <summary>
        /// 玩家資源
        /// </summary>
        public IPlayerResource Resource { get; private set; }

        /// <summary>
        /// 修改數量，當數值為0時，執行Release
        /// </summary>
        /// <param name="amount">修改量，負值為減量</param>
        public void IncrementAmount(int amount)
        {
            // 修改UI
            if (AmountGroup != null)
            {
                // The tip is moved by the same delta rather than reset, so it matches Amount only
                // because MakeIcon initialized it from Amount.
                AmountGroup.CurrentAmountTip.FirstValue += amount;
            }
            // 修改數值
            Amount += amount;
            // Example: Amount 3 with a delta of -5 gives -2, which also triggers Release and
            // resets Amount to 0.
            if (Amount <= 0)
            {
                Release();
            }
        }

        public void AppendTo(Transform t)
        {
            if(Icon != null)
            {
                Icon.transform.AppendTo(t);
            }
        }

        /// <summary>
        /// 製作卡牌圖示
        /// </summary>
        public void MakeIcon(IPlayerResource resource)
        {
            // Any previous icon is destroyed first, so calling MakeIcon again replaces the icon
            // rather than adding another.
            DestroyIcon();

            // 加入圖示
            Icon = new UnityEngine.GameObject(resource.GetKey().ToString()).AddComponent<UICardIcon>();
            Icon.CheckInitValid();
            Icon.AddMissingBoxCollider();
            Icon.Bind(resource);
            Icon.RefreshImmediate();
            Resource = resource;

            // 加入數量控制
            AmountGroup = Icon.GetAmountTipGroup();
            if (AmountGroup != null)
            {
                // Setting the depth 10 above the icon keeps the amount tip drawn over it.
                AmountGroup.Depth = Icon.depth + 10;
                AmountGroup.CurrentAmountTip.FirstValue = Amount;
            }
        }

        /// <summary>
        /// 刪除卡牌圖示
        /// </summary>
        public void DestroyIcon()
        {
            if (Icon != null)
            {
                NGUITools.Destroy(Icon.gameObject);
            }

            Icon = null;
        }

        public void Destroy()
        {
            DestroyIcon();
        }

        /// <summary>
        /// The icon is destroyed and the resource and amount are cleared before OnRelease runs, so
        /// the listener sees an emptied bundle.
        /// </summary>
        public void Release()
        {
            Destroy();
            Resource = null;
            Amount = 0;

            // 執行釋放對象
            if (OnRelease != null)
            {
                OnRelease();
            }
        }
    }
}

namespace CardDefense {
    /// <summary>
    /// Base for platform store services. The panel calls these operations, and each implementation
    /// answers by invoking the matching Succeed or Failed Action field, which can hold several
    /// subscribers through +=.
    /// </summary>
    public abstract class AbstractIABService : MonoBehaviour {
        public enum Currency {
            TWD, USD
        }

        public enum ErrorCode {
            Unknown,                // 未知例外
            UserCancelPurchase,     // 使用者主動取消購買
            PurchaseAlreadyOwned,   // 已購買過該物品(應用上為，物品刪除失敗)
        }

        /// <summary>
        /// The panel issues QueryInventory only from this callback, so its store queries follow a
        /// successful Initial.
        /// </summary>
        public System.Action                                    OnInitialSucceedCallback;
        public System.Action<ErrorCode, string>                 OnInitialFailedCallback;

        public System.Action<List<IABItemData>>                 OnQueryInventorySucceedCallback;
        public System.Action<ErrorCode, string>                 OnQueryInventoryFailedCallback;

        /// <summary>
        /// The list item subscribes to purchase results on each click and removes them again when
        /// either one fires.
        /// </summary>
        public System.Action<IABItemPurchaseResultProto>        OnPurchaseItemSucceedCallback;
        public System.Action<ErrorCode, string>                 OnPurchaseItemFailedCallback;
    
        public System.Action<List<IABItemReceipt>>              OnQueryReceiptSucceedCallback;
        public System.Action<ErrorCode, string>                 OnQueryReceiptFailedCallback;

        public System.Action<IABItemPurchaseResultProto>        OnReceiptExchangeSucceedCallback;
        public System.Action<ErrorCode, string>                 OnReceiptExchangeFailedCallback;
        
        public abstract void Initial();
        public abstract void QueryInventory();
        public abstract void PurchaseItem(IABItemData purchaseItem);
        public abstract void QueryReceipt();
        public abstract void ReceiptExchangeItem(IABItemReceipt receipt);
    }
}
