/*
 * Converts between a player id and the friend code shown to players by adding or subtracting one
 * fixed offset, so the two conversions are exact inverses of each other.
 */
using System.Security.Cryptography;

namespace CardDefense
{
    /// <summary>
    /// player id ----> code
    /// code = player id + 15,489,416
    /// </summary>
    public class GetFriendCode
    {
        public static long CurrentFriendCode()
        {
            return PlayerIdToFriendCode(DataCollectionFactory.CurrentPlayerData.Id);
        }
        const long RandomBaseValue = 15489416L;
        public static long PlayerIdToFriendCode(long playerId)
        {
            // For example, player id 100 gives code 15489516, and FriendCodeToPlayerId(15489516)
            // returns 100.
            long friendCode = playerId + RandomBaseValue;
            return friendCode;
        }
        public static long FriendCodeToPlayerId(long friendCode)
        {
            long playerId = friendCode - RandomBaseValue;
            return playerId;
        }
    }
}
