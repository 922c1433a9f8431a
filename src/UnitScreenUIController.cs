/*
 * Pooled base for the buttons on a unit screen. It holds their shared widgets, a cached buy
 * quantity and a StringBuilder that subclasses clear and reuse for their labels. ResetState
 * subscribes to the global number format change and ReturnToPool unsubscribes, so each live
 * instance has one handler; on a change, the cache is cleared and the quantity picker's label is
 * redrawn. Show places the button in a left, middle or right slot and plays its entry tweens.
 */
using System.Text;
using UnityEngine;

public class UnitScreenUIController : PooledObject
{
    public TweenAlpha TweenAlpha;
    public TweenPosition TweenPosition;
    public UILabel TitleLabel;
    public UIButton Button;
    public UISprite ButtonIcon;
    public UIButton UpgradeAvailableButton;
    public TooltipTool TooltipTool;
    public BuyQtyController BuyQtyController;
    public UpgradeController UpgradeController;

    protected AffordableQty cachedBuyQty;
    protected SCREEN_BUTTON_POSITION screenButtonPosition;
    /// <summary>
    /// The slot positions are 352 units apart, and Show picks one by SCREEN_BUTTON_POSITION.
    /// </summary>
    protected static Vector3 LeftButtonPosition = new Vector3(-352, 0, 0);
    protected static Vector3 MidButtonPosition = new Vector3(0, 0, 0);
    protected static Vector3 RightButtonPosition = new Vector3(352, 0, 0);
    protected StringBuilder sb = new StringBuilder();

    protected override void ResetState()
    {
        base.ResetState();
        Singleton<GlobalUIController>.Instance.onNumberFormatChanged += NumberFormatChanged;
    }

    protected virtual void NumberFormatChanged()
    {
        // Replacing the cache makes a subclass's next comparison see a change for any quantity
        // that differs from the default value.
        cachedBuyQty = new AffordableQty();
        if (BuyQtyController != null)
        {
            BuyQtyController.UpdateBuyQtyLabel();
        }
    }

    public void Show(SCREEN_BUTTON_POSITION position, float delay)
    {
        screenButtonPosition = position;
        switch (screenButtonPosition)
        {
            case SCREEN_BUTTON_POSITION.LEFT:
                transform.localPosition = LeftButtonPosition;
                break;
            // Any position other than LEFT and RIGHT uses the middle slot.
            default:
                transform.localPosition = MidButtonPosition;
                break;
            case SCREEN_BUTTON_POSITION.RIGHT:
                transform.localPosition = RightButtonPosition;
                break;
        }
        
        if (BuyQtyController != null)
        {
            BuyQtyController.Init(position);
        }

        TweenPosition.to = transform.localPosition;
        // The button drops 20 units into its slot while fading in from alpha 0, and both tweens
        // start after the delay.
        TweenPosition.from = TweenPosition.to + new Vector3(0, 20, 0);
        TweenPosition.delay = delay;
        TweenAlpha.delay = delay;
        TweenAlpha.GetComponent<UIWidget>().alpha = 0;
        
        TweenPosition.ResetToBeginning();
        TweenPosition.PlayForward();
        TweenAlpha.ResetToBeginning();
        TweenAlpha.PlayForward();
    }

    public override void ReturnToPool()
    {
        Singleton<GlobalUIController>.Instance.onNumberFormatChanged -= NumberFormatChanged;
        base.ReturnToPool();
    }

    public void ShowFloatingBuyQty(Quadruple.Quad qty, string buyItemIconName, bool roundSmallNumbers = true)
    {
        // Positive quantities show '+' in green; zero and negative quantities show '-' in red,
        // with the absolute value.
        Singleton<GlobalUIController>.Instance.SpawnFloatingLabel((qty > 0 ? "+" : "-") + NumberFormatting.MegaFormat(Quadruple.Quad.Abs(qty), roundSmallNumbers), buyItemIconName,
            TitleLabel.transform, qty > 0 ? Constants.GREEN_COLOR : Constants.RED_COLOR, 0, 80, false);
    }
}
