/*
 * Builds the scrollable Swarmpedia list from GameData entries, with one run of pooled header and
 * item controllers for each unlocked section, and then scrolls it to a relevant section. Awake
 * records the clip panel's initial offset and position. Each ResetState restores them and rebuilds
 * the list, and pressing a header flips that section's collapsed flag in PlayerPrefs and rebuilds
 * again. A rebuild first returns every pooled child, then lays out the table in a coroutine before
 * moving the view; ReturnToPool returns the children as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SwarmpediaPanel : CloseablePanel
{
    public UITable ItemsTable;
    public SwarmpediaItemController SwarmpediaItemControllerPrefab;
    public SwarmpediaHeaderItemController SwarmpediaHeaderItemControllerPrefab;
    
    private Vector4 originalClipOffset;
    private Vector3 originalPanelPosition;
    
    protected override void Awake()
    {
        base.Awake();
        var panel = ItemsTable.GetComponentInParent<UIPanel>();
        // These are kept so that each reopening starts from the same scroll state, which
        // ShiftToSection later changes.
        originalClipOffset = panel.clipOffset;
        originalPanelPosition = panel.transform.localPosition;
    }

    protected override void ResetState()
    {
        base.ResetState();

        var panel = ItemsTable.GetComponentInParent<UIPanel>();
        panel.clipOffset = originalClipOffset;
        panel.transform.localPosition = originalPanelPosition;

        ReAddAllItems();
    }
    
    private void ReAddAllItems()
    {
        ReturnExistingItems();
        
        foreach (SWARMPEDIA_SECTION section in System.Enum.GetValues(typeof(SWARMPEDIA_SECTION)))
        {
            // Locked sections are left out entirely; OTHERS follows the energy screen unlock, just
            // as ENERGY does.
            if ((section == SWARMPEDIA_SECTION.TERRITORY && !GS.TerritoryScreenUnlocked) ||
                (section == SWARMPEDIA_SECTION.ENERGY && !GS.EnergyScreenUnlocked) ||
                (section == SWARMPEDIA_SECTION.OTHERS && !GS.EnergyScreenUnlocked) ||
                (section == SWARMPEDIA_SECTION.MUTAGEN && !GS.MutationScreenUnlocked) ||
                (section == SWARMPEDIA_SECTION.INVASIONS && !GS.InvasionScreenUnlocked))
                continue;
            
            var swarmpediaData = GameData.SwarmpediaItems.FindAll(i => i.Section == section);
            var itemIndex = 0;
            // A stored 1 means collapsed; a missing key reads as 0, which means expanded.
            var collapsed = PlayerPrefs.GetInt(CollapsePrefKeyForSection(section), 0) == 1;
            
            foreach (var sd in swarmpediaData)
            {
                // Collapsed sections keep their header entries, so they can be expanded again;
                // itemIndex advances only for entries that are actually added.
                if (collapsed && !sd.Header)
                    continue;
                if (sd.Header)
                {
                    var header = SwarmpediaHeaderItemControllerPrefab.GetPooledInstance<SwarmpediaHeaderItemController>(ItemsTable.transform);
                    // The name is the section's integer value followed by the index padded to four
                    // digits; for example, section 3 entry 12 gives '30012'.
                    header.name = ((int) section) + itemIndex.ToString("d4");
                    header.InitWithSwarmpediaItem(sd, this, collapsed);
                }
                else
                {
                    var item = SwarmpediaItemControllerPrefab.GetPooledInstance<SwarmpediaItemController>(ItemsTable.transform);
                    item.name = ((int) section) + itemIndex.ToString("d4");
                    item.InitWithSwarmpediaItem(sd);
                }
                itemIndex += 1;
            }
        }
        
        StartCoroutine(_FixTable());
    }

    private string CollapsePrefKeyForSection(SWARMPEDIA_SECTION section)
    {
        return "PREF-" + section + "-COLLAPSED";
    }

    private void ReturnExistingItems()
    {
        // Inactive children are included, so hidden entries are returned as well.
        var items = ItemsTable.GetComponentsInChildren<PooledObject>(true);
        foreach (var i in items)
            i.ReturnToPool();
    }

    private void ShiftToSection(SWARMPEDIA_SECTION section)
    {
        // First throws if the table holds no active header for that section, for example a section
        // that was skipped because it is locked.
        var sectionHeader = ItemsTable.GetComponentsInChildren<SwarmpediaHeaderItemController>().First(i => i.SwarmpediaData.Section == section);
        var yPosOfFirst = sectionHeader.transform.localPosition.y;
        var offset = new Vector3(0, yPosOfFirst + ItemsTable.padding.y, 0);

        var panel = ItemsTable.GetComponentInParent<UIPanel>();
        // The panel moves by minus the offset while its clip offset moves by plus the offset, so
        // the content scrolls by the header's y plus the table padding without the clip window
        // moving on screen.
        panel.transform.localPosition = panel.transform.localPosition - offset;

        var clipOffset = panel.clipOffset;
        clipOffset.y += offset.y;
        panel.clipOffset = clipOffset;
    }

    public void HeaderButtonPressed(SWARMPEDIA_SECTION section)
    {
        var key = CollapsePrefKeyForSection(section);
        var oldValue = PlayerPrefs.GetInt(key, 0) == 1;
        // Flips the stored flag, then rebuilds the whole list rather than only this section.
        PlayerPrefs.SetInt(key, oldValue ? 0 : 1);
        
        ReAddAllItems();
    }
    
    private IEnumerator _FixTable()
    {
        ItemsTable.Reposition();
        // Layout runs now and again one frame later, and the scroll view is reset and shifted only
        // after the second pass, so header positions come from that pass.
        yield return 0;
        ItemsTable.Reposition();
        
        var sv = ItemsTable.GetComponentInParent<UIScrollView>();
        sv.ResetPosition();

        var seenControlsEntries = GS.GetIntPlayerPref(PLAYER_PREFERENCE.SEEN_CONTROLS_SWARMPEDIA_ENTRIES, 0);
        // The first opening jumps to CONTROLS and records that it did. Later openings jump to the
        // section of the screen being shown, and screens without a case only log a warning.
        if (seenControlsEntries == 0)
        {
            ShiftToSection(SWARMPEDIA_SECTION.CONTROLS);
            GS.SetIntPlayerPref(PLAYER_PREFERENCE.SEEN_CONTROLS_SWARMPEDIA_ENTRIES, 1);
        }
        else
        {
            var sType = Singleton<GlobalUIController>.Instance.CurrentScreenController.ScreenResourceType;
            switch (sType)
            {
                case RESOURCE_TYPE.LARVAE:
                    ShiftToSection(SWARMPEDIA_SECTION.LARVAE);
                    break;
                case RESOURCE_TYPE.MEAT:
                    ShiftToSection(SWARMPEDIA_SECTION.MEAT);
                    break;
                case RESOURCE_TYPE.TERRITORY:
                    ShiftToSection(SWARMPEDIA_SECTION.TERRITORY);
                    break;
                case RESOURCE_TYPE.ENERGY:
                    ShiftToSection(SWARMPEDIA_SECTION.ENERGY);
                    break;
                case RESOURCE_TYPE.MUTAGEN:
                    ShiftToSection(SWARMPEDIA_SECTION.MUTAGEN);
                    break;
                default:
                    Debug.LogWarning("Unhandled Swarmpedia Section");
                    break;
            }
        }
    }

    public override void ReturnToPool()
    {
        ReturnExistingItems();
        base.ReturnToPool();
    }
}
