using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Texts by key in the current language. The table is Resources/localization: a JSON object of
/// language codes, each an object of key to text with string.Format placeholders.
/// </summary>
public static class LocalizationManager
{
    private const string DefaultLanguage = "en_us";

    private static Dictionary<string, Dictionary<string, string>> _table;

    private static Dictionary<string, Dictionary<string, string>> Table
    {
        get
        {
            return _table ?? (_table = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(
                Resources.Load<TextAsset>("localization").text));
        }
    }

    /// <summary>
    /// The language chosen in the settings, or English when none is chosen or the table lacks it.
    /// </summary>
    public static string CurrentLanguage
    {
        get
        {
            var code = GlobalState.Instance.SelectedLanguageCode;
            return !string.IsNullOrEmpty(code) && Table.ContainsKey(code) ? code : DefaultLanguage;
        }
    }

    /// <summary>
    /// Fractional numbers among the args are shown rounded to whole ones, e.g. 30.000002 as 30.
    /// </summary>
    public static string Get(string key, params object[] args)
    {
        return Format(key, args.Select(x => x is float || x is double || x is decimal
            ? (object)(long)Math.Round(Convert.ToDouble(x)) : x).ToArray());
    }

    public static string GetWithoutRounding(string key, object value)
    {
        return Format(key, new[] { value });
    }

    /// <summary>
    /// A key the table lacks comes back as itself with its args, e.g. "key(1, 2)".
    /// </summary>
    private static string Format(string key, object[] args)
    {
        string text;
        if (key == null || !Table[CurrentLanguage].TryGetValue(key, out text))
            return args.Length == 0 ? key ?? string.Empty : key + "(" + string.Join(", ", args) + ")";
        try
        {
            return args.Length == 0 ? text : string.Format(text, args);
        }
        catch (FormatException)
        {
            return text;
        }
    }
}
