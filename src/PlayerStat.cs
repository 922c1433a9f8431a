/*
 * Stores one player statistic as a type and a Quad value. The value is saved as text and parsed
 * back with Quad.Parse so large numbers survive a save.
 */
using System;
using Quadruple;

[Serializable]
public class PlayerStat : System.Runtime.Serialization.ISerializable
{
    public PLAYER_STAT_TYPE StatType;
    public Quad StatValue;


    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        info.AddValue("T", StatType);
        info.AddValue("V", StatValue.ToString());
    }

    private PlayerStat(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        StatType = (PLAYER_STAT_TYPE)info.GetValue("T", typeof(PLAYER_STAT_TYPE));
        StatValue = Quad.Parse((string)info.GetValue("V", typeof(string)));
    }

    /// <summary>
    /// The double argument is converted to Quad when it is assigned.
    /// </summary>
    public PlayerStat(PLAYER_STAT_TYPE statType, double value)
    {
        StatType = statType;
        StatValue = value;
    }
}
