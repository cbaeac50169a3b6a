/*
 * Hooks one cached NGUI EventDelegate, which calls the subclass's Event, into the UIEventTrigger
 * lists named by the serialized condition list. OnEnable deduplicates the list and attaches the
 * delegate for each listed condition, OnDisable detaches it for each, and Refresh picks one of the
 * two by the enabled flag. Attaching checks Contains first, so repeated OnEnable or
 * AddTriggerCondition calls add no duplicate delegate. Adding and removing both use the one
 * delegate held by the lazy EventDelegate property, which is what lets a remove find the earlier
 * add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AlbeRex;

/// <summary>
/// 提供一個綁在物件上的 UI 事件觸發器，只有此腳本的物件會回應此事件。
/// </summary>
[RequireComponent(typeof(UIEventTrigger))]
[RequireComponent(typeof(BoxCollider))]
public abstract class BaseGameEventTrigger : MonoBehaviour
{
	public enum TriggerCondition
	{
		HoverOver, HoverOut, Press, Release, Select, Deselect, Click, DoubleClick
	}
	
	/// <summary>
	/// 事件觸發的參數
	/// </summary>
	public object Parameter;
	/// <summary>
	/// Set only by the EventDelegate getter on first access and then reused, so every add and
	/// remove refers to the same delegate.
	/// </summary>
	private EventDelegate _EventDelegate =null;

	/// <summary>
	/// 事件處理委派
	/// </summary>
	public abstract void Event();

	/// <summary>
	/// Serialized so conditions can be set in the inspector; it may hold duplicates until OnEnable
	/// or CorrectTriggerConditionListParameter runs DistinctList on it.
	/// </summary>
	[SerializeField]
	private List<TriggerCondition> _AllowTriggerConditionList = new List<TriggerCondition>();

	/// <summary>
	/// Fetches the UIEventTrigger on this object, adding one first if it is missing.
	/// </summary>
	public UIEventTrigger Trigger { get { return NGUITools.AddMissingComponent<UIEventTrigger>(gameObject); } }
	public EventDelegate EventDelegate
	{
		get
		{
			if (_EventDelegate == null)
			{
				_EventDelegate = new EventDelegate(Event);
			}
			return _EventDelegate;
		}
	}
	public List<TriggerCondition> AllowTriggerConditionList
	{
		get { return _AllowTriggerConditionList; }
		// A null value is ignored, and so is any assignment while the current list is null;
		// attachments are not changed here, so call Refresh to apply the new list.
		set
		{
			if (_AllowTriggerConditionList != null && value != null)
				this._AllowTriggerConditionList = value.DistinctList();
		}
	}

	#region privates
	private void _AttachEvent(TriggerCondition condition) { _AttachEvent(condition, true); }
	/// <summary>
	/// With OnAttach true the delegate is added to the condition's list only if absent; with false
	/// it is removed only if present. Example: DoubleClick with false touches onDoubleClick alone.
	/// </summary>
	private void _AttachEvent(TriggerCondition condition, bool OnAttach)
	{
		switch (condition)
		{
			case TriggerCondition.Click:
				if (OnAttach)
				{
					if (Trigger.onClick.Contains(EventDelegate) == false)
						Trigger.onClick.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onClick.Contains(EventDelegate) == true)
						Trigger.onClick.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.Deselect:
				if (OnAttach)
				{
					if (Trigger.onDeselect.Contains(EventDelegate) == false)
						Trigger.onDeselect.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onDeselect.Contains(EventDelegate) == true)
						Trigger.onDeselect.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.DoubleClick:
				if (OnAttach)
				{
					if (Trigger.onDoubleClick.Contains(EventDelegate) == false)
						Trigger.onDoubleClick.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onDoubleClick.Contains(EventDelegate) == true)
						Trigger.onDoubleClick.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.HoverOut:
				if (OnAttach)
				{
					if (Trigger.onHoverOut.Contains(EventDelegate) == false)
						Trigger.onHoverOut.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onHoverOut.Contains(EventDelegate) == true)
						Trigger.onHoverOut.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.HoverOver:
				if (OnAttach)
				{
					if (Trigger.onHoverOver.Contains(EventDelegate) == false)
						Trigger.onHoverOver.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onHoverOver.Contains(EventDelegate) == true)
						Trigger.onHoverOver.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.Press:
				if (OnAttach)
				{
					if (Trigger.onPress.Contains(EventDelegate) == false)
						Trigger.onPress.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onPress.Contains(EventDelegate) == true)
						Trigger.onPress.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.Release:
				if (OnAttach)
				{
					if (Trigger.onRelease.Contains(EventDelegate) == false)
						Trigger.onRelease.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onRelease.Contains(EventDelegate) == true)
						Trigger.onRelease.Remove(EventDelegate);
				}
				break;

			case TriggerCondition.Select:
				if (OnAttach)
				{
					if (Trigger.onSelect.Contains(EventDelegate) == false)
						Trigger.onSelect.Add(EventDelegate);
				}
				else
				{
					if (Trigger.onSelect.Contains(EventDelegate) == true)
						Trigger.onSelect.Remove(EventDelegate);
				}
				break;
		}
	}
	#endregion

	/// <summary>
	/// Refresh me!
	/// </summary>
	public void Refresh()
	{
		// Reruns the enable or disable path to resync the attachments with the current list.
		if (this.enabled == true)
			OnEnable();
		else
			OnDisable();
	}

	/// <summary>
	/// 修正 TriggerConditionList 內各元素
	/// </summary>
	public void CorrectTriggerConditionListParameter()
	{
		if (_AllowTriggerConditionList != null)
		{
			_AllowTriggerConditionList = AllowTriggerConditionList.DistinctList();
		}
	}

	#region MonoBehaviour interface

	protected virtual void Awake()
	{

	}

	protected virtual void OnEnable()
	{
		if (AllowTriggerConditionList != null)
		{
			// Deduplicates the list first; the Contains checks in _AttachEvent already keep the
			// delegate lists free of repeats.
			CorrectTriggerConditionListParameter();

			for (int i = 0; i < AllowTriggerConditionList.Count; i++)
				_AttachEvent(AllowTriggerConditionList[i]);
		}
	}

	protected virtual void OnDisable()
	{
		if (AllowTriggerConditionList != null)
		{
			// No deduplication here, since removing twice finds nothing the second time.
			for (int i = 0; i < AllowTriggerConditionList.Count; i++)
				_AttachEvent(AllowTriggerConditionList[i], false);
		}
	}

	#endregion

	public bool AddTriggerCondition(TriggerCondition triggerCondition)
	{
		// Returns false for a null list or a condition already listed; on success it calls
		// OnEnable, which attaches all listed conditions even if the component is disabled.
		if (_AllowTriggerConditionList != null && _AllowTriggerConditionList.Contains(triggerCondition) == false)
		{
			_AllowTriggerConditionList.Add(triggerCondition);
			OnEnable();
			return true;
		}
		return false;
	}

	/// <summary>
	/// 移除與重設內容
	/// </summary>
	public virtual void Clear()
	{
		// Detaches the delegate for each listed condition; the list and Parameter are left as they
		// are.
		OnDisable();
	}
}
