// Missing game type, written from its callers: the game's texts by sheet and key, read from the `translations` asset (data/translations.json).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class TranslationManager
{
    /// The asset: one object per sheet, each mapping keys to texts ({"Errors": {"NetworkErrorTitle": "..."}}).
    public class Translations : ScriptableObject
    {
        [JsonExtensionData]
        public Dictionary<string, JToken> sheets = new Dictionary<string, JToken>();
    }

    private static Dictionary<string, Dictionary<string, string>> _sheets;

    // "##Sheet:Key##" or "##Key##" inside a text (mail bodies, talks).
    private static readonly Regex Tag = new Regex("##([^#]+)##");

    /// The text of a key in a sheet (an empty sheet searches them all); a missing key gives the key back.
    /// Extra arguments fill the text's {0}, {1}... placeholders.
    public static string GetTranslationStatic(string key, string sheet, object[] args = null)
    {
        if (key == null)
            return string.Empty;
        string text = Find(key, sheet) ?? key;
        return args != null && args.Length > 0 ? string.Format(text, args) : text;
    }

    /// Replaces every ##Sheet:Key## (or ##Key##) tag of the text by its translation.
    public static string Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        return Tag.Replace(text, match =>
        {
            string[] parts = match.Groups[1].Value.Split(':');
            return parts.Length > 1 ? GetTranslationStatic(parts[1], parts[0]) : GetTranslationStatic(parts[0], string.Empty);
        });
    }

    private static string Find(string key, string sheet)
    {
        Dictionary<string, string> texts;
        string text;
        if (!string.IsNullOrEmpty(sheet))
            return Sheets.TryGetValue(sheet, out texts) && texts.TryGetValue(key, out text) ? text : null;
        foreach (Dictionary<string, string> any in Sheets.Values)
        {
            if (any.TryGetValue(key, out text))
                return text;
        }
        return null;
    }

    private static Dictionary<string, Dictionary<string, string>> Sheets
    {
        get
        {
            if (_sheets == null)
            {
                _sheets = new Dictionary<string, Dictionary<string, string>>();
                Translations asset = Resources.Load<Translations>("translations");
                if (asset != null && asset.sheets != null)
                {
                    foreach (KeyValuePair<string, JToken> sheet in asset.sheets)
                        _sheets[sheet.Key] = sheet.Value.ToObject<Dictionary<string, string>>();
                }
                else
                {
                    Debug.LogWarning("TranslationManager: no translations asset, keys are shown as they are.");
                }
            }
            return _sheets;
        }
    }
}
