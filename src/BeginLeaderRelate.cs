/*
 * Wraps one starting-leader row. When constructed, it uses the card table to turn the row's leader
 * card id and deployer bonus card ids into card records made by CardTable.Create.
 */
using UnityEngine;
using System.Collections.Generic;
using CardDefense;
using System;

public class BeginLeaderRelate : BaseRelate<SelectLeadRoleTable.Item>
{
    public BeginLeaderRelate(SelectLeadRoleTable.Item parameter) : base(parameter) { }
    /// <summary>
    /// -1 when there is no row. CardEntities groups leaders by this value.
    /// </summary>
    public int Guild { get { if (HasRelate) return Relate.color; return -1; } }
    public string LeaderMemo { get { if (HasRelate) return Relate.memo; return null; } }
    public CardTable.Item Leader { get; private set; }
    public CardTable.Item[] DeployerBonusArray { get; private set; }
    public override void Apply()
    {
        if (HasRelate)
        {
            CardTable cardTable = BaseEntities.Table<CardTable>();
            // Leader stays null when the card id is not in the table.
            if (cardTable.Contains(Relate.cardid))
                Leader = CardTable.Create(cardTable.GetData(Relate.cardid));
            int[] idCardIdArray = Relate.GetDeployerBonusCardIdArray();
            List<CardTable.Item> bonusList = null;
            // Ids missing from the card table are skipped. Example: ids {10, 99} with only 10
            // present give one bonus card.
            for (int i = 0; i < idCardIdArray.Length; i++)
            {
                int cid = idCardIdArray[i];
                if (cardTable.Contains(cid))
                {
                    if (bonusList == null) bonusList = new List<CardTable.Item>();
                    bonusList.Add(CardTable.Create(cardTable.GetData(cid)));
                }
            }
            if (bonusList != null) DeployerBonusArray = bonusList.ToArray();
            // With a row present, the array ends up empty rather than null when no id resolves.
            // Without a row it stays null.
            if (DeployerBonusArray == null) DeployerBonusArray = new CardTable.Item[0];
        }
        return;
    }
}
