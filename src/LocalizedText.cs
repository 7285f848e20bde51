using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localised strings: the table of the chosen language (Resources Localization/&lt;lang&gt;), falling
/// back to English and then to the key itself. As a component it shows its key's text.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public const string DefaultLanguage = "en";

    public string key;

    private static string tableLanguage;
    private static JSONNode table;
    private static JSONNode defaultTable;

    public static string Language { get { return LanguageManager.Instance.CurrentLang; } }

    public static string Text(string key)
    {
        if (tableLanguage != Language)
        {
            tableLanguage = Language;
            table = LoadTable(Language);
        }
        if (defaultTable == null)
        {
            defaultTable = LoadTable(DefaultLanguage);
        }
        if (table != null && table[key] != null)
        {
            return table[key].Value;
        }
        if (defaultTable != null && defaultTable[key] != null)
        {
            return defaultTable[key].Value;
        }
        return key;
    }

    public static string Format(string key, params object[] args)
    {
        return string.Format(Text(key), args);
    }

    private static JSONNode LoadTable(string language)
    {
        var asset = Resources.Load<TextAsset>("Localization/" + language);
        return asset == null ? null : JSON.Parse(asset.text);
    }

    private void Start()
    {
        SetLocalizedText();
    }

    public void SetKey(string newKey)
    {
        key = newKey;
        SetLocalizedText();
    }

    public void SetLocalizedText()
    {
        // layouts.txt sets no strings: a text placed there without a key is keyed by its object's name
        if (string.IsNullOrEmpty(key))
        {
            key = name;
        }
        var text = GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(key))
        {
            text.text = Text(key);
        }
    }
}
