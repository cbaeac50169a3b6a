/*
 * Holds the player's formation record, a FormationProto with six teams of numbered slots plus a
 * master group. Each slot stores an own-card id, and any id of 0 or less means the slot is empty.
 * The ids are resolved against OwnCardCollection. The save methods send a change through
 * FormationService and then copy it into the local proto. The logic methods read and rewrite slots
 * locally, with ParsePositionInfo turning a matched slot field name back into a group and an
 * order. Team queries only look at orders 1 to 4, and the battle section builds the fighting list
 * from SelectBattleGroup's team plus the partners given to JoinBattlePartner.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


using AlbeRex;
using System.Text.RegularExpressions;
using System.Reflection;
using AlbeRex.Extensions;


namespace CardDefense
{
    public class FormationCollection : ABaseDataCollection<FormationProto>, ILoadRecord
    {
        #region NetWork Control.

        /// <summary>
        /// Asks FormationService for the formation record, replaces the collection's data with the
        /// result through Set, and returns the service's frame.
        /// </summary>
        public NetworkFrame Load()
        {
            return GetService<FormationService>().Get((r) =>
            {
                Set(r);
            });
        }
        
        public void SavePosition(FormationGroup group, int order, OwnCardData ownCardData, Action<bool> resultCallBack)
        {
            FormationProto current = this.Get();
            // A record must already be loaded; without one the callback gets false and nothing is
            // sent or written.
            if (current == null)
            {
                UnityEngine.Debug.LogError(string.Format("{0}::SavePosition - missing data.", this.ToString()));
                if (resultCallBack != null) {

                    resultCallBack(false);
                }
                return;
            }

            // A null card is saved as id 0, which the proto treats as an empty slot, so passing
            // null clears the position.
            long ownCardId = ownCardData != null ? ownCardData.Id : 0L;

            // A non-null card must belong to the own-card collection, otherwise the call fails
            // through the callback before any request is made.
            if (ownCardData != null && !this.GetCollection<OwnCardCollection>().Contains(ownCardData))
            {
                if (resultCallBack != null) {

                    resultCallBack(false);
                }
                return;
            }

            // The service result is passed on to the callback; if the service returns no frame,
            // the callback is told false at once.
            NetworkFrame frame = this.GetService<FormationService>().SavePosition(group, order, ownCardId, (r) =>
             {
                 if (resultCallBack != null) { 
                 
                     resultCallBack(r);
                 }

             });

            if (frame == null && resultCallBack != null) {

                resultCallBack(false);
            }

            // The local slot is written after the request is issued and whether or not a frame
            // came back, so the local proto shows the new card before the server answers.
            current.SetPosition(group, order, ownCardId);
        }

        /// <summary>
        /// Follows the same pattern as SavePosition: with no record the callback gets false at
        /// once; otherwise the group is sent to the service and then stored locally through
        /// MasterGroup.
        /// </summary>
        public void SaveMasterGroup(FormationGroup group, Action<bool> resultCallBack)
        {
            FormationProto current = this.Get();
            if (current == null)
            {
                UnityEngine.Debug.LogError(string.Format("{0}::SavePosition - missing data.", this.ToString()));
                if (resultCallBack != null)
                {

                    resultCallBack(false);
                }
                return;
            }

            NetworkFrame frame = this.GetService<FormationService>().SaveMasterGroup(group, (r) =>
            {
                if (resultCallBack != null)
                {

                    resultCallBack(r);
                }

            });

            if (frame == null && resultCallBack != null)
            {

                resultCallBack(false);
            }

            this.MasterGroup = group;
        }

        #endregion


        #region Field and Logic methods.

        /// <summary>
        /// Group 1 takes the word between "position" and the last digit, and group 2 takes that
        /// single digit. Because \w+ is greedy and then gives back one character, positionTwo3RefId
        /// gives Two and 3. Master fields such as masterOneRefId do not start with "position", so
        /// they do not match.
        /// </summary>
        public const string POSITION_FIELD_PATTERN = @"position(\w+)(\d{1})RefId";

        /// <summary>
        /// Returns { FormationGroup, int order } for a matching name and an empty array otherwise,
        /// with case ignored; the callers below read elements 0 and 1 straight from the result.
        /// </summary>
        public static object[] ParsePositionInfo(string fieldName)
        {
            if (!string.IsNullOrEmpty(fieldName))
            {
                Match regResult = System.Text.RegularExpressions.Regex.Match(fieldName, POSITION_FIELD_PATTERN, RegexOptions.IgnoreCase);
                if (regResult.Groups.Count > 1)
                {
                    // The group word is turned into a FormationGroup by EnumUtils.GetEnumValue,
                    // and the digit is parsed as the order.
                    return new object[] { EnumUtils.GetEnumValue<FormationGroup>(regResult.Groups[1].Value), int.Parse(regResult.Groups[2].Value) };
                }
            }

            return new object[0];
        }

        /// <summary>
        /// 判断卡牌是否位于阵型表的指定位置
        /// </summary>
        /// <param name="c"></param>
        /// <param name="group"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool EqualsPosition(OwnCardData c, FormationGroup group, int order)
        {
            if (c != null)
            {
                // A slot id of 0 or less means empty, and an empty slot never counts as holding
                // the card, even one whose Id is 0.
                long ownCardId = Get().GetPosition(group, order);
                if (ownCardId > 0) {

                    return c.Id == ownCardId;
                }
            }

            return false;
        }

        /// <summary>
        /// 替换上阵的卡牌
        /// </summary>
        /// <param name="find"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        public bool ReplaceFromCharacter(OwnCardData find, OwnCardData replacement)
        {
            // Both cards need a CardItem for the cost check. A find card without one, or a
            // non-null replacement without one, makes the call return false before any slot is
            // touched.
            if (find != null)
            {
                if (find.CardItem == null) {

                    return false;
                }

                if (replacement != null && replacement.CardItem == null) {

                    return false;
                }

                FormationProto m = this.Get();

                // Every slot field that currently holds find.Id is visited, so a card placed in
                // several teams is replaced or cleared in each of them. The changes stay in the
                // local proto; nothing is sent through FormationService here.
                List<FieldInfo> findResult = m.MatchPositionFieldList(find.Id);
                if (findResult != null && findResult.Count > 0)
                {
                    for (int i = 0; i < findResult.Count; i++) 
                    {
                        FieldInfo f = findResult[i];

                        object[] positionInfo = ParsePositionInfo(f.Name);

                        FormationGroup group = (FormationGroup)positionInfo[0];
                        int order = (int)positionInfo[1];

                        // The team's current total already includes find's cost, which is why that
                        // cost is taken off before the replacement's cost is added. Example: total
                        // 20, find cost 5 and replacement cost 8 give 23; with FormationMaxCost 22
                        // the slot is emptied instead. A total of 0 leaves the slot unchanged.
                        // Slots are written as the loop runs, so a later slot in the same team is
                        // checked against the updated total.
                        int site = GetTeamCostTotals(group);
                        if (site > 0) {

                            //修改的阵型 cost 总和还在
                            if (replacement != null)
                            {
                                int newCost = (site - find.CardItem.cost) + replacement.CardItem.cost;

                                
                                if (newCost <= CurrentPlayerData.FormationMaxCost)
                                {
                                    m.SetPosition(group, order, replacement.Id);
                                }
                                else
                                {
                                    // 替换后费用超出：将其直接替换为空位置
                                    m.SetPosition(group, order, 0L);
                                }
                            }
                             else
                            {
                                m.SetPosition(group, order, 0L);
                            }

                        }

                    }

                    // True means at least one slot held the card, even if the cost rules left
                    // every such slot unchanged.
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Maps both table items to own cards by reference equality on CardItem and then calls the
        /// OwnCardData overload. An unknown find item returns false, while a replacement item that
        /// no own card uses becomes null and so clears the slots.
        /// </summary>
        public bool ReplaceFromCharacter(CardTable.Item find, CardTable.Item replacement)
        {
            if (find != null)
            {
                OwnCardCollection collection = GetCollection<OwnCardCollection>();

                OwnCardData findData = collection.Find(o => o.CardItem == find);
                if (findData != null)
                {
                    OwnCardData replace = null;

                    if (replacement != null) {
                         replace = collection.Find(o => o.CardItem == replacement);
                    }

                    return ReplaceFromCharacter(findData, replace);
                }

            }

            return false;
        }

        /// <summary>
        /// 从阵型中删除数组中的卡牌
        /// </summary>
        /// <param name="cardDatas"></param>
        /// <returns></returns>
        public int RemoveFromCharacters(OwnCardData[] cardDatas)
        {
            // Counts the cards for which at least one slot was cleared; null entries and cards
            // that are not placed add nothing, and a null array returns 0.
            if (cardDatas != null) {

                int deleteLength = 0;

                for (int i = 0; i < cardDatas.Length; i++) {

                    OwnCardData c = cardDatas[i];

                    if (RemoveFromCharacter(c)) {

                        deleteLength += 1;
                    }
                }

                return deleteLength;
            }

            return 0;
        }

        /// <summary>
        /// 从阵型中删除卡牌
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public bool RemoveFromCharacter(OwnCardData c)
        {
            if (c != null)
            {
                FormationProto m = this.Get();

                // MatchAndClearPosition empties every slot that holds the id and reports the
                // fields it touched; a non-empty report means the card was in the formation.
                List<FieldInfo> clearResult = m.MatchAndClearPosition(c.Id);

                if (clearResult != null && clearResult.Count > 0)
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// 根据位置获取卡牌数据
        /// </summary>
        /// <param name="group"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public OwnCardData GetPosition(FormationGroup group, int order)
        {
            FormationProto m = this.Get();

            // Returns null both for an empty slot and for an id that no longer exists in the
            // own-card collection.
            long ownCardId = m.GetPosition(group, order);

            if (ownCardId > 0)
            {
                return this.GetCollection<OwnCardCollection>().Find(c => c.Id == ownCardId);
            }

            return null;
        }

        /// <summary>
        /// 取得配置参数，主卡所在的系列
        /// </summary>
        public FormationGroup MasterGroup {

            // Without a loaded record the getter returns Unkown and the setter does nothing.
            get {

                if (Get() != null) {

                    return Get().masterGroup;
                }

                return FormationGroup.Unkown;
            }
            set {
                if (Get() != null) {

                    Get().masterGroup = value;
                }
            }
        }

        public override void PrintInfo()
        {
            FormationProto data = this.Get();

            if (data != null) {

                // Logs the master group, then each of the six teams' master id and slots 1 to 5 in
                // order; the leader card and its table item follow when they resolve.
                UnityEngine.Debug.Log(string.Format("{0}::PrintInfo - masterGroup:{1}, 1[master:{2},1({3}),2({4}),3({5}),4({6}),5({7})], 2[master:{8},1({9}),2({10}),3({11}),4({12}),5({13})], 3[master:{14},1({15}),2({16}),3({17}),4({18}),5({19})], 4[master:{20},1({21}),2({22}),3({23}),4({24}),5({25})], 5[master:{26},1({27}),2({28}),3({29}),4({30}),5({31})], 6[master:{32},1({33}),2({34}),3({35}),4({36}),5({37})], ",
                    this.ToString(), data.masterGroup,
                    data.masterOneRefId, data.positionOne1RefId, data.positionOne2RefId, data.positionOne3RefId, data.positionOne4RefId, data.positionOne5RefId,
                    data.masterTwoRefId, data.positionTwo1RefId, data.positionTwo2RefId, data.positionTwo3RefId, data.positionTwo4RefId, data.positionTwo5RefId,
                    data.masterThreeRefId, data.positionThree1RefId, data.positionThree2RefId, data.positionThree3RefId, data.positionThree4RefId, data.positionThree5RefId,
                    data.masterFourRefId, data.positionFour1RefId, data.positionFour2RefId, data.positionFour3RefId, data.positionFour4RefId, data.positionFour5RefId,
                    data.masterFiveRefId, data.positionFive1RefId, data.positionFive2RefId, data.positionFive3RefId, data.positionFive4RefId, data.positionFive5RefId,
                    data.masterSixRefId, data.positionSix1RefId, data.positionSix2RefId, data.positionSix3RefId, data.positionSix4RefId, data.positionSix5RefId));

                if (Leader!=null){

                    UnityEngine.Debug.Log(string.Format("{0}::PrintInfo - leader own card '{1}':{2} ", ToString(), Leader.Id, Leader.CardId));
                }

                if (LeaderItem != null)
                {

                    UnityEngine.Debug.Log(string.Format("{0}::PrintInfo - leader item '{1}' name '{2}' ", ToString(), LeaderItem.id, LeaderItem.name));
                }
            }
        }


        /// <summary>
        /// 获取主卡牌
        /// </summary>
        public OwnCardData Leader
        {
            get
            {
                // The leader is the card in slot 1 of the team named by masterGroup, not that
                // team's master field. An empty slot 1 breaks out and returns null without a log.
                // A set id with no matching own card logs an error and returns null, and Unkown or
                // any other group also logs and returns null. Get() is read directly, so a record
                // must be loaded first.
                switch (Get().masterGroup)
                {
                    case FormationGroup.Team1:
                        {
                            if (Get().positionOne1RefId > 0) {

                                OwnCardData leader = GetCollection<OwnCardCollection>().Find(c=>c.Id == Get().positionOne1RefId);

                                if (leader == null)
                                {
                                    UnityEngine.Debug.LogError(string.Format("{0}::Leader - in the master '{1}' own card {2} doesn't exist in own card collection.", ToString(), Get().masterGroup, Get().positionOne1RefId));
                                }

                                return leader;
                            }
                            break;
                        }
                        
                    case FormationGroup.Team2:
                        {
                            if (Get().positionTwo1RefId > 0) {

                                OwnCardData c = GetCollection<OwnCardCollection>().Find(x=>x.Id == Get().positionTwo1RefId);

                                if (c == null)
                                {
                                    UnityEngine.Debug.LogError(string.Format("{0}::Leader - in the master '{1}' own card {2} doesn't exist in own card collection.", ToString(), Get().masterGroup, Get().positionTwo1RefId));
                                }

                                return c;
                            }
                            break;
                        }
                        
                    case FormationGroup.Team3:
                        {
                            if (Get().positionThree1RefId > 0) {

                                OwnCardData c = this.GetCollection<OwnCardCollection>().Find(x=>x.Id == Get().positionThree1RefId);

                                if (c == null)
                                {
                                    UnityEngine.Debug.LogError(string.Format("{0}::Leader - in the master '{1}' own card {2} doesn't exist in own card collection.", ToString(), Get().masterGroup, Get().positionThree1RefId));
                                }

                                return c;
                            }
                            break;
                        }

                    case FormationGroup.Team4:
                        {
                            if (Get().positionFour1RefId > 0) {

                                OwnCardData c = this.GetCollection<OwnCardCollection>().Find(x=>x.Id == Get().positionFour1RefId);

                                if (c == null)
                                {
                                    UnityEngine.Debug.LogError(string.Format("{0}::Leader - in the master '{1}' own card {2} doesn't exist in own card collection.", ToString(), Get().masterGroup, Get().positionFour1RefId));
                                }

                                return c;
                            }
                            break;
                        }

                    case FormationGroup.Team5:
                        {
                            if (Get().positionFive1RefId > 0) {

                                OwnCardData c = this.GetCollection<OwnCardCollection>().Find(x=>x.Id == Get().positionFive1RefId);

                                if (c == null)
                                {
                                    UnityEngine.Debug.LogError(string.Format("{0}::Leader - in the master '{1}' own card {2} doesn't exist in own card collection.", ToString(), Get().masterGroup, Get().positionFive1RefId));
                                }

                                return c;
                            }
                            break;
                        }

                    case FormationGroup.Team6:
                        {
                            if (Get().positionSix1RefId > 0) {

                                OwnCardData c = this.GetCollection<OwnCardCollection>().Find(x=>x.Id == Get().positionSix1RefId);

                                if (c == null)
                                {
                                    UnityEngine.Debug.LogError(string.Format("{0}::Leader - in the master '{1}' own card {2} doesn't exist in own card collection.", ToString(), Get().masterGroup, Get().positionSix1RefId));
                                }

                                return c;
                            }
                            break;
                        }
                        

                    default:
                        UnityEngine.Debug.LogError(string.Format("{0}::Leader - unknow master '{1}'", ToString(), Get().masterGroup));
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取主卡牌道具
        /// </summary>
        public CardTable.Item LeaderItem
        {
            get {

                // Resolves Leader once and returns its CardItem, or null when there is no leader.
                OwnCardData ownCardData = Leader;
                if (ownCardData != null) {

                    return ownCardData.CardItem;
                }

                return null;
            }

        }

        /// <summary>
        /// 查询卡牌在阵型表内所在的所有阵型
        /// </summary>
        /// <param name="ownCardId"></param>
        public FormationGroup[] GetCharacterStayGroups(long ownCardId)
        {
            // Ids of 0 or less are never placed, so they return an empty array straight away.
            if (ownCardId > 0)
            {
                FormationProto m = this.Get();

                List<FieldInfo> findResult = m.MatchPositionFieldList(ownCardId);
                if (findResult != null && findResult.Count > 0)
                {
                    List<FormationGroup> groupList = new List<FormationGroup>();

                    for (int i = 0; i < findResult.Count; i++) 
                    {
                        FieldInfo f = findResult[i];

                        object[] positionInfo = ParsePositionInfo(f.Name);

                        FormationGroup group = (FormationGroup)positionInfo[0];

                        // A card in several slots of one team gives that team only once, and teams
                        // keep the order in which their fields were returned.
                        if (!groupList.Contains(group)) {

                            groupList.Add(group);
                        }
                    }

                    return groupList.ToArray();
                }
            }

            return new FormationGroup[0];
        }

        /// <summary>
        /// 获取指定阵型上阵卡牌的总花费
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public int GetTeamCostTotals(FormationGroup group)
        {
            // Only cards found by GetTeamList count, so slot 5 and ids missing from the collection
            // add nothing, and cards without a CardItem add 0. Example: slots with costs 4, 6 and
            // 3 and an empty slot 4 give 13. A card placed twice in one team is counted once,
            // because GetTeamList finds each own card at most once.
            List<OwnCardData> dataList = GetTeamList(group);
            if (dataList != null && dataList.Count> 0) {

                int totals = 0;

                for (int i = 0; i < dataList.Count; i++)
                {
                    OwnCardData c = dataList[i];
                    if (c.CardItem != null) {

                        totals = totals + c.CardItem.cost;
                    }                        
                }

                return totals;
            }

            return 0;
        }


        public Dictionary<int, OwnCardData> GetTeamDic(FormationGroup group)
        {
            // Unkown returns null rather than an empty map.
            if (group == FormationGroup.Unkown)
            {
                return null;
            }
          
         
            // Maps orders 1 to 4 to the card in each slot. All four keys are always present, and a
            // value is null when no own card has that slot's id.
            Dictionary<int,OwnCardData> card = new Dictionary<int, OwnCardData>();
            FormationProto fc = this.Get();
            OwnCardCollection cards = GetCollection<OwnCardCollection>();

            card.Add(1,cards.Find(o => o.Id == fc.GetPosition(group,1)));
            card.Add(2,cards.Find(o => o.Id == fc.GetPosition(group,2)));
            card.Add(3,cards.Find(o => o.Id == fc.GetPosition(group, 3)));
            card.Add(4,cards.Find(o => o.Id == fc.GetPosition(group, 4)));

            return card;
            
        }

        public OwnCardData[] GetTeamArray(FormationGroup group)
        {
            // Turns the null that GetTeamList gives for a group with no case into an empty array.
            List<OwnCardData> data = GetTeamList(group);
            return data != null ? data.ToArray() : new OwnCardData[0];
        }

        public List<OwnCardData> GetTeamList(FormationGroup group)
        {
            OwnCardCollection cards = this.GetCollection<OwnCardCollection>();
            FormationProto fc = this.Get();
            // r stays null for Unkown or for any group without a case below.
            List<OwnCardData> r = null;

            switch (group)
            {
                case FormationGroup.Team1:
                    // FindAll walks the own-card collection, so the result follows collection
                    // order, not slot order. It holds each card once even if that card fills two
                    // slots, skips ids with no own card, and only tests slots 1 to 4.
                    r = cards.FindAll(c => (fc.positionOne1RefId > 0 && c.Id == fc.positionOne1RefId) || (fc.positionOne2RefId > 0 && c.Id == fc.positionOne2RefId) || (fc.positionOne3RefId > 0 && c.Id == fc.positionOne3RefId) || (fc.positionOne4RefId > 0 && c.Id == fc.positionOne4RefId));
                    break;

                case FormationGroup.Team2:
                    r = cards.FindAll(c => (fc.positionTwo1RefId > 0 && c.Id == fc.positionTwo1RefId) || (fc.positionTwo2RefId > 0 && c.Id == fc.positionTwo2RefId) || (fc.positionTwo3RefId > 0 && c.Id == fc.positionTwo3RefId) || (fc.positionTwo4RefId > 0 && c.Id == fc.positionTwo4RefId));
                    break;

                case FormationGroup.Team3:
                    r = cards.FindAll(c => (fc.positionThree1RefId > 0 && c.Id == fc.positionThree1RefId) || (fc.positionThree2RefId > 0 && c.Id == fc.positionThree2RefId) || (fc.positionThree3RefId > 0 && c.Id == fc.positionThree3RefId) || (fc.positionThree4RefId > 0 && c.Id == fc.positionThree4RefId));
                    break;

                case FormationGroup.Team4:
                    r = cards.FindAll(c => (fc.positionFour1RefId > 0 && c.Id == fc.positionFour1RefId) || (fc.positionFour2RefId > 0 && c.Id == fc.positionFour2RefId) || (fc.positionFour3RefId > 0 && c.Id == fc.positionFour3RefId) || (fc.positionFour4RefId > 0 && c.Id == fc.positionFour4RefId));
                    break;

                case FormationGroup.Team5:
                    r = cards.FindAll(c => (fc.positionFive1RefId > 0 && c.Id == fc.positionFive1RefId) || (fc.positionFive2RefId > 0 && c.Id == fc.positionFive2RefId) || (fc.positionFive3RefId > 0 && c.Id == fc.positionFive3RefId) || (fc.positionFive4RefId > 0 && c.Id == fc.positionFive4RefId));
                    break;

                case FormationGroup.Team6:
                    r = cards.FindAll(c => (fc.positionSix1RefId > 0 && c.Id == fc.positionSix1RefId) || (fc.positionSix2RefId > 0 && c.Id == fc.positionSix2RefId) || (fc.positionSix3RefId > 0 && c.Id == fc.positionSix3RefId) || (fc.positionSix4RefId > 0 && c.Id == fc.positionSix4RefId));
                    break;
                
            }

            return r;
        }

        /// <summary>
        /// 判断卡牌是否在阵型表内
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public bool ContainFromCharacter(OwnCardData c)
        {
            if (c != null)
            {
                OwnCardCollection collection = this.GetCollection<OwnCardCollection>();
                FormationProto f = this.Get();
                if (collection != null && f != null) {

                    // The card must belong to the own-card collection and ContainPosition must
                    // report its id; a missing collection or record gives false.
                    return collection.Contains(c) && f.ContainPosition(c.Id);
                }
            }

            return false;
        }

        public bool ContainFromCharacter(CardTable.Item c)
        {
            if (c != null)
            {
                // The table item is matched by reference against each owned card's CardItem, and
                // only the first owned card found this way is checked against the proto.
                OwnCardData ownCardData = this.GetCollection<OwnCardCollection>().Find((OwnCardData o)=>{ return o.CardItem != null && o.CardItem == c; });

                if (ownCardData != null)
                {
                    FormationProto p = this.Get();

                    return p.ContainPosition(ownCardData.Id);
                }
            }

            return false;
        }

        /// <summary>
        /// 遍历阵型表中已上阵的卡牌
        /// </summary>
        /// <param name="action">回调: 阵型 | 位置 | 卡牌数据</param>
        public void Foreach(Action<FormationGroup, int, OwnCardData> action)
        {
            if (action == null) {

                return;
            }

            FormationProto p = this.Get();
            OwnCardCollection cards = GetCollection<OwnCardCollection>();

            // Every FormationGroup value except Unkown is visited with orders 1 to 4 in turn, and
            // the action runs only for non-empty slots. Its card argument is null when the slot's
            // id has no own card.
            foreach (FormationGroup fg in EnumUtils.GetEnumValues<FormationGroup>()) {

                if (fg==FormationGroup.Unkown) {

                    continue;
                }                
                
                for (int order = 1; order <= 4; order++) {

                    long ownCardId = p.GetPosition(fg, order);
                    if (ownCardId > 0)
                    {
                        action(fg, order, cards.Find((o)=>{ return o.Id == ownCardId; } ));
                    }
                }
            }
        }

        #endregion




        #region Battle Control...

        /// <summary>
        /// The team chosen for the next battle; SelectBattleTeamList reads its members through
        /// GetTeamList.
        /// </summary>
        private FormationGroup _SelectBattleGroup;



        /// <summary>
        /// Reused by SelectBattleTeamList, which clears and refills it on every call.
        /// </summary>
        private List<OwnCardData> _SelectTeamBattleList = new List<OwnCardData>();
        /// <summary>
        /// Extra cards that join the battle team after the selected team's members;
        /// JoinBattlePartner replaces them as a whole.
        /// </summary>
        private List<OwnCardData> _SelectTeamPartnerList = new List<OwnCardData>();

        public FormationGroup SelectBattleGroup { get { return this._SelectBattleGroup; } 
            set {

                // Each assignment is logged as a warning before it takes effect.
                UnityEngine.Debug.LogWarning(string.Format("{0}::SelectBattleGroup - set '{1}'", ToString(), value));

                _SelectBattleGroup = value; }    
        }


        /// <summary>
        /// Replaces the partner list with the given cards; a null or empty call leaves the previous
        /// partners in place.
        /// </summary>
        public void JoinBattlePartner(params OwnCardData[] ownCardDatas)
        {    
            if (ownCardDatas != null && ownCardDatas.Length > 0) {

                for (int i = 0; i < ownCardDatas.Length; i++) {

                    OwnCardData p = ownCardDatas[i];
                    if (p == null) {

                        continue;
                    }

                    // A card without its table item gets a clone from CardTable, and the table is
                    // initialised first if it is not awake. If the table has no entry for the
                    // card, the card keeps a null CardItem.
                    if (p.CardItem == null)
                    {
                        UnityEngine.Debug.LogWarning(string.Format("{0}::JoinBattlePartner - own card '{1}' missing card item '{2}'. it will find and clone one.", ToString(), p.Id, p.CardId));

                        if (!CardTable.IsAwake) {

                            CardTable.Init();
                        }

                        CardTable.Item item = CardTable.Instance.GetData(p.CardId);
                        if (item != null) {

                            p.CardItem = item.CloneItem();
                        }
                    }                
                }

                _SelectTeamPartnerList.Clear();
                // The whole argument array is added, null entries included; only the repair step
                // above skipped them.
                _SelectTeamPartnerList.AddRange(ownCardDatas);
            }
            
        }


        /// <summary>
        /// 取得队伍中实际要出战的人
        /// </summary>
        /// <returns></returns>
        public List<OwnCardData> SelectBattleTeamList()
        {
            // The same list instance is returned every time, so a caller holding an earlier result
            // sees it rebuilt on the next call. The selected team's members come first, then the
            // partners.
            _SelectTeamBattleList.Clear();

            List<OwnCardData> l = this.GetTeamList(SelectBattleGroup);
            if (l != null && l.Count > 0)
            {
                _SelectTeamBattleList.AddRange(l);
            }

            if (_SelectTeamPartnerList.Count > 0)
            {
                _SelectTeamBattleList.AddRange(_SelectTeamPartnerList);
            }

            return _SelectTeamBattleList;
        }
        #endregion


    }
}
