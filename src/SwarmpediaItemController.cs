/*
 * Pooled row that shows one Swarmpedia entry, copying its title, contents and icon name into the
 * labels and sprite on init.
 */
using UnityEngine;

public class SwarmpediaItemController : PooledObject
{
    public UISprite ItemSprite;
    public UILabel ItemTitleLabel;
    public UILabel ItemContentsLabel;
    public SwarmpediaData SwarmpediaData;

    public void InitWithSwarmpediaItem(SwarmpediaData data)
    {
        SwarmpediaData = data;
        ItemTitleLabel.text = data.Title;
        ItemContentsLabel.text = data.Contents;
        ItemSprite.spriteName = data.IconName;
    }
}
