/*
 * Records m_id as the player's current main village and flags the quest manager to open the main
 * quest with that village's name, then finishes.
 */
using UnityEngine;

using CardDefense;

using Renmeto;

public class ArrowheadEvent : ActionEvent
{
    public ArrowheadEvent()
    { }

    public override void Init() { }

    public override void Run()
    {
        DataCollectionFactory.CurrentPlayerData.CurrentMain = this.m_id;
        Renmeto.ASingleton<QuestManager>.Instance.IsOpenMainQuest = true;
        var itemTable = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(this.m_id);
        Renmeto.ASingleton<QuestManager>.Instance.NextVillageName = itemTable.name;
        base.Run();
    }
}
