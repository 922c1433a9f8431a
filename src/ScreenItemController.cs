/*
 * Abstract base for a selectable unit entry on a unit screen. InitWithUnitItem binds a UnitItem
 * and its ScreenController and draws the sprite, name, count and upgrade arrow, and subclasses
 * override the label methods for their unit kind. Selection is shown by tinting the button and
 * tweening it between a resting position and a position raised by 8 units. SetTweenPositionFromTo
 * records both positions, so it has to run after the item is placed and before SetState.
 */
using UnityEngine;

public abstract class ScreenItemController : PooledObject
{
    public UIButton Button;
    public UISprite UnitSprite;
    public UISprite UpgradeArrow;
    public UILabel UnitNameLabel;
    public UILabel UnitCountLabel;
    public UnitItem UnitItem;
    public TweenPosition TweenPosition;
    public int ItemIndex;

    protected ScreenController ScreenController;
    private Vector3 positionFrom;
    private Vector3 positionTo;

    protected override void ResetState()
    {
        base.ResetState();
        TweenPosition.enabled = false;
    }

    public virtual void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        UnitItem = ui;
        ScreenController = sc;
        UnitSprite.spriteName = ui.UnitData.AssetName;
        UnitSprite.atlas = Singleton<GlobalUIController>.Instance.AtlasForUIAtlasType(ui.UnitData.UIAtlas);
        UpdateNameLabel();
        UpdateUnitCountLabel();
        HideOrShowUpgradeArrow();
    }

    public void SetTweenPositionFromTo()
    {
        positionFrom = transform.localPosition;
        // For example, a resting position at y 100 gives a raised target at y 108.
        positionTo = positionFrom + new Vector3(0,8,0);
        TweenPosition.from = positionFrom;
        TweenPosition.to = positionTo;
    }

    public virtual void UpdateNameLabel()
    {
        UnitNameLabel.text = UnitItem.UnitData.Name;
    }

    protected virtual void UpdateUnitCountLabel()
    {
        UnitCountLabel.text = NumberFormatting.MegaFormat(UnitItem.Count);
    }

    public void HideOrShowUpgradeArrow()
    {
        UpgradeArrow.enabled = UnitItem.ShowUpgradeAvailable;
    }

    public void UpdateUI()
    {
        UpdateNameLabel();
        UpdateUnitCountLabel();
    }

    public void SetState(SCREEN_ITEM_STATE newState)
    {
        switch (newState)
        {
            case SCREEN_ITEM_STATE.SELECTED:
                Button.defaultColor = Constants.GOLD_COLOR;
                // Each tween starts from the current position rather than the stored rest
                // position, so a change of selection in the middle of an animation continues from
                // where the item is.
                TweenPosition.from = transform.localPosition;
                TweenPosition.to = positionTo;
                TweenPosition.ResetToBeginning();
                TweenPosition.PlayForward();
                break;
            case SCREEN_ITEM_STATE.UNSELECTED:
                Button.defaultColor = Constants.TRANSPARENT_BLUE_COLOR;
                TweenPosition.from = transform.localPosition;
                TweenPosition.to = positionFrom;
                TweenPosition.ResetToBeginning();
                TweenPosition.PlayForward();
                break;
        }

        // States other than the two above keep the current default colour but still apply it
        // again.
        SBUtils.SetDefaultButtonColors(Button, Button.defaultColor, true);
    }

    public virtual void ButtonPressed()
    {
        AudioController.PlaySelectSFX();
        // Subclasses set ItemIndex from their unit type, so the screen controller receives that
        // enum value.
        ScreenController.SelectScreenItemController(ItemIndex);
    }
}
