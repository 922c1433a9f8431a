using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Quadruple;
using UnityEngine;

/// <summary>
/// Shared game rules and helpers: upgrade costs, buy quantities, stat curves, time and version
/// text, leaderboard packing, token replacement and button colours.
/// </summary>
public static class SBUtils
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // Leaderboard values keep six significant digits: packed = 1 + exponent * SPAN + (digits - 100000).
    private const int LEADERBOARD_DIGITS_SPAN = 900000;

    private static readonly Regex unitToken = new Regex(@"\$([A-Z][A-Z_]*)");

    #region Costs and quantities

    /// <summary>
    /// The price of buying levels more levels of an upgrade whose level L costs
    /// startingCost * multiplier * ratio^L, when currentLevel levels are owned and
    /// additionalLevels more are bought first. For example Hatcheries (300, ratio 10) from level 0:
    /// one level costs 300, two cost 300 + 3000 = 3300.
    /// </summary>
    public static Quad UpgradeCost(Quad levels, double startingCost, int currentLevel, double ratio, Quad additionalLevels = default(Quad), double multiplier = 1d)
    {
        if (levels <= 0) return Quad.Zero;

        Quad first = startingCost * multiplier * Quad.Pow(ratio, currentLevel + (double)additionalLevels);
        if (ratio == 1d) return first * levels;
        // The geometric series first * (1 + ratio + ... + ratio^(levels - 1)).
        return first * (Quad.Pow(ratio, (double)levels) - 1) / (ratio - 1d);
    }

    /// <summary>
    /// The quantity the button's buy-quantity setting asks for, when maxPossible can be afforded:
    /// a percentage of maxPossible, rounded down but at least 1 while 1 is affordable; a fixed
    /// number (whether affordable or not, the caller checks); or "up to N" (shown "@N"), which
    /// buys what brings currentCount up to N, as far as maxPossible allows.
    /// </summary>
    public static Quad DesiredGivenMaxPossible(Quad maxPossible, ScreenButtonBuyQtyInfo info, Quad currentCount = default(Quad))
    {
        if (maxPossible < 0) maxPossible = Quad.Zero;

        switch (info.SelectedBuyQtyPreference)
        {
            case BUY_QTY_PREFERENCE.PERCENTAGE:
            case BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE:
            {
                Quad share = Quad.Floor(maxPossible * info.SelectedQty / 100);
                return share < 1 && maxPossible >= 1 ? (Quad)1 : share;
            }
            case BUY_QTY_PREFERENCE.CUSTOM_INTEGER:
                return info.SelectedQty;
            case BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER:
                return Quad.Floor(Quad.Max(0, Quad.Min(maxPossible, info.SelectedQty - currentCount)));
            default:
                // SET_CUSTOM_QTY only opens the entry panel; it is never the selected setting.
                return Quad.Zero;
        }
    }

    /// <summary>
    /// Mutagen to activate the next mutation when activeMutations are active: 1000, then ten
    /// times more for each active one.
    /// </summary>
    public static Quad MutationUnlockCost(int activeMutations)
    {
        return 1000 * Quad.Pow(10, Math.Max(0, activeMutations));
    }

    #endregion

    #region Stat curves (each is 1 at a count of 0)

    /// <summary>
    /// Rises from 1 towards the cap a, closing the gap by the share b per unit of count:
    /// 1 + (a - 1) * (1 - e^(-b * count)).
    /// </summary>
    public static Quad AsympStatCalc(Quad count, double a, double b)
    {
        double c = Math.Max(0d, (double)count);
        return 1d + (a - 1d) * (1d - Math.Exp(-b * c));
    }

    /// <summary>
    /// Grows with the logarithm of the count: 1 + c * log_b(1 + a * count).
    /// </summary>
    public static Quad LogStatCalc(Quad count, double a, double b, double c)
    {
        if (count <= 0) return 1;
        return 1d + c * Quad.Log10(1 + count * a) / Math.Log10(b);
    }

    /// <summary>
    /// Grows as a power of the count: (1 + b * count)^a.
    /// </summary>
    public static Quad ExpStatCalc(Quad count, double a, double b)
    {
        if (count <= 0) return 1;
        return Quad.Pow(1 + count * b, a);
    }

    #endregion

    #region Time, versions, leaderboards

    /// <summary>
    /// A duration as its two largest units: "45s", "2m 5s", "3h 0m", "1d 4h", "2y 30d".
    /// Past 1000 years only the years are shown, through MegaFormat.
    /// </summary>
    public static string FormatSecondsAsTimeString(double seconds)
    {
        if (double.IsNaN(seconds) || double.IsInfinity(seconds)) return "forever";
        if (seconds < 0) seconds = 0;

        double years = Math.Floor(seconds / 31536000d);
        if (years >= 1000) return NumberFormatting.MegaFormat(years) + "y";

        long whole = (long)Math.Floor(seconds);
        long y = whole / 31536000;
        long d = whole % 31536000 / 86400;
        long h = whole % 86400 / 3600;
        long m = whole % 3600 / 60;
        long s = whole % 60;

        if (y > 0) return y + "y " + d + "d";
        if (d > 0) return d + "d " + h + "h";
        if (h > 0) return h + "h " + m + "m";
        if (m > 0) return m + "m " + s + "s";
        return s + "s";
    }

    public static string FormatSecondsAsTimeString(Quad seconds)
    {
        return FormatSecondsAsTimeString((double)seconds);
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC. A date of unspecified kind is taken as local time.
    /// </summary>
    public static double ConvertToUnixTimestamp(DateTime date)
    {
        return (date.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }

    /// <summary>
    /// The UTC date for Unix seconds.
    /// </summary>
    public static DateTime ConvertFromUnixTimestamp(double timestamp)
    {
        return UnixEpoch.AddSeconds(timestamp);
    }

    /// <summary>
    /// Packs a number into a leaderboard int that sorts as the numbers do: six significant digits
    /// and the decimal exponent. Whole numbers below a million come back exactly; anything below 1
    /// packs to 0, and numbers past 1e2385 to int.MaxValue.
    /// </summary>
    public static int LeaderboardValueFromQuad(Quad value)
    {
        if (!(value >= 1)) return 0;
        if (Quad.IsInfinity(value)) return int.MaxValue;

        long exponent = (long)Math.Floor(Quad.Log10(value));
        long digits = LeaderboardDigits(value, exponent);
        if (digits >= 1000000)
        {
            exponent++;
            digits = LeaderboardDigits(value, exponent);
        }
        else if (digits < 100000)
        {
            exponent--;
            digits = LeaderboardDigits(value, exponent);
        }

        long packed = 1 + exponent * LEADERBOARD_DIGITS_SPAN + (digits - 100000);
        return packed > int.MaxValue ? int.MaxValue : (int)packed;
    }

    /// <summary>
    /// The number a leaderboard int stands for (see LeaderboardValueFromQuad).
    /// </summary>
    public static Quad QuadFromLeaderboardValue(int leaderboardValue)
    {
        if (leaderboardValue <= 0) return Quad.Zero;

        int p = leaderboardValue - 1;
        int exponent = p / LEADERBOARD_DIGITS_SPAN;
        Quad digits = p % LEADERBOARD_DIGITS_SPAN + 100000;
        return exponent >= 5 ? digits * Quad.Pow(10, exponent - 5) : digits / Quad.Pow(10, 5 - exponent);
    }

    // The first six digits of value, when its decimal exponent is exponent. The nudge keeps a
    // power of ten that is a hair off (1e400 read as 99999.99999...) from losing its last digit.
    private static long LeaderboardDigits(Quad value, long exponent)
    {
        Quad scaled = exponent >= 5 ? value / Quad.Pow(10, exponent - 5) : value * Quad.Pow(10, 5 - exponent);
        return (long)Quad.Floor(scaled * (1 + 1e-12));
    }

    /// <summary>
    /// "1.5.6" gives { 1, 5, 6 }. Parts that are not numbers count as 0 (a leading "v" and
    /// trailing letters are ignored), and missing parts up to the third are 0.
    /// </summary>
    public static int[] VersionNumbersFromString(string version)
    {
        var numbers = new List<int>();
        if (!string.IsNullOrEmpty(version))
        {
            foreach (string part in version.Trim().TrimStart('v', 'V').Split('.'))
            {
                string digits = new string(part.Trim().TakeWhile(char.IsDigit).ToArray());
                int number;
                numbers.Add(int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out number) ? number : 0);
            }
        }
        while (numbers.Count < 3)
        {
            numbers.Add(0);
        }
        return numbers.ToArray();
    }

    /// <summary>
    /// Whether version is later than the running game's (DataController.GameVersion), comparing
    /// the numbers part by part. A null or empty version is not newer.
    /// </summary>
    public static bool VersionIsNewerThanCurrent(string version)
    {
        if (string.IsNullOrEmpty(version) || version.Trim().Length == 0) return false;

        int[] other = VersionNumbersFromString(version);
        int[] current = VersionNumbersFromString(Singleton<DataController>.Instance.GameVersion);
        for (int i = 0; i < Math.Max(other.Length, current.Length); i++)
        {
            int a = i < other.Length ? other[i] : 0;
            int b = i < current.Length ? current[i] : 0;
            if (a != b) return a > b;
        }
        return false;
    }

    /// <summary>
    /// Whether another game state (a cloud save) is further on than the current one, judged on
    /// what the cloud-load panel shows, in this order: ascensions, achievements earned, gold bugs
    /// captured, shards earned, then crystals held. The first that differs decides.
    /// </summary>
    public static bool GameStateHasMoreProgressThanCurrent(GameState other)
    {
        if (other == null) return false;
        GameState current = Singleton<DataController>.Instance.GS;
        if (current == null) return true;

        Quad[] theirs = ProgressMeasures(other);
        Quad[] ours = ProgressMeasures(current);
        for (int i = 0; i < theirs.Length; i++)
        {
            if (theirs[i] != ours[i]) return theirs[i] > ours[i];
        }
        return false;
    }

    private static Quad[] ProgressMeasures(GameState gs)
    {
        return new[]
        {
            StatOf(gs, PLAYER_STAT_TYPE.ASCENSIONS),
            (Quad)(gs.AchievementItems == null ? 0 : gs.AchievementItems.Count(a => a.DateEarned > 0d)),
            StatOf(gs, PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED),
            StatOf(gs, PLAYER_STAT_TYPE.SHARDS_EARNED),
            gs.Crystal == null ? Quad.Zero : gs.Crystal.Count
        };
    }

    private static Quad StatOf(GameState gs, PLAYER_STAT_TYPE statType)
    {
        int i = (int)statType;
        return gs.PlayerStats != null && i < gs.PlayerStats.Count ? gs.PlayerStats[i] : Quad.Zero;
    }

    #endregion

    #region Game data lookups and text

    /// <summary>
    /// The elixir a shop id sells (one elixir or a bundle of the same kind); null for other ids.
    /// </summary>
    public static ElixirData ElixirDataForIAPID(string iapId)
    {
        ELIXIR_TYPE elixirType;
        switch (iapId)
        {
            case Constants.IAPID_ELIXIR_WOOHOO:
            case Constants.IAPID_ELIXIRS_WOOHOO:
                elixirType = ELIXIR_TYPE.WOOHOO;
                break;
            case Constants.IAPID_ELIXIR_FEAST:
            case Constants.IAPID_ELIXIRS_FEAST:
                elixirType = ELIXIR_TYPE.FEAST;
                break;
            case Constants.IAPID_ELIXIR_RAGE:
            case Constants.IAPID_ELIXIRS_RAGE:
                elixirType = ELIXIR_TYPE.RAGE;
                break;
            case Constants.IAPID_ELIXIR_CONDUIT:
            case Constants.IAPID_ELIXIRS_CONDUIT:
                elixirType = ELIXIR_TYPE.CONDUIT;
                break;
            case Constants.IAPID_ELIXIR_WARPER:
            case Constants.IAPID_ELIXIRS_WARPER:
                elixirType = ELIXIR_TYPE.WARPER;
                break;
            default:
                return null;
        }
        return GameData.Elixirs.Find(e => e.ElixirType == elixirType);
    }

    /// <summary>
    /// The unit a statistic counts (drones for DRONES_HATCHED, meat for MEAT_GENERATED ...);
    /// null for statistics of no single unit.
    /// </summary>
    public static UnitData UnitDataForPlayerStatType(PLAYER_STAT_TYPE statType)
    {
        // Items of no statistic name NONE; an invasion unit names the stat of the unit it mirrors, which comes first.
        if (statType == PLAYER_STAT_TYPE.NONE) return null;
        UnitItem item = DataController.Instance.GS.AllUnitItems.Find(u => u.PlayerStatType == statType);
        return item == null ? null : item.UnitData;
    }

    /// <summary>
    /// Replaces unit tokens in dialog and shop text with the unit's name in the current language:
    /// "$" and the unit type gives the name ("$DRONE" gives "Drone"), with an "S" added the
    /// plural ("$DRONES" gives "Drones"). Types are looked up among the meat, larvae, territory,
    /// energy and mutation units in that order; other "$" words are left as they are.
    /// </summary>
    public static string ReplaceTokensInString(string text)
    {
        if (string.IsNullOrEmpty(text) || text.IndexOf('$') < 0) return text;

        return unitToken.Replace(text, match =>
        {
            string token = match.Groups[1].Value;
            string singular = token.EndsWith("S", StringComparison.Ordinal) ? token.Substring(0, token.Length - 1) : null;
            foreach (Func<string, UnitData> find in unitFinders)
            {
                UnitData unit = find(token);
                if (unit != null) return unit.Name;
                unit = singular == null ? null : find(singular);
                if (unit != null) return unit.Plural;
            }
            return match.Value;
        });
    }

    private static readonly Func<string, UnitData>[] unitFinders =
    {
        name => FindUnitData(GameData.MeatUnits, u => u.UnitType, name),
        name => FindUnitData(GameData.LarvaeUnits, u => u.UnitType, name),
        name => FindUnitData(GameData.TerritoryUnits, u => u.UnitType, name),
        name => FindUnitData(GameData.EnergyUnits, u => u.UnitType, name),
        name => FindUnitData(GameData.MutationUnits, u => u.UnitType, name)
    };

    // The row whose unit type is named typeName, if that name is a member of the type.
    private static UnitData FindUnitData<TData, TType>(List<TData> units, Func<TData, TType> unitType, string typeName)
        where TData : UnitData where TType : struct
    {
        TType parsed;
        if (units == null || !Enum.IsDefined(typeof(TType), typeName) || !Enum.TryParse(typeName, out parsed)) return null;
        return units.Find(u => unitType(u).Equals(parsed));
    }

    /// <summary>
    /// 1 gives "I", 4 "IV", 14 "XIV", 2024 "MMXXIV"; 0 and below give an empty string.
    /// </summary>
    public static string RomanNumeralsForInt(int number)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        var sb = new StringBuilder();
        for (int i = 0; i < values.Length && number > 0; i++)
        {
            while (number >= values[i])
            {
                sb.Append(numerals[i]);
                number -= values[i];
            }
        }
        return sb.ToString();
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Gives the button a normal colour, with hover a little lighter and pressed a little darker,
    /// and shows it (at once when instant, else as the button's own colour change does).
    /// </summary>
    public static void SetDefaultButtonColors(UIButton button, Color color, bool instant = false)
    {
        button.defaultColor = color;
        button.hover = color.LightenColor(0.1f);
        button.pressed = color.DarkenColor(0.1f);
        button.UpdateColor(instant);
    }

    /// <summary>
    /// One colour for the normal, hover and pressed states, shown at once.
    /// </summary>
    public static void SetAllButtonColors(UIButton button, Color color)
    {
        button.defaultColor = color;
        button.hover = color;
        button.pressed = color;
        button.UpdateColor(true);
    }

    #endregion
}
