/*
 * Turns on the city switch for the village item given to SetValue, then finishes; a null item
 * skips the switch.
 */
using UnityEngine;

using CardDefense;

using Renmeto.UnityEngine;

public class OpenMapEvent : ActionEvent
{
    private VillageTable.Item m_Item;

    public OpenMapEvent()
    { }

    public override void Init() { }

    public override void Run()
    {
        if (m_Item != null)
        {
            var cityCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<CityCollection>();
            cityCollection.SetCitySwitch(m_Item.id);
        }

        base.Run();
    }

    /// <summary>
    /// Sets only the item; m_id and m_value keep their earlier values.
    /// </summary>
    public void SetValue(VillageTable.Item value = null)
    {
        this.m_Item = value;
    }
}
