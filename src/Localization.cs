/*
 * Holds the game's localization data as a ScriptableObject, loaded lazily from Resources and
 * cached in a static instance. Static helpers answer language questions from the language
 * descriptors, resolve a character's display name, colour and voice, and search the text assets in
 * order, where the first match wins. The current language is stored in user settings. FindElement,
 * FindText and GetCharacterInfo read instance directly, so Load must have run first. Text asset
 * maps are rebuilt on enable, on validate and whenever any Excel asset is imported.
 */
using FMODUnity;
using SysaNex;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "STR/Localization")]
public class Localization : ScriptableObject
{
    public static Localization instance;
    /// <summary>
    /// Maps a language id to its index in _languages, ignoring case; if an id appears twice, the
    /// later index wins.
    /// </summary>
    Dictionary<string, int> languageMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    public static event Action OnLanguageChanged;

    public static Localization Load()
    {
        if (instance)
            return instance;
        // If the asset is missing, instance stays null and the next call tries to load it again.
        return instance = Resources.Load<Localization>("GameLocalizationDB");
    }

    public static string Language => STR.GameState.userSettings.language;

    public static string DefaultLanguage => Load()._defaultLanguage;

    /// <summary>
    /// Returns the fallback of the descriptor whose id matches ignoring case, or an empty string
    /// for an unknown language.
    /// </summary>
    public static string GetFallback(string language)
    {
        LanguageDescriptor[] desc = Localization.Load()._languages;
        for (int i = 0; i < desc.Length; i++)
        {
            if (desc[i].id.Equals(language, StringComparison.OrdinalIgnoreCase))
            {
                return desc[i].fallback;
            }
        }
        return "";
    }

    public static void GetCharacterInfo(string charName, out GameCharacterInfo info)
    {
        // Defaults are the raw name, white and a default voice. They stay in place if nothing
        // matches.
        info.voice = default;
        info.name = charName;
        info.color = Color.white;

        // With no character list the method returns early, so colour and voice are not looked up
        // either.
        if (instance._characterList == false)
            return;

        // The loop does not stop at a match, so the last matching entry wins; the colour loop
        // below works the same way.
        for (int i = 0; i < instance._characterList.Elements.Count; i++)
        {
            ExcelElement e = instance._characterList.Elements[i];
            if (e.id.Equals(charName, StringComparison.OrdinalIgnoreCase))
            {
                info.name = e.Read(Language, "#ID", 0);
            }
        }

        for (int i = 0; i < instance._characterColors.Length; i++)
        {
            GameCharacterInfo ci = instance._characterColors[i];
            if (ci.name.Equals(charName, StringComparison.OrdinalIgnoreCase))
            {
                info.color = ci.color;
                info.voice = ci.voice;
            }
        }
    }

    void OnEnable()
    {
        // The language map is built before the text maps are prepared.
        RefreshLanguageMap();
        RefreshMaps();
        ExcelAsset.OnAnyExcelAssetImported += RefreshMaps;
    }

    void OnDisable()
    {
        ExcelAsset.OnAnyExcelAssetImported -= RefreshMaps;
    }

    void RefreshMaps()
    {
        for (int i = 0; i < _gameTextFiles.Length; i++)
        {
            _gameTextFiles[i].PrepareMap();
        }
    }

    void OnValidate()
    {
        RefreshLanguageMap();
        RefreshMaps();
    }

    void RefreshLanguageMap()
    {
        languageMap.Clear();
        for (int i = 0; i < _languages.Length; i++)
        {
            var l = _languages[i];
            languageMap[l.id] = i;
        }
    }

    public static void SetLanguage(string langISO)
    {
        // A blank or unknown id becomes the default language. The event fires only when the stored
        // value actually changes.
        langISO = Localization.Load().ValidateLanguage(langISO);
        if (STR.GameState.userSettings.language != langISO)
        {
            STR.GameState.userSettings.language = langISO;
            OnLanguageChanged?.Invoke();
        }
    }

    public static string GetLanguageIdFromSystem()
    {
        string name = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        Localization loc = Localization.Load();
        LanguageDescriptor[] ld = loc._languages;
        for (int i = 0; i < ld.Length; i++)
        {
            if (ld[i].id.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return ld[i].id;
            }
            // Also accepts a system name that begins with a descriptor id. The first descriptor
            // that matches in either way wins.
            if (name.StartsWith(ld[i].id, StringComparison.OrdinalIgnoreCase))
            {
                return ld[i].id;
            }
        }

        // special cases
        if (name == "ru" || name == "ua")
            return "ru";

        return "en";
    }

    public int IndexOf(string lang)
    {
        // Returns -1 for a language not in the map.
        return languageMap.GetValueOrDefault(lang, -1);
    }

    public string ValidateLanguage(string lang)
    {
        if (string.IsNullOrWhiteSpace(lang))
            return _defaultLanguage;
        for (int i = 0; i < _languages.Length; i++)
        {
            if (_languages[i].id.Equals(lang, StringComparison.OrdinalIgnoreCase))
                return lang;
        }
        return _defaultLanguage;
    }

    public static ExcelElement FindElement(string id, string fallback = null)
    {
        for (int i = 0; i < instance._gameTextFiles.Length; i++)
        {
            ExcelElement element = instance._gameTextFiles[i].FindElement(id);
            if (element)
            {
                return element;
            }
        }

        // When no asset holds the id, a fallback text gives a freshly made element; without one
        // the result is null.
        if (fallback != null)
            return ExcelElement.Make(fallback);
        return null;
    }

    public static string FindText(string id, int row = 0)
    {
        for (int i = 0; i < instance._gameTextFiles.Length; i++)
        {
            ExcelElement element = instance._gameTextFiles[i].FindElement(id);
            if (element)
            {
                return element.ReadLocalized(row, "MIS//EL");
            }
        }

        // Returned when no text asset contains the id.
        return "MISSING";
    }

    /// <summary>
    /// Returns a difficulty label
    /// </summary>
    public static ExcelElement GetDifficultyElement(TinkyDifficulty diff)
    {
        // Maps each difficulty to its label element; an unlisted value throws.
        return diff switch
        {
            TinkyDifficulty.Disable => FindElement("UI_DISABLED"),
            TinkyDifficulty.Normal => FindElement("UI_NORMAL"),
            TinkyDifficulty.Hard => FindElement("UI_HARD"),
            TinkyDifficulty.VeryHard => FindElement("UI_VERY_HARD"),
            TinkyDifficulty.Demon => FindElement("UI_IMPOSSIBLE"),
            _ => throw new System.ArgumentOutOfRangeException(nameof(diff), diff, null)
        };
    }

    public Spreadsheet _langListSheet;
    public Spreadsheet _characterList;
    public GameCharacterInfo[] _characterColors;

    public string _defaultLanguage;
    public LanguageDescriptor[] _languages;
    public ExcelAsset[] _gameTextFiles;
}
