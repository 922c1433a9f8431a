/*
 * Notification holding a title, body text, an icon name and the UI atlas to look that icon up in,
 * each stored as passed.
 */
using UnityEngine;

public class GenericNotification : Notification
{
	public string Title;
	public string Contents;
	public string IconName;
	public UI_ATLAS Atlas;

	public GenericNotification(string title, string contents, string iconName, UI_ATLAS atlas)
	{
		Title = title;
		Contents = contents;
		IconName = iconName;
		Atlas = atlas;
	}
}
