// Stands in for NGUI's EventDelegate: a call to run later, either a C# callback or the inspector
// shape (a target component and the name of one of its parameterless methods), kept in lists such
// as UIButton.onClick or UITweener.onFinished and run in order by Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	/// <summary>Removed from its list after it has run once (Add(list, cb, true)).</summary>
	public bool oneShot;

	[NonSerialized] Callback mCachedCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	/// <summary>Component whose method runs (the callback's target when built from a callback on a MonoBehaviour).</summary>
	public MonoBehaviour target
	{
		get { return mTarget != null ? mTarget : mCachedCallback?.Target as MonoBehaviour; }
		set { mTarget = value; mCachedCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName ?? mCachedCallback?.Method.Name; }
		set { mMethodName = value; mCachedCallback = null; }
	}

	/// <summary>True when there is something to run.</summary>
	public bool isValid
	{
		get { return mCachedCallback != null || ((object)mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	public void Clear() { mTarget = null; mMethodName = null; mCachedCallback = null; }

	public void Set(Callback call)
	{
		Clear();
		mCachedCallback = call;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Runs the call. Returns false when there was nothing to run (no callback, destroyed target, unknown method).</summary>
	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo m = FindMethod(mTarget.GetType(), mMethodName);
		if (m == null)
		{
			Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no parameterless method " + mMethodName);
			return false;
		}
		try
		{
			m.Invoke(mTarget, null);
		}
		catch (TargetInvocationException e) when (e.InnerException != null)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
				null, Type.EmptyTypes, null);
			if (m != null) return m;
		}
		return null;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback cb)
		{
			if (mCachedCallback != null) return mCachedCallback.Equals(cb);
			return cb.Target as MonoBehaviour == mTarget && (object)cb.Target != null && cb.Method.Name == mMethodName;
		}
		if (obj is EventDelegate del)
		{
			if (ReferenceEquals(del, this)) return true;
			if (mCachedCallback != null || del.mCachedCallback != null)
				return Equals(mCachedCallback, del.mCachedCallback) && mCachedCallback != null;
			return (object)mTarget == (object)del.mTarget && mMethodName == del.mMethodName;
		}
		return false;
	}

	public override int GetHashCode() { return 0; }

	public override string ToString()
	{
		if (mCachedCallback != null)
			return (mCachedCallback.Target != null ? mCachedCallback.Target.GetType().Name : "static") + "/" + mCachedCallback.Method.Name;
		if ((object)mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return "[delegate]";
	}

	/// <summary>Runs every delegate of the list in order; one-shot ones are removed after running.
	/// The list may be changed by the delegates themselves while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	/// <summary>Replaces the list's contents with the callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	/// <summary>Appends the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Equals(callback)) return existing;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}
}
