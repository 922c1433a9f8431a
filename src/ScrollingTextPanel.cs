/*
 * Shows a titled, scrollable block of text with an optional confirm button that runs an action
 * supplied by the caller before the panel returns to the pool.
 */
using System;
using UnityEngine;

public class ScrollingTextPanel : CloseablePanel {
	public UISprite TitleIcon;
	public UILabel ContentsLabel;
	public UILabel ConfirmButtonLabel;

	public Action ConfirmCallback;
	public UIButton ConfirmButton;

	public void InitWithContents(string title, string contents, string iconName = "", string confirmButtonText = null, Action confirmAction = null) {
		PanelTitle.text = title;
		TitleIcon.spriteName = iconName;
		ContentsLabel.GetComponentInParent<UIScrollView>().ResetPosition();
		ContentsLabel.text = contents;
		ContentsLabel.GetComponentInParent<UIScrollView>().ResetPosition();

		// if action was non-null, show confirm button
		ConfirmButton.gameObject.SetActive(confirmAction != null);
		ConfirmCallback = confirmAction;
		ConfirmButtonLabel.text = confirmButtonText;

	}

	public void ConfirmActionButtonPressed() {
		AudioController.PlaySelectSFX();
		ConfirmCallback?.Invoke();
		ReturnToPool();
	}
}
