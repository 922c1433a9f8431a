// Stands in for NGUI's helpers: NGUITools (children, parents, hierarchy paths), NGUIText (label
// alignment and markup) and RealTime (the unscaled clock). Also the message sending that NGUI's
// UICamera does (OnClick, OnTooltip ...) to every component of an object.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Destroys every child of the transform; they are detached at once, so the transform has no children afterwards.</summary>
	public static void DestroyChildren(Transform t)
	{
		if (t == null) return;
		List<GameObject> children = new List<GameObject>();
		for (int i = 0; i < t.childCount; ++i) children.Add(t.GetChild(i).gameObject);
		foreach (GameObject go in children)
		{
			go.transform.parent = null;
			UnityEngine.Object.Destroy(go);
		}
	}

	/// <summary>Tells the widgets below the object that their parent changed (nothing to redraw here).</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		if (go == null) return;
		foreach (UIRect r in go.GetComponentsInChildren<UIRect>(true)) r.ParentHasChanged();
	}

	/// <summary>The component on the object or the nearest one above it.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The object's path in the hierarchy ("Root/Panel/Button").</summary>
	public static string GetHierarchy(GameObject obj)
	{
		if (obj == null) return "";
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}
}

/// <summary>Text helpers: alignment, and the markup labels understand.</summary>
public static class NGUIText
{
	public enum Alignment { Automatic, Center, Right }

	/// <summary>The text without NGUI markup: colours [rrggbb] / [rrggbbaa] / [-], [b] [i] [u] [s] [c] [sub] [sup] and
	/// their closing tags, [url=...] / [/url].</summary>
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? "";
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int len = text[i] == '[' ? MarkupLengthAt(text, i) : 0;
			if (len > 0) { i += len; continue; }
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	/// <summary>Length of the markup tag at i, or 0 when there is none.</summary>
	internal static int MarkupLengthAt(string text, int i)
	{
		int close = text.IndexOf(']', i + 1);
		if (close < 0) return 0;
		string tag = text.Substring(i + 1, close - i - 1);
		int len = close - i + 1;
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
				return len;
		}
		if (tag.StartsWith("url=", StringComparison.Ordinal)) return len;
		if ((tag.Length == 6 || tag.Length == 8) && IsHex(tag)) return len;
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char ch in s)
			if (!Uri.IsHexDigit(ch)) return false;
		return true;
	}
}

/// <summary>The clock that ignores the time scale (the engine's unscaled time).</summary>
public class RealTime : MonoBehaviour
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

/// <summary>Sends a message to every component of an object, as NGUI's UICamera does (private methods too,
/// disabled components too, as the engine's SendMessage). An exception thrown by a receiver is logged and kept in
/// EngineHost.Exceptions, and the next receiver still gets the message, as in the engine.</summary>
static class NGUIMessages
{
	static readonly object NoArg = new object();

	internal static void Send(GameObject go, string method, object arg)
	{
		Deliver(go, method, arg);
	}

	internal static void Send(GameObject go, string method)
	{
		Deliver(go, method, NoArg);
	}

	static void Deliver(GameObject go, string method, object arg)
	{
		if (go == null) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo m = Find(mb.GetType(), method, arg);
			if (m == null) continue;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try
			{
				m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				Debug.LogException(inner);
				EngineHost.Exceptions.Add(inner);
			}
		}
	}

	static MethodInfo Find(Type type, string name, object arg)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		bool noArg = ReferenceEquals(arg, NoArg);
		MethodInfo fallback = null;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != name || m.IsGenericMethodDefinition) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (noArg) return m;
					if (fallback == null) fallback = m;
				}
				else if (!noArg && ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))
					return m;
			}
		}
		return fallback;
	}
}
