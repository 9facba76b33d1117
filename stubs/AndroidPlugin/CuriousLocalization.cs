// Stand-in for the Android language plugin class com.minotia.curiouslocalization.CuriousLocalization (no device here):
// answers from this machine's culture, reached through UnityEngine.AndroidJavaObject.
using System.Globalization;

namespace com.minotia.curiouslocalization
{
	public class CuriousLocalization
	{
		// Lower-case two-letter language, e.g. "fr"; "en" when the machine names no language.
		public string GetSystemLanguageShort()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			return culture.Name == "" ? "en" : culture.TwoLetterISOLanguageName.ToLowerInvariant();
		}

		// Lower-case language-region, e.g. "fr-ca"; the language alone when the culture names no region.
		public string GetSystemLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			return culture.Name == "" ? GetSystemLanguageShort() : culture.Name.ToLowerInvariant();
		}
	}
}
