/*
 * Reads one CardDefense.DataProto message from a protobuf-net ProtoReader and returns an instance
 * whose concrete type depends on which subtype field numbers appear in the stream. Fields 1 to 3
 * hold the base values Id, DataKey and TypeFieldNumber. Fields 100 to 1030 each wrap a
 * length-delimited nested message for one derived type, which is read by the Read overload taking
 * that type. A single obj reference is carried through the field loop: a branch either creates a
 * base instance, reuses obj, or moves the values already read onto a new subtype instance. Every
 * instance created here is passed to NoteObject and gets BeforeDeserialization before fields are
 * set, and the returned object gets AfterDeserialization once the loop ends.
 */
using ProtoBuf.Serializers;
using ProtoBuf.Meta;
using ProtoBuf;

public sealed partial class ProtoBufSerializer : TypeModel
{
    /// <summary>
    /// Takes an existing instance to fill, or null to let the stream decide what to build, and
    /// returns the object that actually holds the data. The returned reference can differ from obj
    /// when a subtype field turns up, so callers must use the return value rather than the
    /// argument.
    /// </summary>
    private static CardDefense.DataProto Read(CardDefense.DataProto obj, ProtoReader reader)
    {
        // A caller-supplied instance gets the before-deserialization callback here. Instances
        // created inside the loop get it at the point they are created instead, so each object
        // receives it exactly once from this method.
        if (obj != null) { obj.BeforeDeserialization(); }
        int fieldNumber;
        // ReadFieldHeader returns 0 when the current message or sub-item is exhausted, which ends
        // the loop. Fields can arrive in any order and can repeat, and each one is handled as it
        // is read.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            // Cases 1 to 3 are the base type's own fields. Every other listed number selects a
            // derived type, and unknown numbers fall to default. Numbers in the gaps, such as 106
            // to 110 or 135 to 200, are therefore skipped rather than rejected.
            switch (fieldNumber)
            {
                // Field 1 carries Id as a 64-bit integer. If Id appears twice, the second value
                // overwrites the first.
                case 1:

                    #region Id

                    // A base field read before any subtype field has no object to land on yet, so
                    // a plain DataProto is built first. If a subtype field follows, that instance
                    // is later copied into the subtype instance.
                    if (obj == null)
                    {
                        CardDefense.DataProto tmp = new CardDefense.DataProto();
                        // Registering the new instance with the reader before any field is
                        // assigned lets reference tracking in the reader resolve it while its
                        // contents are still being read.
                        ProtoReader.NoteObject(tmp, reader);
                        tmp.BeforeDeserialization();
                        obj = tmp;
                    }

                    long tmpId = reader.ReadInt64();
                    // Id is written straight onto whatever obj currently is. If a subtype field
                    // came earlier, obj is already that subtype and the value lands on the final
                    // object.
                    obj.Id = tmpId;

                    #endregion
                    break;
                case 2:

                    #region DataKey

                    // The same lazy creation as for field 1 applies, so a message whose first
                    // field is DataKey still produces a base instance.
                    if (obj == null)
                    {
                        CardDefense.DataProto tmp = new CardDefense.DataProto();
                        ProtoReader.NoteObject(tmp, reader);
                        tmp.BeforeDeserialization();
                        obj = tmp;
                    }

                    // Field 2 is read as a length-prefixed string.
                    string tmpDataKey = reader.ReadString();
                    // A null result leaves any DataKey already on obj untouched, so only a
                    // non-null string replaces the current value.
                    if (tmpDataKey != null)
                    {
                        obj.DataKey = tmpDataKey;
                    }

                    #endregion
                    break;
                case 3:

                    #region TypeFieldNumber

                    // The same lazy creation again, since TypeFieldNumber can be the first field
                    // in the stream.
                    if (obj == null)
                    {
                        CardDefense.DataProto tmp = new CardDefense.DataProto();
                        ProtoReader.NoteObject(tmp, reader);
                        tmp.BeforeDeserialization();
                        obj = tmp;
                    }

                    // Field 3 is a 32-bit integer stored as read, with no range check against the
                    // subtype cases below.
                    int tmpTypeFieldNumber = reader.ReadInt32();
                    obj.TypeFieldNumber = tmpTypeFieldNumber;

                    #endregion
                    break;
                // Field 100 wraps the nested message for PlayerProto. The same pattern is repeated
                // for every later subtype case: choose or build the target instance, read the
                // nested message into it, then make it the new obj.
                case 100:

                    #region PlayerProto

                    // This variable ends up as null, the existing obj, or a new instance that
                    // already carries the base values read so far.
                    CardDefense.PlayerProto newPlayerProto;
                    // The merge is needed only when base fields were read into an instance of
                    // another type. Example: the stream holds field 1 with Id 7 followed by field
                    // 100. obj is then a DataProto with Id 7, so a PlayerProto is created and Id 7
                    // is copied onto it.
                    if (obj != null && !(obj is CardDefense.PlayerProto))
                    {
                        // The new subtype instance is declared as the base type because
                        // ProtoReader.Merge works with object and the base class.
                        CardDefense.DataProto mergedPlayerProto = new CardDefense.PlayerProto();
                        ProtoReader.NoteObject(mergedPlayerProto, reader);
                        // The new instance gets its before-deserialization callback before Merge
                        // writes the earlier values into it.
                        mergedPlayerProto.BeforeDeserialization();
                        // ProtoReader.Merge serializes the existing obj and reads the result into
                        // the new instance, carrying over the base fields already read. Merge
                        // returns object, so the result is cast back through the base type to the
                        // subtype. If the result were not a PlayerProto, this cast would throw.
                        newPlayerProto = (CardDefense.PlayerProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedPlayerProto);
                    }
                    else
                    {
                        // This branch covers both a null obj and one that is already a
                        // PlayerProto. Casting null yields null, so the overload below receives
                        // null and decides what to create.
                        newPlayerProto = (CardDefense.PlayerProto)obj;
                    }

                    // StartSubItem reads the length prefix and limits the reader to the nested
                    // message. The token must be passed to EndSubItem after the nested read so the
                    // reader resumes at the outer message.
                    SubItemToken newPlayerProtoToken = ProtoReader.StartSubItem(reader);
                    // The nested fields are read by the Read overload for PlayerProto, which
                    // receives the instance chosen above, possibly null, and returns the object it
                    // filled.
                    CardDefense.PlayerProto tmpPlayerProto = Read(newPlayerProto, reader);
                    // EndSubItem closes the nested range opened by the token. Leaving it out would
                    // leave the reader inside the sub-item, and later outer field headers would be
                    // misread.
                    ProtoReader.EndSubItem(newPlayerProtoToken, reader);

                    // obj now refers to the subtype instance. Any base fields 1 to 3 that arrive
                    // later are set on it, so the order of base and subtype fields in the stream
                    // does not change the result.
                    obj = tmpPlayerProto;

                    #endregion
                    break;
                // Field 101 selects OwnCardProto. As with PlayerProto, a base or foreign-typed obj
                // is merged into a new OwnCardProto before the nested message is read.
                case 101:

                    #region OwnCardProto

                    CardDefense.OwnCardProto newOwnCardProto;
                    if (obj != null && !(obj is CardDefense.OwnCardProto))
                    {
                        CardDefense.DataProto mergedOwnCardProto = new CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(mergedOwnCardProto, reader);
                        mergedOwnCardProto.BeforeDeserialization();
                        newOwnCardProto = (CardDefense.OwnCardProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedOwnCardProto);
                    }
                    else
                    {
                        newOwnCardProto = (CardDefense.OwnCardProto)obj;
                    }

                    SubItemToken newOwnCardProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.OwnCardProto tmpOwnCardProto = Read(newOwnCardProto, reader);
                    ProtoReader.EndSubItem(newOwnCardProtoToken, reader);

                    obj = tmpOwnCardProto;

                    #endregion
                    break;
                // Field 102 selects OwnItemProto. A null obj is passed through as null to the
                // OwnItemProto overload.
                case 102:

                    #region OwnItemProto

                    CardDefense.OwnItemProto newOwnItemProto;
                    if (obj != null && !(obj is CardDefense.OwnItemProto))
                    {
                        CardDefense.DataProto mergedOwnItemProto = new CardDefense.OwnItemProto();
                        ProtoReader.NoteObject(mergedOwnItemProto, reader);
                        mergedOwnItemProto.BeforeDeserialization();
                        newOwnItemProto = (CardDefense.OwnItemProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedOwnItemProto);
                    }
                    else
                    {
                        newOwnItemProto = (CardDefense.OwnItemProto)obj;
                    }

                    SubItemToken newOwnItemProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.OwnItemProto tmpOwnItemProto = Read(newOwnItemProto, reader);
                    ProtoReader.EndSubItem(newOwnItemProtoToken, reader);

                    obj = tmpOwnItemProto;

                    #endregion
                    break;
                // Field 103 selects FormationProto, which is different from FormationPositionProto
                // at 1030. Each subtype has its own case and its own field number.
                case 103:

                    #region FormationProto

                    CardDefense.FormationProto newFormationProto;
                    if (obj != null && !(obj is CardDefense.FormationProto))
                    {
                        CardDefense.DataProto mergedFormationProto = new CardDefense.FormationProto();
                        ProtoReader.NoteObject(mergedFormationProto, reader);
                        mergedFormationProto.BeforeDeserialization();
                        newFormationProto = (CardDefense.FormationProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFormationProto);
                    }
                    else
                    {
                        newFormationProto = (CardDefense.FormationProto)obj;
                    }

                    SubItemToken newFormationProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FormationProto tmpFormationProto = Read(newFormationProto, reader);
                    ProtoReader.EndSubItem(newFormationProtoToken, reader);

                    obj = tmpFormationProto;

                    #endregion
                    break;
                // Field 104 selects ItemBaffAbilityProto. The type name is used exactly as
                // declared.
                case 104:

                    #region ItemBaffAbilityProto

                    CardDefense.ItemBaffAbilityProto newItemBaffAbilityProto;
                    if (obj != null && !(obj is CardDefense.ItemBaffAbilityProto))
                    {
                        CardDefense.DataProto mergedItemBaffAbilityProto = new CardDefense.ItemBaffAbilityProto();
                        ProtoReader.NoteObject(mergedItemBaffAbilityProto, reader);
                        mergedItemBaffAbilityProto.BeforeDeserialization();
                        newItemBaffAbilityProto = (CardDefense.ItemBaffAbilityProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedItemBaffAbilityProto);
                    }
                    else
                    {
                        newItemBaffAbilityProto = (CardDefense.ItemBaffAbilityProto)obj;
                    }

                    SubItemToken newItemBaffAbilityProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.ItemBaffAbilityProto tmpItemBaffAbilityProto = Read(newItemBaffAbilityProto, reader);
                    ProtoReader.EndSubItem(newItemBaffAbilityProtoToken, reader);

                    obj = tmpItemBaffAbilityProto;

                    #endregion
                    break;
                // Field 105 selects ShopCommodityProto. Numbers 106 to 110 have no case and reach
                // the default branch.
                case 105:

                    #region ShopCommodityProto

                    CardDefense.ShopCommodityProto newShopCommodityProto;
                    if (obj != null && !(obj is CardDefense.ShopCommodityProto))
                    {
                        CardDefense.DataProto mergedShopCommodityProto = new CardDefense.ShopCommodityProto();
                        ProtoReader.NoteObject(mergedShopCommodityProto, reader);
                        mergedShopCommodityProto.BeforeDeserialization();
                        newShopCommodityProto = (CardDefense.ShopCommodityProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedShopCommodityProto);
                    }
                    else
                    {
                        newShopCommodityProto = (CardDefense.ShopCommodityProto)obj;
                    }

                    SubItemToken newShopCommodityProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.ShopCommodityProto tmpShopCommodityProto = Read(newShopCommodityProto, reader);
                    ProtoReader.EndSubItem(newShopCommodityProtoToken, reader);

                    obj = tmpShopCommodityProto;

                    #endregion
                    break;
                // Field 111 selects FriendNotificationProto, the first of the four cases numbered
                // 111 to 114.
                case 111:

                    #region FriendNotificationProto

                    CardDefense.FriendNotificationProto newFriendNotificationProto;
                    if (obj != null && !(obj is CardDefense.FriendNotificationProto))
                    {
                        CardDefense.DataProto mergedFriendNotificationProto = new CardDefense.FriendNotificationProto();
                        ProtoReader.NoteObject(mergedFriendNotificationProto, reader);
                        mergedFriendNotificationProto.BeforeDeserialization();
                        newFriendNotificationProto = (CardDefense.FriendNotificationProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFriendNotificationProto);
                    }
                    else
                    {
                        newFriendNotificationProto = (CardDefense.FriendNotificationProto)obj;
                    }

                    SubItemToken newFriendNotificationProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FriendNotificationProto tmpFriendNotificationProto = Read(newFriendNotificationProto, reader);
                    ProtoReader.EndSubItem(newFriendNotificationProtoToken, reader);

                    obj = tmpFriendNotificationProto;

                    #endregion
                    break;
                // Field 112 selects FriendProto. The sub-item token brackets the nested read so
                // the outer loop continues at the next outer field.
                case 112:

                    #region FriendProto

                    CardDefense.FriendProto newFriendProto;
                    if (obj != null && !(obj is CardDefense.FriendProto))
                    {
                        CardDefense.DataProto mergedFriendProto = new CardDefense.FriendProto();
                        ProtoReader.NoteObject(mergedFriendProto, reader);
                        mergedFriendProto.BeforeDeserialization();
                        newFriendProto = (CardDefense.FriendProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFriendProto);
                    }
                    else
                    {
                        newFriendProto = (CardDefense.FriendProto)obj;
                    }

                    SubItemToken newFriendProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FriendProto tmpFriendProto = Read(newFriendProto, reader);
                    ProtoReader.EndSubItem(newFriendProtoToken, reader);

                    obj = tmpFriendProto;

                    #endregion
                    break;
                // Field 113 selects FriendGatherHeartProto.
                case 113:

                    #region FriendGatherHeartProto

                    CardDefense.FriendGatherHeartProto newFriendGatherHeartProto;
                    if (obj != null && !(obj is CardDefense.FriendGatherHeartProto))
                    {
                        CardDefense.DataProto mergedFriendGatherHeartProto = new CardDefense.FriendGatherHeartProto();
                        ProtoReader.NoteObject(mergedFriendGatherHeartProto, reader);
                        mergedFriendGatherHeartProto.BeforeDeserialization();
                        newFriendGatherHeartProto = (CardDefense.FriendGatherHeartProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFriendGatherHeartProto);
                    }
                    else
                    {
                        newFriendGatherHeartProto = (CardDefense.FriendGatherHeartProto)obj;
                    }

                    SubItemToken newFriendGatherHeartProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FriendGatherHeartProto tmpFriendGatherHeartProto = Read(newFriendGatherHeartProto, reader);
                    ProtoReader.EndSubItem(newFriendGatherHeartProtoToken, reader);

                    obj = tmpFriendGatherHeartProto;

                    #endregion
                    break;
                // Field 114 selects FightFriendProto. As in every subtype case, the object
                // returned by the overload replaces obj.
                case 114:

                    #region FightFriendProto

                    CardDefense.FightFriendProto newFightFriendProto;
                    if (obj != null && !(obj is CardDefense.FightFriendProto))
                    {
                        CardDefense.DataProto mergedFightFriendProto = new CardDefense.FightFriendProto();
                        ProtoReader.NoteObject(mergedFightFriendProto, reader);
                        mergedFightFriendProto.BeforeDeserialization();
                        newFightFriendProto = (CardDefense.FightFriendProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFightFriendProto);
                    }
                    else
                    {
                        newFightFriendProto = (CardDefense.FightFriendProto)obj;
                    }

                    SubItemToken newFightFriendProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FightFriendProto tmpFightFriendProto = Read(newFightFriendProto, reader);
                    ProtoReader.EndSubItem(newFightFriendProtoToken, reader);

                    obj = tmpFightFriendProto;

                    #endregion
                    break;
                // Field 120 selects ClanProto and starts a contiguous run of subtype numbers from
                // 120 to 134.
                case 120:

                    #region ClanProto

                    CardDefense.ClanProto newClanProto;
                    if (obj != null && !(obj is CardDefense.ClanProto))
                    {
                        CardDefense.DataProto mergedClanProto = new CardDefense.ClanProto();
                        ProtoReader.NoteObject(mergedClanProto, reader);
                        mergedClanProto.BeforeDeserialization();
                        newClanProto = (CardDefense.ClanProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedClanProto);
                    }
                    else
                    {
                        newClanProto = (CardDefense.ClanProto)obj;
                    }

                    SubItemToken newClanProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.ClanProto tmpClanProto = Read(newClanProto, reader);
                    ProtoReader.EndSubItem(newClanProtoToken, reader);

                    obj = tmpClanProto;

                    #endregion
                    break;
                // Field 121 selects QuestProto. A later field 132 selects QuestTreasureProto,
                // which is a separate type with its own case.
                case 121:

                    #region QuestProto

                    CardDefense.QuestProto newQuestProto;
                    if (obj != null && !(obj is CardDefense.QuestProto))
                    {
                        CardDefense.DataProto mergedQuestProto = new CardDefense.QuestProto();
                        ProtoReader.NoteObject(mergedQuestProto, reader);
                        mergedQuestProto.BeforeDeserialization();
                        newQuestProto = (CardDefense.QuestProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedQuestProto);
                    }
                    else
                    {
                        newQuestProto = (CardDefense.QuestProto)obj;
                    }

                    SubItemToken newQuestProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.QuestProto tmpQuestProto = Read(newQuestProto, reader);
                    ProtoReader.EndSubItem(newQuestProtoToken, reader);

                    obj = tmpQuestProto;

                    #endregion
                    break;
                // Field 122 selects GatherQuestProto.
                case 122:

                    #region GatherQuestProto

                    CardDefense.GatherQuestProto newGatherQuestProto;
                    if (obj != null && !(obj is CardDefense.GatherQuestProto))
                    {
                        CardDefense.DataProto mergedGatherQuestProto = new CardDefense.GatherQuestProto();
                        ProtoReader.NoteObject(mergedGatherQuestProto, reader);
                        mergedGatherQuestProto.BeforeDeserialization();
                        newGatherQuestProto = (CardDefense.GatherQuestProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedGatherQuestProto);
                    }
                    else
                    {
                        newGatherQuestProto = (CardDefense.GatherQuestProto)obj;
                    }

                    SubItemToken newGatherQuestProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.GatherQuestProto tmpGatherQuestProto = Read(newGatherQuestProto, reader);
                    ProtoReader.EndSubItem(newGatherQuestProtoToken, reader);

                    obj = tmpGatherQuestProto;

                    #endregion
                    break;
                // Field 123 selects RoadProto.
                case 123:

                    #region RoadProto

                    CardDefense.RoadProto newRoadProto;
                    if (obj != null && !(obj is CardDefense.RoadProto))
                    {
                        CardDefense.DataProto mergedRoadProto = new CardDefense.RoadProto();
                        ProtoReader.NoteObject(mergedRoadProto, reader);
                        mergedRoadProto.BeforeDeserialization();
                        newRoadProto = (CardDefense.RoadProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedRoadProto);
                    }
                    else
                    {
                        newRoadProto = (CardDefense.RoadProto)obj;
                    }

                    SubItemToken newRoadProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.RoadProto tmpRoadProto = Read(newRoadProto, reader);
                    ProtoReader.EndSubItem(newRoadProtoToken, reader);

                    obj = tmpRoadProto;

                    #endregion
                    break;
                // Field 124 selects AwardsCalendarProto.
                case 124:

                    #region AwardsCalendarProto

                    CardDefense.AwardsCalendarProto newAwardsCalendarProto;
                    if (obj != null && !(obj is CardDefense.AwardsCalendarProto))
                    {
                        CardDefense.DataProto mergedAwardsCalendarProto = new CardDefense.AwardsCalendarProto();
                        ProtoReader.NoteObject(mergedAwardsCalendarProto, reader);
                        mergedAwardsCalendarProto.BeforeDeserialization();
                        newAwardsCalendarProto = (CardDefense.AwardsCalendarProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedAwardsCalendarProto);
                    }
                    else
                    {
                        newAwardsCalendarProto = (CardDefense.AwardsCalendarProto)obj;
                    }

                    SubItemToken newAwardsCalendarProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.AwardsCalendarProto tmpAwardsCalendarProto = Read(newAwardsCalendarProto, reader);
                    ProtoReader.EndSubItem(newAwardsCalendarProtoToken, reader);

                    obj = tmpAwardsCalendarProto;

                    #endregion
                    break;
                // Field 125 selects CityProto.
                case 125:

                    #region CityProto

                    CardDefense.CityProto newCityProto;
                    if (obj != null && !(obj is CardDefense.CityProto))
                    {
                        CardDefense.DataProto mergedCityProto = new CardDefense.CityProto();
                        ProtoReader.NoteObject(mergedCityProto, reader);
                        mergedCityProto.BeforeDeserialization();
                        newCityProto = (CardDefense.CityProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedCityProto);
                    }
                    else
                    {
                        newCityProto = (CardDefense.CityProto)obj;
                    }

                    SubItemToken newCityProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.CityProto tmpCityProto = Read(newCityProto, reader);
                    ProtoReader.EndSubItem(newCityProtoToken, reader);

                    obj = tmpCityProto;

                    #endregion
                    break;
                // Field 126 selects PvpProto. obj is tested with is, so an obj that is already a
                // PvpProto is reused without a merge.
                case 126:

                    #region PvpProto

                    CardDefense.PvpProto newPvpProto;
                    if (obj != null && !(obj is CardDefense.PvpProto))
                    {
                        CardDefense.DataProto mergedPvpProto = new CardDefense.PvpProto();
                        ProtoReader.NoteObject(mergedPvpProto, reader);
                        mergedPvpProto.BeforeDeserialization();
                        newPvpProto = (CardDefense.PvpProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedPvpProto);
                    }
                    else
                    {
                        newPvpProto = (CardDefense.PvpProto)obj;
                    }

                    SubItemToken newPvpProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.PvpProto tmpPvpProto = Read(newPvpProto, reader);
                    ProtoReader.EndSubItem(newPvpProtoToken, reader);

                    obj = tmpPvpProto;

                    #endregion
                    break;
                // Field 127 selects BattleRecordProto.
                case 127:

                    #region BattleRecordProto

                    CardDefense.BattleRecordProto newBattleRecordProto;
                    if (obj != null && !(obj is CardDefense.BattleRecordProto))
                    {
                        CardDefense.DataProto mergedBattleRecordProto = new CardDefense.BattleRecordProto();
                        ProtoReader.NoteObject(mergedBattleRecordProto, reader);
                        mergedBattleRecordProto.BeforeDeserialization();
                        newBattleRecordProto = (CardDefense.BattleRecordProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedBattleRecordProto);
                    }
                    else
                    {
                        newBattleRecordProto = (CardDefense.BattleRecordProto)obj;
                    }

                    SubItemToken newBattleRecordProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.BattleRecordProto tmpBattleRecordProto = Read(newBattleRecordProto, reader);
                    ProtoReader.EndSubItem(newBattleRecordProtoToken, reader);

                    obj = tmpBattleRecordProto;

                    #endregion
                    break;
                // Field 128 selects PetProto.
                case 128:

                    #region PetProto

                    CardDefense.PetProto newPetProto;
                    if (obj != null && !(obj is CardDefense.PetProto))
                    {
                        CardDefense.DataProto mergedPetProto = new CardDefense.PetProto();
                        ProtoReader.NoteObject(mergedPetProto, reader);
                        mergedPetProto.BeforeDeserialization();
                        newPetProto = (CardDefense.PetProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedPetProto);
                    }
                    else
                    {
                        newPetProto = (CardDefense.PetProto)obj;
                    }

                    SubItemToken newPetProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.PetProto tmpPetProto = Read(newPetProto, reader);
                    ProtoReader.EndSubItem(newPetProtoToken, reader);

                    obj = tmpPetProto;

                    #endregion
                    break;
                // Field 129 selects FarmProto.
                case 129:

                    #region FarmProto

                    CardDefense.FarmProto newFarmProto;
                    if (obj != null && !(obj is CardDefense.FarmProto))
                    {
                        CardDefense.DataProto mergedFarmProto = new CardDefense.FarmProto();
                        ProtoReader.NoteObject(mergedFarmProto, reader);
                        mergedFarmProto.BeforeDeserialization();
                        newFarmProto = (CardDefense.FarmProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFarmProto);
                    }
                    else
                    {
                        newFarmProto = (CardDefense.FarmProto)obj;
                    }

                    SubItemToken newFarmProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FarmProto tmpFarmProto = Read(newFarmProto, reader);
                    ProtoReader.EndSubItem(newFarmProtoToken, reader);

                    obj = tmpFarmProto;

                    #endregion
                    break;
                // Field 130 selects LongBattleCharacterProto.
                case 130:

                    #region LongBattleCharacterProto

                    CardDefense.LongBattleCharacterProto newLongBattleCharacterProto;
                    if (obj != null && !(obj is CardDefense.LongBattleCharacterProto))
                    {
                        CardDefense.DataProto mergedLongBattleCharacterProto = new CardDefense.LongBattleCharacterProto();
                        ProtoReader.NoteObject(mergedLongBattleCharacterProto, reader);
                        mergedLongBattleCharacterProto.BeforeDeserialization();
                        newLongBattleCharacterProto = (CardDefense.LongBattleCharacterProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedLongBattleCharacterProto);
                    }
                    else
                    {
                        newLongBattleCharacterProto = (CardDefense.LongBattleCharacterProto)obj;
                    }

                    SubItemToken newLongBattleCharacterProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.LongBattleCharacterProto tmpLongBattleCharacterProto = Read(newLongBattleCharacterProto, reader);
                    ProtoReader.EndSubItem(newLongBattleCharacterProtoToken, reader);

                    obj = tmpLongBattleCharacterProto;

                    #endregion
                    break;
                // Field 131 selects VipProto.
                case 131:

                    #region VipProto

                    CardDefense.VipProto newVipProto;
                    if (obj != null && !(obj is CardDefense.VipProto))
                    {
                        CardDefense.DataProto mergedVipProto = new CardDefense.VipProto();
                        ProtoReader.NoteObject(mergedVipProto, reader);
                        mergedVipProto.BeforeDeserialization();
                        newVipProto = (CardDefense.VipProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedVipProto);
                    }
                    else
                    {
                        newVipProto = (CardDefense.VipProto)obj;
                    }

                    SubItemToken newVipProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.VipProto tmpVipProto = Read(newVipProto, reader);
                    ProtoReader.EndSubItem(newVipProtoToken, reader);

                    obj = tmpVipProto;

                    #endregion
                    break;
                // Field 132 selects QuestTreasureProto.
                case 132:

                    #region QuestTreasureProto

                    CardDefense.QuestTreasureProto newQuestTreasureProto;
                    if (obj != null && !(obj is CardDefense.QuestTreasureProto))
                    {
                        CardDefense.DataProto mergedQuestTreasureProto = new CardDefense.QuestTreasureProto();
                        ProtoReader.NoteObject(mergedQuestTreasureProto, reader);
                        mergedQuestTreasureProto.BeforeDeserialization();
                        newQuestTreasureProto = (CardDefense.QuestTreasureProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedQuestTreasureProto);
                    }
                    else
                    {
                        newQuestTreasureProto = (CardDefense.QuestTreasureProto)obj;
                    }

                    SubItemToken newQuestTreasureProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.QuestTreasureProto tmpQuestTreasureProto = Read(newQuestTreasureProto, reader);
                    ProtoReader.EndSubItem(newQuestTreasureProtoToken, reader);

                    obj = tmpQuestTreasureProto;

                    #endregion
                    break;
                // Field 133 selects SpecialSwitchProto.
                case 133:

                    #region SpecialSwitchProto

                    CardDefense.SpecialSwitchProto newSpecialSwitchProto;
                    if (obj != null && !(obj is CardDefense.SpecialSwitchProto))
                    {
                        CardDefense.DataProto mergedSpecialSwitchProto = new CardDefense.SpecialSwitchProto();
                        ProtoReader.NoteObject(mergedSpecialSwitchProto, reader);
                        mergedSpecialSwitchProto.BeforeDeserialization();
                        newSpecialSwitchProto = (CardDefense.SpecialSwitchProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedSpecialSwitchProto);
                    }
                    else
                    {
                        newSpecialSwitchProto = (CardDefense.SpecialSwitchProto)obj;
                    }

                    SubItemToken newSpecialSwitchProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.SpecialSwitchProto tmpSpecialSwitchProto = Read(newSpecialSwitchProto, reader);
                    ProtoReader.EndSubItem(newSpecialSwitchProtoToken, reader);

                    obj = tmpSpecialSwitchProto;

                    #endregion
                    break;
                // Field 134 selects ChatProto, the last number in the 120 to 134 run. Numbers 135
                // to 200 reach the default branch.
                case 134:

                    #region ChatProto

                    CardDefense.ChatProto newChatProto;
                    if (obj != null && !(obj is CardDefense.ChatProto))
                    {
                        CardDefense.DataProto mergedChatProto = new CardDefense.ChatProto();
                        ProtoReader.NoteObject(mergedChatProto, reader);
                        mergedChatProto.BeforeDeserialization();
                        newChatProto = (CardDefense.ChatProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedChatProto);
                    }
                    else
                    {
                        newChatProto = (CardDefense.ChatProto)obj;
                    }

                    SubItemToken newChatProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.ChatProto tmpChatProto = Read(newChatProto, reader);
                    ProtoReader.EndSubItem(newChatProtoToken, reader);

                    obj = tmpChatProto;

                    #endregion
                    break;
                // Field 201 selects MailProto.
                case 201:

                    #region MailProto

                    CardDefense.MailProto newMailProto;
                    if (obj != null && !(obj is CardDefense.MailProto))
                    {
                        CardDefense.DataProto mergedMailProto = new CardDefense.MailProto();
                        ProtoReader.NoteObject(mergedMailProto, reader);
                        mergedMailProto.BeforeDeserialization();
                        newMailProto = (CardDefense.MailProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedMailProto);
                    }
                    else
                    {
                        newMailProto = (CardDefense.MailProto)obj;
                    }

                    SubItemToken newMailProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.MailProto tmpMailProto = Read(newMailProto, reader);
                    ProtoReader.EndSubItem(newMailProtoToken, reader);

                    obj = tmpMailProto;

                    #endregion
                    break;
                // Field 211 selects IABItemPurchaseProto, the first of three consecutive cases
                // numbered 211 to 213.
                case 211:

                    #region IABItemPurchaseProto

                    CardDefense.IABItemPurchaseProto newIABItemPurchaseProto;
                    if (obj != null && !(obj is CardDefense.IABItemPurchaseProto))
                    {
                        CardDefense.DataProto mergedIABItemPurchaseProto = new CardDefense.IABItemPurchaseProto();
                        ProtoReader.NoteObject(mergedIABItemPurchaseProto, reader);
                        mergedIABItemPurchaseProto.BeforeDeserialization();
                        newIABItemPurchaseProto = (CardDefense.IABItemPurchaseProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedIABItemPurchaseProto);
                    }
                    else
                    {
                        newIABItemPurchaseProto = (CardDefense.IABItemPurchaseProto)obj;
                    }

                    SubItemToken newIABItemPurchaseProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.IABItemPurchaseProto tmpIABItemPurchaseProto = Read(newIABItemPurchaseProto, reader);
                    ProtoReader.EndSubItem(newIABItemPurchaseProtoToken, reader);

                    obj = tmpIABItemPurchaseProto;

                    #endregion
                    break;
                // Field 212 selects IABItemPurchaseResultProto.
                case 212:

                    #region IABItemPurchaseResultProto

                    CardDefense.IABItemPurchaseResultProto newIABItemPurchaseResultProto;
                    if (obj != null && !(obj is CardDefense.IABItemPurchaseResultProto))
                    {
                        CardDefense.DataProto mergedIABItemPurchaseResultProto = new CardDefense.IABItemPurchaseResultProto();
                        ProtoReader.NoteObject(mergedIABItemPurchaseResultProto, reader);
                        mergedIABItemPurchaseResultProto.BeforeDeserialization();
                        newIABItemPurchaseResultProto = (CardDefense.IABItemPurchaseResultProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedIABItemPurchaseResultProto);
                    }
                    else
                    {
                        newIABItemPurchaseResultProto = (CardDefense.IABItemPurchaseResultProto)obj;
                    }

                    SubItemToken newIABItemPurchaseResultProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.IABItemPurchaseResultProto tmpIABItemPurchaseResultProto = Read(newIABItemPurchaseResultProto, reader);
                    ProtoReader.EndSubItem(newIABItemPurchaseResultProtoToken, reader);

                    obj = tmpIABItemPurchaseResultProto;

                    #endregion
                    break;
                // Field 213 selects IABPlayerInfoProto.
                case 213:

                    #region IABPlayerInfoProto

                    CardDefense.IABPlayerInfoProto newIABPlayerInfoProto;
                    if (obj != null && !(obj is CardDefense.IABPlayerInfoProto))
                    {
                        CardDefense.DataProto mergedIABPlayerInfoProto = new CardDefense.IABPlayerInfoProto();
                        ProtoReader.NoteObject(mergedIABPlayerInfoProto, reader);
                        mergedIABPlayerInfoProto.BeforeDeserialization();
                        newIABPlayerInfoProto = (CardDefense.IABPlayerInfoProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedIABPlayerInfoProto);
                    }
                    else
                    {
                        newIABPlayerInfoProto = (CardDefense.IABPlayerInfoProto)obj;
                    }

                    SubItemToken newIABPlayerInfoProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.IABPlayerInfoProto tmpIABPlayerInfoProto = Read(newIABPlayerInfoProto, reader);
                    ProtoReader.EndSubItem(newIABPlayerInfoProtoToken, reader);

                    obj = tmpIABPlayerInfoProto;

                    #endregion
                    break;
                // Field 221 selects AnnouncementProto.
                case 221:

                    #region AnnouncementProto

                    CardDefense.AnnouncementProto newAnnouncementProto;
                    if (obj != null && !(obj is CardDefense.AnnouncementProto))
                    {
                        CardDefense.DataProto mergedAnnouncementProto = new CardDefense.AnnouncementProto();
                        ProtoReader.NoteObject(mergedAnnouncementProto, reader);
                        mergedAnnouncementProto.BeforeDeserialization();
                        newAnnouncementProto = (CardDefense.AnnouncementProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedAnnouncementProto);
                    }
                    else
                    {
                        newAnnouncementProto = (CardDefense.AnnouncementProto)obj;
                    }

                    SubItemToken newAnnouncementProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.AnnouncementProto tmpAnnouncementProto = Read(newAnnouncementProto, reader);
                    ProtoReader.EndSubItem(newAnnouncementProtoToken, reader);

                    obj = tmpAnnouncementProto;

                    #endregion
                    break;
                // Field 1001 selects ExceptionWithMessageIdProto. Like every other subtype case,
                // it reads the whole nested message through its own overload.
                case 1001:

                    #region ExceptionWithMessageIdProto

                    CardDefense.ExceptionWithMessageIdProto newExceptionWithMessageIdProto;
                    if (obj != null && !(obj is CardDefense.ExceptionWithMessageIdProto))
                    {
                        CardDefense.DataProto mergedExceptionWithMessageIdProto = new CardDefense.ExceptionWithMessageIdProto();
                        ProtoReader.NoteObject(mergedExceptionWithMessageIdProto, reader);
                        mergedExceptionWithMessageIdProto.BeforeDeserialization();
                        newExceptionWithMessageIdProto = (CardDefense.ExceptionWithMessageIdProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedExceptionWithMessageIdProto);
                    }
                    else
                    {
                        newExceptionWithMessageIdProto = (CardDefense.ExceptionWithMessageIdProto)obj;
                    }

                    SubItemToken newExceptionWithMessageIdProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.ExceptionWithMessageIdProto tmpExceptionWithMessageIdProto = Read(newExceptionWithMessageIdProto, reader);
                    ProtoReader.EndSubItem(newExceptionWithMessageIdProtoToken, reader);

                    obj = tmpExceptionWithMessageIdProto;

                    #endregion
                    break;
                // Field 1030 selects FormationPositionProto, the highest subtype number handled
                // here.
                case 1030:

                    #region FormationPositionProto

                    CardDefense.FormationPositionProto newFormationPositionProto;
                    if (obj != null && !(obj is CardDefense.FormationPositionProto))
                    {
                        CardDefense.DataProto mergedFormationPositionProto = new CardDefense.FormationPositionProto();
                        ProtoReader.NoteObject(mergedFormationPositionProto, reader);
                        mergedFormationPositionProto.BeforeDeserialization();
                        newFormationPositionProto = (CardDefense.FormationPositionProto)(CardDefense.DataProto)ProtoReader.Merge(reader, obj, mergedFormationPositionProto);
                    }
                    else
                    {
                        newFormationPositionProto = (CardDefense.FormationPositionProto)obj;
                    }

                    SubItemToken newFormationPositionProtoToken = ProtoReader.StartSubItem(reader);
                    CardDefense.FormationPositionProto tmpFormationPositionProto = Read(newFormationPositionProto, reader);
                    ProtoReader.EndSubItem(newFormationPositionProtoToken, reader);

                    obj = tmpFormationPositionProto;

                    #endregion
                    break;
                // Unknown field numbers are discarded rather than treated as errors.
                default:
                    // Even an unknown field causes a base instance to be created, so a message
                    // made only of unknown fields still yields a DataProto. If a subtype field
                    // follows, the values on this instance are merged into the subtype like any
                    // other base instance.
                    if (obj == null)
                    {
                        CardDefense.DataProto tmp = new CardDefense.DataProto();
                        ProtoReader.NoteObject(tmp, reader);
                        tmp.BeforeDeserialization();
                        obj = tmp;
                    }

                    // SkipField uses the wire type from the header just read to move past the
                    // payload, keeping the reader aligned for the next header.
                    reader.SkipField();
                    break;
            }
        }

        // An empty message, with no fields at all, never enters the loop body. A fresh DataProto
        // is built here so the method never returns null, even when called with null.
        if (obj == null)
        {
            CardDefense.DataProto tmp = new CardDefense.DataProto();
            ProtoReader.NoteObject(tmp, reader);
            tmp.BeforeDeserialization();
            obj = tmp;
        }

        // The after-deserialization callback runs once, on the final object, after all fields
        // including any subtype data have been applied. When a merge replaced obj, the earlier
        // base instance does not receive this call from this method.
        obj.AfterDeserialization();
        // The object returned may be a new instance or a subtype of what was passed in, as traced
        // in the cases above.
        return obj;
    }
}
