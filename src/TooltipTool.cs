/*
 * Shows TooltipText through UITooltip when OnTooltip gets true and hides it on false, ignoring
 * empty text.
 */
using UnityEngine;

public class TooltipTool : MonoBehaviour
{
	public string TooltipText;

	void OnTooltip (bool show)
	{
		if (string.IsNullOrEmpty(TooltipText))
			return;

		if(show)
			UITooltip.Show(TooltipText);
		else
			UITooltip.Hide();
	}
}
