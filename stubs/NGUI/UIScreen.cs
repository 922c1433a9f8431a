// Stands in for what a player sees and taps on NGUI's screen (contract 8): the host reads the
// active labels and buttons as text lines and presses buttons the way NGUI's UICamera delivers a
// click (OnClick sent to the button object's components; UIButton runs its onClick list with
// UIButton.current set to it meanwhile).
//
//   Read()                 one line per active UILabel with text and per active UIButton, in hierarchy order
//                          (children of a UIGrid/UITable in their layout order):
//                              label  <path>: <text>              (markup stripped, new lines shown as " / ")
//                              button <path> [<its label texts>]  (+ " (disabled)" when isEnabled is false)
//                          a widget whose alpha (times its parents') is 0 gets " (alpha 0)".
//   FindButton(key)        the first active button whose path is key, else whose path ends with "/key" (or name is
//                          key), else one of whose labels reads key (case-insensitive), else one whose label
//                          contains it; null when none.
//   Press(button)          the click; nothing happens (a warning is logged) when the button is inactive or disabled.
//                          A handler's exception is logged and kept in EngineHost.Exceptions, as the engine does.
//   Press(key)             FindButton + Press; false when no button matched or it could not be pressed.
//   FindInput(key)         an active UIInput by path / path suffix (set its value, then Submit()).
//   PathOf(go)             "Root/Child/Grandchild".
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class UIScreen
{
	/// <summary>The screen as lines: each active label's text and each active button, with its object's path.</summary>
	public static List<string> Read()
	{
		List<string> lines = new List<string>();
		foreach (Transform root in Roots())
			Walk(root, t =>
			{
				foreach (UILabel label in t.GetComponents<UILabel>())
				{
					if (!label.enabled) continue;
					string text = Clean(label.text);
					if (text.Length == 0) continue;
					lines.Add("label  " + PathOf(t.gameObject) + ": " + text + Faded(label));
				}
				foreach (UIButton button in t.GetComponents<UIButton>())
				{
					if (!button.enabled) continue;
					StringBuilder sb = new StringBuilder("button " + PathOf(t.gameObject));
					string texts = LabelTexts(button);
					if (texts.Length > 0) sb.Append(" [").Append(texts).Append(']');
					if (!button.isEnabled) sb.Append(" (disabled)");
					UIWidget w = button.GetComponent<UIWidget>();
					if (w != null) sb.Append(Faded(w));
					lines.Add(sb.ToString());
				}
			});
		return lines;
	}

	/// <summary>Every active, enabled button in hierarchy order.</summary>
	public static List<UIButton> Buttons()
	{
		List<UIButton> list = new List<UIButton>();
		foreach (Transform root in Roots())
			Walk(root, t =>
			{
				foreach (UIButton b in t.GetComponents<UIButton>())
					if (b.enabled) list.Add(b);
			});
		return list;
	}

	/// <summary>The button by its path, the end of its path, or the text of its label (see the file's top).</summary>
	public static UIButton FindButton(string pathOrSuffixOrLabelText)
	{
		if (string.IsNullOrEmpty(pathOrSuffixOrLabelText)) return null;
		string key = pathOrSuffixOrLabelText.Trim();
		List<UIButton> buttons = Buttons();
		foreach (UIButton b in buttons)
			if (PathOf(b.gameObject) == key) return b;
		foreach (UIButton b in buttons)
			if (PathOf(b.gameObject).EndsWith("/" + key, StringComparison.Ordinal) || b.gameObject.name == key) return b;
		foreach (UIButton b in buttons)
			foreach (UILabel l in b.GetComponentsInChildren<UILabel>())
				if (string.Equals(Clean(l.text).Trim(), key, StringComparison.OrdinalIgnoreCase)) return b;
		foreach (UIButton b in buttons)
			foreach (UILabel l in b.GetComponentsInChildren<UILabel>())
				if (Clean(l.text).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0) return b;
		return null;
	}

	/// <summary>Clicks the button as NGUI's event camera does: OnClick goes to each enabled component of its object
	/// (the button runs its onClick list with UIButton.current set to it meanwhile).</summary>
	public static void Press(UIButton button)
	{
		if (button == null) throw new ArgumentNullException(nameof(button));
		GameObject go = button.gameObject;
		if (!go.activeInHierarchy || !button.isEnabled)
		{
			Debug.LogWarning("UIScreen.Press: " + PathOf(go) + " is " + (go.activeInHierarchy ? "disabled" : "inactive") + "; nothing happens");
			return;
		}
		EngineHost.Tap();
		GameObject prevPressed = UICamera.pressedObject, prevHovered = UICamera.hoveredObject;
		UICamera.pressedObject = go;
		UICamera.hoveredObject = go;
		try
		{
			NGUIMessages.Send(go, "OnClick");
		}
		finally
		{
			UICamera.pressedObject = prevPressed;
			UICamera.hoveredObject = prevHovered;
		}
	}

	/// <summary>FindButton then Press; false when no button matched or it is inactive/disabled.</summary>
	public static bool Press(string pathOrSuffixOrLabelText)
	{
		UIButton b = FindButton(pathOrSuffixOrLabelText);
		if (b == null) return false;
		if (!b.isEnabled) { Press(b); return false; }
		Press(b);
		return true;
	}

	/// <summary>An active text field by its path or the end of its path.</summary>
	public static UIInput FindInput(string pathOrSuffix)
	{
		if (string.IsNullOrEmpty(pathOrSuffix)) return null;
		UIInput found = null;
		foreach (Transform root in Roots())
			Walk(root, t =>
			{
				if (found != null) return;
				UIInput input = t.GetComponent<UIInput>();
				if (input == null) return;
				string p = PathOf(t.gameObject);
				if (p == pathOrSuffix || p.EndsWith("/" + pathOrSuffix, StringComparison.Ordinal)) found = input;
			});
		return found;
	}

	/// <summary>The object's path from its root ("Root/Child/Grandchild").</summary>
	public static string PathOf(GameObject go)
	{
		return NGUITools.GetHierarchy(go);
	}

	// ---- walking the scene ----

	/// <summary>The top objects that are active, in the order the engine lists them.</summary>
	static List<Transform> Roots()
	{
		List<Transform> roots = new List<Transform>();
		HashSet<Transform> seen = new HashSet<Transform>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			Transform r = t;
			while (r.parent != null) r = r.parent;
			if (seen.Add(r) && r.gameObject.activeInHierarchy) roots.Add(r);
		}
		return roots;
	}

	/// <summary>Visits the active objects depth first; children of a grid or table in its layout order.</summary>
	static void Walk(Transform t, Action<Transform> visit)
	{
		if (!t.gameObject.activeInHierarchy) return;
		visit(t);
		foreach (Transform child in OrderedChildren(t)) Walk(child, visit);
	}

	static List<Transform> OrderedChildren(Transform t)
	{
		List<Transform> ordered = null;
		UIGrid grid = t.GetComponent<UIGrid>();
		if (grid != null) ordered = grid.GetChildList();
		else
		{
			UITable table = t.GetComponent<UITable>();
			if (table != null) ordered = table.GetChildList();
		}
		List<Transform> result = ordered ?? new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!result.Contains(c)) result.Add(c);
		}
		return result;
	}

	static string LabelTexts(UIButton button)
	{
		List<string> texts = new List<string>();
		foreach (UILabel l in button.GetComponentsInChildren<UILabel>())
		{
			string s = Clean(l.text);
			if (s.Length > 0) texts.Add(s);
		}
		return string.Join(" | ", texts);
	}

	static string Clean(string text)
	{
		string s = NGUIText.StripSymbols(text ?? "");
		return s.Replace("\r\n", "\n").Replace("\n", " / ").Trim();
	}

	static string Faded(UIRect r)
	{
		return r.finalAlpha <= 0f ? " (alpha 0)" : "";
	}
}
