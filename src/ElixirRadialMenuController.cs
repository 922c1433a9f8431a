/*
 * Builds the elixir radial menu. Init lays out one pooled ElixirRadialMenuButtonController per
 * action item on an arc around the trigger widget, giving each button a longer show delay than the
 * one before. ElixirItemCountChanged refreshes only the buttons bound to a given elixir item, so
 * their count labels stay current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElixirRadialMenuController : RadialMenuController
{
    public ElixirRadialMenuButtonController RadialMenuButtonControllerPrefab;

    public void Init(UIWidget triggerWidget, List<ElixirRadialMenuActionItem> actionItems)
    {
        Init(triggerWidget);
    
        //position buttons
        var stepInRads = Math.PI/4f;
        var radialOffset = Math.PI/2f;
        var distanceFromCenter = 190;
        var xOffset = -36;
        var yOffset = 0;

        // The delay grows before the first button is initialised, so with the base step of 0.04
        // the buttons start at 0.04, 0.08 and so on.
        for (var index = 0; index < actionItems.Count; index++)
        {
            // Buttons step 45 degrees counter-clockwise from straight up. Index 0 has angle pi/2,
            // giving x = 0 - 36 = -36 and y = 190. Index 2 has angle pi, giving x = -190 - 36 =
            // -226 and y = 0.
            var stepOffset = stepInRads * index + radialOffset;
            var xPos = (int)(distanceFromCenter * Math.Cos(stepOffset)) + xOffset;
            var yPos = (int)(distanceFromCenter * Math.Sin(stepOffset)) + yOffset;
            
            //create new pooled object
            var controller = RadialMenuButtonControllerPrefab.GetPooledInstance<ElixirRadialMenuButtonController>(gameObject.transform);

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

    public void ElixirItemCountChanged(ElixirItem elixirItem)
    {
        // Buttons are found among the child components rather than in RadialButtonControllers, and
        // they are matched by reference. Only buttons built for that exact ElixirItem instance are
        // refreshed.
        var thisRadialElixirButtons = GetComponentsInChildren<ElixirRadialMenuButtonController>();

        foreach (var elixirButton in thisRadialElixirButtons)
        {
            if (elixirButton.ElixirRadialMenuActionItem.ElixirItem == elixirItem)
                elixirButton.UpdateButtonUI();
        }
    }
}
