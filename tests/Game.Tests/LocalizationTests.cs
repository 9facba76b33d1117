/*
 * Checks that localized strings, JSON nodes and language codes come from the device culture,
 * falling back to en and en-us when a language or dialect has no file. Each test resets
 * CuriousLocalization's private static setup through reflection, so the culture set for that test
 * is read afresh. Dispose restores the machine's culture the same way.
 */
using System;
using System.Globalization;
using System.Reflection;
using Xunit;

public class LocalizationTests : EngineTest, IDisposable
{
	/// <summary>
	/// Captured at construction so Dispose can put back the culture the run started with.
	/// </summary>
	readonly CultureInfo machineCulture = CultureInfo.CurrentCulture;

	public void Dispose()
	{
		Settle(machineCulture);
	}

	// A new run on a device set to this culture: CuriousLocalization settles its language again.
	static void Settle(CultureInfo culture)
	{
		CultureInfo.CurrentCulture = culture;
		// Clearing both private statics makes the next lookup redo its setup under the new
		// culture; otherwise the language picked by an earlier test would stick.
		typeof(CuriousLocalization).GetField("isSetup", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(CuriousLocalization).GetField("currentLocalizationFileName", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	[Fact]
	public void StringsComeFromTheDevicesLanguageFile()
	{
		Settle(new CultureInfo("en-US"));
		Assert.Equal("en", CuriousLocalization.GetLanguage());
		Assert.Equal("three", CuriousLocalization.GetLocalizedString("info/parentGate/numbers", 3));
		Assert.Equal(10, CuriousLocalization.GetLocalizedJSONNode("info/parentGate/numbers").Count);
	}

	/// <summary>
	/// Each row gives a culture, the device language and dialect read without fallback, and the
	/// file actually used: en-US keeps its own file, en-GB resolves to plain en, and fr-CA and the
	/// invariant culture end on en.
	/// </summary>
	[Theory]
	[InlineData("en-US", "en", "en-us", "en-us")]
	[InlineData("en-GB", "en", "en-gb", "en")]
	[InlineData("fr-CA", "fr", "fr-ca", "en")]
	[InlineData("", "en", "en", "en")]
	public void UnsupportedLanguagesAndDialectsFallBack(string culture, string device, string deviceDialect, string file)
	{
		Settle(new CultureInfo(culture));
		Assert.Equal(device, CuriousLocalization.GetLanguage(false));
		Assert.Equal(deviceDialect, CuriousLocalization.GetLanguageWithDialect(false));
		Assert.Equal("en", CuriousLocalization.GetLanguage());
		Assert.Equal("en-us", CuriousLocalization.GetLanguageWithDialect());
		Assert.Equal(file, CuriousLocalization.GetDialectWithLanguageFallback());
		Assert.Equal("nine", CuriousLocalization.GetLocalizedString("info/parentGate/numbers", 9));
	}

	[Theory]
	[InlineData("info/parentGate/missing", -1)]
	[InlineData("nothing/at/all", 2)]
	[InlineData("info/parentGate/numbers", 10)]
	public void AMissingPathGivesAnEmptyString(string path, int index)
	{
		Assert.Equal("", CuriousLocalization.GetLocalizedString(path, index));
	}

	[Fact]
	public void ALocalizationItemFillsItsText()
	{
		Settle(new CultureInfo("en-US"));
		UnityEngine.GameObject label = new UnityEngine.GameObject("Label");
		label.SetActive(false);
		UnityEngine.UI.Text text = label.AddComponent<UnityEngine.UI.Text>();
		CuriousLocalizationItem item = label.AddComponent<CuriousLocalizationItem>();
		item.IDPath = "info/parentGate/numbers";
		item.Index = 4;
		label.SetActive(true);
		Assert.Equal("four", text.text);
	}
}
