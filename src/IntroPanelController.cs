/*
 * Controls the intro screen shown at startup: it displays the version, covers the screen with a
 * fading panel and, until the player agrees to tracking, shows an agreement view. Agreement is
 * stored in PlayerPrefs, so the prompt appears only until the player agrees once. The waiting
 * coroutine polls the TrackingAgreedTo flag, which AgreeToTracking sets. Other buttons open
 * external pages, email an issue report with the raw local save attached, or toggle sound.
 */
using System.Collections;
using UnityEngine;

public class IntroPanelController : MonoBehaviour {
	public TweenAlpha TweenAlpha;
	public GameObject UpdateButtonUI;
	public GameObject ReportIssueButtonUI;
	public GameObject AgreementUI;

	public UILabel StatusLabel;
	public UILabel VersionLabel;

	public UISprite SoundSprite;
	
	public bool TrackingAgreedTo;

	const string TRACKING_AGREED_TO = "TRACKING_AGREED_TO";

	public void Setup() {
		gameObject.SetActive(true);
		VersionLabel.gameObject.SetActive(true);
		VersionLabel.text = "v" + Singleton<DataController>.Instance.GameVersion;
		TweenAlpha.GetComponent<UIPanel>().enabled = true;
		TweenAlpha.gameObject.SetActive(true);

		// A stored 1 means the player has agreed; the default 0 starts the agreement prompt.
		TrackingAgreedTo = PlayerPrefs.GetInt(TRACKING_AGREED_TO, 0) == 1;
        if (!TrackingAgreedTo)
            StartCoroutine(_WaitOnTracking());
	}

	IEnumerator _WaitOnTracking()
    {
        AgreementUI.SetActive(true);
		StatusLabel.text = string.Empty;
        
        // Checks the flag every 0.1 s; the agreement view is hidden only after AgreeToTracking
        // sets it.
        while (!TrackingAgreedTo)
        {
            yield return Yielders.WaitFor(0.1f);
        }
        
		AgreementUI.SetActive(false);
    }

	public void UpdateButtonPressed() {
		AudioController.PlaySelectSFX();
		Application.OpenURL("market://details?id=com.britelix.swarmsimulator");
	}

	public void ReportIssueButtonPressed() {
		AudioController.PlaySelectSFX();
		var subject = "Game save failed to load";
		// Reads the raw stored save string under LOCAL_SAVE_NAME without loading it.
		var rawSave = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(Constants.LOCAL_SAVE_NAME);
		var body = $"Game save auto-included below, please don't edit it!\n\n{rawSave}";
		Singleton<GameController>.Instance.EmailNorlaFen(subject, body);
	}

	public void Blackout() {
		TweenAlpha.gameObject.SetActive(true);
		// The tween is disabled and the panel is forced to full alpha, so the screen stays covered
		// until the tween is played again.
		TweenAlpha.enabled = false;
		TweenAlpha.GetComponent<UIPanel>().alpha = 1;
		TweenAlpha.ResetToBeginning();
	}

	public void TweenAlphaCompleted() {
		// Hides the cover only at the end of a fade to transparent.
		if (TweenAlpha.value == 0F) {
			TweenAlpha.gameObject.SetActive(false);
		}
	}
	
	public void OpenEula() {
		AudioController.PlaySelectSFX();
		Application.OpenURL("https://www.britelixgames.example/eula");
	}

	public void OpenPrivacyPolicy() {
		AudioController.PlaySelectSFX();
		Application.OpenURL("https://www.britelixgames.example/privacy-policy");
	}

	public void AgreeToTracking() {
		AudioController.PlaySelectSFX();
		PlayerPrefs.SetInt(TRACKING_AGREED_TO, 1);
		// Saved immediately so the agreement is kept even if the app closes before the next save.
		PlayerPrefs.Save();
		TrackingAgreedTo = true;
	}

	public void ToggleSound() {
		AudioController.PlaySelectSFX();
		var currentVolume = Singleton<AudioController>.Instance.MusicPlayer.volume;
		// Any volume above 0.05 counts as on and is muted; otherwise both music and effects go to
		// 0.5. For example, 0.3 becomes 0 and 0 becomes 0.5.
		var newVolume = currentVolume > 0.05F ? 0F : 0.5F;
		Singleton<AudioController>.Instance.SetMusicVolume(newVolume);
		Singleton<AudioController>.Instance.SetSFXVolume(newVolume);
		SoundSprite.color = newVolume == 0 ? Constants.LIGHT_GREY_COLOR : Color.white;
	}
}
