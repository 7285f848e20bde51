/*
 * The chosen language, kept in prefs; English until another is chosen. Choosing another raises
 * Reg.OnLanguageChanged, on which the texts on screen change. LocalizedText reads its table by it.
 */
using UnityEngine;

public class LanguageManager
{
    // The languages the language dialog offers: code (Resources Localization/<code>) and the name
    // shown for it, in its own language.
    private static readonly string[,] Languages =
    {
        { "en", "English" }, { "es", "Español" }, { "fr", "Français" }, { "de", "Deutsch" }, { "zh", "中文" }
    };

    private static LanguageManager instance;

    public static LanguageManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LanguageManager();
            }
            return instance;
        }
    }

    public string CurrentLang
    {
        get { return PlayerPrefs.GetString("language", LocalizedText.DefaultLanguage); }
    }

    public string GetDisplayLang()
    {
        string lang = CurrentLang;
        for (int i = 0; i < Languages.GetLength(0); i++)
        {
            if (Languages[i, 0] == lang)
            {
                return Languages[i, 1];
            }
        }
        return lang;
    }

    public void SelectLang(string lang)
    {
        Debug.Log("+++ LanguageManager.SelectLang: " + lang);
        if (lang == CurrentLang)
        {
            return;
        }
        PlayerPrefs.SetString("language", lang);
        PlayerPrefs.Save();
        Reg.OnLanguageChanged.Invoke();
    }
}
