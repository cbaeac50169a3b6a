using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// The draw (kacha) screen. GotoPanel hands it the draw to open on (firstKachaId, a KachaTable
    /// row of db_Kacha) before showing it; its buttons draw one or ten cards from it or turn the
    /// small gems into a large one; UpdateCardInfo refreshes the player's card numbers after a draw;
    /// OnBack runs when the player leaves.
    /// </summary>
    [Prefab("Game/Kacha/Panel_Kacha")]
    public class PanelKacha : BaseGamePanel<PanelKacha>, IGamePanel
    {
        public static int firstKachaId;

        public EventDelegate.Callback OnBack;

        private KachaTable.Item mKachaItem;
        private KachaCollection kachaCollection;
        private OwnCardCollection ownCardCollection;
        private OwnItemCollection ownItemCollection;

        // Cards held, card warehouse size, and the held count of the item the draw costs.
        private int cardCount;
        private int maxCardCount;
        private int costItemCount;

        protected override void RealInit()
        {
            kachaCollection = GetCollection<KachaCollection>();
            ownCardCollection = GetCollection<OwnCardCollection>();
            ownItemCollection = GetCollection<OwnItemCollection>();

            if (!DataTable<KachaTable, KachaTable.Item>.IsAwake)
            {
                DataTable<KachaTable, KachaTable.Item>.Init();
            }
            mKachaItem = DataTable<KachaTable, KachaTable.Item>.Instance.GetData(firstKachaId);
            UpdateCardInfo();

            transform.Find("DrawBtn").GetComponent<UIButton>().AddClickEvent(() => EventDrawCard(1));
            transform.Find("DrawTenBtn").GetComponent<UIButton>().AddClickEvent(() => EventDrawCard(10));
            transform.Find("LargeGemBtn").GetComponent<UIButton>().AddClickEvent(EventLargeGem);
        }

        public void UpdateCardInfo()
        {
            if (ownCardCollection == null || ownItemCollection == null)
            {
                return;
            }
            cardCount = ownCardCollection.cardTotals;
            maxCardCount = ownCardCollection.maxCardWarehouse;
            costItemCount = mKachaItem != null ? ownItemCollection.Count(mKachaItem.itemId) : 0;
        }

        /// <summary>
        /// Draws count cards: with room for them in the card warehouse and the cost held, the cost
        /// is taken and the drawn cards are shown on PanelDrawCard.
        /// </summary>
        private void EventDrawCard(int count)
        {
            if (mKachaItem == null)
            {
                return;
            }
            if (maxCardCount - cardCount < count)
            {
                Messenger.Broadcast<EventArgs>("WareHouseNotEnoughHandler", new WarehouseParameter { option = WarehouseParameter.Option.Card });
                return;
            }
            if (costItemCount < mKachaItem.cost * count)
            {
                DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.ResourceNotEnough, DialogueWindowTable.DefaultTriggerDic)
                    .ReplaceSymbolOfMessageText(ItemTable.Instance.GetData(mKachaItem.itemId).name);
                return;
            }

            bool serverSuccess = false;
            Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
            {
                checkGamePanelIsInstantiate = new Type[] { typeof(PanelDrawCard) },
                onBegin = delegate
                {
                    kachaCollection.getKacha(mKachaItem.id, count, delegate(List<DataProto> list)
                    {
                        if (list != null)
                        {
                            serverSuccess = true;
                            ownItemCollection.Increment(mKachaItem.itemId, -mKachaItem.cost * count);
                            UpdateCardInfo();
                            PanelDrawCard.Instance.PreLoad(list.OfType<OwnCardProto>().Select(c => c.CardId).ToArray(), 0);
                        }
                    });
                },
                onEnd = delegate
                {
                    if (!serverSuccess && PanelDrawCard.IsAwake)
                    {
                        PanelDrawCard.Quit();
                    }
                }
            });
        }

        /// <summary>
        /// Turns the small gems into a large one; the held numbers are read again after.
        /// </summary>
        private void EventLargeGem()
        {
            kachaCollection.getLargeGem(list => UpdateCardInfo());
        }

        /// <summary>
        /// Leaves the screen and runs OnBack.
        /// </summary>
        public void EventBack()
        {
            Hide();
            if (OnBack != null)
            {
                OnBack();
            }
        }

        #region IGamePanel Implement

        void IGamePanel.Init()
        {
            Init();
        }

        Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
        {
            return base.StartCoroutine(routine);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return base.StartCoroutine(methodName);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
        {
            return base.StartCoroutine(methodName, parameter);
        }

        GameObject IGamePanel.gameObject { get { return base.gameObject; } }

        bool IGamePanel.IsInitialized { get { return IsInitialized; } }
        #endregion
    }
}
