/*
 * Finds the device language and dialect through an Android plugin and checks each against lists in
 * a settings asset loaded from Resources, falling back to the asset's values when there is no
 * match. It then serves strings from a per-language JSON file. Load runs before the first scene
 * loads, and each getter calls it again; the isSetup flag makes the later calls return at once.
 * Raw device values are kept beside the supported ones. String lookups cache the last parsed file
 * by name and parse again only when the chosen file name changes.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class CuriousLocalization
{
  #region Variables
  /// <summary>
  /// Raw device values live in LANGUAGE and LANGUAGE_DIALECT; the _SUPPORTED pair holds either the
  /// same values or the settings fallbacks.
  /// </summary>
  static string				LANGUAGE;
  static string				LANGUAGE_DIALECT;
  static string				LANGUAGE_SUPPORTED;
  static string				LANGUAGE_DIALECT_SUPPORTED;

  static bool							isSetup = false;
  static string						currentLocalizationFileName;
  /// <summary>
  /// Parsed contents of currentLocalizationFileName; both fields are replaced together.
  /// </summary>
  static JSONNode					currentLocalizationJSON;
  #endregion
  #region Load
  static string Android_GetSystemLanguageShort()
  {
    // A new plugin object is created on every call.
    AndroidJavaObject plugin = new AndroidJavaObject("com.minotia.curiouslocalization.CuriousLocalization");
    return plugin.Call<string>("GetSystemLanguageShort");
  }

  static string Android_GetSystemLanguage()
  {
    AndroidJavaObject plugin = new AndroidJavaObject("com.minotia.curiouslocalization.CuriousLocalization");
    return plugin.Call<string>("GetSystemLanguage");
  }

  [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
  static void Load()
  {
    // The flag is set first, so every later call, including those from the getters, does nothing.
    if (isSetup) { return; }
    isSetup = true;

    //Get Settings from the Resource Folder.
    CuriousLocalization_Settings settings = Resources.Load<CuriousLocalization_Settings>("CuriousLocalizationSettings");

    //Set Language/Supported Language/Supported Dialects.
    LANGUAGE = Android_GetSystemLanguageShort();
    LANGUAGE_DIALECT = Android_GetSystemLanguage();
    // The supported values start as the raw ones and are replaced only when no list entry matches.
    LANGUAGE_SUPPORTED = LANGUAGE;
    LANGUAGE_DIALECT_SUPPORTED = LANGUAGE_DIALECT;
    bool langFound = false;
    // The match ignores case, and language and dialect are checked independently: with the default
    // settings, a device reporting "fr" and "fr-ca" ends with "en" and "en-us".
    foreach (string s in settings.SupportedLanguages)
    {
      if(LANGUAGE_SUPPORTED.ToLower () == s.ToLower ())
      {
        langFound = true;
        break;
      }
    }
    bool dialectFound = false;
    foreach (string s in settings.SupportedDialects)
    {
      if (LANGUAGE_DIALECT_SUPPORTED.ToLower () == s.ToLower ())
      {
        dialectFound = true;
        break;
      }
    }

    if(!langFound)
    {
      // Fallback values are used exactly as stored in the settings asset.
      LANGUAGE_SUPPORTED = settings.FallbackLanguage;
    }
    if(!dialectFound)
    {
      LANGUAGE_DIALECT_SUPPORTED = settings.FallbackLanguageDialect;
    }

    //Log
    Debug.Log("<color=magenta>Localization Language: " + LANGUAGE + "</color>");
    Debug.Log("<color=magenta>Localization Language Dialect: " + LANGUAGE_DIALECT + "</color>");
    Debug.Log("<color=magenta>Localization Supported Language: " + LANGUAGE_SUPPORTED + "</color>");
    Debug.Log("<color=magenta>Localization Supported Language Dialect: " + LANGUAGE_DIALECT_SUPPORTED + "</color>");
  }
  #endregion
  #region Get Current Language
  public static string GetLanguage(bool useFallback = true)
  {
    Load();
    if(useFallback)
    {
      return LANGUAGE_SUPPORTED;
    }
    else
    {
      return LANGUAGE;
    }
  }

  public static string GetLanguageWithDialect(bool useFallback = true)
  {
    Load();
    if (useFallback)
    {
      return LANGUAGE_DIALECT_SUPPORTED;
    }
    else
    {
      return LANGUAGE_DIALECT;
    }
  }

  public static string GetDialectWithLanguageFallback(bool useFallback = true)
  {
    Load();
    // Equal only when the device dialect was found in the list, or the fallback happens to equal
    // it. Device "en-gb" with settings listing only "en-us" gives supported "en-us", which
    // differs, so the language "en" is returned; device "en-us" returns "en-us".
    if(LANGUAGE_DIALECT == LANGUAGE_DIALECT_SUPPORTED)
    {
      //Either the Dialect Is Supported Or The Fallback Dialect Is Sent...

      if (useFallback)
      {
        return LANGUAGE_DIALECT_SUPPORTED;
      }
      else
      {
        return LANGUAGE_DIALECT;
      }
    }
    else
    {
      //Check If Language is Supported. If Not Send The Fallback Language
      if (useFallback)
      {
        return LANGUAGE_SUPPORTED;
      }
      else
      {
        return LANGUAGE;
      }
    }
  }
  #endregion
  #region Get Localized Strings
  public static string GetLocalizedString(string idPath, int index = -1)
  {
    string localizedLanguageDialect = GetDialectWithLanguageFallback();
    // Gives names such as "en-us_strings" or "en_strings", loaded from Resources under
    // "Localization Strings".
    string localizationFileName = localizedLanguageDialect + "_strings";
    if (currentLocalizationFileName != localizationFileName)
    {
      currentLocalizationFileName = localizationFileName;
      TextAsset localizationFile = Resources.Load<TextAsset>("Localization Strings/" + localizationFileName);
      currentLocalizationJSON = JSON.Parse(localizationFile.text);
    }

    // Walks one JSON key per path segment, e.g. "info/parentGate/numbers" reads
    // ["info"]["parentGate"]["numbers"].
    string[] path = idPath.Split('/');
    JSONNode currentJSONNode = currentLocalizationJSON;
    foreach (string p in path)
    {
      currentJSONNode = currentJSONNode[p];
    }

    // The default index of -1 returns the node's own value; zero or above reads that array
    // element.
    if (index >= 0)
    {
      return currentJSONNode[index].Value;
    }
    else
    {
      return currentJSONNode.Value;
    }
  }

  /// <summary>
  /// Repeats the file loading and path walk of GetLocalizedString but returns the node itself, for
  /// arrays or objects; a change to either lookup must be made in both.
  /// </summary>
  public static JSONNode GetLocalizedJSONNode(string idPath)
  {
    string localizedLanguageDialect = GetDialectWithLanguageFallback();
    string localizationFileName = localizedLanguageDialect + "_strings";
    if (currentLocalizationFileName != localizationFileName)
    {
      currentLocalizationFileName = localizationFileName;
      TextAsset localizationFile = Resources.Load<TextAsset>("Localization Strings/" + localizationFileName);
      currentLocalizationJSON = JSON.Parse(localizationFile.text);
    }

    string[] path = idPath.Split('/');
    JSONNode currentJSONNode = currentLocalizationJSON;
    foreach (string p in path)
    {
      currentJSONNode = currentJSONNode[p];
    }

    return currentJSONNode;
  }
  #endregion
}
