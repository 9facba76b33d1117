/*
 * Defines one song for the tunes game, chosen entirely by the GameObject's name. Load and
 * OnDestroy bracket the song's sound clips under that name. AddNotes feeds the matching hard-coded
 * sequence of line indices and note lengths into TunesGame, one call at a time, then scales length
 * by TunesGame.NoteSpacing(). FallIn staggers the entry of the notes it reads back from
 * TunesGame.notesList, and Play starts the song audio under the same name. The name is therefore
 * the shared key: it has to match both a switch case and a clip set.
 */
using UnityEngine;
using DG.Tweening;
using BraviRixLib;

public class TunesSong : MonoBehaviour
{
    /// <summary>
    /// Hidden from the Inspector. AddNotes never adds to this field directly; it only multiplies
    /// whatever value the field holds once the song's notes have been added.
    /// </summary>
    [HideInInspector]
    public float length;
    public NotePitch[] notePitch;

    private void Awake()
    {
    }

    /// <summary>
    /// Loads clips under the pair (GameObject name, Game_Tunes__Songs). OnDestroy unloads with the
    /// same pair, so the name must stay unchanged between the two calls or a different key is
    /// released.
    /// </summary>
    public void Load()
    {
        BraviRix.instance.LoadSFXClips(this.name, BraviRixSFX.Game_Tunes__Songs);
    }

    /// <summary>
    /// Runs when the object is destroyed and releases the clip set Load requested; it makes the
    /// call even if Load was never run.
    /// </summary>
    private void OnDestroy()
    {
        BraviRix.instance.UnloadSFXClips(this.name, BraviRixSFX.Game_Tunes__Songs);
    }

    /// <summary>
    /// Picks a hard-coded sequence by this.name and passes it to TunesGame in order, so the order
    /// of the calls is the order of the song, and swapping two calls changes the melody. Each
    /// AddNote takes a line index (the songs here use 0 to 3) and a NoteLength, while rests take
    /// only a length. Calling this twice on one object adds the notes again and multiplies length a
    /// second time.
    /// </summary>
    public void AddNotes()
    {
        switch (this.name)
        {
            case "song_1":
                AddNote(0, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(3, NoteLength.quarter);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(3, NoteLength.quarter);
                AddNote(2, NoteLength.half); AddNote(0, NoteLength.quarter);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.quarter); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.whole);
                break;
            // song_2 has a single quarter rest, placed between its ninth and tenth notes.
            case "song_2":
                AddNote(1, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(3, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(0, NoteLength.quarter);
                AddNote(0, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.quarter); AddRest(NoteLength.quarter);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(3, NoteLength.quarter); AddNote(0, NoteLength.whole);
                break;
            case "song_3":
                AddNote(2, NoteLength.eighth); AddNote(3, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(2, NoteLength.eighth); AddNote(3, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.whole);
                break;
            case "song_4":
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth);
                break;
            case "song_5":
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.quarter); AddNote(3, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(3, NoteLength.quarter);
                break;
            case "song_6":
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(3, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(3, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.whole);
                break;
            case "song_7":
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.quarter);
                break;
            case "song_8":
                AddNote(3, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(3, NoteLength.quarter);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(2, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddNote(3, NoteLength.quarter);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.quarter); AddNote(2, NoteLength.quarter);
                AddNote(0, NoteLength.quarter); AddNote(1, NoteLength.half);
                break;
            case "song_9":
                AddNote(1, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(3, NoteLength.quarter);
                AddRest(NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.quarter); AddNote(0, NoteLength.quarter);
                AddRest(NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.quarter); AddNote(3, NoteLength.half);
                AddNote(0, NoteLength.whole);
                break;
            case "song_10":
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.half); AddNote(2, NoteLength.quarter);
                break;
            case "song_11":
                AddNote(1, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddRest(NoteLength.eighth); AddNote(3, NoteLength.eighth);
                AddNote(2, NoteLength.half); AddNote(0, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(0, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.half);
                AddNote(2, NoteLength.quarter);
                break;
            case "song_12":
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(1, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(2, NoteLength.quarter);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(1, NoteLength.eighth);
                break;
            // song_13 has ten sixteenth rests mixed between its notes, plus one eighth rest near
            // the start, which makes its timing the densest of these songs.
            case "song_13":
                AddNote(0, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(2, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddRest(NoteLength.sixteenth);
                AddNote(1, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(2, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(1, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(3, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddRest(NoteLength.sixteenth);
                AddNote(1, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(2, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(1, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(0, NoteLength.quarter);
                break;
            case "song_14":
                AddNote(3, NoteLength.quarter); AddNote(3, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(0, NoteLength.quarter);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(3, NoteLength.quarter);
                AddRest(NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.quarter); AddNote(2, NoteLength.quarter);
                AddNote(3, NoteLength.eighth);
                break;
            case "song_15":
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.quarter);
                AddNote(3, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(0, NoteLength.quarter);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.quarter);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(0, NoteLength.eighth);
                break;
            case "song_16":
                AddNote(1, NoteLength.eighth); AddRest(NoteLength.sixteenth);
                AddNote(0, NoteLength.eighth); AddRest(NoteLength.sixteenth);
                AddNote(1, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddRest(NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(0, NoteLength.eighth);
                AddRest(NoteLength.sixteenth); AddNote(1, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.quarter); AddNote(2, NoteLength.eighth);
                AddNote(3, NoteLength.quarter); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.eighth); AddNote(3, NoteLength.eighth);
                AddNote(2, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                break;
            // song_17 is the only song here that uses sixteenth notes, and they are its second and
            // third notes.
            case "song_17":
                AddNote(1, NoteLength.eighth); AddNote(1, NoteLength.sixteenth);
                AddNote(0, NoteLength.sixteenth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddRest(NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(3, NoteLength.quarter); AddNote(2, NoteLength.quarter);
                AddNote(3, NoteLength.eighth); AddNote(0, NoteLength.quarter);
                AddRest(NoteLength.eighth); AddNote(1, NoteLength.quarter);
                break;
            case "song_18":
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(0, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddNote(2, NoteLength.quarter);
                AddNote(3, NoteLength.quarter); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.quarter); AddNote(3, NoteLength.quarter);
                AddNote(0, NoteLength.quarter);
                break;
            // song_19 ends with a half rest, so the last entry added for this song is a rest, not
            // a note.
            case "song_19":
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddRest(NoteLength.quarter); AddNote(1, NoteLength.eighth);
                AddNote(0, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(1, NoteLength.eighth); AddRest(NoteLength.quarter);
                AddNote(0, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddNote(3, NoteLength.quarter);
                AddNote(2, NoteLength.quarter); AddNote(1, NoteLength.quarter);
                AddNote(0, NoteLength.half); AddNote(2, NoteLength.quarter);
                AddNote(1, NoteLength.quarter); AddRest(NoteLength.half);
                break;
            // song_20 is the shortest song: six notes, made of four eighths, one quarter and a
            // final eighth.
            case "song_20":
                AddNote(2, NoteLength.eighth); AddNote(1, NoteLength.eighth);
                AddNote(3, NoteLength.eighth); AddNote(2, NoteLength.eighth);
                AddNote(2, NoteLength.quarter); AddNote(2, NoteLength.eighth);
                break;
            // Unknown names add nothing, but length is still multiplied below.
            default: break;
        }
        // Runs for every name, including the default case. Because it multiplies, a length of 0
        // stays 0 whatever the spacing, and a length of 12 with a spacing of 0.5 becomes 6.
        length *= TunesGame.NoteSpacing();
    }

    /// <summary>
    /// Static and uses no instance state. It passes the line and length unchanged to
    /// TunesGame.AddNote, so nothing is stored on this object.
    /// </summary>
    public static void AddNote(int line, NoteLength id)
    {
        TunesGame.AddNote(line, id);
    }

    /// <summary>
    /// count defaults to 1, and every call in AddNotes relies on that because none of them passes a
    /// count. Both values go unchanged to TunesGame.AddRest.
    /// </summary>
    public static void AddRest(NoteLength id, int count = 1)
    {
        TunesGame.AddRest(id, count);
    }

    /// <summary>
    /// Starts each non-rest note in TunesGame.notesList falling in, in list order, with delays of
    /// 0, 0.1, 0.2 and so on. Rests are skipped and take no delay slot, so for a list of note,
    /// rest, note, note the delays are 0, 0.1 and 0.2. An empty list or one holding only rests
    /// makes no FallIn call.
    /// </summary>
    public void FallIn()
    {
        bool firstDropped = false;
        float delay = 0;
        foreach(TunesNote note in TunesGame.notesList)
        {
            if (note.isRest == false)
            {
                // The first real note gets no delay and sets the counter to 0.1. Each later note
                // uses the current delay and then raises it by 0.1, so the note at position n
                // among non-rests (counting from zero) waits n × 0.1.
                if (firstDropped == false)
                {
                    note.FallIn(0);
                    firstDropped = true;
                    delay = 0.1f;
                }
                else
                {
                    note.FallIn(delay);
                    delay = delay + 0.1f;
                }
            }
        }
    }

    /// <summary>
    /// Plays the clip named after this object from the Game_Tunes__Songs set, then tags the
    /// returned emitter with the id "tunes".
    /// </summary>
    public void Play()
    {
        var emitter = BraviRix.instance.PlaySoundOverride(this.name, BraviRixSFX.Game_Tunes__Songs);
        emitter.SetID("tunes");
    }
}
