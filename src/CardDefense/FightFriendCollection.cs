/*
 * Fetches the list of fight friends and selects one through FightFriendService, passing results
 * straight to callers. Unlike the other collections it implements no save or load record interface
 * and never fills dataList. Both calls need a current player; without one nothing is sent and no
 * callback runs.
 */
using System;

using System.Collections.Generic;

namespace CardDefense
{
    /// <summary>
    /// 별도의 interface class를 add 해야 사용할 수 있는 manager class.
    /// </summary>
    public class FightFriendCollection : ABaseDataCollection<FightFriendProto>
    {
        public FightFriendCollection() : base()
        {
        }

        // 일단 네트워크로 가져와서 사용한다.
        public void GetFightFriendCommand(Action<List<FightFriendProto>> callback)
        {
            PlayerData playerData = CurrentPlayerData;
            if (playerData != null)
            {
                var service = GetService<FightFriendService>();
                // The server's list is handed to the callback as received, null included, and is
                // not stored in this collection.
                service.GetFightFriendCommand(playerData.Id,
                    (List<FightFriendProto> list) =>
                    {
                        if (callback != null)
                        {
                            callback(list);
                        }
                    }
                    );

                return;
            }
        }

        // 일단 네트워크로 가져와서 사용한다.
        public void SelectFightFriendCommand(int playerId, Action callback = null)
        {
            PlayerData playerData = CurrentPlayerData;
            if (playerData != null)
            {
                FightFriendService service = GetService<FightFriendService>();
                // A playerId of 0 or below sends nothing and the callback is never invoked.
                if (playerId > 0)
                {
                    // Only the chosen playerId is sent, not the current player's id; the result
                    // code r is ignored before the callback runs.
                    service.SelectFightFriendCommand(playerId,
                        (int r) =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                        }
                        );

                    return;
                }
            }
        }
    }
}
