/*
 * Runs the Facebook invite panel: it lists friends who do not have the game, lets the player pick
 * them by hand, at random or all at once, and sends invitations. On the first enable, InitialPanel
 * checks the inspector fields and shows the guild's invite rewards. If Facebook is logged in, it
 * then adds two service components and starts a chain: the SQL service returns how many friends
 * were already invited, then FacebookInviteFriendService returns the friend list, which rebuilds
 * the grid and wires up the buttons. AllIconDataList holds every live icon and
 * SelectedIconDataList holds the chosen subset. Every selection change goes through
 * SetFacebookInviteFriendIconSelected, which keeps the list and each icon's marker in step. After
 * a send, icons of friends who were invited successfully are hidden and dropped from both lists.
 */
using Renmeto.UnityEngine;
using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CardDefense
{
    public class FacebookInviteFriendPanel : MonoBehaviour
    {
        const string FacebookInviteFriendIconPrefabPath = "Game/Friends/FacebookInviteFriendIconItem";

        private static string[] resourcePaths = new[]
        {
            FacebookInviteFriendIconPrefabPath
        };

        public UILabel HaveInvitedLabel;
        public UILabel CurrentSelectedLabel;
        public GameObject[] ExchangeGiftObjs;
        public UIButton RandomChooseButton;
        public UIButton AllChooseButton;
        public UIButton SubmitButton;
        public UIScrollView FacebookFriendScrollView;
        public UIGrid FacebookFriendGrid;
        public GameObject NoFriendTip;


        const int DefaultRandomChooseAmount = 40;
        private const string ExchangeGiftLimitObjName = "InviteNum";
        private const string ExchangeGiftNameObjName = "PropsTxt";
        private const string ExchangeGiftTextureObjName = "PropsIcon";
        private UILabel[] ExchangeGiftLimitLabels { get; set; }
        private UILabel[] ExchangeGiftNameLabels { get; set; }
        private UITexture[] ExchangeGiftTextures { get; set; }

        private FacebookInviteFriendService FacebookInviteService { get; set; }
        private FacebookInviteFriendSQLService FacebookInviteSQLService { get; set; }

        private List<FacebookInviteFriendIconItem> SelectedIconDataList { get; set; }
        private List<FacebookInviteFriendIconItem> AllIconDataList { get; set; }

        /// <summary>
        /// Holds InitialPanel's result. While it is false, each enable calls InitialPanel again
        /// instead of refreshing.
        /// </summary>
        private bool InitialPanelSuccess { get; set; }

        protected void OnEnable()
        {
            if (InitialPanelSuccess == false)
            {
                InitialPanelSuccess = InitialPanel();
            }
            else
            {
                // After initialization, a refresh runs only when SocialMainPanel reports that the
                // invite tab needs updating, and it reruns the whole fetch chain.
                if (AMonoSingleton<SocialMainPanel>.Instance.CheckNeedUpdatedTab(SocialMainPanel.Part.FacebookInvite))
                {
                    GetHaveInvitedFriendDataFromSQL();
                }
            }
        }

        private bool EditorVarsCheck()
        {
            if (Utils.CheckPublicFieldsHaveNull(this))
            {
                return Utils.ErrorLog("EditorVarsCheck failed");
            }

            // These three arrays run parallel to ExchangeGiftObjs: index i holds the count label,
            // the name label and the texture found under named children of gift object i.
            ExchangeGiftLimitLabels = new UILabel[ExchangeGiftObjs.Length];
            ExchangeGiftNameLabels = new UILabel[ExchangeGiftObjs.Length];
            ExchangeGiftTextures = new UITexture[ExchangeGiftObjs.Length];
            for (var i = 0; i < ExchangeGiftObjs.Length; i++)
            {
                var giftObj = ExchangeGiftObjs[i];
                var limitLabel = giftObj.transform.Find(ExchangeGiftLimitObjName).GetComponent<UILabel>();
                if (limitLabel == null)
                {
                    return Utils.ErrorLog("ExchangeGiftObjs[" + i + "] limitLabel is null");
                }
                ExchangeGiftLimitLabels[i] = limitLabel;

                var nameLabel = giftObj.transform.Find(ExchangeGiftNameObjName).GetComponent<UILabel>();
                if (nameLabel == null)
                {
                    return Utils.ErrorLog("ExchangeGiftObjs[" + i + "] nameLabel is null");
                }
                ExchangeGiftNameLabels[i] = nameLabel;

                var textureLabel = giftObj.transform.Find(ExchangeGiftTextureObjName).GetComponent<UITexture>();
                if (textureLabel == null)
                {
                    return Utils.ErrorLog("ExchangeGiftObjs[" + i + "] texture is null");
                }
                ExchangeGiftTextures[i] = textureLabel;
            }
            return true;
        }


        private bool InitialPanel()
        {
            if (!EditorVarsCheck())
            {
                return Utils.ErrorLog("InitialPanel failed");
            }

            if (Utils.CheckResourcesNotExist(resourcePaths))
            {
                return Utils.ErrorLog("ResourceCheck failed");
            }

            if (!InitialGift())
            {
                return Utils.ErrorLog("InitialGift failed");
            }

            // The lists and both labels are set up before the login check, so the panel has empty
            // lists and zeroed counts even when it stops at that check.
            SelectedIconDataList = new List<FacebookInviteFriendIconItem>();
            AllIconDataList = new List<FacebookInviteFriendIconItem>();
            UpdateHaveInvitedLabel(0);
            UpdateSelectedNumberText();

            if (FB.IsLoggedIn == false)
            {
                return Utils.ErrorLog("Facebook not logined.");
            }

            // The services are added to this GameObject once and reused by every later refresh.
            if (FacebookInviteService == null)
            {
                FacebookInviteService = gameObject.AddComponent<FacebookInviteFriendService>();
            }

            if (FacebookInviteSQLService == null)
            {
                FacebookInviteSQLService = gameObject.AddComponent<FacebookInviteFriendSQLService>();
            }

            GetHaveInvitedFriendDataFromSQL();
            return true;
        }

        private PlayerData playerData
        {
            get
            {
                return DataCollectionFactory.CurrentPlayerData;
            }
        }

        private bool InitialGift()
        {
            // Rewards are chosen by the player's guild. Index i of inviteItemIDs and
            // inviteItemAccounts fills gift slot i, and a slot whose item id is not in ItemTable
            // keeps its current texts and texture.
            var exchangeData = DataTable<FacebookInviteExchangeTable, FacebookInviteExchangeTable.Item>.Instance.GetData(playerData.Guild);
            if (exchangeData == null)
            {
                return Utils.ErrorLog("FacebookInviteExchangeTable can't find this ID = " + playerData.Guild);
            }

            for (var i = 0; i < ExchangeGiftLimitLabels.Length; i++)
            {
                var item = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(exchangeData.inviteItemIDs[i]);
                if (item == null)
                {
                    continue; ;
                }

                ExchangeGiftLimitLabels[i].text = exchangeData.inviteItemAccounts[i].ToString();
                ExchangeGiftNameLabels[i].text = item.name;
                var iconFile = GameConfigDefined.IconDir + item.smallFile;
                UITextureExtension.AsyncLoad(ExchangeGiftTextures[i], iconFile, LoadType.FromCache);
            }
            return true;
        }

        private void GetHaveInvitedFriendDataFromSQL()
        {
            // Shows the full-screen loading cover before the invited-count request is sent.
            AMonoSingleton<SocialMainPanel>.Instance.ShowFullScreenLoading();
            FacebookInviteSQLService.GetInvitedFacebookFriendData(OnGetInvitedFacebookFriendDataFinished);
        }

        private void OnGetInvitedFacebookFriendDataFinished(int haveInvitedCount)
        {
            UpdateHaveInvitedLabel(haveInvitedCount);
            InitialFacebookFriendIcon();
        }

        private void InitialFacebookFriendIcon()
        {
            FacebookInviteService.SearchNotInstalledFriend(null, OnRefreshFacebookUIFinished, 5000);
        }

        private void OnRefreshFacebookUIFinished(IList<FacebookInviteFriendService.InviteFriendData> result)
        {
            // A null result is treated as an empty list, which clears the grid and leaves the
            // no-friend tip showing.
            if (result == null)
            {
                result = new List<FacebookInviteFriendService.InviteFriendData>();
            }

            // Every earlier icon is destroyed and both lists are cleared, so a refresh fully
            // replaces the grid and drops any selection.
            var originalIconDataList = FacebookFriendGrid.GetChildList();
            foreach (var iconTransform in originalIconDataList)
            {
                Destroy(iconTransform.gameObject);
            }
            AllIconDataList.Clear();
            SelectedIconDataList.Clear();
            NoFriendTip.SetActive(true);
            AllIconDataList.Capacity = result.Count;
            SelectedIconDataList.Capacity = result.Count;

            var iconPrefabObj = FileLoader.Load<GameObject>(FacebookInviteFriendIconPrefabPath);
            int i = 0;
            foreach (var eachData in result)
            {
                var newIconObj = NGUITools.AddChild(FacebookFriendGrid.gameObject, iconPrefabObj);
                // Zero-padded names such as 0009 and 0010 sort as text in the same order as their
                // indexes, so name order matches list order.
                newIconObj.name = i++.ToString("0000");
                var newItem = newIconObj.GetComponent<FacebookInviteFriendIconItem>();
                // A prefab instance without the item component stays in the grid but gets no click
                // handler and is not added to AllIconDataList, so it can never be selected.
                if (newItem == null)
                {
                    continue;
                }
                newItem.InviteFriendData = eachData;
                UIEventListener.Get(newIconObj).onClick = OnClickFacebookIcon;
                AllIconDataList.Add(newItem);
            }

            // The tip is hidden whenever the result had entries, even if some icons were skipped
            // above.
            if (result.Count > 0)
            {
                NoFriendTip.SetActive(false);
            }

            FacebookFriendGrid.repositionNow = true;

            // The buttons are wired only after a friend list arrives. Assigning onClick replaces
            // the delegate, so repeated refreshes do not stack handlers.
            UIEventListener.Get(RandomChooseButton.gameObject).onClick = OnRandomChooseButtonClick;
            UIEventListener.Get(AllChooseButton.gameObject).onClick = OnAllChooseButtonClick;
            UIEventListener.Get(SubmitButton.gameObject).onClick = OnSubmitButtonClick;
        }


        private void OnClickFacebookIcon(GameObject go)
        {
            var iconItem = go.GetComponent<FacebookInviteFriendIconItem>();
            if (iconItem == null)
            {
                return;
            }

            // Toggles from the icon's current marker state, then refreshes the selected count.
            SetFacebookInviteFriendIconSelected(!iconItem.Selected, iconItem);
            UpdateSelectedNumberText();
        }

        private void SetFacebookInviteFriendIconSelected(bool isSelect, FacebookInviteFriendIconItem iconData)
        {
            // Selecting checks Contains so the same icon is never added twice. Deselecting an icon
            // that is not selected changes nothing in the list, because List.Remove just returns
            // false.
            if (isSelect && SelectedIconDataList.Contains(iconData) == false)
            {
                SelectedIconDataList.Add(iconData);
                iconData.Selected = true;
            }
            else if (!isSelect)
            {
                SelectedIconDataList.Remove(iconData);
                iconData.Selected = false;
            }
        }

        private void UpdateSelectedNumberText()
        {
            CurrentSelectedLabel.text = SelectedIconDataList.Count.ToString();
        }
        private void UpdateHaveInvitedLabel(int count)
        {
            HaveInvitedLabel.text = count.ToString();
        }
        private void OnRandomChooseButtonClick(GameObject go)
        {
            // Picks up to 40 icons with a partial shuffle: each step swaps in an entry from a
            // later index at position i and selects it, so the first randomAmount entries end up
            // selected. With 50 friends, 40 are chosen and the loop below deselects the other 10;
            // with 12 friends, all 12 are chosen.
            int randomAmount = Math.Min(AllIconDataList.Count, DefaultRandomChooseAmount);
            var randomGenerator = new FastRandom();
            for (int i = 0; i < randomAmount; i++)
            {
                // Next(i + 1, Count) returns Count when i is the last index. The bounds check
                // turns that into a self-swap, so the last element stays where it is and is selected.
                var randomIndex = randomGenerator.Next(i + 1, AllIconDataList.Count);
                if (randomIndex >= AllIconDataList.Count)
                {
                    randomIndex = i;
                }
                // Names are swapped along with the list entries, so each icon's name keeps
                // matching its list position. A grid ordered by name then shows the chosen icons
                // first.
                var tempName = AllIconDataList[i].name;
                AllIconDataList[i].name = AllIconDataList[randomIndex].name;
                AllIconDataList[randomIndex].name = tempName;

                var temp = AllIconDataList[i];
                AllIconDataList[i] = AllIconDataList[randomIndex];
                AllIconDataList[randomIndex] = temp;

                SetFacebookInviteFriendIconSelected(true, AllIconDataList[i]);
            }
            // Any earlier selection outside the chosen range is cleared, so the selected count
            // ends up equal to randomAmount.
            for (int i = randomAmount; i < AllIconDataList.Count; i++)
            {
                SetFacebookInviteFriendIconSelected(false, AllIconDataList[i]);
            }

            FacebookFriendGrid.repositionNow = true;
            UpdateSelectedNumberText();
            FacebookFriendScrollView.ResetPosition();
        }

        private void OnAllChooseButtonClick(GameObject go)
        {
            // Works as a toggle: if every icon is already selected, all are deselected; otherwise
            // all are selected. With no icons both counts are 0, so nothing changes.
            var isSelect = (SelectedIconDataList.Count == AllIconDataList.Count) ? false : true;
            foreach (var eachIconData in AllIconDataList)
            {
                SetFacebookInviteFriendIconSelected(isSelect, eachIconData);
            }
            UpdateSelectedNumberText();
        }

        private void OnSubmitButtonClick(GameObject go)
        {
            if (SelectedIconDataList.Count <= 0)
            {
                return;
            }

            // The data records are copied into a new list, not the icon components. The results
            // come back to OnSendInvitationToFriendFinished.
            IList<FacebookInviteFriendService.InviteFriendData> list = new List<FacebookInviteFriendService.InviteFriendData>(SelectedIconDataList.Count);
            foreach (var eachData in SelectedIconDataList)
            {
                list.Add(eachData.InviteFriendData);
            }
            AMonoSingleton<SocialMainPanel>.Instance.ShowFullScreenLoading();
            FacebookInviteService.SendInvitationToFriend(list, "Kami war", "Welcome to play~", OnSendInvitationToFriendFinished);
        }

        private void DisableFriendIconItem(FacebookInviteFriendIconItem iconData)
        {
            AllIconDataList.Remove(iconData);
            iconData.gameObject.SetActive(false);
        }
        private void OnSendInvitationToFriendFinished(IList<FacebookInviteFriendService.SendInvitationResult> resultList)
        {
            var successInviteInfoList = new List<FacebookInviteFriendService.InviteFriendData>();
            // Friend records from every successful batch are gathered and failed batches are
            // ignored. If nothing succeeded, the panel is left exactly as it was.
            foreach (var result in resultList)
            {
                if (result.isSuccess == false)
                {
                    continue;
                }

                successInviteInfoList.AddRange(result.resultInviteFriendList);
            }

            if (successInviteInfoList.Count <= 0)
            {
                return;
            }

            // The loop walks backward because deselecting removes the current entry from
            // SelectedIconDataList. Invited friends are matched with Contains on the
            // InviteFriendData objects.
            for (int i = SelectedIconDataList.Count - 1; i >= 0; i--)
            {
                if (!successInviteInfoList.Contains(SelectedIconDataList[i].InviteFriendData))
                {
                    continue;
                }

                var item = SelectedIconDataList[i];
                SetFacebookInviteFriendIconSelected(false, item);
                DisableFriendIconItem(item);
            }

            AllIconDataList.TrimExcess();
            // After the removals, the selected list's capacity is set to the number of icons still
            // left.
            SelectedIconDataList.Capacity = AllIconDataList.Count;

            UpdateSelectedNumberText();

            // Smooth animation is switched off for this one reposition so the gaps left by hidden
            // icons close at once. The handler below turns it back on.
            FacebookFriendGrid.repositionNow = true;
            FacebookFriendGrid.animateSmoothly = false;
            FacebookFriendGrid.onReposition += OnFacebookFriendGridGridRepositionFinished;
        }

        private void OnFacebookFriendGridGridRepositionFinished()
        {
            // The handler unsubscribes itself, so the restore runs once per send.
            FacebookFriendGrid.onReposition -= OnFacebookFriendGridGridRepositionFinished;
            FacebookFriendGrid.animateSmoothly = true;
        }

    }
}
