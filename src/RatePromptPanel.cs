/*
 * Asks the player to rate the game or get in touch, passes either choice to ReviewController, and
 * then closes.
 */
using UnityEngine;

public class RatePromptPanel : CloseablePanel {
	public UILabel MessageLabel;
	public GameObject RateButton;

	protected override void ResetState() {
		base.ResetState();
		// The message and rate button are set again each time the pooled panel is reused.
		MessageLabel.text =
			"Enjoying the game? Please take a minute to rate or review on the app store, it really helps!\n\nFeel like something could be improved? Contact us directly! Thanks for playing!";
		RateButton.SetActive(true);
	}

	public void RateButtonPressed() {
		AudioController.PlaySelectSFX();
		Singleton<ReviewController>.Instance.OpenAppStore();
		CloseButtonPressed();
	}

	public void ContactUsButtonPressed() {
		AudioController.PlaySelectSFX();
		Singleton<ReviewController>.Instance.Contact();
		CloseButtonPressed();
	}
}
