/*
 * Looks up road m_id and sets its show type to 1, logging each step. An id with no road row is
 * skipped, and the event finishes either way.
 */
using UnityEngine;

using CardDefense;

using Renmeto;
using Renmeto.UnityEngine;

public class OpenRoadEvent : ActionEvent
{
    public OpenRoadEvent()
    { }

    public override void Init() { }


    public override void Run()
    {
        UnityEngine.Debug.Log("OpenRoad - Run");
        RoadTable.Item itemRoadTable = DataTable<RoadTable, RoadTable.Item>.Instance.GetData(this.m_id);
        if (itemRoadTable != null)
        {
            var roadCollecttion = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<RoadCollection>();
            roadCollecttion.SetRoadShowType(itemRoadTable.id, 1);
            UnityEngine.Debug.Log("SetRoadShowType : " + itemRoadTable.id);
        }
        base.Run();
    }
}
