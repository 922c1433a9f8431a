using UnityEngine;

/// <summary>
/// Radial button showing an elixir's sprite and how many the player holds.
/// </summary>
public class ElixirRadialMenuButtonController : RadialMenuButtonController
{
    public UILabel QtyLabel;
    public UISprite ElixirSprite;
    public ElixirRadialMenuActionItem ElixirRadialMenuActionItem;
    
    public override void InitWithDetails(float delay, RadialMenuActionItem actionItem, Vector3 startPosition, Vector3 displayPosition)
    {
        base.InitWithDetails(delay, actionItem, startPosition, displayPosition);
        
        // Throws if the item is not an ElixirRadialMenuActionItem; the sprite name comes from the
        // elixir's data asset name.
        ElixirRadialMenuActionItem = (ElixirRadialMenuActionItem) actionItem;

        //change elixir sprite to correct elixir type
        ElixirSprite.spriteName = ElixirRadialMenuActionItem.ElixirItem.ElixirData.AssetName;
        
        UpdateButtonUI();
    }

    //called when when we want to visually update the elixir button
    //label text, tooltip, sprites, etc
    public void UpdateButtonUI()
    {
        SetButtonState();
        SetTooltipDescription();
    }

    private void SetButtonState()
    {
        //get quantity of elixir we have
        var elixirItemCount = ElixirRadialMenuActionItem.ElixirItem.Count;

        //if we have one or more set mega format label with qty, otherwise "add" a new elixir to current project
        var qtyText = elixirItemCount > 0 ? NumberFormatting.MegaFormat(elixirItemCount,true) : "+";

        //set qty label on main component
        QtyLabel.text = qtyText;
    }

    //called when we want to set the tooltip description visible text
    public override void SetTooltipDescription()
    {
        var tooltipText = ElixirRadialMenuActionItem.ElixirItem.TooltipDescription();

        //set description on tooltip component
        TooltipTool.TooltipText = tooltipText;
    }
    
    /// <summary>
    /// Elixir buttons always count as actionable, even with a count of zero.
    /// </summary>
    public override void CheckIfButtonActionable()
    {
        base.CheckIfButtonActionable();
        
        //i.e. always actionable
        Actionable = ACTIONABLE.YES;
    }
    
    //called when we execute the button's callback
    public override void ExecuteCallback()
    {
        // The count label is refreshed after the callback because the callback may change the
        // elixir count.
        base.ExecuteCallback();
        
        //update UI
        UpdateButtonUI();
    }
}
