/*
 * Checks game data and services that live outside scenes. The tests cover creature data and its
 * sorting, platform filtering, unlocks and their storage in PlayerPrefs, hatching order, the
 * Randomizer's rounds, puzzle loading, the rewriting of legal pages and analytics calls. Tests
 * that need saved state to persist call Restart, so their reads come from the prefs rather than
 * from cached statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{

	// A new run of the player: the unlocks' cache is dropped and the saved prefs are read back.
	static void Restart()
	{
		DropUnlocksCache();
		PlayerPrefs.Reload();
	}

	[Fact]
	public void EveryCreatureHasItsData()
	{
		foreach (DaldedorID id in Enum.GetValues(typeof(DaldedorID)))
		{
			DaldedorData data = DaldedorData.DataForDaldedor(id);
			Assert.Equal(id, data.id);
			// Every enum value needs data with a matching id, a positive size and a non-zero fate
			// scale; a failure is labelled with the id.
			Assert.True((int)data.size > 0 && data.fateScale != 0, id.ToString());
		}
	}

	[Fact]
	public void SortingPutsUnlockedFirstThenByNumber()
	{
		// The expected total of 12 unlocked includes this one.
		DaldedorUnlocks.UnlockDaldedor(DaldedorID.Smeargle);
		DaldedorData[] sorted = DaldedorData.GetSortedDaldedor();
		Assert.Equal(Enum.GetValues(typeof(DaldedorID)).Length, sorted.Length);
		Assert.Equal(DaldedorID.Pikachu, sorted[0].id);
		int unlocked = sorted.Count(d => d.unlocked);
		Assert.Equal(12, unlocked);
		Assert.All(sorted.Take(unlocked), d => Assert.True(d.unlocked));
		Assert.Contains(sorted.Take(unlocked), d => d.id == DaldedorID.Smeargle);
		// Numbers must rise within each group. Index unlocked is skipped because it compares the
		// first locked entry with the last unlocked one, across the two groups.
		for (int i = 1; i < sorted.Length; i++)
			if (i != unlocked)
				Assert.True(sorted[i - 1].number < sorted[i].number);
	}

	[Theory]
	[InlineData("", RuntimePlatform.LinuxPlayer, true)]
	[InlineData("Android", RuntimePlatform.Android, true)]
	[InlineData("ios", RuntimePlatform.Android, false)]
	[InlineData("iOS", RuntimePlatform.IPhonePlayer, true)]
	public void PlatformEntriesAreAllowedOnlyThere(string platform, RuntimePlatform on, bool allowed)
	{
		// The platform is set before the data is built. An empty entry is allowed on the default
		// LinuxPlayer, and a named one only on its own runtime platform.
		Application.platform = on;
		DaldedorData data = new DaldedorData(DaldedorID.Pichu, JSON.Parse("{\"size\":\"Small\",\"platform\":\"" + platform + "\"}"));
		Assert.Equal(allowed, data.AllowedOnThisPlatform());
	}

	[Fact]
	public void UnlockingSavesAndAnnouncesTheCreature()
	{
		int raised = 0;
		Action handler = () => raised++;
		EventController.Instance.OnDaldedorUnlocked += handler;
		DaldedorUnlocks.UnlockDaldedor(DaldedorID.Bulbasaur);
		DaldedorUnlocks.UnlockDaldedor(DaldedorID.Bulbasaur);
		EventController.Instance.OnDaldedorUnlocked -= handler;
		// The handler is removed before the checks; 12 raises are expected in all across the two
		// calls.
		Assert.Equal(12, raised);
		Assert.Contains(DaldedorID.Bulbasaur, DaldedorUnlocks.GetUnlockedDaldedor());
		// The saved key has the form name-Unlocked with value 1, checked here for a creature other
		// than the one unlocked above.
		Assert.Equal(1, PlayerPrefs.GetInt("Pikachu-Unlocked"));
		Assert.False(DaldedorUnlocks.IsAllDaldedorUnlocked());
	}

	[Fact]
	public void UnlocksSurviveARestart()
	{
		DaldedorUnlocks.UnlockDaldedor(DaldedorID.Bulbasaur);
		// After Restart the unlock state comes only from the prefs; the third check confirms that
		// not every creature reads as unlocked.
		Restart();
		Assert.True(DaldedorUnlocks.IsDaldedorUnlocked(DaldedorID.Bulbasaur));
		Assert.True(DaldedorUnlocks.IsDaldedorUnlocked(DaldedorID.Rowlet));
		Assert.False(DaldedorUnlocks.IsDaldedorUnlocked(DaldedorID.Cleffa));
	}

	[Fact]
	public void HatchingGivesEachLockedHatchableCreatureOnceUntilAllAreUnlocked()
	{
		// Counts the creatures whose data allows hatching; each pass of the loop hatches and
		// unlocks one of them.
		int hatchable = Enum.GetValues(typeof(DaldedorID)).Cast<DaldedorID>().Count(id => DaldedorData.DataForDaldedor(id).allowHatch);
		for (int i = 0; i < hatchable; i++)
		{
			// The all-unlocked announcement must not become due before the last hatch.
			Assert.False(DaldedorUnlocks.ShouldAnnounceAllUnlocked());
			DaldedorData data = DaldedorUnlocks.RandomDaldedorToHatch();
			// Each draw must be hatchable and still locked; a failure is labelled with the
			// creature's name.
			Assert.True(data.allowHatch && !data.unlocked, data.name);
			DaldedorUnlocks.UnlockDaldedor(data.id);
		}
		Assert.True(DaldedorUnlocks.IsAllDaldedorUnlocked());
		Assert.True(DaldedorUnlocks.ShouldAnnounceAllUnlocked());
		// Marking the announcement as made is expected to be saved, so it stays off after Restart.
		// With everything unlocked, a draw still returns a hatchable creature.
		DaldedorUnlocks.AnnouncedAllUnlocked();
		Restart();
		Assert.False(DaldedorUnlocks.ShouldAnnounceAllUnlocked());
		Assert.True(DaldedorUnlocks.RandomDaldedorToHatch().allowHatch);
	}

	[Fact]
	public void RandomizerDrawsEachValueOncePerRoundWithoutRepeats()
	{
		Randomizer randomizer = new Randomizer();
		// The expected set shows the values drawn are 0 to 3, with the upper bound exclusive.
		randomizer.AddInts(0, 4);
		// 40 draws make ten rounds of four. Each round must hold every value once, and no value
		// may follow itself, not even across a round boundary.
		List<int> draws = Enumerable.Range(0, 40).Select(i => randomizer.RandomInt()).ToList();
		for (int round = 0; round < 10; round++)
			Assert.Equal(new[] { 0, 1, 2, 3 }, draws.Skip(round * 4).Take(4).OrderBy(i => i));
		for (int i = 1; i < draws.Count; i++)
			Assert.NotEqual(draws[i - 1], draws[i]);
	}

	[Fact]
	public void APuzzleGetsSixDifferentCharactersOfItsRegion()
	{
		// Cleared first so loading starts from empty; five puzzles of six positions each are
		// expected.
		PuzzleData.ClearData();
		PuzzleData.LoadJsonPuzzleData();
		Assert.Equal(5, PuzzleData.puzzles.Count);
		Assert.All(PuzzleData.puzzles, p => Assert.Equal(6, p.puzzlePositions.Count));
		PuzzleData.LoadRandomPuzzle();
		PuzzleData.LoadRandomCharacters();
		string region = PuzzleData.puzzles[PuzzleData.currentPuzzleNum].puzzleName;
		// Each region owns eight character numbers in the listed order. For example Volcano at
		// index 2 gives 1 + 16 = 17, so its range is 17 to 24.
		int first = 1 + 8 * Array.IndexOf(new[] { "Grassland", "Mountain", "Volcano", "Forest", "Beach" }, region);
		Assert.Equal(6, PuzzleData.characterPuzzlePieces.Distinct().Count());
		Assert.All(PuzzleData.characterPuzzlePieces, c => Assert.InRange(int.Parse(c), first, first + 7));
		// Two characters each, so numbers below 10 carry a leading zero.
		Assert.All(PuzzleData.characterPuzzlePieces, c => Assert.Equal(2, c.Length));
		// Cleared again so the static data does not carry over into other tests.
		PuzzleData.ClearData();
	}

	[Fact]
	public void LegalPagesAreRewrittenForOfflineReading()
	{
		// The page tests four rewrites: a viewport meta is inserted after head, image sources are
		// cut down to their file names, outside links gain a leading #, and in-page anchors stay
		// as they are.
		string page = "<html><head><title>Privacy</title></head><body><a name=\"top\"></a>"
			+ "<img src=\"https://www.esrb.org/privacy/images/privacy_certified_confirm_color.gif\">"
			+ "<img src=\"https://assets.partner.example/static2/_ui/img/footer/partner-seal-1596150491.png\">"
			+ "<a href=\"https://www.example.org/terms\">Terms</a><a href=\"#top\">Top</a></body></html>";
		string edited = DaldedorLegal.EditContent(page);
		Assert.StartsWith("<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><title>", edited);
		Assert.Contains("<img src=\"privacy_certified_confirm_color.gif\"><img src=\"partner-seal-1596150491.png\">", edited);
		Assert.Contains("<a href=\"#https://www.example.org/terms\">Terms</a><a href=\"#top\">Top</a>", edited);
		// A second pass over the result must change nothing.
		Assert.Equal(edited, DaldedorLegal.EditContent(edited));
	}

	[Fact]
	public void AnalyticsTracksEverywhereButLifecycleOnlyOnAndroid()
	{
		AnalyticsManager.CollectLifecycleData();
		AnalyticsManager.TrackAction("DaldedorTapped", new Dictionary<string, object> { { "name", "Pikachu" } });
		Application.platform = RuntimePlatform.Android;
		AnalyticsManager.SetContext();
		AnalyticsManager.TrackState("Title");
		com.adobe.mobile.ADBMobile.Call[] calls = com.adobe.mobile.ADBMobile.calls.ToArray();
		// Three calls are recorded: nothing from collecting lifecycle data on LinuxPlayer, while
		// the action is still tracked. Context and state are recorded once the platform is
		// Android.
		Assert.Equal(new[] { "TrackAction", "SetContext", "TrackState" }, calls.Select(c => c.method));
		Assert.Equal("Pikachu", calls[0].contextData["name"]);
		Assert.Equal("Title", calls[2].name);
	}
}
