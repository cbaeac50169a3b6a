/*
 * Shows a scrolling list of cards and opens the card info panel for a chosen one. RealInit sets
 * the background and finds or creates the UIScrollListBox, and DataDeckBind then adds one
 * UICardIcon for each card not already listed. Clicking an icon that has the click handler
 * preloads its art and stores it in selectedCard for ReleaseCard. It then runs a transition that
 * hides this panel and renders PanelCardInfo. SetPrePanel stores the panel and the optional
 * callback that Back uses to leave.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renmeto.UnityEngine;
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine.Extensions;

[Prefab("Game/Others/Panel_ShowCardsLayout")]
public class PanelShowCards : BaseGamePanel<PanelShowCards>, IGamePanel
{
    /// <summary>
    /// 预制文件资源夹
    /// </summary>
    public const string RESOURCE_SCROLLLISTBOX = "Game/Team/CardDecksLayout";
    
    #region Private Variables
    /// <summary>
    /// 卡牌展示
    /// </summary>
    public UIScrollListBox ScrollListBox;
    #endregion

    public IGamePanel mPrePanel;

    private EventDelegate.Callback callback;

    private CardTable.Item selectedCard;

    #region Methods
    protected override void RealInit()
    {
        UITexture bg = transform.Find("Chat").GetComponent<UITexture>();
        if (null != bg)
        {
            bg.mainTexture = FileLoader.Load<Texture2D>("Textures/Kanban/druid_nature_01_chat");
        }

        string name = null;
        Transform obj = null;

        // The child name comes from the prefab path, here CardDecksLayout. An existing child with
        // that name is reused; otherwise the prefab is created and renamed to match.
        name = System.IO.Path.GetFileNameWithoutExtension(RESOURCE_SCROLLLISTBOX);
        if (ScrollListBox == null)
        {
            obj = transform.SearchChild(name);
            if (obj == null)
            {
                ScrollListBox = Renmeto.UnityEngine.UnityUtil.Create<UIScrollListBox>(RESOURCE_SCROLLLISTBOX);
                ScrollListBox.name = name;
            }
            else
            {
                ScrollListBox = obj.GetComponent<UIScrollListBox>();
            }
        }

        // Init then Clear empties any items left over, and the list is then parented under this
        // panel.
        ScrollListBox.Init();
        ScrollListBox.Clear();
        
        ScrollListBox.transform.AppendTo(transform);
    }

    /// <summary>
    /// Reached only from icons whose card type is 10. It queues the artwork and the first model and
    /// loads the card. When weaponCardid is not 0 and the table has that weapon, it also loads the
    /// weapon's icon and data.
    /// </summary>
    private void _EventSelectedDeckCard(GameObject item)
    {
        UICardIcon cardIcon = item.GetComponent<UICardIcon>();
        if (cardIcon != null)
        {
            CardTable.Item cardItem = (CardTable.Item)cardIcon.Parameter;
            
            if (!cardItem.cardFile.IsBlank())
            {
                FileLoader.CheckAndRequest("Textures/Artworks/" + cardItem.cardFile, LoadType.FromCache);
            }
            if (!cardItem.modelFile1.IsBlank())
            {
                FileLoader.CheckAndRequest(cardItem.modelFile1, LoadType.FromCache);
            }

            // Stored so that ReleaseCard can free this card's artwork later.
            selectedCard = cardItem;
            cardItem.Load(0);

            if (cardItem.weaponCardid != 0)
            {
                CardTable.Item weapon = CardTable.Instance.GetData(cardItem.weaponCardid);
                if (weapon != null)
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + weapon.smallFile, LoadType.FromCache);
                    weapon.Load(0);
                }
            }
          
            // Hides this panel when the transition begins. When it ends, PanelCardInfo has its
            // equip and deck buttons turned off, is bound to the chosen card and renders it.
            Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
            {
                onBegin = () =>
                {
                    Hide();
                },
                onEnd = () =>
                {
                    PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.EquipButton, false);
                    PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.DeckButton, false);
                    PanelCardInfo.Instance.BindCurrentPlayerCard((CardTable.Item)cardIcon.Parameter);
                    PanelCardInfo.Instance.Render();
                },
            });
            
        }
    }

    /// <summary>
    /// 是否已经绑定
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool? ContainDeckCard(CardTable.Item data)
    {
        // Returns null for a null card. Otherwise it returns true as soon as a listed UIItem holds
        // a value equal by == to the card, and false when none does.
        if (data != null)
        {
            foreach (var each in ScrollListBox.ItemList)
            {
                UIItem item = each.GetComponent<UIItem>();

                if (item != null && item.GetItemValue<CardTable.Item>() == data)
                {
                    return true;
                }
            }
            return false;
        }

        return null;

    }

    /// <summary>
    /// 绑定展示牌的数据...
    /// </summary>
    public void DataDeckBind(List<CardTable.Item> cardArray)
    {
        // Cards already in the list are skipped, so binding the same list twice adds nothing. Each
        // new icon hides its Cost part, is bound and refreshed at once, has its collider resized,
        // and is parented under the __Tmp child before it joins ItemList.
        List<CardTable.Item> Data = cardArray;
        for (int index = 0; index < Data.Count; index++)
        {
            var data = Data.ElementAtOrDefault(index);
            
            bool? contain = ContainDeckCard(data);
            if (contain != null && (bool)contain)
                continue;

            GameObject nObj = new GameObject();
            UICardIcon cardIcon = nObj.AddComponent<UICardIcon>();
            cardIcon.CheckInitValid();
            cardIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
            cardIcon.Bind(data);
            cardIcon.RefreshImmediate();
            // Only card type 10 gets the click handler; all other icons ignore clicks.
            if (data.cardType == 10)
            {
                cardIcon.eventListener.onClick += _EventSelectedDeckCard;
            }
            cardIcon.ResizeCollider();
            nObj.transform.AppendTo(transform.Find("__Tmp"));
            ScrollListBox.ItemList.Add(nObj.gameObject);
        }

        // Repositioning is requested once, after the whole batch has been added.
        ScrollListBox.RepositionNow = true;
    }
    #endregion

    /// <summary>
    /// 当返回关卡目前牌 释放掉 ， 如果进场景就不用释放了《《因为一直有用》》
    /// </summary>
    public void ReleaseCard()
    {
        // Releases only the cardFile entry of selectedCard. It does nothing when no card has been
        // selected or the file name is blank.
        if (selectedCard != null && !selectedCard.cardFile.IsBlank())
        {
            FileLoader.Release(new List<string>() { selectedCard.cardFile });
        }
    }

    public void SetPrePanel(IGamePanel panel, EventDelegate.Callback call = null)
    {
        mPrePanel = panel;
        callback = call;
    }

    /// <summary>
    /// Does nothing until SetPrePanel has given a panel. A stored callback then replaces the
    /// default of hiding this panel and showing the previous one.
    /// </summary>
    public void Back()
    {
        if (mPrePanel == null)
        {
            return;
        }

        if (callback != null)
        {
            callback();
        }
        else
        {
            Hide();
            mPrePanel.Show();
        }
    }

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
