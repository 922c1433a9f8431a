// Stands in for what a player sees and touches on NGUI's screen: the host reads the labels, buttons, sliders and
// tooltip that a touch could reach as text lines, and presses, holds and drags them the way NGUI's UICamera delivers
// a touch (OnClick sent to the button object's components; UIButton runs its onClick list with UIButton.current set
// to it meanwhile).
//
//   Cover                  set by the host: the object whose full-screen background takes every touch beneath it
//                          (null when nothing covers the screen). A touch reaches the cover's own objects and those in
//                          a UIPanel of greater depth than the cover's; nothing else is read or pressed.
//   Read()                 one line per reachable active UILabel with text (not one hidden by font size 0), per
//                          reachable active UIButton and UISlider, in hierarchy order (children of a UIGrid/UITable
//                          in their layout order), and the tooltip while it shows:
//                              label  <address>: <text>              (markup stripped, new lines shown as " / ")
//                              button <address> [<its label texts>]  (+ " (disabled)" when isEnabled is false)
//                              slider <address>: <value>
//                              tooltip <text>
//                          a widget whose alpha (times its parents') is 0 gets " (alpha 0)".
//                          An address is the object's path; the second and later active objects of one name under one
//                          parent get "#2", "#3" ... after their name, so that each has its own.
//   FindButton(key)        the first reachable button whose address is key, else whose address ends with "/key" (or
//                          name is key), else one of whose labels reads key (case-insensitive), else one whose label
//                          contains it; null when none.
//   Press(button)          the click; nothing happens (a warning is logged) when the button is inactive or disabled.
//                          A handler's exception is logged and kept in EngineHost.Exceptions, as the engine does.
//   Press(key)             FindButton + Press; false when no button matched or it could not be pressed.
//   Hold(button, run)      a finger kept on the control: OnPress(true), the frames of UICamera's tooltip delay (run by
//                          the host), then OnTooltip(true) as UICamera sends it to a control held that long; Release()
//                          lifts the finger (OnPress(false); a long press sends no click).
//   FindSlider(key)        a reachable slider by address / address end; Slide(slider, value) moves it as a drag does
//                          (its onChange runs).
//   PathOf(go)             "Root/Child/Grandchild".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class UIScreen
{
	/// <summary>UICamera's tooltip delay: how long a control is held before its tooltip shows.</summary>
	public const float TooltipDelay = 1f;

	/// <summary>The object whose full-screen background takes every touch beneath it, or null (set by the host).</summary>
	public static Func<GameObject> Cover;

	/// <summary>The screen as lines: each reachable label's text, button and slider, with its address, and the tooltip.</summary>
	public static List<string> Read()
	{
		List<string> lines = new List<string>();
		Walk((t, address) =>
		{
			foreach (UILabel label in t.GetComponents<UILabel>())
			{
				if (!label.enabled || label.fontSize == 0) continue;
				string text = Clean(label.text);
				if (text.Length == 0) continue;
				lines.Add("label  " + address + ": " + text + Faded(label));
			}
			foreach (UIButton button in t.GetComponents<UIButton>())
			{
				if (!button.enabled) continue;
				StringBuilder sb = new StringBuilder("button " + address);
				string texts = LabelTexts(button);
				if (texts.Length > 0) sb.Append(" [").Append(texts).Append(']');
				if (!button.isEnabled) sb.Append(" (disabled)");
				UIWidget w = button.GetComponent<UIWidget>();
				if (w != null) sb.Append(Faded(w));
				lines.Add(sb.ToString());
			}
			foreach (UISlider slider in t.GetComponents<UISlider>())
				if (slider.enabled) lines.Add("slider " + address + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
		});
		if (UITooltip.shownText != null) lines.Add("tooltip " + Clean(UITooltip.shownText));
		return lines;
	}

	/// <summary>Every reachable, active, enabled control of that kind in hierarchy order, with its address.</summary>
	static List<KeyValuePair<T, string>> Controls<T>() where T : MonoBehaviour
	{
		List<KeyValuePair<T, string>> list = new List<KeyValuePair<T, string>>();
		Walk((t, address) =>
		{
			foreach (T c in t.GetComponents<T>())
				if (c.enabled) list.Add(new KeyValuePair<T, string>(c, address));
		});
		return list;
	}

	/// <summary>The control by its address or the end of its address (or its object's name).</summary>
	static T Find<T>(List<KeyValuePair<T, string>> controls, string key) where T : MonoBehaviour
	{
		foreach (var c in controls)
			if (c.Value == key) return c.Key;
		foreach (var c in controls)
			if (c.Value.EndsWith("/" + key, StringComparison.Ordinal) || c.Key.gameObject.name == key) return c.Key;
		return null;
	}

	/// <summary>The button by its address, the end of its address, or the text of its label (see the file's top).</summary>
	public static UIButton FindButton(string pathOrSuffixOrLabelText)
	{
		if (string.IsNullOrEmpty(pathOrSuffixOrLabelText)) return null;
		string key = pathOrSuffixOrLabelText.Trim();
		List<KeyValuePair<UIButton, string>> buttons = Controls<UIButton>();
		UIButton found = Find(buttons, key);
		if (found != null) return found;
		foreach (var b in buttons)
			foreach (UILabel l in b.Key.GetComponentsInChildren<UILabel>())
				if (string.Equals(Clean(l.text).Trim(), key, StringComparison.OrdinalIgnoreCase)) return b.Key;
		foreach (var b in buttons)
			foreach (UILabel l in b.Key.GetComponentsInChildren<UILabel>())
				if (Clean(l.text).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0) return b.Key;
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

	/// <summary>Puts a finger on the button and keeps it there through UICamera's tooltip delay (the host's run
	/// passes that time in frames); then UICamera shows the object's tooltip (OnTooltip(true)).</summary>
	public static void Hold(UIButton button, Action<float> run)
	{
		GameObject go = button.gameObject;
		// A new press hides the tooltip of the last one.
		UICamera.HideTooltip();
		EngineHost.Tap();
		UICamera.pressedObject = go;
		UICamera.hoveredObject = go;
		NGUIMessages.Send(go, "OnPress", true);
		run(TooltipDelay);
		UICamera.ShowTooltip(go);
	}

	/// <summary>Lifts the finger that Hold put down: OnPress(false); a long press sends no click.</summary>
	public static void Release()
	{
		GameObject go = UICamera.pressedObject;
		UICamera.pressedObject = null;
		UICamera.hoveredObject = null;
		if (go != null) NGUIMessages.Send(go, "OnPress", false);
	}

	/// <summary>A reachable slider by its address or the end of its address.</summary>
	public static UISlider FindSlider(string pathOrSuffix)
	{
		return string.IsNullOrEmpty(pathOrSuffix) ? null : Find(Controls<UISlider>(), pathOrSuffix.Trim());
	}

	/// <summary>Drags the slider to the value: its onChange runs.</summary>
	public static void Slide(UISlider slider, float value)
	{
		EngineHost.Tap();
		slider.value = value;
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

	/// <summary>Visits the active objects that a touch reaches, depth first, with their addresses; children of a grid
	/// or table in its layout order. The tooltip window is left out: Read gives its text.</summary>
	static void Walk(Action<Transform, string> visit)
	{
		GameObject cover = Cover != null ? Cover() : null;
		int coverDepth = cover != null ? PanelDepth(cover.transform) : 0;
		Walk(Roots(), null, t => cover == null || t.IsChildOf(cover.transform) || PanelDepth(t) > coverDepth, visit);
	}

	static void Walk(List<Transform> level, string parent, Func<Transform, bool> reached, Action<Transform, string> visit)
	{
		Dictionary<string, int> named = new Dictionary<string, int>();
		foreach (Transform t in level)
		{
			if (!t.gameObject.activeInHierarchy || t.GetComponents<UITooltip>().Length > 0) continue;
			int n;
			named.TryGetValue(t.name, out n);
			named[t.name] = ++n;
			string address = (parent == null ? "" : parent + "/") + t.name + (n > 1 ? "#" + n : "");
			if (reached(t)) visit(t, address);
			Walk(OrderedChildren(t), address, reached, visit);
		}
	}

	/// <summary>The depth of the panel the object draws in (0 outside any panel).</summary>
	static int PanelDepth(Transform t)
	{
		UIPanel[] panels = t.GetComponentsInParent<UIPanel>(true);
		return panels.Length > 0 ? panels[0].depth : 0;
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
