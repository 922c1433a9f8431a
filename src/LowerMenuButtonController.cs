/*
 * Drives one button of the lower screen-selection bar. It shows a resource's amount and rate on
 * two labels and tweens between selected and unselected states. LowerMenuController assigns LMC
 * and the unit items, calls UpdateUI on every game tick and SetState on selection, and this
 * button's own press is forwarded back to LMC. GS is taken from onGameStateChanged and is used
 * only for the invasion timer.
 */
using System;
using System.Text;
using UnityEngine;

public class LowerMenuButtonController : MonoBehaviour
{
	public RESOURCE_TYPE ScreenResourceType;

	public UnitItem PrimaryUnitItem;

	public UnitItem SecondaryUnitItem;

	public UILabel MainLabel;

	public UILabel SubLabel;

	public UIButton Button;

	public UISprite UpgradeArrow;

	public UISprite SecondaryStatusIcon;

	[HideInInspector]
	public LowerMenuController LMC;

	public TweenPosition TweenPosition;

	public TweenScale TweenScale;

	/// <summary>
	/// The resting local position, captured in Start; positionTo sits 8 units above it.
	/// </summary>
	private Vector3 positionFrom;

	private Vector3 positionTo;

	[NonSerialized]
	private GameState GS;

	private readonly Vector3 scaleFrom = Vector3.one;

	/// <summary>
	/// Vector3.one times 1 equals scaleFrom, so both states tween scale back to one.
	/// </summary>
	private readonly Vector3 scaleTo = Vector3.one * 1f;

	private readonly StringBuilder sb = new StringBuilder();

	private void Awake()
	{
		Singleton<DataController>.Instance.onGameStateChanged += this.GameStateChanged;
	}

	private void GameStateChanged(GameState gs)
	{
		GS = gs;
	}

	private void Start()
	{
		this.positionFrom = base.transform.localPosition;
		this.positionTo = this.positionFrom + new Vector3(0f, 8f, 0f);
	}

	public void ButtonPressed()
	{
		AudioController.PlaySelectSFX();
		this.LMC.ButtonPressed(this);
	}

	public void SetState(BUTTON_STATE state)
	{
		switch (state)
		{
		case BUTTON_STATE.SELECTED:
			this.Button.defaultColor = Constants.GOLD_COLOR;
			// Each tween starts from the current position and scale, so a selection change during
			// a running tween continues from where it is without a jump.
			this.TweenPosition.from = base.transform.localPosition;
			this.TweenPosition.to = this.positionTo;
			this.TweenPosition.ResetToBeginning();
			this.TweenPosition.PlayForward();
			this.TweenScale.from = base.transform.localScale;
			this.TweenScale.to = this.scaleTo;
			this.TweenScale.ResetToBeginning();
			this.TweenScale.PlayForward();
			break;
		case BUTTON_STATE.UNSELECTED:
			this.Button.defaultColor = Constants.TRANSPARENT_BLUE_COLOR;
			this.TweenPosition.from = base.transform.localPosition;
			this.TweenPosition.to = this.positionFrom;
			this.TweenPosition.ResetToBeginning();
			this.TweenPosition.PlayForward();
			this.TweenScale.from = base.transform.localScale;
			this.TweenScale.to = this.scaleFrom;
			this.TweenScale.ResetToBeginning();
			this.TweenScale.PlayForward();
			break;
		}
		// Applies the chosen defaultColor to the button's color states.
		SBUtils.SetDefaultButtonColors(this.Button, this.Button.defaultColor, true);
	}

	public void UpdateUI()
	{
		// A locked screen blanks both labels and returns before any unit item is read.
		switch (ScreenResourceType)
		{
		case RESOURCE_TYPE.TERRITORY:
			if (!Singleton<DataController>.Instance.GS.TerritoryScreenUnlocked)
			{
				MainLabel.text = string.Empty;
				SubLabel.text = string.Empty;
				return;
			}
			break;
		case RESOURCE_TYPE.ENERGY:
			if (!Singleton<DataController>.Instance.GS.EnergyScreenUnlocked)
			{
				MainLabel.text = string.Empty;
				SubLabel.text = string.Empty;
				return;
			}
			break;
		case RESOURCE_TYPE.MUTAGEN:
			if (!Singleton<DataController>.Instance.GS.MutationScreenUnlocked)
			{
				MainLabel.text = string.Empty;
				SubLabel.text = string.Empty;
				return;
			}
			break;
		case RESOURCE_TYPE.INVASION:
			if (!Singleton<DataController>.Instance.GS.InvasionScreenUnlocked)
			{
				MainLabel.text = string.Empty;
				SubLabel.text = string.Empty;
				return;
			}
			break;
		}
		if (this.ScreenResourceType == RESOURCE_TYPE.INVASION)
		{
			this.sb.Length = 0;
			// LowerMenuController leaves the invasion PrimaryUnitItem unassigned, so the main
			// label is "count/army size" only when an item exists with a positive count, and it is
			// empty otherwise.
			if (this.PrimaryUnitItem != null && this.PrimaryUnitItem.Count > 0L)
			{
				this.sb.Append(NumberFormatting.MegaFormat(this.PrimaryUnitItem.Count, true, false));
				this.sb.Append("/");
				this.sb.Append(((InvasionUnitItem)this.PrimaryUnitItem).ArmySize());
			}
			MainLabel.text = this.sb.ToString();
		}
		else
		{
			this.MainLabel.text = NumberFormatting.MegaFormat(this.PrimaryUnitItem.Count, true, false);
		}
		this.sb.Length = 0;
		if (this.ScreenResourceType == RESOURCE_TYPE.MUTAGEN)
		{
			// The mutagen sub label shows the inactive mutagen count as "(+N)" in a color tag, and
			// only when N is positive.
			if (this.SecondaryUnitItem.Count > 0L)
			{
				this.sb.Append("(");
				this.sb.Append("[22FF22]");
				this.sb.Append("+");
				this.sb.Append(NumberFormatting.MegaFormat(this.SecondaryUnitItem.Count, false, false));
				this.sb.Append("[-])");
			}
		}
		else if (this.ScreenResourceType == RESOURCE_TYPE.INVASION)
		{
			// The timer is shown only while time remains. Its color tag depends on the thresholds:
			// below 3600 seconds (one hour) takes the first tag, below 28800 seconds (eight hours)
			// the second, and anything longer the third. For example, 5000 seconds takes the
			// middle tag. With no army, a separate tag is used.
			if ((float)GS.InvasionTimeRemaining > 0f)
			{
				if (this.PrimaryUnitItem != null && this.PrimaryUnitItem.Count > 0L)
				{
					if ((float)GS.InvasionTimeRemaining < 3600f)
					{
						this.sb.Append("[FF5050]");
					}
					else if ((float)GS.InvasionTimeRemaining < 28800f)
					{
						this.sb.Append("[FFDD00]");
					}
					else
					{
						this.sb.Append("[22FF22]");
					}
				}
				else
				{
					this.sb.Append("[DDDDDD]");
				}
				this.sb.Append(SBUtils.FormatSecondsAsTimeString((float)GS.InvasionTimeRemaining));
			}
		}
		else
		{
			// The remaining screens show the primary item's production per second followed by
			// "/s".
			this.sb.Append(NumberFormatting.MegaFormat(this.PrimaryUnitItem.TotalProductionPerSecond, false, false));
			this.sb.Append("/s");
		}
		SubLabel.text = this.sb.ToString();
	}

	public void HideOrShowUpgradeArrow(bool shown)
	{
		UpgradeArrow.enabled = shown;
	}

	public void HideOrShowSecondaryStatusIcon(bool shown)
	{
		SecondaryStatusIcon.enabled = shown;
	}
}
