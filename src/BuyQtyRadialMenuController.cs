using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out buy-quantity buttons on an arc around the trigger widget and scales the widget up while
/// open.
/// </summary>
public class BuyQtyRadialMenuController : RadialMenuController
{
    public BuyQtyRadialMenuButtonController RadialMenuButtonControllerPrefab;
    
    public void Init(UIWidget triggerWidget, List<BuyQtyRadialMenuActionItem> actionItems)
    {
        Init(triggerWidget);
    
        //position buttons
        var stepInRads = Math.PI/4f;
        var radialOffset = Math.PI/2f;
        // Example: index 1 gives angle 135 degrees, x = (int)(190 * -0.707) - 34 = -134 - 34 =
        // -168, y = (int)(190 * 0.707) = 134.
        var distanceFromCenter = 190;
        // The negative x offset moves the whole arc left of the widget centre.
        var xOffset = -34;
        var yOffset = 0;

        // Each button's tween starts delayIncrement later than the one before, so the buttons fan
        // out in order.
        for (var index = 0; index < actionItems.Count; index++)
        {
            var stepOffset = stepInRads * index + radialOffset;
            var xPos = (int)(distanceFromCenter * Math.Cos(stepOffset)) + xOffset;
            var yPos = (int)(distanceFromCenter * Math.Sin(stepOffset)) + yOffset;
            
            //create new pooled object
            var controller = RadialMenuButtonControllerPrefab.GetPooledInstance<BuyQtyRadialMenuButtonController>(gameObject.transform);

            //position button on screen right from the start
            controller.transform.localPosition = new Vector3(xPos, yPos, 0f);

            //add to list
            RadialButtonControllers.Add(controller);

            //increment delay for next button
            delay += delayIncrement;

            //cache off action item from list
            var cachedActionItem = actionItems[index];
        
            //init with details
            controller.InitWithDetails(delay, cachedActionItem, widget.localCenter, new Vector3(xPos, yPos, 0f));

            //set shadow width to 664
            ShadowTweenScale.GetComponent<UISprite>().width = 664;
        }

    }
    
    //called when we want to open the radial upgrade menu
    public override void OpenMenu(Action callbackOnClose)
    {
        // Guarded here too so a second open does not restart the widget scale tween.
        if(menuOpen)
            return;

        base.OpenMenu(callbackOnClose);
        
        //set the scale tween values and play
        var tweenScale = widget.GetComponent<TweenScale>();
        // The trigger widget grows to 1.5x in x and y while the menu is open; CloseMenu reverses
        // these values.
        tweenScale.from = Vector3.one;
        tweenScale.to = new Vector3(1.5f, 1.5f, 1f);
        tweenScale.ResetToBeginning();
        tweenScale.Play();
    }

    //called when we want to close the radial upgrade menu
    public override void CloseMenu(bool instant = false)
    {
        //if the menu is not open, return
        if(!menuOpen)
            return;

        // The base close runs first; the widget scale tween still plays back, even on an instant
        // close.
        base.CloseMenu(instant);
        
        //set the scale tween values and play
        var tweenScale = widget.GetComponent<TweenScale>();
        tweenScale.from = new Vector3(1.5f, 1.5f, 1f);
        tweenScale.to = Vector3.one;
        tweenScale.ResetToBeginning();
        tweenScale.Play();
    }
}
