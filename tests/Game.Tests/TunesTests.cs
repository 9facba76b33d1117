/*
 * Builds a tunes game in code from test rigs and checks how notes are laid out, tapped, played
 * back and replaced. The build fills every TunesGame field on an inactive object and only then
 * activates it, and waits 0.3 second for the first song to come up. The tests then read
 * TunesGame's static state (song, current note, progress, note list, playback flag) between taps
 * and frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TunesTests : EngineTest
{
	static readonly DaldedorID_Tunes[] singers = { DaldedorID_Tunes.Bulbasaur, DaldedorID_Tunes.Chespin, DaldedorID_Tunes.Delibird, DaldedorID_Tunes.Fennekin };
	List<string> heard;

	// The tunes scene: the staff and its playhead, the game and its screen, a note, a group of four singers and one song.
	void Build(string songName)
	{
		heard = GameScenes.CameraAndAudio();
		GameObject group = GameScenes.Prefab("Group");
		for (int i = 0; i < 4; i++)
		{
			// Each tunes id is turned into a creature id by name, so Enum.Parse throws unless both
			// enums share that name.
			TestRigs.RegisterDaldedor((DaldedorID)Enum.Parse(typeof(DaldedorID), singers[i].ToString()));
			Daldedor_Tunes singer = GameScenes.Obj((i + 1).ToString(), group, typeof(Daldedor_Tunes)).GetComponent<Daldedor_Tunes>();
			singer.id = singers[i];
			// Singers stand 400 apart: i = 0 gives x = -600, i = 3 gives x = 600.
			singer.transform.localPosition = new Vector3(-600 + 400 * i, -400, 0);
		}
		TunesSong song = GameScenes.Prefab(songName, typeof(TunesSong)).GetComponent<TunesSong>();
		// Four pitches, one for each of the four singers' lines.
		song.notePitch = new[] { NotePitch.C, NotePitch.E, NotePitch.G, NotePitch.HighC };

		GameObject note = GameScenes.Prefab("Note", typeof(tk2dSprite));
		note.GetComponent<tk2dSprite>().SetSprite(TestRigs.Collection(), 0);
		GameObject burst = GameScenes.Obj("Burst", note, typeof(tk2dSprite));
		GameObject particles = GameScenes.Obj("Particles", burst);
		foreach (string name in new[] { "Stars", "Specks", "NotePFX1", "NotePFX2", "NotePFX3" })
			GameScenes.Obj(name, particles, typeof(ParticleSystem));
		GameScenes.Obj("Rays", burst, typeof(SpinningRays)).GetComponent<SpinningRays>().prefabRay = GameScenes.Prefab("Ray", typeof(MeshRenderer));
		note.AddComponent<TunesNote>();

		GameObject staff = GameScenes.Obj("Staff", null, typeof(TunesStaff));
		GameObject game = new GameObject("Game");
		// Kept inactive so TunesGame and UIManager_Tunes start only after every field below is
		// set.
		game.SetActive(false);
		TunesGame tunes = game.AddComponent<TunesGame>();
		tunes.notePrefab = note.GetComponent<TunesNote>();
		tunes.baseLine = -100;
		tunes.lineSpace = 100;
		tunes.staff = staff.GetComponent<TunesStaff>();
		tunes.playhead = GameScenes.Obj("Playhead", staff, typeof(MeshRenderer));
		tunes.lineId = new DaldedorID_Tunes[4];
		tunes.groupPrefabArray = new[] { group };
		tunes.songPrefabArray = new[] { song };
		game.AddComponent<UIManager_Tunes>();
		game.SetActive(true);
		Frames(0.3f);
	}

	static Daldedor_Tunes Singer(Func<Daldedor_Tunes, bool> which)
	{
		return UnityEngine.Object.FindObjectsOfType<Daldedor_Tunes>().First(which);
	}

	[Fact]
	public void TappingTheSongThroughPlaysItBackAndANewSongComes()
	{
		Build("song_20");
		TunesSong first = TunesGame.song;
		Assert.False(TunesGame.inputLocked);
		// Tapping the current note's singer until no note is left takes the song only halfway;
		// playback gives the other half.
		while (TunesGame.currNote)
			GameScenes.Tap(TunesGame.currNote.daldedor);
		Assert.Equal(0.5f, TunesGame.progress, 4);

		while (!TunesGame.isPlaying)
			Frames(0.1f);
		Frames(1.6f);
		// 1.6 seconds into playback the first note's singer is in its "Sing" sequence.
		Assert.True(TunesGame.notesList[0].daldedor.rig.animator.IsPlayingSequence("Sing"));
		Assert.True(TunesGame.instance.playhead.GetComponent<MeshRenderer>().enabled);
		Frames(4);
		Assert.False(TunesGame.isPlaying);
		Assert.All(TunesGame.notesList, n => Assert.True(n.didSing));
		Assert.Equal(1f, TunesGame.progress);

		bool complete = false;
		Action done = () => complete = true;
		// The handler is removed right after the call, so complete is true only if the event fires
		// within RoundProgressAnimationComplete.
		EventController.Instance.OnRoundComplete += done;
		EventController.Instance.RoundProgressAnimationComplete(1);
		EventController.Instance.OnRoundComplete -= done;
		GameScenes.Crack();
		Frames(1.5f);
		Assert.True(complete);
		Assert.NotSame(first, TunesGame.song);
		// the new song's notes go into the staff's same "Notes" child
		Assert.Single(UnityEngine.Object.FindObjectOfType<TunesStaff>().transform.Cast<Transform>(), t => t.name == "Notes");
		Assert.Equal(0f, TunesGame.progress);
		Assert.Equal(0, TunesGame.currNoteIndex);
	}

	[Fact]
	public void NotesAreSpacedByTheirLengthsAndRestsAreSkipped()
	{
		Build("song_9");
		// quarter, eighth rest, eighth, eighth: 1200 units a whole note
		float[] x = TunesGame.notesList.Take(4).Select(n => n.transform.localPosition.x).ToArray();
		Assert.Equal(new float[] { -700, -400, -250, -100 }, x);
		Assert.True(TunesGame.notesList[1].isRest);
		GameScenes.Tap(TunesGame.currNote.daldedor);
		// One tap on the first note moves past the rest at index 1 straight to 2.
		Assert.Equal(2, TunesGame.currNoteIndex);
	}

	[Fact]
	public void AWrongSingerGetsALineAndTheSongWaits()
	{
		Build("song_20");
		// Any singer whose id is not the current note's line counts as wrong.
		GameScenes.Tap(Singer(s => s.id != TunesGame.currNote.lineId));
		Frames(0.1f);
		Assert.Equal(0, TunesGame.currNoteIndex);
		Assert.Equal(0f, TunesGame.progress);
		// A wrong tap plays one of two clips, either "music_04" or "music_05".
		Assert.Contains(heard, id => id == "music_04" || id == "music_05");
	}
}
