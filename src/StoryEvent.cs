/*
 * Starts story m_id by broadcasting a TransformHandler request that destroys any running fight and
 * preloads the story panel.
 */
using System;
using UnityEngine;

using CardDefense;

using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

public class StoryEvent : BaseEvent
{
    public StoryEvent()
    { }

    public override void Init() { }

    public override void Run()
    {
        var dataList = DataTable<StoryTable, StoryTable.Item>.Instance.GetDataForStory(m_id);
        // With no story rows the event returns without finishing, so the quest manager is not told
        // to continue.
        if (null == dataList)
        {
            return;
        }
        bool isRelease = false;
        // An m_value of 1 asks the transition to release all resources; any other value keeps
        // them.
        if (1 == m_value)
        {
            isRelease = true;
        }
        // Run never calls Finish itself, and onEnd does nothing.
        Messenger.Broadcast<EventArgs>("TransformHandler"
            , new TransformParameter
            {
                checkGamePanelIsInstantiate = new Type[] { typeof(PanelStory) },
                releaseAllResource = isRelease,
                onBegin = () =>
                {
                    // A fight is destroyed only if one exists.
                    if (!MonoSingleton<Fight>.IsNull())
                    {
                        MonoSingleton<Fight>.Instance.Destroy();
                    }
                    PanelStory.Instance.PreLoad(m_id);
                },
                onEnd = () =>
                {
                }
            });
    }
}
