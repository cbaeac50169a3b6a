/*
 * Sets a quest's show type from the id passed to SetValue, then finishes.
 */
using UnityEngine;

using CardDefense;

using Renmeto.UnityEngine;

public class OpenCloseQuestEvent : ActionEvent
{
    private QuestTable.Item m_Item;

    public OpenCloseQuestEvent ()
    { }

    public override void Init () {}

    public override void Run ()
    {
        var questCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<QuestCollection>();
        // With no quest item nothing changes, but the event still finishes.
        if (m_Item != null)
        {
            // An id of 0 stores show type 0; any other id, such as 3, stores 1.
            if (m_id == 0)
            {
                questCollection.SetQuestShowType(m_Item.id, 0);
            }
            else
            {
                questCollection.SetQuestShowType(m_Item.id, 1);
            }
        }

        base.Run();
    }

    /// <summary>
    /// Hides the base SetValue(int, int); here the id chooses the show type, not a table row.
    /// </summary>
    public void SetValue (int id = 0, QuestTable.Item value = null)
    {
        this.m_id = id;
        this.m_Item = value;
    }
}
