/*
 * Extends the base friend row so that every FriendData assignment also shows how long ago the
 * friend last logged in, as separate hour and minute labels.
 */
namespace CardDefense
{
	public class LastLoginFriendListItem : BaseFriendListItem
	{
		public UILabel FriendLastLoginHourLabel;
		public UILabel FriendLastLoginMinuteLabel;

		public override SocialFriendDataProto FriendData
		{
			get
			{
				return base.FriendData;
			}
			// Any assignment, including from a subclass's ItemData setter, redraws both labels
			// after the base value is stored.
			set
			{
				base.FriendData = value;
			
				SetFriendLastLoginLabel();
			}
		}
		
		/// <summary>
		/// Both labels must be assigned or neither is written. The values come from
		/// SocialUtility.ParseUnixTime applied to FriendPlayerLastLoginTime.
		/// </summary>
		void SetFriendLastLoginLabel()
		{
			if (Utils.IsNull(FriendLastLoginHourLabel, "FriendLastLoginHourLabel"))
				return;

			if (Utils.IsNull(FriendLastLoginMinuteLabel, "FriendLastLoginMinuteLabel"))
				return;
			
			long hourValue;
			long minuteValue;
			SocialUtility.ParseUnixTime(FriendData.FriendPlayerLastLoginTime, out hourValue, out minuteValue);
			
			FriendLastLoginHourLabel.text = hourValue.ToString ();
			FriendLastLoginMinuteLabel.text = minuteValue.ToString ();
		}
	}
}
