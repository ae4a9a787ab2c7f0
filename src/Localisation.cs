/*
 * Static key-to-text table loaded from text assets in a Resources "Localisation" folder. Init
 * takes the locale from PlayerPrefs, with a default based on the system language; InitWithLocale
 * then rebuilds the table, stores the choice and raises Inited. Every lookup initialises the table
 * lazily on first use. Each asset also becomes a category that lists the keys it added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo {
    [ExecuteInEditMode]
    public static class Localisation {
        private static readonly Dictionary<string, string> LocData = new Dictionary<string, string>();
        private static readonly Dictionary<string, List<string>> LocCategoriesData =
            new Dictionary<string, List<string>>();

        private static bool _inited;

        public static event Action Inited;

        public static Locale CurrentLocale { get; private set; }

        public static void Init() {
            var defaultLocale = Application.systemLanguage == SystemLanguage.Russian ? Locale.Ru : Locale.En;
            var curLocale = (Locale) Enum.Parse(typeof(Locale), PlayerPrefs.GetString("locale", defaultLocale.ToString()));
            InitWithLocale(curLocale);
        }

        public static void InitWithLocale(Locale locale) {
            LocData.Clear();
            LocCategoriesData.Clear();

            CurrentLocale = locale;
            PlayerPrefs.SetString("locale", CurrentLocale.ToString());
            var assets = Resources.LoadAll("Localisation");
            // On this path _inited stays false, so the next lookup calls Init again.
            if (assets.Length <= 0) {
                Debug.LogError("Couldn't load localisation");
                return;
            }
            foreach (var asset in assets) {
                // The asset name needs at least one dot; for example, "Items.Kit" gives the
                // category "Items/Kit". Because Add is used, two assets that produce the same
                // category throw.
                var categoryName = asset.name.Split('.')[0] + "/" + asset.name.Split('.')[1];
                LocCategoriesData.Add(categoryName, new List<string>());
                var textAsset = (TextAsset) asset;
                // Splitting on both \n and \r leaves empty entries for CRLF line endings, and the
                // check below skips them.
                var lines = textAsset.text.Split(new[] {'\n', '\r'});
                foreach (var line in lines) {
                    if (string.IsNullOrEmpty(line) || line.StartsWith("//")) continue;
                    var parts = line.Split(';');

                    // When a key appears more than once, in one asset or across assets, the first
                    // occurrence wins.
                    if (LocData.ContainsKey(parts[0])) continue;

                    // Column 0 holds the key, so a locale with enum value n reads column n+1. A
                    // row with too few columns falls back to its last column; for example, value 1
                    // on the row "k;hello" reads "hello".
                    var index = (int) CurrentLocale + 1;
                    if (parts.Length < index + 1) index = parts.Length - 1;
                    // Turns the two-character sequences backslash-n and backslash-t from the file
                    // into a real newline and tab.
                    LocData.Add(parts[0], parts[index].Replace("\\n", "\n").Replace("\\t", "\t"));
                    LocCategoriesData[categoryName].Add(parts[0]);
                }
            }
            _inited = true;
            if (Inited != null) Inited();
        }

        public static string GetString(string key, bool returnOriginalKeyOnFail = false) {
            if (!_inited) Init();
            // A null key gives an empty string. A missing key gives an empty string, or the key
            // itself when returnOriginalKeyOnFail is set.
            return key == null ? string.Empty : LocData.ContainsKey(key) ? LocData[key] : returnOriginalKeyOnFail ? key : string.Empty;
        }

        public static IEnumerable<string> GetKeys() {
            if (!_inited) Init();
            return LocData.Keys;
        }

        public static Dictionary<string, List<string>> GetCategories() {
            if (!_inited) Init();
            return LocCategoriesData;
        }
    }
}
