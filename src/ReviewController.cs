/*
 * Opens a store listing or a mail link through URL schemes. The rating prompt is shown by placing
 * a pooled panel instance in the global overlay UI.
 */
using UnityEngine;

public class ReviewController : Singleton<ReviewController> {
    public RatePromptPanel RatePromptPanelPrefab;

    public void TryToShowReviewPrompt() {
        RatePromptPanelPrefab.GetPooledInstance<RatePromptPanel>(GlobalUIController.Instance.GlobalOverlayUI);
    }

    public void OpenAppStore() {
        Application.OpenURL("market://details?id=com.example.swarmsimulator");
    }

    public void Contact() {
        Application.OpenURL("mailto:contact@studio.example?subject=Feedback!");
    }
}
