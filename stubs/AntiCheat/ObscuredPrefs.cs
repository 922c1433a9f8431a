// Stands in for the anti-cheat kit's ObscuredPrefs: string values kept on the PlayerPrefs stand-in under the same key,
// as plain text (saved with PlayerPrefs.Save, in PlayerPrefs.Folder). GetString gives "" for a key it doesn't hold.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static string GetString(string key) => PlayerPrefs.GetString(key, string.Empty) ?? string.Empty;

        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

        public static void Save() => PlayerPrefs.Save();
    }
}
