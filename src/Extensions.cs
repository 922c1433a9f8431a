/*
 * Standalone extension helpers: enum cycling, random picking and shuffling, string casing and
 * reversal, deep list copies, colour arithmetic, and significant-digit truncation and rounding.
 * The helpers share no state, except that Random and Shuffle both draw from UnityEngine.Random's
 * global generator.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;

public static class Extensions
{
    public static T Next<T>(this T src) where T : struct
    {
        // The struct constraint cannot limit T to enums, so the check happens at run time and
        // throws for any other struct.
        if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof(T).FullName));

        T[] Arr = (T[])Enum.GetValues(src.GetType());
        int j = Array.IndexOf<T>(Arr, src) + 1;
        // The last value wraps to the first. For an enum {A, B, C}, C is at index 2, so j = 3
        // equals Length and A is returned. If values share one underlying number, IndexOf finds
        // the first of them.
        return (Arr.Length == j) ? Arr[0] : Arr[j];            
    }

    public static T Random<T>(this IEnumerable<T> enumerable)
    {
        if (enumerable == null)
        {
            return default(T);
        }

        // An existing IList is used as is, without copying. The int overload of Range excludes its
        // maximum, so the index is always from 0 to Count-1.
        var list = enumerable as IList<T> ?? enumerable.ToList();

        return list.Count == 0
            ? default(T)
            : list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        // Each element gets a random key. The ordering is deferred, so each enumeration shuffles
        // again, and OrderBy keeps the original order for equal keys.
        return source.OrderBy(x => UnityEngine.Random.Range(0, int.MaxValue));
    }

    public static string Reverse(this string s)
    {
        char[] charArray = s.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }

    /// <summary>
    /// Uppercase the first letter only of a string, returning it.
    /// </summary>
    public static string FirstLetterToUpperCase(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return string.Empty;

        char[] aa = s.ToCharArray();
        aa[0] = char.ToUpper(aa[0]);
        return new string(aa);
    }

    public static string FirstLettersOfWordsToUpperCase(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return string.Empty;

        // The fixed en-US culture makes the result independent of the device culture. ToTitleCase
        // leaves words that are entirely uppercase unchanged.
        CultureInfo cultureInfo = new CultureInfo("en-US", false);
        TextInfo textInfo = cultureInfo.TextInfo;

        return textInfo.ToTitleCase(s);
    }

    //To make sure that list gets copied and not passed via reference.
    public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
    {
        // The depth of the copy depends on each item's Clone, and the result is a new List.
        return listToClone.Select(item => (T)item.Clone()).ToList();
    }

    public static Color DarkenColor(this Color c, float amount)
    {
        // Components are not clamped, so they can fall below 0; LightenColor can likewise push
        // them above 1.
        return new Color(c.r - amount, c.g - amount, c.b - amount, c.a);
    }

    public static Color Desaturate(this Color c, float newSaturation = 1.0f)
    {
        newSaturation = Mathf.Clamp01(newSaturation);

        // Calculate the grayscale color
        var grayScale = 0.3f * c.r + 0.6f * c.g + 0.1f * c.b;

        // Interpolate it with the original by the saturation
        var newR = c.r + newSaturation * (grayScale - c.r);
        var newG = c.g + newSaturation * (grayScale - c.g);
        var newB = c.b + newSaturation * (grayScale - c.b);
        
        // Set the new color
        var result = new Color(newR, newG, newB, c.a);

        return result;
    }

    public static Color LightenColor(this Color c, float amount)
    {
        return new Color(c.r + amount, c.g + amount, c.b + amount, c.a);
    }

    public static Color ChangeAlpha(this Color c, float newAlpha)
    {
        return new Color(c.r, c.g, c.b, newAlpha);
    }

    public static double TruncateToSignificantDigits(this double d, int digits)
    {
        if(d == 0)
            return 0;

        // For d = 12345 and 2 digits: Log10 is 4.09, its floor is 4, and 4 + 1 - 2 = 3, so scale =
        // 1000; Truncate(12.345) = 12, giving 12000. Truncate moves toward zero, so negative
        // values truncate upward.
        var scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1 - digits);
        return scale * Math.Truncate(d/scale);
    }

    public static double RoundToSignificantDigits(this double d, int digits)
    {
        if(d == 0)
            return 0;

        // The scale puts d/scale in [0.1, 1), and Math.Round keeps `digits` decimals of that
        // value: 12345 with 2 digits gives 0.12345 → 0.12 → 12000. Math.Round rounds midpoints to
        // even and throws for digits outside 0 to 15.
        var scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
        return scale * Math.Round(d/scale, digits);
    }
}
