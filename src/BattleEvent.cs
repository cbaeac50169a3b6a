/*
 * Starts battle m_id. It first releases loaded resources except those on the quest manager's keep
 * list and empties that list. It then creates the fight with the manager's QuestBattle loading
 * callback.
 */
using UnityEngine;

using CardDefense;

public class BattleEvent : BaseEvent
{
    public BattleEvent ()
    { }

    public override void Init () {}

    public override void Run ()
    {
        UnityEngine.Debug.LogWarning("QuestDrop - Start");
        FileLoader.ReleaseAllExcept(Renmeto.ASingleton<QuestManager>.Instance.noClearResList);
        Renmeto.ASingleton<QuestManager>.Instance.noClearResList.Clear();
        Fight.Create(this.m_id, null, new Fight.LoadingBegin(Renmeto.ASingleton<QuestManager>.Instance.QuestBattle));
    }
}
