/*
 * Holds one upgrade's level and how its availability is displayed, saved through ISerializable
 * under one-letter keys. UpgradeAvailable is not saved; owning units recompute it in
 * UpdateUpgradeAvailableState.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class UpgradeItem : ISerializable
{
    public UPGRADE_TYPE UpgradeType;
    public int Count;
    public UPGRADE_AVAILABILITY_TREATMENT UpgradeAvailabilityTreatment;
    public bool UpgradeAvailable;

    public UpgradeItem(UPGRADE_TYPE upgradeType, int count = 0)
    {
        this.UpgradeType = upgradeType;
        this.Count = count;
        // New upgrades default to showing their availability indicator.
        this.UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.SHOWN;
    }

    UpgradeItem(SerializationInfo info, StreamingContext context)
    {
        UpgradeType = (UPGRADE_TYPE) info.GetValue("U", typeof(UPGRADE_TYPE));
        Count = (int) info.GetValue("C", typeof(int));

        try
        {
            UpgradeAvailabilityTreatment =
                (UPGRADE_AVAILABILITY_TREATMENT) info.GetValue("T", typeof(UPGRADE_AVAILABILITY_TREATMENT));
        }
        catch (Exception)
        {
            // Saves written without "T" load as SHOWN, the same default the public constructor
            // uses.
            UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.SHOWN;
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Keys must match those read by the deserialization constructor.
        info.AddValue("U", UpgradeType);
        info.AddValue("C", Count);
        info.AddValue("T", UpgradeAvailabilityTreatment);
    }
}
