/*
 * Notification for a newly unlocked unit. Init shows the unit's sprite and the base sprite of the
 * resource screen the unit belongs to. It builds the label from a category word followed by the
 * unit name in green. The StringBuilder is kept between pooled uses, so it is emptied at the start
 * of each Init.
 */
using System.Text;
using UnityEngine;

public class NewUnitNotificationController : NotificationController
{
    public UILabel UnitUnlockedLabel;
    public UISprite UnitSprite;
    public UISprite ScreenResourceSprite;
    /// <summary>
    /// Reused on every Init instead of allocating a new builder; setting Length to 0 empties it.
    /// </summary>
    private readonly StringBuilder sb = new StringBuilder();

    public override void Init(Notification n)
    {
        var newunitNotification = (NewUnitNotification)n;
        sb.Length = 0;
        UnitSprite.spriteName = newunitNotification.UnitData.AssetName;
        UnitSprite.atlas = Singleton<GlobalUIController>.Instance.AtlasForUIAtlasType(newunitNotification.UnitData.UIAtlas);
        switch (newunitNotification.ResourceType)
        {
            // Larvae units get no category word, so the label is only the coloured name.
            case RESOURCE_TYPE.LARVAE:
                ScreenResourceSprite.spriteName = GameData.LarvaeUnits.Find(i => i.UnitType == LARVAE_UNIT_TYPE.LARVA).AssetName;
                break;
            case RESOURCE_TYPE.MEAT:
                sb.Append("meat unit ");
                ScreenResourceSprite.spriteName = GameData.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.MEAT).AssetName;
                break;
            case RESOURCE_TYPE.TERRITORY:
                sb.Append("territory unit ");
                ScreenResourceSprite.spriteName = GameData.TerritoryUnits.Find(i => i.UnitType == TERRITORY_UNIT_TYPE.TERRITORY).AssetName;
                break;
            case RESOURCE_TYPE.ENERGY:
                // Energy unlocks can be abilities or energy units; the cast requires UnitData to
                // be EnergyUnitData for this resource type.
                var eud = (EnergyUnitData)newunitNotification.UnitData;
                switch (eud.UnitType)
                {
                    case ENERGY_UNIT_TYPE.LARVA_RUSH:
                    case ENERGY_UNIT_TYPE.SWARMWARP:
                    case ENERGY_UNIT_TYPE.MEAT_RUSH:
                    case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                    case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                    case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                        sb.Append("ability ");
                        break;
                    case ENERGY_UNIT_TYPE.NIGHTBUG:
                    case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                    case ENERGY_UNIT_TYPE.BAT:
                        sb.Append("energy unit ");
                        // Energy unit types not listed above add no word, which leaves only the
                        // name.
                        break;
                }
                ScreenResourceSprite.spriteName = GameData.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.ENERGY).AssetName;
                break;
            case RESOURCE_TYPE.MUTAGEN:
                sb.Append("mutation ");
                ScreenResourceSprite.spriteName = GameData.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE).AssetName;
                break;
            case RESOURCE_TYPE.INVASION:
                sb.Append("Swarm Boss ");
                // Invasion uses a fixed sprite name instead of looking up a unit.
                ScreenResourceSprite.spriteName = "challenge";
                break;
            // Any other resource type throws before the label is set.
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        // An NGUI colour tag: the name after it is drawn in green, while the category word before
        // it keeps the label's own colour.
        sb.Append("[22FF22]");
        sb.Append(newunitNotification.UnitData.Name);
        UnitUnlockedLabel.text = sb.ToString();
        base.Init(n);
    }
}
