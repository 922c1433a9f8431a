/*
 * Holds the player's stock of one elixir kind: how many are owned and how much effect time is
 * left. The serializer saves it under the short keys "C", "E" and "D". Static elixir data and the
 * two stat identifiers are looked up from ElixirType on first read and then cached in fields.
 * Count changes go through AdjustCountAndAcquireStat. A gain there bumps the acquisition stat,
 * tells the elixir menu and can show a notification, while a loss only lowers the count.
 * TooltipDescription builds colored markup text from the cached data.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class ElixirItem : ISerializable
{
    public ELIXIR_TYPE ElixirType;
    public int Count;
    public float Duration;
    
    /// <summary>
    /// Null until ElixirData is first read.
    /// </summary>
    ElixirData _elixirData;
    /// <summary>
    /// NONE means "not yet resolved"; the getters below fill each of these on first use.
    /// </summary>
    protected PLAYER_STAT_TYPE _consumeStatType = PLAYER_STAT_TYPE.NONE;
    protected PLAYER_STAT_TYPE _acquireStatType = PLAYER_STAT_TYPE.NONE;

    public ElixirItem(ELIXIR_TYPE elixirType, int count = 0, float duration = 0f)
    {
        ElixirType = elixirType;
        Count = count;
        Duration = duration;
    }
    /// <summary>
    /// Deserialization constructor. Field initializers still run, so both stat fields start as NONE
    /// and the data cache starts as null, to be resolved again on demand.
    /// </summary>
    ElixirItem(SerializationInfo info, StreamingContext context)
    {
        Count = (int) info.GetValue("C", typeof(int));
        ElixirType = (ELIXIR_TYPE) info.GetValue("E", typeof(ELIXIR_TYPE));
        Duration = (float) info.GetValue("D", typeof(float));
    }
    
    /// <summary>
    /// Returns the first GameData.Elixirs entry with a matching type. If none matches, the cache
    /// stays null and the search repeats on the next read.
    /// </summary>
    public ElixirData ElixirData
    {
        get
        {
            _elixirData = _elixirData ?? GameData.Elixirs.Find(i => i.ElixirType == ElixirType);
            return _elixirData;
        }
    }
    /// <summary>
    /// Only WOOHOO, FEAST, RAGE, CONDUIT and WARPER map to a CONSUMED stat; any other type throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public PLAYER_STAT_TYPE ConsumeStatType
    {
        get
        {
            if (_consumeStatType != PLAYER_STAT_TYPE.NONE) return _consumeStatType;
            
            switch (ElixirType)
            {
                case ELIXIR_TYPE.WOOHOO:
                    _consumeStatType = PLAYER_STAT_TYPE.WOOHOO_ELIXIRS_CONSUMED;
                    break;
                case ELIXIR_TYPE.FEAST:
                    _consumeStatType = PLAYER_STAT_TYPE.FEAST_ELIXIRS_CONSUMED;
                    break;
                case ELIXIR_TYPE.RAGE:
                    _consumeStatType = PLAYER_STAT_TYPE.RAGE_ELIXIRS_CONSUMED;
                    break;
                case ELIXIR_TYPE.CONDUIT:
                    _consumeStatType = PLAYER_STAT_TYPE.CONDUIT_ELIXIRS_CONSUMED;
                    break;
                case ELIXIR_TYPE.WARPER:
                    _consumeStatType = PLAYER_STAT_TYPE.WARPER_ELIXIRS_CONSUMED;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return _consumeStatType;
        }
    }
    /// <summary>
    /// Same five-way mapping, but to ACQUIRED stats; AdjustCountAndAcquireStat reads it on every
    /// gain.
    /// </summary>
    public PLAYER_STAT_TYPE AcquireStatType
    {
        get
        {
            if (_acquireStatType != PLAYER_STAT_TYPE.NONE) return _acquireStatType;
            
            switch (ElixirType)
            {
                case ELIXIR_TYPE.WOOHOO:
                    _acquireStatType = PLAYER_STAT_TYPE.WOOHOO_ELIXIRS_ACQUIRED;
                    break;
                case ELIXIR_TYPE.FEAST:
                    _acquireStatType = PLAYER_STAT_TYPE.FEAST_ELIXIRS_ACQUIRED;
                    break;
                case ELIXIR_TYPE.RAGE:
                    _acquireStatType = PLAYER_STAT_TYPE.RAGE_ELIXIRS_ACQUIRED;
                    break;
                case ELIXIR_TYPE.CONDUIT:
                    _acquireStatType = PLAYER_STAT_TYPE.CONDUIT_ELIXIRS_ACQUIRED;
                    break;
                case ELIXIR_TYPE.WARPER:
                    _acquireStatType = PLAYER_STAT_TYPE.WARPER_ELIXIRS_ACQUIRED;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return _acquireStatType;
        }
    }
    
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Count is written as its string text.
        info.AddValue("C", Count.ToString());
        info.AddValue("E", ElixirType);
        info.AddValue("D", Duration);
    }
    
    /// <summary>
    /// A zero delta does nothing. A negative delta only lowers Count, with no stat, menu or
    /// notification update, and nothing here stops Count from going below zero.
    /// </summary>
    public void AdjustCountAndAcquireStat(int delta, bool notifyPlayer = false)
    {
        if (delta == 0) return;
        
        Count += delta;
        
        if (delta > 0)
        {
            Singleton<DataController>.Instance.GS.AdjustPlayerStat(AcquireStatType, delta);
            Singleton<ElixirMenuController>.Instance.ElixirItemCountChanged(this);
            
            if (notifyPlayer)
            {
                // Singular or plural depends on delta: 1 gives "Elixir Gained" and a body ending
                // "elixir.", while 3 gives "Elixirs Gained" and "elixirs.". The amount is wrapped
                // in a color tag closed by "[-]".
                string title = $"Elixir{(delta == 1 ? string.Empty : "s")} Gained";
                string body = $"Added [22FF22]+{NumberFormatting.MegaFormat(delta, true)}[-] {ElixirData.ElixirName} elixir{(delta == 1 ? "." : "s.")}";
                Singleton<NotificationsController>.Instance.SpawnGenericNotification(title, body, ElixirData.AssetName, UI_ATLAS.ONE);
            }
        }
    }
    /// <summary>
    /// Builds the name line, then the description, then the owned count, which gets one color tag
    /// when above zero and another when zero or less.
    /// </summary>
    public string TooltipDescription()
    {
        string elixirColor = $"[22FF22]{ElixirData.ElixirName} Elixir";
        string tooltip =
            $"{elixirColor}[-]\n" +
            $"{ElixirData.FormattedElixirDescription()}" +
            $"\n\nOwned: {(Count > 0 ? "[22FF22]" : "[FF5050]")}{NumberFormatting.MegaFormat(Count, true)}";
        return tooltip;
    }
}
