using System.Collections;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// The draw (kacha) screen. GotoPanel hands it the draw to open on (firstKachaId, a KachaTable
    /// row of db_Kacha) before showing it; UpdateCardInfo refreshes the player's card numbers
    /// after a draw; OnBack runs when the player leaves.
    /// </summary>
    [Prefab("Game/Kacha/Panel_Kacha")]
    public class PanelKacha : BaseGamePanel<PanelKacha>, IGamePanel
    {
        public static int firstKachaId;

        public EventDelegate.Callback OnBack;

        private KachaTable.Item mKachaItem;
        private OwnCardCollection ownCardCollection;
        private OwnItemCollection ownItemCollection;

        // Cards held, card warehouse size, and the held count of the item the draw costs.
        private int cardCount;
        private int maxCardCount;
        private int costItemCount;

        protected override void RealInit()
        {
            ownCardCollection = GetCollection<OwnCardCollection>();
            ownItemCollection = GetCollection<OwnItemCollection>();

            if (!DataTable<KachaTable, KachaTable.Item>.IsAwake)
            {
                DataTable<KachaTable, KachaTable.Item>.Init();
            }
            mKachaItem = DataTable<KachaTable, KachaTable.Item>.Instance.GetData(firstKachaId);
            UpdateCardInfo();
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
