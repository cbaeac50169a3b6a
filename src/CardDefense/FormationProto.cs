/*
 * Keeps a card formation for protobuf: six groups, each with one master slot and five position
 * slots that hold card ids as longs, plus the selected master group. A position slot is found by
 * building its field name from the group's contract name and the order, then looking that name up
 * by reflection. Because of this, the field names are part of how the code works. A position-field
 * list, built once on first use, lets ContainPosition, MatchPositionFieldList and
 * MatchAndClearPosition scan for a card id. Master slots are read and written through switches. An
 * id of 0 marks an empty slot.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Reflection;
using AlbeRex;

namespace CardDefense
{
    [ProtoChildMember(103)]
    [ProtoContract]
    public class FormationProto : DataProto
    {
        /// <summary>
        /// Four, which matches the orders 1 to 4 that the position cache walks for each group.
        /// </summary>
        public const int ORDER_TOTALS = 4;

        /// <summary>
        /// Holds the selected master group; a new instance starts at One.
        /// </summary>
        [ProtoMember(1)]
        public FormationGroup masterGroup = FormationGroup.One;

        /// <summary>
        /// Every slot follows one scheme: group n has its master at wire number 10n and positions 1
        /// to 5 at 10n+1 to 10n+5, so Three uses 30 to 35. Names are matched as strings, so
        /// renaming a slot field breaks the lookups.
        /// </summary>
        [ProtoMember(10)]
        public long masterOneRefId;
        [ProtoMember(11)]
        public long positionOne1RefId;
        [ProtoMember(12)]
        public long positionOne2RefId;
        [ProtoMember(13)]
        public long positionOne3RefId;
        [ProtoMember(14)]
        public long positionOne4RefId;
        [ProtoMember(15)]
        public long positionOne5RefId;

        [ProtoMember(20)]
        public long masterTwoRefId;
        [ProtoMember(21)]
        public long positionTwo1RefId;
        [ProtoMember(22)]
        public long positionTwo2RefId;
        [ProtoMember(23)]
        public long positionTwo3RefId;
        [ProtoMember(24)]
        public long positionTwo4RefId;
        [ProtoMember(25)]
        public long positionTwo5RefId;

        [ProtoMember(30)]
        public long masterThreeRefId;
        [ProtoMember(31)]
        public long positionThree1RefId;
        [ProtoMember(32)]
        public long positionThree2RefId;
        [ProtoMember(33)]
        public long positionThree3RefId;
        [ProtoMember(34)]
        public long positionThree4RefId;
        [ProtoMember(35)]
        public long positionThree5RefId;

        [ProtoMember(40)]
        public long masterFourRefId;
        [ProtoMember(41)]
        public long positionFour1RefId;
        [ProtoMember(42)]
        public long positionFour2RefId;
        [ProtoMember(43)]
        public long positionFour3RefId;
        [ProtoMember(44)]
        public long positionFour4RefId;
        [ProtoMember(45)]
        public long positionFour5RefId;

        [ProtoMember(50)]
        public long masterFiveRefId;
        [ProtoMember(51)]
        public long positionFive1RefId;
        [ProtoMember(52)]
        public long positionFive2RefId;
        [ProtoMember(53)]
        public long positionFive3RefId;
        [ProtoMember(54)]
        public long positionFive4RefId;
        [ProtoMember(55)]
        public long positionFive5RefId;

        [ProtoMember(60)]
        public long masterSixRefId;
        [ProtoMember(61)]
        public long positionSix1RefId;
        [ProtoMember(62)]
        public long positionSix2RefId;
        [ProtoMember(63)]
        public long positionSix3RefId;
        [ProtoMember(64)]
        public long positionSix4RefId;
        [ProtoMember(65)]
        public long positionSix5RefId;


        /// <summary>
        /// Caches the position FieldInfo handles for this instance. It stores handles, not values,
        /// so each scan still reads the current ids.
        /// </summary>
        private List<FieldInfo> _positionFieldInfoList = null;
        protected List<FieldInfo> positionFieldInfoList
        {
            get
            {
                if (_positionFieldInfoList == null)
                {
                    _positionFieldInfoList = new List<FieldInfo>();
                    // Takes every value the enum helper returns. None has no slot fields and is
                    // skipped.
                    var groups = EnumUtils.GetEnumValues<FormationGroup>();
                    foreach (FormationGroup group in groups)
                    {
                        if (group == FormationGroup.None)
                        {
                            continue;
                        }
                        // Covers orders 1 to 4 only; for group One this adds positionOne1RefId
                        // through positionOne4RefId.
                        for (int i = 1; i <= 4; i++)
                        {
                            FieldInfo field = FindPositionField(group, i );
                            if (field != null)
                                _positionFieldInfoList.Add(field);
                        }
                    }
                }
                return _positionFieldInfoList;
            }

        }

        /// <summary>
        /// Caches master fields the same lazy way. FindMasterField returns null for None, and the
        /// null check drops it.
        /// </summary>
        private List<FieldInfo> _masterFiledInfoList = null;
        protected List<FieldInfo> masterFiledInfoList
        {
            get
            {
                if (_masterFiledInfoList == null)
                {
                    _masterFiledInfoList = new List<FieldInfo>();
                    var groups = EnumUtils.GetEnumValues<FormationGroup>();
                    foreach (FormationGroup group in groups)
                    {
                        FieldInfo field = FindMasterField(group);
                        if (field != null)
                            _masterFiledInfoList.Add(field);
                    }
                }
                return _masterFiledInfoList;
            }

        }

        public bool ContainPosition(long ownCardId)
        {
            // An id of zero or below never matches, so an empty slot (0) is never reported as
            // holding a card.
            if (ownCardId > 0)
            {
                List<FieldInfo> filedInfoList = MatchPositionFieldList(ownCardId);
                if (filedInfoList != null)
                {
                    // True when at least one cached position field holds the id; one card may
                    // appear in several slots.
                    return filedInfoList.Count > 0;
                }
            }
            return false;
        }

        public List<FieldInfo> MatchAndClearPosition(long ownCardId)
        {
            if (ownCardId > 0)
            {
                List<FieldInfo> filedInfoList = MatchPositionFieldList(ownCardId);
                if (filedInfoList != null)
                {
                    for (int i = 0; i < filedInfoList.Count; i++)
                    {
                        // Resets each matching slot to 0, the empty value, boxed as a long to
                        // match the field type.
                        filedInfoList[i].SetValue(this, 0L);
                    }
                    // The returned fields name the slots the card was in. The list is empty, not
                    // null, when the id was in no slot.
                    return filedInfoList;
                }
            }
            return null;
        }

        public List<FieldInfo> MatchPositionFieldList(long ownCardId)
        {
            if (ownCardId > 0)
            {
                var list = positionFieldInfoList;
                // Reads each cached field by reflection and unboxes the value to long. FindAll
                // returns a new list, which is empty when nothing matches.
                return list.FindAll(f => ownCardId == (long)f.GetValue(this));
            }
            return null;
        }


        public void SetPosition(FormationGroup group, int order, long ownCardId)
        {
            // For example, group Two and order 3 resolve to positionTwo3RefId.
            FieldInfo field = FindPositionField(group, order);
            if (field != null)
            {
                // Nothing is written when the group is None or no field has the built name, as
                // with an order of 6.
                field.SetValue(this, ownCardId);
            }
        }

        public long GetPosition(FormationGroup group, int order)
        {
            FieldInfo field = FindPositionField(group, order);
            if (field != null)
            {
                return (long)field.GetValue(this);
            }
            // Returns 0 for None or an order with no field, the same value an empty slot holds.
            return 0;
        }

        private FieldInfo FindPositionField(FormationGroup group, int order)
        {
            if (group == FormationGroup.None)
                return null;

            if (order <= 0)
                order = 1;
            // Orders of zero or below have already become 1, so Five with order 0 gives
            // positionFive1RefId.
            string fieldName = string.Format("position{0}{1}RefId", GroupName(group), order);
            return FieldUtils.FindField(GetType(), f => f.Name.Equals(fieldName));
        }

        private FieldInfo FindMasterField(FormationGroup group)
        {
            if (group == FormationGroup.None)
                return null;
            string fieldName = string.Format("master{0}RefId", GroupName(group));
            return FieldUtils.FindField(GetType(), f => f.Name.Equals(fieldName));
        }

        /// <summary>
        /// The group's contract name, the one the fields and the server use; other names share the
        /// groups' values, so ToString may not give it.
        /// </summary>
        public static string GroupName(FormationGroup group)
        {
            // Values 1 to 6 index the array at value minus 1: Four (4) gives index 3, "Four". Any
            // other value falls back to ToString, so an undefined 7 gives "7", and no field
            // matches that name.
            return group >= FormationGroup.One && group <= FormationGroup.Six ? new[] { "One", "Two", "Three", "Four", "Five", "Six" }[(int)group - 1] : group.ToString();
        }

        public void SetMaster(FormationGroup group, long ownCardId)
        {
            // The switch compares values, so aliases write the same slot: Master and Team1 both
            // equal One and set masterOneRefId. None, or any value outside 1 to 6, changes
            // nothing.
            switch (group)
            {
                case FormationGroup.One:
                    this.masterOneRefId = ownCardId;
                    break;
                case FormationGroup.Two:
                    this.masterTwoRefId = ownCardId;
                    break;
                case FormationGroup.Three:
                    this.masterThreeRefId = ownCardId;
                    break;
                case FormationGroup.Four:
                    this.masterFourRefId = ownCardId;
                    break;
                case FormationGroup.Five:
                    this.masterFiveRefId = ownCardId;
                    break;
                case FormationGroup.Six:
                    this.masterSixRefId = ownCardId;
                    break;
            }
        }

        public long GetMaster(FormationGroup group)
        {
            switch (group)
            {
                case FormationGroup.One:
                    return this.masterOneRefId;
                case FormationGroup.Two:
                    return this.masterTwoRefId;
                case FormationGroup.Three:
                    return this.masterThreeRefId;
                case FormationGroup.Four:
                    return this.masterFourRefId;
                case FormationGroup.Five:
                    return this.masterFiveRefId;
                case FormationGroup.Six:
                    return this.masterSixRefId;
            }
            // None and any value outside 1 to 6 read as 0, the empty id.
            return 0;
        }


    }

}
