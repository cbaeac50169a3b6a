/*
 * Makes clan m_id the player's next clan, sets IsOpenNewClan and the clan's name on the quest
 * manager, turns on its clan switch, then finishes.
 */
using UnityEngine;

using CardDefense;

using Renmeto;
using Renmeto.UnityEngine;

public class WorldNextEvent : ActionEvent
{
    public WorldNextEvent ()
    { }

    public override void Init() { }

    public override void Run()
    {
        DataCollectionFactory.CurrentPlayerData.NextClan = this.m_id;
        // The row is used without a null check, so m_id must name an existing clan row.
        ClanTable.Item itemTable = DataTable<ClanTable, ClanTable.Item>.Instance.GetData(this.m_id);
        Renmeto.ASingleton<QuestManager>.Instance.IsOpenNewClan = true;
        Renmeto.ASingleton<QuestManager>.Instance.OpenClanName = itemTable.clanName;

        var clanCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<ClanCollection>();
        clanCollection.SetClanSwitch(this.m_id);

        base.Run();
    }
}
