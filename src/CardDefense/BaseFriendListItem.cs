/*
 * Base component for one row of a friend list: it fills a name label, a Facebook profile icon and
 * a character icon from a social friend record. Assigning FriendData drives all of it. The setter
 * looks up the friend's card row and then refreshes each widget, skipping any widget that is not
 * assigned.
 */
using UnityEngine;

namespace CardDefense
{
    public class BaseFriendListItem : MonoBehaviour
    {
        public UIURLIcon FriendFacebookIcon;
        public SocialFriendCharacterIcon FriendCharacterIcon;
        public UILabel FriendNameLabel;

        protected SocialFriendDataProto mFriendData;

        protected virtual void Start()
        {

        }

        /// <summary>
        /// Card table row for the friend's card. Only the FriendData setter writes it, and
        /// SetFriendCharacterIcon reads it.
        /// </summary>
        public CardTable.Item CurrentFriendCardData { get; protected set; }
        public virtual SocialFriendDataProto FriendData
        {
            get
            {
                return mFriendData;
            }

            set
            {
                mFriendData = value;
                // The card lookup has to run before SetFriendCharacterIcon, which reads class
                // type, color, rarity and the small file from this row.
                CurrentFriendCardData = DataTable<CardTable, CardTable.Item>.Instance.GetData(value.FriendCardId);
                SetFriendNameLabel();
                SetFriendFacebookIcon();
                SetFriendCharacterIcon();
            }
        }

        private void SetFriendNameLabel()
        {
            if (Utils.IsNull(FriendNameLabel, "FriendNameLabel"))
            {
                return;
            }
            FriendNameLabel.text = FriendData.FriendPlayerName;
        }

        private void SetFriendFacebookIcon()
        {
            if (Utils.IsNull(FriendFacebookIcon, "FriendFacebookIcon"))
            {
                return;
            }

            // When the friend has no Facebook id, the icon keeps whatever URL it already had.
            if (string.IsNullOrEmpty(FriendData.FriendFacebookId))
            {
                return;
            }
            FriendFacebookIcon.IconURL = SocialUtility.GetFacebookIconURL(FriendData.FriendFacebookId);
        }
        private void SetFriendCharacterIcon()
        {
            if (Utils.IsNull(FriendCharacterIcon, "FriendCharacterIcon"))
            {
                return;
            }
            // Each sprite comes from the card table row, while the level and the extreme
            // breakthrough value come from the friend record itself.
            FriendCharacterIcon.SetBattleSprite(CurrentFriendCardData.classType);
            FriendCharacterIcon.SetLvLabel(FriendData.FriendCardLV);
            FriendCharacterIcon.SetGuildSprite(CurrentFriendCardData.color);
            FriendCharacterIcon.SetRaritySprite(CurrentFriendCardData.rarity, FriendData.FriendCardExtremeBreakThrough);
            FriendCharacterIcon.SetCharaterTexture(CurrentFriendCardData.smallFile);
        }
    }
}
