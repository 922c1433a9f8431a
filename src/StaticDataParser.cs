/*
 * Loads the "static data" text resource and reads its achievement definitions into AchievementData
 * objects. Parse copies the JSON object that follows the "achievements" key into a StringBuilder
 * with GetJsonInString, then rewrites key names in that builder with ReplaceSubstrings. It then
 * parses the full loaded text with JObject, converts each token under achievements.elements to
 * AchievementData, and logs how many were read. The class keeps no state, and everything lives in
 * locals of Parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class StaticDataParser {
    public StaticDataParser() {}

    public static void Parse() {

        // input: JSON with invalid C# attribute names
        TextAsset file = Resources.Load("static data") as TextAsset;
        string staticDataString = file.text;
        StringBuilder sb = new StringBuilder();

        // input: "static data" JSON     
        GetJsonInString(staticDataString, "achievements", sb);

        // these replacements should make the parsing code generic for all static data JSONs
        Dictionary<string, string> stringReplacements =
        new Dictionary<string, string>() {
            {"name", "AchievementName"},
            {"label", "Label"},
            {"description", "Description"},
            {"longdesc", "LongDescription"},
            {"requires.event", "RequiresEvent"},
            {"requires.unittype", "RequiresUnitType"},
            {"requires.upgradetype", "RequiresUpgradeType"},
            {"requires.val", "RequiresVal"},
            {"points", "Points"},
            {"visible.unittype", "VisibleUnitType"},
            {"visible.upgradetype", "VisibleUpgradeType"},
            {"visible.val", "Visible"}
        };
        ReplaceSubstrings(sb, stringReplacements);

        JObject jsonObject = JObject.Parse(staticDataString);

        // procedurally generate model which is an array of achievedefs
        IList<JToken> achievedefTokens = jsonObject["achievements"]["elements"].Children().ToList();
        List<AchievementData> achieveList = new List<AchievementData>();

        foreach (JToken achievedef in achievedefTokens) {
            AchievementData achieveInfo = achievedef.ToObject<AchievementData>();

            achieveList.Add(achieveInfo);
        }

        Debug.Log(achieveList.Count + " achieves read");
    }

    /// <summary>
    /// Finds the object that opens at the first brace after the first occurrence of fromToken, then
    /// counts braces until the balance returns to zero. For example, in
    /// "achievements":{"elements":[{}]} the balance goes 1, 2, 1, 0, and the copied text runs from
    /// the first '{' through the final '}'.
    /// </summary>
    private static void GetJsonInString(string source, string fromToken, StringBuilder sb) {
        int firstBrace = 0;
        int matchingLastBrace = 0;
        int curlyBalance = 0;

        // starting at the index of the fromToken, find the start of the corresponding JSON
        for (int i = source.IndexOf(fromToken); i < source.Length; i++) {
            char c = source[i];
            if (c == '{') {
                if (firstBrace == 0) {
                    firstBrace = i;
                }
                curlyBalance++;
            } else if (c == '}') {
                curlyBalance--;
                if (curlyBalance == 0) {
                    matchingLastBrace = i;
                    break;
                }
            }
        }

        // Clearing the builder first means its earlier contents are replaced, not appended to.
        sb.Length = 0;
        sb.Append(source.Substring(firstBrace, matchingLastBrace - firstBrace + 1));
    }

    /// <summary>
    /// Each key is replaced wherever it occurs in the builder as a case-sensitive substring, not
    /// only where it appears as a property name.
    /// </summary>
    private static void ReplaceSubstrings(StringBuilder sb, Dictionary<string, string> replacements) {
        foreach (string key in replacements.Keys) {
            sb.Replace(key, replacements[key]);
        }
    }
}
