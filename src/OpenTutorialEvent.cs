/*
 * Hands m_id to the quest manager as the tutorial number, then finishes.
 */
using UnityEngine;

using CardDefense;

using Renmeto;

public class OpenTutorialEvent : ActionEvent
{
    public OpenTutorialEvent ()
    { }

    public override void Init () {}

    public override void Run ()
    {
        Renmeto.ASingleton<QuestManager>.Instance.TutorialNumber = this.m_id;
        base.Run();
    }
}
