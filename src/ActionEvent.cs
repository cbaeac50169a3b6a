/*
 * Event that runs an optional callback, then finishes through the base Run so the quest manager
 * goes on to its next event.
 */
using System;
using UnityEngine;

using Renmeto;

public class ActionEvent : BaseEvent
{
    protected Action m_callback;

    public ActionEvent()
    { }

    public override void Init() { }

    public override void Run()
    {
        if (null != m_callback)
        {
            m_callback();
        }
        base.Run();
    }

    public void SetCallback(Action callback)
    {
        this.m_callback = callback;
    }
}
