// Stands in for I2 Localization's LocalizationManager. The terms come from the game's terms file, loaded as
// Resources.Load<TextAsset>("I2Languages"):
//   { "Languages": ["English", "German", ...], "Terms": { "Some Term": ["English text", "German text or empty", ...] } }
// GetTranslation gives the term's text in CurrentLanguage; an empty or missing column falls back to the first language;
// an unknown term gives null. CurrentLanguage is one of the file's languages (first one by default); setting it to a
// language the file doesn't hold changes nothing. The choice is kept in PlayerPrefs under "I2 Language" (saved at once),
// so it holds across runs. The file is read again when UnityEngine.Resources.Root changes.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string TermsAsset = "I2Languages";
        private const string LanguagePrefKey = "I2 Language";

        private static string _loadedRoot;
        private static List<string> _languages = new List<string>();
        private static Dictionary<string, string[]> _terms = new Dictionary<string, string[]>();

        public static string CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                string stored = PlayerPrefs.GetString(LanguagePrefKey, "");
                int i = IndexOfLanguage(stored);
                if (i >= 0) return _languages[i];
                return _languages.Count > 0 ? _languages[0] : "";
            }
            set
            {
                EnsureLoaded();
                int i = IndexOfLanguage(value);
                if (i < 0) return;
                PlayerPrefs.SetString(LanguagePrefKey, _languages[i]);
                PlayerPrefs.Save();
            }
        }

        public static string GetTranslation(string term)
        {
            EnsureLoaded();
            if (term == null || !_terms.TryGetValue(term, out string[] texts)) return null;
            int lang = Math.Max(0, IndexOfLanguage(CurrentLanguage));
            if (lang < texts.Length && !string.IsNullOrEmpty(texts[lang])) return texts[lang];
            return texts.Length > 0 ? texts[0] : null;
        }

        private static int IndexOfLanguage(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            return _languages.FindIndex(l => string.Equals(l, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void EnsureLoaded()
        {
            string root = Resources.Root;
            if (_loadedRoot != null && _loadedRoot == root) return;
            _loadedRoot = root;
            _languages = new List<string>();
            _terms = new Dictionary<string, string[]>();
            TextAsset asset = Resources.Load<TextAsset>(TermsAsset);
            if (asset == null)
            {
                Debug.LogWarning("I2 Localization: no terms file \"" + TermsAsset + "\" in the resources");
                return;
            }
            JObject file = JObject.Parse(asset.text);
            if (file["Languages"] is JArray langs)
                foreach (JToken l in langs) _languages.Add((string)l);
            if (file["Terms"] is JObject terms)
                foreach (KeyValuePair<string, JToken> t in terms)
                {
                    var texts = new List<string>();
                    if (t.Value is JArray arr) foreach (JToken x in arr) texts.Add(x.Type == JTokenType.Null ? "" : (string)x);
                    else texts.Add((string)t.Value);
                    _terms[t.Key] = texts.ToArray();
                }
        }
    }
}
