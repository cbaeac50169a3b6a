/*
 * Opens a special switch: the table row for m_id gives a name, and the player's switch with that
 * name is marked open.
 */
using UnityEngine;

using CardDefense;

using Renmeto.UnityEngine;

public class OpenSpecialEvent : ActionEvent
{
    public OpenSpecialEvent ()
    { }

    public override void Init () {}

    public override void Run ()
    {
        var itemTable = DataTable<SpecialSwitchTable, SpecialSwitchTable.Item>.Instance.GetData(this.m_id);
        if (null != itemTable)
        {
            var specialSwitchCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<SpecialSwitchCollection>();
            var data = specialSwitchCollection.GetSpSwitch(itemTable.name);
            // A missing player switch is skipped quietly, while a missing table row logs an error;
            // both cases still finish.
            if (null != data)
            {
                data.isOpen = true;
            }
        }
        else
        {
            UnityEngine.Debug.LogError(string.Format("SpecialSwitchTable not found {0} !", m_id));
        }
        base.Run();
    }
}
