/*
 * Plays a multi-line dialog over a fading blackout and advances it one line at a time. ResetState
 * fades the blackout in first and then the dialog box. When the box reaches full alpha,
 * DialogBoxTweenAlphaCompleted shows the first line, so InitWithDialog must supply GameDialog
 * before that tween ends. Each page-button press or AdvanceConditionMet call goes through
 * PageDialog, which either finishes slow typing or moves to the next line. After the last line the
 * fades run in reverse, and BlackoutTweenAlphaCompleted runs the dialog's completion action,
 * notifies the tutorial controller and returns the panel to the pool.
 */
using System;
using UnityEngine;

public class DialogPanelController : PooledObject {
	public UISprite CharacterSprite;
	public UIButton PageButton;
	public TweenAlpha DialogBoxTweenAlpha;
	public TweenAlpha BlackoutTweenAlpha;
	public UILabel DialogLabel;
	public TypewriterEffect TypewriterEffect;
	[NonSerialized] public GameDialog GameDialog;
	[NonSerialized] public DialogLine CurrentDialogLine;
	[NonSerialized] public bool WaitingOnConditionToBeMet;
	public Transform PanelForHighlightedGameObjects;


	/// <summary>
	/// Index into GameDialog.DialogLines of the line on screen; it equals DialogLines.Length only
	/// once the close animation has started.
	/// </summary>
	private int page;

	protected override void ResetState() {
		base.ResetState();
		page = 0;
		PageButton.gameObject.SetActive(false);
		// Undoes the disable applied by AnimateClosed on an earlier use of this pooled panel.
		PageButton.isEnabled = true;

		TypewriterEffect.enabled = false;

		DialogLabel.gameObject.SetActive(false);

		WaitingOnConditionToBeMet = false;
		
		DialogBoxTweenAlpha.GetComponent<UIWidget>().alpha = 0;
		BlackoutTweenAlpha.GetComponent<UISprite>().alpha = 0;
		
		
		BlackoutTweenAlpha.delay = 0f;
		BlackoutTweenAlpha.PlayForward();

		// The box waits out the blackout's full duration, so the two fades run one after the
		// other.
		DialogBoxTweenAlpha.delay = BlackoutTweenAlpha.duration;
		DialogBoxTweenAlpha.PlayForward();
	}

	public void InitWithDialog(GameDialog dialog) {
		GameDialog = dialog;
		// An empty DialogLines array throws here.
		CurrentDialogLine = GameDialog.DialogLines[0];
		BlackoutTweenAlpha.PlayForward();
		SetPosition();
	}

	void SetPosition() {
		// Each known position sets the box widget's anchors; any other value throws.
		switch (CurrentDialogLine.DialogPosition) {
			case DIALOG_POSITION.BOTTOM:
				DialogBoxTweenAlpha.GetComponent<UIWidget>().SetAnchor(0.5f,0,0,200,0.5f,0,0,200);
				break;
			case DIALOG_POSITION.DEFAULT:
				DialogBoxTweenAlpha.GetComponent<UIWidget>().SetAnchor(0.5f,0,0f,600,0.5f,0,0,600);
				break;
			case DIALOG_POSITION.TOP:
				DialogBoxTweenAlpha.GetComponent<UIWidget>().SetAnchor(0.5f,0,0.5f,320,0.5f,0,0.5f,320);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		// Reapplies the anchors right away so the box is placed before the line is shown.
		DialogBoxTweenAlpha.GetComponent<UIWidget>().ResetAndUpdateAnchors();
	}

	public void AdvanceConditionMet() {
		// can't advance this dialog until all conditions are met, and haven't already advanced
		if (!WaitingOnConditionToBeMet) return;
		WaitingOnConditionToBeMet = false;
		// Typing is finished first so that the PageDialog call below advances instead of stopping
		// in its slow-text branch.
		if (TypewriterEffect.isActive) {
			TypewriterEffect.Finish();
		}
		PageDialog();
	}

	void SetPageButtonState() {
		PageButton.gameObject.SetActive(!WaitingOnConditionToBeMet);
	}

	void PageDialog() {
		// Presses after closing has begun find page equal to the length and are only logged.
		if (page >= GameDialog.DialogLines.Length) {
			Debug.LogWarning("tried to page dialog " + GameDialog.DialogSequenceName + " out of index range");
			return;
		}

		// slow text
		if (TypewriterEffect.isActive) {
			TypewriterEffect.Finish();
			return;
		}

		// page to next dialog panel
		page++;
		// With three lines, presses move page from 0 to 1 and then 2; the third press makes it 3,
		// equal to the length, and closes the dialog.
		if (page == GameDialog.DialogLines.Length) {
			AnimateClosed();
		} else {
			ShowDialogForPage();
		}
	}

	void ShowDialogForPage() {
		CurrentDialogLine = GameDialog.DialogLines[page];
		SetPosition();
		// A line with an advance condition hides the page button until AdvanceConditionMet is
		// called from elsewhere.
		WaitingOnConditionToBeMet = CurrentDialogLine.AdvanceCondition != DIALOG_ADVANCE_CONDITION.NONE;

		var dialogString = SBUtils.ReplaceTokensInString(CurrentDialogLine.Dialog);
		DialogLabel.text = dialogString;
		DialogLabel.gameObject.SetActive(true);
		TypewriterEffect.enabled = true;
		TypewriterEffect.ResetToBeginning();

		SetPageButtonState();
		Singleton<TutorialController>.Instance.DialogLineStarted(CurrentDialogLine);
	}


	void AnimateClosed() {
		DialogBoxTweenAlpha.delay = 0f;
		DialogBoxTweenAlpha.PlayReverse();
        
		BlackoutTweenAlpha.delay = DialogBoxTweenAlpha.duration;
		BlackoutTweenAlpha.PlayReverse();
        
		// Blocks further presses while the panel fades out.
		PageButton.isEnabled = false;
	}

	public void DialogBoxTweenAlphaCompleted() {
		// This tween also completes at 0 when reversed on close; only the fade-in to 1 shows a
		// line.
		if (DialogBoxTweenAlpha.value == 1f) {
			ShowDialogForPage();
		}
	}

	public void BlackoutTweenAlphaCompleted() {
		// Reacts only to the end of the reverse fade on close, not to the fade-in.
		if (BlackoutTweenAlpha.value == 0f) {
			GameDialog.OnCompleteAction?.Invoke();
			Singleton<TutorialController>.Instance.DialogCompleted();
			ReturnToPool();
		}
	}

	public void TypeWriterCompleted() {
		// Acts only while a line is being shown, since ShowDialogForPage enables the typewriter
		// and ResetState disables it.
		if (TypewriterEffect.enabled) {
			SetPageButtonState();
		}
	}

	public void PageButtonPressed() {
		AudioController.PlaySelectSFX();
		PageDialog();
	}
}
