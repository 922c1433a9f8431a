/*
 * Shows one active elixir buff in the buffs grid and counts its remaining time down once per game
 * tick. InitWithElixirItem binds the elixir item, whose Duration it then decrements in place.
 * ResetState subscribes the countdown to the game-time event and ReturnToPool unsubscribes it, so
 * each pooled use listens only while it is shown. When the time runs out, the elixir menu is told
 * the type expired and the grid removes this buff.
 */
using UnityEngine;

public class ActiveElixirBuffController : PooledObject
{
    public ELIXIR_TYPE ElixirType;
    public TooltipTool TooltipTool;
    public UILabel DurationLabel;
    public UISprite ElixirSprite;

    private ElixirItem elixirItem;
    
    protected override void ResetState()
    {
        base.ResetState();
        // Paired with the unsubscribe in ReturnToPool; without that pairing a reused instance
        // would add a second handler and count down twice per tick.
        Singleton<GameController>.Instance.onPostProcessGameTime += this.PostProcessGameTime;
    }

    public void InitWithElixirItem(ElixirItem ei)
    {
        this.elixirItem = ei;
        this.ElixirType = ei.ElixirType;
        this.ElixirSprite.spriteName = ei.ElixirData.AssetName;
        this.TooltipTool.TooltipText = this.elixirItem.TooltipDescription();
        this.UpdateDurationLabel();
    }

    private void UpdateDurationLabel()
    {
        this.DurationLabel.text = SBUtils.FormatSecondsAsTimeString(this.elixirItem.Duration);
    }

    private void PostProcessGameTime(float deltaTime)
    {
        // A duration already at zero is skipped, so once an elixir has expired later ticks do
        // nothing.
        if (this.elixirItem.Duration > 0f)
        {
            // pause updating elixirs while swarmwarping
            if (Singleton<GameController>.Instance.Swarmwarping)
            {
                return;
            }
            
            this.elixirItem.Duration -= deltaTime;
            if (this.elixirItem.Duration > 0f)
            {
                this.UpdateDurationLabel();
            }
            else
            {
                // An overshoot is clamped to zero, e.g. 1.5 s left with a 2 s tick gives -0.5,
                // which is stored as 0 before the expiry notifications.
                this.elixirItem.Duration = 0f;
                Singleton<ElixirMenuController>.Instance.ElixirUsedOrExpired(this.elixirItem.ElixirType);
                Singleton<ActiveBuffsGridController>.Instance.RemoveBuff(this);
            }
        }
    }

    public override void ReturnToPool()
    {
        Singleton<GameController>.Instance.onPostProcessGameTime -= this.PostProcessGameTime;
        base.ReturnToPool();
    }
}
