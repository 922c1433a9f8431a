/*
 * Pooled header row for a Swarmpedia section: init fills the title and icon and keeps the parent
 * panel, dimming the collapse icon to half alpha when the section is collapsed. A press forwards
 * the section to that panel.
 */
using UnityEngine;

public class SwarmpediaHeaderItemController : PooledObject
{
    public UISprite CollapseIcon;
    public UISprite SectionIcon;
    public UILabel TitleLabel;
    public SwarmpediaData SwarmpediaData;

    bool collapsed;
    SwarmpediaPanel panel;

    public void InitWithSwarmpediaItem(SwarmpediaData data, SwarmpediaPanel parentPanel, bool sectionCollapsed = false)
    {
        SwarmpediaData = data;
        TitleLabel.text = data.Title;
        SectionIcon.spriteName = data.IconName;
        panel = parentPanel;

        UIButton btn = CollapseIcon.GetComponent<UIButton>();
        SBUtils.SetDefaultButtonColors(btn, sectionCollapsed ? Color.white.ChangeAlpha(0.5f) : Color.white);
    }

    public void HeaderButtonPressed()
    {
        panel.HeaderButtonPressed(SwarmpediaData.Section);
    }
}
