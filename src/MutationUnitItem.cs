/*
 * Holds one mutagen or mutation unit, which produces nothing: its per-tick and production hooks
 * are empty. Its effect comes from Benefit, a per-type curve over Count that is cached until Count
 * changes. Mutations unlock once the mutagen's ascension upgrade has been bought, and the inactive
 * mutagen is never shown. Only the active mutagen carries an ascension upgrade, which becomes
 * available when rocket fuel covers the ascension cost. Save data holds the count, type, active
 * flag and that upgrade.
 */
using System;
using System.Collections.Generic;
using Quadruple;
using UnityEngine;

[Serializable]
public class MutationUnitItem : UnitItem, System.Runtime.Serialization.ISerializable
{
    public MUTATION_UNIT_TYPE UnitType;
    public bool Active;
    public UpgradeItem AscensionUpgrade;
    /// <summary>
    /// Benefit cache keyed on the count it was computed for. The starting value of -1 makes the
    /// first call with any other count compute the benefit.
    /// </summary>
    private Quad _cachedBenefit;
    private Quad _cachedCountForBenefit = -1;

    public override List<UpgradeItem> Upgrades
    {
        get
        {
            if (_upgrades == null)
            {
                _upgrades = new List<UpgradeItem>();
                // Only units created with an ascension upgrade list one, and the list is built
                // once.
                if (AscensionUpgrade != null) _upgrades.Add(AscensionUpgrade);
            }

            return _upgrades;
        }
    }

    public override bool Unlocked
    {
        get
        {
            // Reveal-all mode shows every type except MUTAGEN_INACTIVE, which stays hidden even
            // then.
            if (GlobalUIController.Instance.RevealAllUnits && UnitType != MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE) return true;
            bool ret;
            switch (UnitType)
            {
                case MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE:
                    ret = true;
                    break;
                case MUTATION_UNIT_TYPE.MUTATION_BAT:
                case MUTATION_UNIT_TYPE.MUTATION_CLONES:
                case MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS:
                case MUTATION_UNIT_TYPE.MUTATION_RUSHES:
                case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
                case MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA:
                case MUTATION_UNIT_TYPE.MUTATION_DRONE:
                case MUTATION_UNIT_TYPE.MUTATION_LARVA:
                case MUTATION_UNIT_TYPE.MUTATION_META:
                case MUTATION_UNIT_TYPE.MUTATION_TERRITORY:
                    // All listed mutations unlock together once the mutagen's ascension upgrade
                    // has been bought at least once.
                    ret = GS.Mutagen.AscensionUpgrade.Count > 0;
                    break;
                case MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE:
                    ret = false;
                    break;
                default:
                    // Unknown types throw rather than defaulting to locked.
                    throw new ArgumentOutOfRangeException();
            }

            // Notifies only on the change to unlocked. The flag is set before the reset so that a
            // nested read of Unlocked does not notify again.
            if (ret && !_unlocked)
            {
                Debug.Log(">>> " + UnitData.Name + " unlocked");
                NotificationsController.Instance.AddNewUnitNotification(UnitData, RESOURCE_TYPE.MUTAGEN);
                if (GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.MUTAGEN)
                {
                    _unlocked = true;
                    GlobalUIController.Instance.CurrentScreenController.ResetScreenItems();
                }
            }

            _unlocked = ret;
            return _unlocked;
        }
    }

    public override UnitData UnitData => _unitData = _unitData ?? GameData.MutationUnits.Find(i => i.UnitType == UnitType);

    public override PLAYER_STAT_TYPE PlayerStatType
    {
        get
        {
            // Only MUTAGEN_ACTIVE maps to a stat. Other types stay NONE and repeat the switch on
            // every read.
            if (_playerStatType != PLAYER_STAT_TYPE.NONE) return _playerStatType;
            switch (UnitType)
            {
                case MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE:
                    _playerStatType = PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED;
                    break;
                default:
                    _playerStatType = PLAYER_STAT_TYPE.NONE;
                    break;
            }

            return _playerStatType;
        }
    }

    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        // Count is saved as text to keep the full Quad value.
        info.AddValue("C", Count.ToString());
        info.AddValue("U", UnitType);
        info.AddValue("A", Active);
        info.AddValue("Q", AscensionUpgrade);
    }

    private MutationUnitItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        Count = Quad.Parse((string)info.GetValue("C", typeof(string)));
        UnitType = (MUTATION_UNIT_TYPE)info.GetValue("U", typeof(MUTATION_UNIT_TYPE));
        Active = (bool)info.GetValue("A", typeof(bool));
        // A missing or unconvertible Q entry makes GetValue throw, which leaves the unit without
        // an ascension upgrade.
        try
        {
            AscensionUpgrade = (UpgradeItem)info.GetValue("Q", typeof(UpgradeItem));
        }
        catch (Exception)
        {
            AscensionUpgrade = null;
        }
    }


    public MutationUnitItem(MUTATION_UNIT_TYPE unitType, UpgradeItem ascensionUpgrade = null, int count = 0)
    {
        UnitType = unitType;
        AscensionUpgrade = ascensionUpgrade;
        Count = count;
    }

    public override void UpdateUpgradeAvailableState()
    {
        base.UpdateUpgradeAvailableState();
        // Only the active mutagen has an ascension upgrade. For other types AscensionUpgrade may
        // be null and is not touched.
        if (UnitType != MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE) return;
        AscensionUpgrade.UpgradeAvailable = GS.RocketFuel >= GS.AscensionCost;
        UpgradeAvailable = AscensionUpgrade.UpgradeAvailable;
        // Unlike meat units, the badge shows only when the treatment is SHOWN, not for the default
        // value.
        ShowUpgradeAvailable = AscensionUpgrade.UpgradeAvailable && AscensionUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.SHOWN;
    }


    /// <summary>
    /// Mutation units neither grow over time nor produce, so these overrides do nothing.
    /// </summary>
    public override void ProcessGameTime(float deltaTime)
    {
    }

    public override void UpdateSingleProductionPerSecond()
    {
    }

    public override void UpdateTotalProductionPerSecond()
    {
    }

    public Quad Benefit()
    {
        // Example: after a call at Count 5, later calls at 5 return the cached value, while a call
        // at 6 recomputes and re-caches.
        if (_cachedCountForBenefit == Count) return _cachedBenefit;

        _cachedCountForBenefit = Count;
        Quad retVal = 0;
        // Each type picks an SBUtils curve with fixed parameters. MUTATION_DRONE and MUTATION_META
        // share the same parameters.
        switch (UnitType)
        {
            case MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE:
                retVal = SBUtils.LogStatCalc(Count, .001f, 2, 1f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_BAT:
                retVal = SBUtils.LogStatCalc(Count, .1f, 10, 1f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_CLONES:
                retVal = SBUtils.LogStatCalc(Count, 1, 10, 1.8f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS:
                retVal = SBUtils.LogStatCalc(Count, 1, 10, 2f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_RUSHES:
                retVal = SBUtils.LogStatCalc(Count, 1, 10, 3f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
                retVal = SBUtils.AsympStatCalc(Count, 5, .001f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA:
                retVal = SBUtils.AsympStatCalc(Count, 2, .0005f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_DRONE:
                retVal = SBUtils.LogStatCalc(Count, .1f, 10, .5f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_LARVA:
                retVal = SBUtils.LogStatCalc(Count, 1, 10, 1f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_META:
                retVal = SBUtils.LogStatCalc(Count, .1f, 10, .5f);
                break;
            case MUTATION_UNIT_TYPE.MUTATION_TERRITORY:
                retVal = SBUtils.ExpStatCalc(Count, .2f, .001f);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        _cachedBenefit = retVal;
        return retVal;
    }
}
