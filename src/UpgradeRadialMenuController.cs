using System;
using System.Collections.Generic;

/// <summary>
/// Arc layout mirrored from the buy-quantity menu: buttons run clockwise and sit to the right of
/// the widget.
/// </summary>
public class UpgradeRadialMenuController : RadialMenuController
{
    public UpgradeRadialMenuButtonController RadialMenuButtonControllerPrefab;

    public void Init(UIWidget triggerWidget, List<UpgradeRadialMenuActionItem> actionItems)
    {
        Init(triggerWidget);
    
        //position buttons
        var radialOffset = Math.PI/2f;
        var distanceFromCenter = 190;
        // The positive offset puts the arc right of the widget.
        var xOffset = 34;
        //positive is up and counter-clockwise
        var stepInRads = -Math.PI/4f;
        var yOffset = 0;
        
        for (var index = 0; index < actionItems.Count; index++)
        {
            var stepOffset = stepInRads * index + radialOffset;
            var xPos = (int)(distanceFromCenter * Math.Cos(stepOffset)) + xOffset;
            var yPos = (int)(distanceFromCenter * Math.Sin(stepOffset)) + yOffset;
            
            //create new pooled object
            var controller = RadialMenuButtonControllerPrefab.GetPooledInstance<UpgradeRadialMenuButtonController>(gameObject.transform);

            //position button on screen right from the start
            controller.transform.localPosition = new UnityEngine.Vector3(xPos, yPos, 0f);

            //add to list
            RadialButtonControllers.Add(controller);

            //increment delay for next button
            delay += delayIncrement;

            //cache off action item from list
            var cachedActionItem = actionItems[index];
        
            //init with details
            controller.InitWithDetails(delay, cachedActionItem, widget.localCenter, new UnityEngine.Vector3(xPos, yPos, 0f));

            //set shadow width to 664
            ShadowTweenScale.GetComponent<UISprite>().width = 664;
        }
    }
    
    //called when we want to open the radial upgrade menu
    public override void OpenMenu(Action callbackOnClose)
    {
        // Guarded so a repeat open does not restart the widget scale tween.
        if(menuOpen)
            return;

        base.OpenMenu(callbackOnClose);
        
        //set the scale tween values and play
        var tweenScale = widget.GetComponent<TweenScale>();
        tweenScale.from = UnityEngine.Vector3.one;
        tweenScale.to = new UnityEngine.Vector3(1.5f, 1.5f, 1f);
        tweenScale.ResetToBeginning();
        // Play(true) runs the tween forward from the values just set.
        tweenScale.Play(true);
    }

    //called when we want to close the radial upgrade menu
    public override void CloseMenu(bool instant = false)
    {
        //if the menu is not open, return
        if(!menuOpen)
            return;

        // The widget shrinks back from 1.5x even when the close is instant.
        base.CloseMenu(instant);
        
        //set the scale tween values and play
        var tweenScale = widget.GetComponent<TweenScale>();
        tweenScale.from = new UnityEngine.Vector3(1.5f, 1.5f, 1f);
        tweenScale.to = UnityEngine.Vector3.one;
        tweenScale.ResetToBeginning();
        tweenScale.Play(true);
    }
}
