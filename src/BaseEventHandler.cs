/*
 * Adapts the untyped trigger to a typed handler: Event casts the shared Parameter to TArgs and
 * passes it, with this component as sender, to EventHandle.
 */
using System;
using UnityEngine;

public abstract class BaseEventHandler<TArgs> : BaseGameEventTrigger where TArgs : EventArgs
{
	public TArgs EventParameter
	{
		get
		{
			return (TArgs)Parameter;
		}
		set
		{
			Parameter = value;
		}
	}

	/// <summary>
	/// 事件處理委派
	/// </summary>
	/// <param name="sender">事件發送者，這邊是指定自已</param>
	/// <param name="args">事件參數</param>
	public abstract void EventHandle(object sender, TArgs args);

	public sealed override void Event()
	{
		EventHandle(this, EventParameter);
	}
}
