/*
 * Forwards PvP requests (rival list, battle start, battle finish, battle records) to PvpService.
 * Each method returns without calling the service or the callback when there is no current player
 * data. Otherwise the service results are handed to the caller's callback, which may be null.
 */
using System;
using System.Collections.Generic;
using Renmeto;
using UnityEngine;

namespace CardDefense
{
    public class PvpCollection : ABaseDataCollection<PvpProto>
    {
         public void GetRivals(Action<List<PvpProto>> callback)
        {
            var player = this.CurrentPlayerData;
            if (player == null) {
                return;
            }
            var service = this.GetService<PvpService>();
            service.GetRival(list => {
                if (callback != null)
                {
                    callback(list);
                }
            });        
        }

         /// <summary>
         /// Unlike the other methods, this one passes resultCallBack straight to the service
         /// without a null check of its own.
         /// </summary>
         public void BattleStart(int teamId, long rivalId, Action<int> resultCallBack)
         {
             var player = this.CurrentPlayerData;
             if (player == null)
             {
                 return;
             }
             var service = this.GetService<PvpService>();
             service.BattleStart(teamId, rivalId, resultCallBack);
         }

         public void BattleFinished(bool victory, Action<List<DataProto>> resultCallBack)
         {
             var player = this.CurrentPlayerData;
             if (player == null)
             {
                 return;
             }

             var service = this.GetService<PvpService>();
             // The wrapper lambda lets a null resultCallBack be given safely; the service's list
             // is passed on unchanged.
             service.BattleFinished(victory, list =>
             {
                 if (resultCallBack != null) {
                     resultCallBack(list);
                 }
             });
         }

         public void GetBattleRecord(Action<List<BattleRecordProto>> callback)
         {
             var player = this.CurrentPlayerData;
             if (player == null) {
                 return;
             }

             var service = this.GetService<PvpService>();
             service.GetBattleRecord(list => {
                 if (callback != null) {
                     callback(list);
                 }
             });
         }

    }
}
