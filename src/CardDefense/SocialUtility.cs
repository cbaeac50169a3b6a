/*
 * Builds a Facebook profile picture address from an id and splits a millisecond duration into
 * hours and minutes.
 */
using UnityEngine;

namespace CardDefense
{
    public class SocialUtility
    {
		public const string FacebookIconURLFormat = "http://graph.facebook.com/{0}/picture";
		// 1 * 1000 milliseconds
        public const long UnixASecond = 1000;

        // 60 * Unix A Second
        public const long UnixAMinute = UnixASecond * 60;

        // 60 * 60 * Unix A Second
        public const long UnixAHourTime = UnixAMinute * 60;

		public static string GetFacebookIconURL(string facebookId)
		{
			return string.Format(FacebookIconURLFormat, facebookId);
		}

        /// <summary>
        /// Whole hours, then whole leftover minutes, with seconds dropped: 5,430,000 ms gives 1
        /// hour and 30 minutes.
        /// </summary>
        public static void ParseUnixTime(long time, out long hour, out long minute)
        {
            hour = time / UnixAHourTime;
            minute = (time - (hour * UnixAHourTime)) / UnixAMinute;
        }
    }
}
