using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places game menu buttons in a fixed vertical zigzag, not on an arc.
/// </summary>
public class GameMenuRadialMenuController : RadialMenuController
{
    public GameMenuRadialMenuButtonController RadialMenuButtonControllerPrefab;
    
    public void Init(UIWidget triggerWidget, List<GameMenuRadialMenuActionItem> actionItems)
    {
        Init(triggerWidget);
    
        //position buttons
        
        for (var index = 0; index < actionItems.Count; index++)
        {
            //buttons are vertical here
            //hardcode the x and yPos here because there are only four
            var xPos = 0;
            // Only four places are defined; a fifth or later item keeps (0, 0) and sits on the
            // widget centre.
            var yPos = 0;
            
            switch (index)
            {
                case 0:
                    // Even indexes sit at x 126 and odd ones at x -2, stepping about 70 to 74
                    // units down each time.
                    xPos = 126;
                    yPos = -70;
                    break;
                case 1:
                    xPos = -2;
                    yPos = -142;
                    break;
                case 2:
                    xPos = 126;
                    yPos = -212;
                    break;
                case 3:
                    xPos = -2;
                    yPos = -286;
                    break;
            }
            
            //create new pooled object
            var controller = RadialMenuButtonControllerPrefab.GetPooledInstance<GameMenuRadialMenuButtonController>(gameObject.transform);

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
        }
        
        //vertical backdrop
        ShadowTweenScale.GetComponent<UISprite>().width = 550;
    }
}
