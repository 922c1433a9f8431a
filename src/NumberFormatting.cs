using System;
using System.Globalization;
using Quadruple;

/// <summary>
/// Turns the game's numbers into short text in the player's chosen notation.
///
/// Under 1000 a number is written out: as a whole number (rounded down) by default, or with up
/// to two decimals (three below 1) when the caller asks not to round it. From 1000 up it is cut to
/// four significant digits, rounded half away from zero, with trailing zeros dropped, and written
/// in the notation:
///   SHORT_SCALE   8.999K, 12.5M, 1.235Qa ... up to Ce (1e303); unabbreviated "12.5 million"
///   SCIENTIFIC    8.999e3, 1.25e7
///   ENGINEERING   8.999e3, 12.5e6 (exponent a multiple of 3)
///   TWO_LETTER    8.999K, 12.5M, 1.2B, 4T, then 1aa, 1ab ... 1zz (1e2040)
/// Without decimals the four digits become a whole number of the unit (9K, 13M). Past the largest
/// magnitude a notation names, and for infinities, the text is "Zounds!".
/// </summary>
public static class NumberFormatting
{
    public static NUMBER_FORMAT_NOTATION NumberFormatNotation;

    /// <summary>
    /// Short-scale suffixes from 1e3 up: entry i stands for 10^(3 * (i + 1)), so K is 0, M 1, B 2.
    /// No two entries differ only by case, since typed suffixes are matched ignoring case.
    /// </summary>
    public static string[] shortScaleAbreviatedSuffixes;

    /// <summary>
    /// Two-letter suffixes from 1e3 up, indexed as shortScaleAbreviatedSuffixes: K, M, B, T,
    /// then aa, ab ... az, ba ... zz.
    /// </summary>
    public static string[] twoLetterSuffixes;

    // The short-scale names written out: "thousand", "million" ... "centillion".
    private static string[] shortScaleSuffixes;

    private const string TOO_LARGE = "Zounds!";

    // Scientific and engineering notation name exponents up to this one.
    private const long LARGEST_SCIENTIFIC_EXPONENT = 999999;

    private static readonly string[] illionsWords = { "", "m", "b", "tr", "quadr", "quint", "sext", "sept", "oct", "non" };
    private static readonly string[] illionsAbbreviations = { "", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No" };
    private static readonly string[] unitsWords = { "", "un", "duo", "tre", "quattuor", "quin", "sex", "septen", "octo", "novem" };
    private static readonly string[] unitsAbbreviations = { "", "U", "D", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No" };
    private static readonly string[] tensWords = { "", "dec", "vigint", "trigint", "quadragint", "quinquagint", "sexagint", "septuagint", "octogint", "nonagint" };
    private static readonly string[] tensAbbreviations = { "", "Dc", "Vg", "Tg", "Qag", "Qig", "Sxg", "Spg", "Ocg", "Nog" };

    static NumberFormatting()
    {
        Init();
    }

    /// <summary>
    /// Builds the suffix tables. Safe to call again; the tables are built once.
    /// </summary>
    public static void Init()
    {
        if (shortScaleAbreviatedSuffixes != null && twoLetterSuffixes != null && shortScaleSuffixes != null) return;

        // The n-th "-illion" is 10^(3n + 3): million is n = 1, centillion n = 100.
        var abbreviated = new string[101];
        var words = new string[101];
        abbreviated[0] = "K";
        words[0] = "thousand";
        for (int n = 1; n < 100; n++)
        {
            if (n < 10)
            {
                abbreviated[n] = illionsAbbreviations[n];
                words[n] = illionsWords[n] + "illion";
            }
            else
            {
                abbreviated[n] = unitsAbbreviations[n % 10] + tensAbbreviations[n / 10];
                words[n] = unitsWords[n % 10] + tensWords[n / 10] + "illion";
            }
        }
        abbreviated[100] = "Ce";
        words[100] = "centillion";

        var twoLetters = new string[4 + 26 * 26];
        twoLetters[0] = "K";
        twoLetters[1] = "M";
        twoLetters[2] = "B";
        twoLetters[3] = "T";
        for (int i = 0; i < 26 * 26; i++)
        {
            twoLetters[4 + i] = new string(new[] { (char)('a' + i / 26), (char)('a' + i % 26) });
        }

        shortScaleSuffixes = words;
        shortScaleAbreviatedSuffixes = abbreviated;
        twoLetterSuffixes = twoLetters;
    }

    /// <summary>
    /// See the class summary. forceUpdate is accepted from callers that refresh a label on every
    /// change; the text is worked out afresh on every call anyway.
    /// </summary>
    public static string MegaFormat(double value, bool shouldFormatAmountUnder1000 = true, bool allowDecimals = true, bool forceUpdate = false, bool abbreviate = true)
    {
        return MegaFormat((Quad)value, shouldFormatAmountUnder1000, allowDecimals, forceUpdate, abbreviate);
    }

    public static string MegaFormat(Quad value, bool shouldFormatAmountUnder1000 = true, bool allowDecimals = true, bool forceUpdate = false, bool abbreviate = true)
    {
        if (Quad.IsInfinity(value) || double.IsNaN(Quad.Log10(Quad.Abs(value)))) return TOO_LARGE;
        if (value < 0) return "-" + MegaFormat(-value, shouldFormatAmountUnder1000, allowDecimals, forceUpdate, abbreviate);

        if (value < 1000)
        {
            double small = (double)value;
            if (shouldFormatAmountUnder1000)
            {
                return Math.Floor(small).ToString("0", CultureInfo.InvariantCulture);
            }
            small = Math.Round(small, small < 1 ? 3 : 2, MidpointRounding.AwayFromZero);
            if (small < 1000)
            {
                return small.ToString("0.###", CultureInfo.InvariantCulture);
            }
            value = small;
        }

        bool scientific = NumberFormatNotation == NUMBER_FORMAT_NOTATION.SCIENTIFIC;
        int step = scientific ? 1 : 3;
        double groupBase = scientific ? 10d : 1000d;

        // The exponent shown (a multiple of step) and the mantissa in [1, groupBase).
        long exponent = (long)Math.Floor(Quad.Log10(value));
        exponent -= exponent % step;
        double mantissa = Mantissa(value, exponent);
        while (mantissa >= groupBase)
        {
            exponent += step;
            mantissa = Mantissa(value, exponent);
        }
        while (mantissa < 1d && exponent > 3)
        {
            exponent -= step;
            mantissa = Mantissa(value, exponent);
        }

        // Four significant digits, or none after the point.
        int decimals = !allowDecimals ? 0 : mantissa < 10d ? 3 : mantissa < 100d ? 2 : 1;
        mantissa = Math.Round(mantissa, decimals, MidpointRounding.AwayFromZero);
        if (mantissa >= groupBase)
        {
            mantissa /= groupBase;
            exponent += step;
        }
        string digits = mantissa.ToString(allowDecimals ? "0.###" : "0", CultureInfo.InvariantCulture);

        switch (NumberFormatNotation)
        {
            case NUMBER_FORMAT_NOTATION.SCIENTIFIC:
            case NUMBER_FORMAT_NOTATION.ENGINEERING:
                if (exponent > LARGEST_SCIENTIFIC_EXPONENT) return TOO_LARGE;
                return digits + "e" + exponent.ToString(CultureInfo.InvariantCulture);
            case NUMBER_FORMAT_NOTATION.TWO_LETTER:
            {
                long index = exponent / 3 - 1;
                if (index >= twoLetterSuffixes.Length) return TOO_LARGE;
                return digits + twoLetterSuffixes[index];
            }
            default:
            {
                long index = exponent / 3 - 1;
                if (index >= shortScaleAbreviatedSuffixes.Length) return TOO_LARGE;
                return abbreviate
                    ? digits + shortScaleAbreviatedSuffixes[index]
                    : digits + " " + shortScaleSuffixes[index];
            }
        }
    }

    // value / 10^exponent as a double.
    private static double Mantissa(Quad value, long exponent)
    {
        return (double)(value / Quad.Pow(10, exponent));
    }
}
