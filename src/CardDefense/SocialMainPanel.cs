/*
 * Drives a friends screen whose tab buttons each show one page. Initialization validates inspector
 * fields, pairs tabs with pages by index, adds the service component, shows zeroed counters and
 * asks the server for player info, whose reply fills the heart and friend labels. Selecting a tab
 * hides the previous page and swaps button sprites so the chosen tab looks pressed, while Links
 * and AddFriendByID only open their page. Heart points are also tracked locally, and a list of
 * parts serves as one-shot flags telling tabs to refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Renmeto.UnityEngine;

namespace CardDefense
{
    [Prefab("Game/Friends/Friends")]
    public class SocialMainPanel : BaseGamePanel<SocialMainPanel>, IGamePanel
    {
        /// <summary>
        /// Values double as tab indices, from Links 0 to AddFriendByID 5, so tabs and pages must be
        /// ordered the same way; Count (6) sizes the refresh list, and _NONE matches the -1 that
        /// IndexOf yields for an unknown tab.
        /// </summary>
        public enum Part : int
        {
			_NONE = -1,
            Links,
            FacebookInvite,
            FriendGatherHeart,
            FriendNotification,
            Friend,
            AddFriendByID,
			Count,
        }

        /// <summary>
        /// Renders as current/max, for example 12/50.
        /// </summary>
        protected const string FriendAmountInfoFormat = "{0}/{1}";
        public ExampleTabGroup TabGroup;
        public GameObject[] TabPages;
        public UILabel CurrentHeartPointCountLabel;
        public UILabel CurrentFriendCountLabel;
        /// <summary>
        /// Its index (2 by default) becomes the tab group's default selection.
        /// </summary>
        public Part FirstSelectedTab = Part.FriendGatherHeart;
        protected SocialMainPanelSQLService MainPanelSQLService { get; 
            set; }
        protected ExampleTab CurrentSelectedTab { get; 
            set; }
        protected IList<ExampleTab> TabList { get; 
            set; }
        protected int CurrentMaxFriendCount { get; 
            set; }
        protected int CurrentHeartPointCount { get; 
            set; }
        protected List<Part> NeedUpdatedTabList { get; 
            set; }
        public EventDelegate.Callback OnBack { get;
            set; }
        protected override void RealInit()
        {
            InitialPanel();
        }

        /// <summary>
        /// Returns at the first failed check, so after a failure the service component and the
        /// refresh list are never set up.
        /// </summary>
        protected bool InitialPanel()
        {
            if(Utils.CheckPublicFieldsHaveNull(this) == true)
                return Utils.ErrorLog("EditorVarsCheck failed");
            if(InitialTabGroup() == false)
                return Utils.ErrorLog("InitialTabGroup failed");
            if(MainPanelSQLService == null)
                MainPanelSQLService = gameObject.AddComponent<SocialMainPanelSQLService>();
            NeedUpdatedTabList = new List<Part>((int)Part.Count);
            // Runs before the server reply while the max is still 0, so the label first reads 0/0.
            UpdateCurrentFriendCount(0);
            UpdateCurrentHeartPointCount(0);
            InitialPlayerSocialData();
            return true;
        }

        protected bool InitialTabGroup()
        {
            // TabPages must match this list in length; each tab's Value holds its page for
            // SetTabState, and every page starts hidden.
            TabList = new List<ExampleTab>(TabGroup.Tabs);
            if(TabList == null || TabList.Count <= 0)
                return Utils.ErrorLog("No tabs");
            if(TabList.Count != TabPages.Length)
                return Utils.ErrorLog("tab buttons length != tab pages");
            for(int i = 0; i < TabList.Count; ++i)
            {
                TabPages[i].SetActive(false);
                TabList[i].Value = TabPages[i];
            }
            TabGroup.OnSelect = new ExampleTabGroup.SelectTabDelegate(OnSelectTab);
            TabGroup.DefaultOnSelectTabIdx = (int)FirstSelectedTab;
            TabGroup.AllowInvokeOnSelectEventInRefresh = true;
            return true;
        }

        protected void InitialPlayerSocialData()
        {
            MainPanelSQLService.GetPlayerInfo(OnGetPlayerInfoFinished);
        }

        protected void OnGetPlayerInfoFinished(SocialMainPanelSQLService.GetPlayerInfoResult result)
        {
            // On failure the labels keep their zeroed values.
            if(result.ResultState != ClientResponseProto.Result.SUCCESS)
                return;
            // The max must be stored before UpdateCurrentFriendCount, which reads it for the
            // label.
            CurrentMaxFriendCount = result.MaxFriendCount;
            CurrentHeartPointCount = result.CurrentHeartPointCount;
            UpdateCurrentFriendCount(result.CurrentFriendCount);
            UpdateCurrentHeartPointCount(result.CurrentHeartPointCount);
        }

        /// <summary>
        /// Links and AddFriendByID show their page without hiding the current one or becoming
        /// current. Other tabs hide the previous page and swap its sprites back, then show the new
        /// page and swap its sprites.
        /// </summary>
        protected virtual void OnSelectTab(ExampleTab selectedTab)
        {
            Debug.Log("current selected tab = " + selectedTab.name);
            if(GetTabEnum(selectedTab) == Part.AddFriendByID ||
                GetTabEnum(selectedTab) == Part.Links)
            {
                SetTabState(selectedTab, true);
                return;
            }
            if(CurrentSelectedTab != null)
            {
                SetTabState(CurrentSelectedTab, false);
                SwapTabButtonNormalAndPressedSprite(CurrentSelectedTab);
                CurrentSelectedTab = null;
            }
            CurrentSelectedTab = selectedTab;
            SetTabState(CurrentSelectedTab, true);
            SwapTabButtonNormalAndPressedSprite(CurrentSelectedTab);
        }

        protected Part GetTabEnum(ExampleTab tab)
        {
            // The tab's position in TabList cast to Part; a tab not in the list gives -1, which is
            // _NONE.
            return (Part)TabList.IndexOf(tab);
        }

        protected void SetTabState(ExampleTab tab, bool isEnable)
        {
            if(tab == null)
                return;
            GameObject tabView = tab.Value as GameObject;
            tabView.SetActive(isEnable);
        }

        /// <summary>
        /// With normal N and pressed P, one call gives normal P, hover P, pressed N; a second call
        /// gives normal N, hover N, pressed P.
        /// </summary>
        protected void SwapTabButtonNormalAndPressedSprite(ExampleTab tab)
        {
            var button = tab.GetComponent<UIButton>();
            if(button == null)
            {
                return;
            }
            string temp = button.normalSprite;
            button.normalSprite = button.pressedSprite;
            button.hoverSprite = button.pressedSprite;
            button.pressedSprite = temp;
        }

        public void Back()
        {
            // OnBack runs before Quit, both inside the transition's completion callback.
            GameEvents.Transition(null, () =>
            {
                if(OnBack != null)
                {
                    OnBack();
                }
                Quit();
            });
        }

        public void UpdateCurrentFriendCount(int currentFriendCount)
        {
            CurrentFriendCountLabel.text = string.Format(FriendAmountInfoFormat,
                currentFriendCount, CurrentMaxFriendCount);
        }

        public void UpdateCurrentHeartPointCount(int heartPointCount)
        {
            CurrentHeartPointCountLabel.text = heartPointCount.ToString();
        }

        /// <summary>
        /// At zero it returns false and leaves the count and label unchanged.
        /// </summary>
        public bool ReduceCurrentHeartPointCount()
        {
            if(CurrentHeartPointCount <= 0)
                return false;
            --CurrentHeartPointCount;
            UpdateCurrentHeartPointCount(CurrentHeartPointCount);
            return true;
        }

        public void CountCurrentHeartPointCount()
        {
            // No upper limit is applied.
            ++CurrentHeartPointCount;
            UpdateCurrentHeartPointCount(CurrentHeartPointCount);
        }

        public void ShowFullScreenLoading()
        {
            TransformParameter parameter = new TransformParameter
            {
                showType = BetterWaitPanel.ShowType.AlphaBackground,
            };
            // Delivered to whatever listener is registered under this event name.
            Messenger.Broadcast<System.EventArgs>("TransformHandler", parameter);
        }

        public void SetNeedUpdatedTab(Part part)
        {
            // Duplicates are ignored, so each part is listed at most once.
            if(NeedUpdatedTabList.Contains(part) == true)
                return;
            NeedUpdatedTabList.Add(part);
        }

        /// <summary>
        /// Consumes the flag: true once after SetNeedUpdatedTab, then false until the part is
        /// flagged again. Both methods need the list that InitialPanel creates.
        /// </summary>
        public bool CheckNeedUpdatedTab(Part part)
        {
            int index = NeedUpdatedTabList.IndexOf(part);
            if(index < 0)
                return false;
            NeedUpdatedTabList.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// These explicit IGamePanel members forward to the MonoBehaviour members of the same name.
        /// </summary>
        void IGamePanel.Init()
        {
            Init();
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(System.Collections.IEnumerator routine)
        {
            return this.StartCoroutine(routine);
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return this.StartCoroutine(methodName);
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName, object value)
        {
            return this.StartCoroutine(methodName, value);
        }

        UnityEngine.GameObject IGamePanel.gameObject
        {
            get
            {
                return this.gameObject;
            }
        }

        bool IGamePanel.IsInitialized
        {
            get
            {
                return IsInitialized;
            }
        }
    }
}
