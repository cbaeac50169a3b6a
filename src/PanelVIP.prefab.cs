/*
 * Shows the player's VIP level, an experience bar and a paged list of VIP privileges, and lets the
 * player spend an item to raise VIP experience. RealInit fetches the VIP and owned item
 * collections before _Init, which finds each child widget by path, wires the buttons and fills the
 * bar and the first page. The add button asks VipCollection to add a level and, in its callback,
 * deducts the item and animates one full bar per level gained. OnKeepUpdate hides the level-up
 * effects once their animations end so they can play again.
 */
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CardDefense;

[Prefab("Game/VipSystem/VipSystem")]
public class PanelVIP : BaseGamePanel<PanelVIP>, IGamePanel
{
    CardDefense.VipCollection vipCollection;
    CardDefense.OwnItemCollection ownItemCollection;

    UILabel pageLb;// 分頁
    UILabel pageTitle;// 分頁標題
    UILabel prevPage;// 分頁數
    UILabel nextPage;// 分頁數
    UILabel nowLevelLb;// 目前的VIP等級
    UILabel vipPowerLb;// Vip特權說明
    UISprite expBarSp;
    UILabel expBarText;
    UIButton addVipBtn;
    UIButton LeftBtn;
    UIButton RightBtn;
    VipExchangeDailog vipExchangeDailog;

    /// <summary>
    /// Page of the privilege list, kept between 1 and 7 by the arrow handlers; page n shows the
    /// VipTable row for VIP level n.
    /// </summary>
    int page = 1;//初始頁籤
    /// <summary>
    /// Level shown on screen; the level-up animation raises it one step per filled bar.
    /// </summary>
    int nowLevel = 0;// 初始等級

    UISpriteAnimation LvUpAnim;//升等動畫
    GameObject LevelUp;//VIP 等字樣
    Animator LevelAnim;//VIP 升等的每幀間隔動畫
    protected override IEnumerator OnRequest()

    {
        yield break;
    }

    protected override void RealInit()
    {
        // The collections must be set before _Init, which reads VIP level and experience straight
        // away.
        vipCollection = GetCollection<CardDefense.VipCollection>();
        ownItemCollection = GetCollection<CardDefense.OwnItemCollection>();
        _Init();
    }

    public void ClosingPanel()
    {
        PanelVIP.Quit();
    }


    public void _Init()
    {
        // 當前頁數
        pageLb = transform.Find("TxtValue/w03/viptxt").GetComponent<UILabel>();
        // 分頁標題
        pageTitle = transform.Find("TxtValue/w03/name").GetComponent<UILabel>();
        // 上一頁
        prevPage = transform.Find("TxtValue/w04/viptxtdown").GetComponent<UILabel>();
        nextPage = transform.Find("TxtValue/w05/viptxtup").GetComponent<UILabel>();
        // 目前的VIP等級
        nowLevelLb = transform.Find("TxtValue/W01/vipvalue01").GetComponent<UILabel>();
        
        // vip效果
        vipPowerLb = transform.Find("cont01").GetComponent<UILabel>();
        // vip經驗條
        expBarSp = transform.Find("Vip_Lealebg/Vip_Lealebar").GetComponent<UISprite>();
        expBarText = transform.Find("Vip_Lealebg/Vip_Txt").GetComponent<UILabel>();
        //充值按鈕
        var forScript = transform.Find("TxtValue");
        vipExchangeDailog = forScript.GetComponent<VipExchangeDailog>();//拿取腳本
        vipExchangeDailog.EventGemBtn = new EventDelegate(() =>//事件指派
        {
            Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter
            {
                checkGamePanelIsInstantiate = new Type[] { typeof(PanelDeposit) },
                onEnd = () =>
                {
                    // Once the deposit panel is ready the settings and VIP panels are hidden, and
                    // its back action closes it, shows them again and refreshes the top bar so a
                    // new balance appears.
                    PanelSetting.Instance.Hide();
                    PanelVIP.Instance.Hide();
                    PanelDeposit.Instance.OnBack = () =>
                    {
                        PanelDeposit.Quit();
                        PanelSetting.Instance.Show();
                        PanelVIP.Instance.Show();
                        vipExchangeDailog.UpdateTopBar();
                    };
                },
            });
        });
        vipExchangeDailog.UpdateTopBar();


        addVipBtn = transform.Find("Vip_Lealebg/Addbtn_Honor").GetComponent<UIButton>();
        addVipBtn.AddClickEvent(() =>
        {

            vipCollection.AddVipLv(() =>
            {
                // Runs after the level is added: the owned count of item 30300002 drops by the
                // vipexp_rune_need system value.
                var inputData = VariableTable.GetSystemValue<int>("vipexp_rune_need");
                ownItemCollection.Increment(30300002, -inputData);

                // Levels gained are the new level minus the shown label, e.g. new level 5 with
                // label 3 animates 2 full bars.
                var tempLevel = vipCollection.GetVipLevel() - Convert.ToInt32(nowLevelLb.text);

                addVipLv(vipCollection.GetVipExp(), tempLevel);
            });
        });

        nowLevel = vipCollection.GetVipLevel();//取得現在玩家vip等級
        var nowExp = vipCollection.GetVipExp();//取當前的經驗值

        // The bar target is the next level's runeExp; with 30 experience and 120 needed the label
        // reads 30 / 120 and the fill is 0.25.
        var nextLevelNeedExp = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(nowLevel + 1).runeExp;//升等所需的經驗


        nowLevelLb.text = nowLevel.ToString();
        expBarText.text = string.Format("{0} / {1}", nowExp, nextLevelNeedExp);
        expBarSp.fillAmount = Convert.ToSingle(nowExp) / Convert.ToSingle(nextLevelNeedExp);//設定當前經驗條
        
        //切換頁面的按鈕
        LeftBtn = transform.Find("Vip_arrow_left").GetComponent<UIButton>();
        // EventDelegate binds by method name, so renaming ClickLeftPage, ClickRightPage or
        // ClosingPanel breaks these buttons.
        LeftBtn.AddClickEvent(new EventDelegate(this, "ClickLeftPage"));
        LeftBtn.gameObject.SetActive(false);
        RightBtn = transform.Find("Vp_arrow_right").GetComponent<UIButton>();
        RightBtn.AddClickEvent(new EventDelegate(this, "ClickRightPage"));
        //關閉頁面按鈕
        var closeBtn = transform.Find("CloseBtn").GetComponent<UIButton>();
        closeBtn.AddClickEvent(new EventDelegate(this, "ClosingPanel"));
        showPage();//初始化頁籤至1

        LvUpAnim = transform.Find("IceBullet2").GetComponent<UISpriteAnimation>();
        LevelUp = transform.Find("level_up").gameObject;
        LevelAnim = LevelUp.GetComponent<Animator>();
    }

    void showPage()//切換頁面
    {
        pageLb.text = page.ToString();//當前頁數
        // On page 1 this label reads 0.
        prevPage.text = (page - 1).ToString();//上一頁
        nextPage.text = (page + 1).ToString();//下一頁

        var getTitle = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(page);

        vipPowerLb.text = Utils.ChangeKeywordToColor(getTitle.vipPowerMemo);
        pageTitle.text = getTitle.vipTitle;
    }

    public void ClickLeftPage()//往左切
    {
        // Hides the left arrow on reaching page 1 and re-shows the right arrow, e.g. going from
        // page 7 to 6.
        if (page > 1)
        {
            page--;
            if (page == 1)
            {
                LeftBtn.gameObject.SetActive(false);
            }
            else
            {
                LeftBtn.gameObject.SetActive(true);
            }
            if (!RightBtn.gameObject.activeSelf)
            {
                RightBtn.gameObject.SetActive(true);
            }

            showPage();
        }
    }

    public void ClickRightPage()//往右切
    {
        // Mirrors ClickLeftPage with 7 as the last page; the right arrow hides on reaching it.
        if (page < 7)
        {
    
            page++;
            if (page == 7)
            {
                RightBtn.gameObject.SetActive(false);
            }
            else
            {
                RightBtn.gameObject.SetActive(true);
            }
            if (!LeftBtn.gameObject.activeSelf)
            {
                LeftBtn.gameObject.SetActive(true);
            }
            showPage();
        }
    }

    //點選按鈕直接升等
    void addVipLv(int exp, int times)
    {
        vipExchangeDailog.UpdateTopBar();
        ExpBarAnim(exp, times);
    }

    //跑經驗條動畫
    void ExpBarAnim(int exp, int times)
    {
        // Recursive: each level fills the bar to 1, resets it, plays the level-up effects and
        // raises nowLevel, and the next step starts in the tween's end callback; with times 2 that
        // is two full bars, then the final branch.
        if (times > 0)
        {
            times--;
            PlayTween.BarAnim(expBarSp.gameObject, 0.5f, expBarSp.fillAmount, 1, () =>
            {
                LvUpAnim.gameObject.SetActive(true);
                LevelUp.gameObject.SetActive(true);
                expBarSp.fillAmount = 0;
                PlayTween.BarAnim(expBarSp.gameObject, .01f, 0, 0, null);
                ++nowLevel;
                nowLevelLb.text = nowLevel.ToString();
                ExpBarAnim(exp, times);
            });
        }
        else
        {
            // After the last level-up the bar runs to exp over the runeExp of the level after
            // nowLevel.
            var nextNeedExp = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(nowLevel + 1);
            var calcExpRate = Convert.ToSingle(exp) / Convert.ToSingle(nextNeedExp.runeExp);
            PlayTween.BarAnim(expBarSp.gameObject, 0.5f, expBarSp.fillAmount, calcExpRate, null);
            expBarSp.fillAmount = calcExpRate;
            expBarText.text = string.Format("{0} / {1}", exp, nextNeedExp.runeExp);
        }

    }

    //動畫
    protected override void OnKeepUpdate()
    {
        //升等動畫播完 關閉物件並初始化
        if ((LvUpAnim != null) && (!LvUpAnim.isPlaying) && LvUpAnim.gameObject.activeSelf)
        {
            // Once the sprite animation stops it is hidden and reset so the next level-up starts
            // from its first frame.
            LvUpAnim.gameObject.SetActive(false);
            LvUpAnim.transform.parent = this.transform;
            LvUpAnim.Reset();
        }
        //vip字樣動畫 放完最後一個影格 關閉物件並初始化
        if ((LevelAnim != null)&& (LevelUp.gameObject.activeSelf))
        {
            var getNormalized = LevelAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
            // A normalizedTime of 1 or more on layer 0 means the clip has reached its end.
            if (getNormalized>=1)
            {
                LevelUp.gameObject.SetActive(false);
                // Rewinding to time 0 makes the clip start from the beginning when LevelUp is
                // shown again.
                LevelAnim.Play("Base Layer.ui_level_up", 0, 0f);
            }
        }
    }

}
