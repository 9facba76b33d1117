/*
 * Asset loaded from Resources as "CuriousLocalizationSettings"; Load compares the device codes
 * with the supported lists without regard to case and uses the fallbacks when nothing matches.
 */
using UnityEngine;

public class CuriousLocalization_Settings : ScriptableObject
{
	public string EditorLanguage = "en";
	public string EditorLanguageDialect = "en-us";

	public string FallbackLanguage = "en";
	public string FallbackLanguageDialect = "en-us";
	public string[] SupportedLanguages = new string[] { "en" };
	public string[] SupportedDialects = new string[] { "en-us" };
}
