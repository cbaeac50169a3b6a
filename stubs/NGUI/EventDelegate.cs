// Stand-in for NGUI (EventDelegate): a callback, or a method named on a MonoBehaviour, kept in
// handler lists and run by Execute.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot = false;

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// Runs the callback; a named method is found on the target (any visibility, no arguments).
	/// Returns false when there is nothing to run.
	/// </summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo method = null;
		for (var type = mTarget.GetType(); type != null && method == null; type = type.BaseType)
			method = type.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
				BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		try
		{
			method.Invoke(method.IsStatic ? null : mTarget, null);
		}
		catch (TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	/// <summary>
	/// Runs every delegate in the list; one-shot delegates are removed after they ran. A handler
	/// may change the list while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null) { ++i; continue; }
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot) { list.RemoveAt(i); continue; }
			++i;
		}
	}

	/// <summary>Adds the callback unless an equal delegate is already in the list.</summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return;
		var del = new EventDelegate(callback);
		if (!list.Contains(del)) list.Add(del);
	}

	/// <summary>Replaces everything in the list with the callback.</summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		if (callback != null) list.Add(new EventDelegate(callback));
	}

	// Two delegates are equal when they run the same callback or the same named method, so a
	// list can be searched with a new EventDelegate made from the same callback.
	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return mCallback != null && mCallback.Equals(cb);
		var other = obj as EventDelegate;
		if (other == null) return false;
		if (ReferenceEquals(this, other)) return true;
		if (mCallback != null || other.mCallback != null)
			return mCallback != null && mCallback.Equals(other.mCallback);
		return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		if (mCallback != null) return mCallback.GetHashCode();
		return (mTarget != null ? mTarget.GetHashCode() : 0) ^ (mMethodName != null ? mMethodName.GetHashCode() : 0);
	}
}
