/*
 * Keeps a grid of pooled elixir buff widgets in step with the game state. On each state change
 * every tracked widget goes back to the pool, then one widget is added for each elixir item whose
 * Duration is above zero. The activeElixirBuffs list mirrors what sits in BuffsGrid, and each add
 * or remove repositions the grid.
 */
using System.Collections.Generic;

public class ActiveBuffsGridController : Singleton<ActiveBuffsGridController>
{
    public UIGrid BuffsGrid;
    public ActiveElixirBuffController ActiveElixirBuffControllerPrefab;

    private List<ActiveElixirBuffController> activeElixirBuffs = new List<ActiveElixirBuffController>();
    
    protected override void GameStateChanged(GameState gameState)
    {
        base.GameStateChanged(gameState);
        
        //clear all buffs
        for (var index = activeElixirBuffs.Count - 1; index >= 0; index--)
        {
            // The index walks down from the end because RemoveBuff shrinks the list, and walking
            // upward would skip the item after each removal.
            var buff = activeElixirBuffs[index];
            
            RemoveBuff(buff);
        }
        
        //add active buffs
        foreach (var elixirItem in GS.ElixirItems)
        {
            // Only items with time left get a widget, so a zero or negative Duration adds nothing.
            if(elixirItem.Duration > 0)
                AddElixirBuffItem(elixirItem);
        }
        
    }

    public void AddElixirBuffItem(ElixirItem ei)
    {
        //ignore if we already have an active buff for this buff type
        foreach (ActiveElixirBuffController activeElixirBuff in activeElixirBuffs)
        {
            // Matching is by ElixirType alone, so a second item of the same type is dropped until
            // the first widget is removed.
            if (activeElixirBuff.ElixirType == ei.ElixirType)
                return;
        }
        
        var controller = ActiveElixirBuffControllerPrefab.GetPooledInstance<ActiveElixirBuffController>(BuffsGrid.transform);

        controller.InitWithElixirItem(ei);
        
        //add to list
        activeElixirBuffs.Add(controller);
        
        //reposition
        BuffsGrid.Reposition();
    }

    public void RemoveBuff(ActiveElixirBuffController a)
    {
        //remove from list
        activeElixirBuffs.Remove(a);
        
        //return to pool
        a.ReturnToPool();
        
        //reposition
        BuffsGrid.Reposition();
    }
}
