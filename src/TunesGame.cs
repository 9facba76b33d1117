/*
 * Runs one round of a note-matching music game. A random song and a random group of characters are
 * loaded, and the song's notes are laid out on a staff. A character line id passed to
 * FlashCurrentNote that matches the current note advances it. Once the last note is reached, a
 * voice line starts a playhead that sweeps the staff and plays the song back. Almost all state is
 * static and reached through the instance set in Awake. Progress goes to EventController, and when
 * its fill animation reaches 100% the next content resume lowers the characters, whose last tween
 * starts a new Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class TunesGame : MonoBehaviour
{
    // Set these in the Inspector
    public TunesNote notePrefab;
    public float baseLine;      // local y position for notes in the first "line"
    public float lineSpace;     // local space between lines
    /// <summary>
    /// Local y of each of the four staff lines, built in Awake; a note's lineNum indexes it.
    /// </summary>
    float[] noteLine;

    static GameObject notesContainer;

    public TunesStaff staff;
    public GameObject playhead;     // notes are placed to the right of this
    /// <summary>
    /// Playhead movement in local units per second, set by Playback.
    /// </summary>
    static float playheadSpeed;
    /// <summary>
    /// Progress added for each note the player completes, set by SetupNotes so that all notes
    /// together add one half.
    /// </summary>
    static float perNoteXP;

    /// <summary>
    /// Set by FillAnimationDone when the fill reaches 100% and consumed by EggAnimationDone, which
    /// starts the switch to a new round.
    /// </summary>
    static bool doReset;

    /// <summary>
    /// Seconds since the current note last bounced as a hint, or since a note last played its
    /// animation; Update bounces the note at 3.
    /// </summary>
    public static float helpDelay = 0;
    /// <summary>
    /// Seconds toward showing the glowing-rays hint on the current note's character; after showing
    /// at 5 it is held at -1 so the hint fires once until Reset sets it back to 0.
    /// </summary>
    public static float glowDelay = 0;

    // Set this to the containing gameobject for the Daldedor group art
    static GameObject daldedorGroup;

    /// <summary>
    /// Character id for each line number, filled by SetupDaldedor in sorted name order, so it needs
    /// at least as many slots as there are characters; AddNote maps a note's line to a character
    /// through it.
    /// </summary>
    public DaldedorID_Tunes[] lineId;

    static Daldedor_Tunes[] daldedorArray;
    public GameObject[] groupPrefabArray;
    public TunesSong[] songPrefabArray;

    public static TunesNote currNote { get; private set; }
    public static int currNoteIndex { get; private set; }
    /// <summary>
    /// Draw pools: each pick is removed so no group or song repeats until the pool is empty and
    /// refilled from the prefab array.
    /// </summary>
    static List<GameObject> groupList;
    static List<TunesSong> songList;
    public static bool isPlaying { get; private set; }
    public static TunesSong song { get; private set; }
    public static List<TunesNote> notesList { get; private set; }


    /// <summary>
    /// Vertical offset used to lower the characters out of view and to raise them back.
    /// </summary>
    static float hideHeight = -1200;
    public static float staffScale = 2f;

    /// <summary>
    /// True from Start until the "music_03" voice line completes; while true the glow hint is not
    /// counted and TunesNote.Bounce does nothing.
    /// </summary>
    public static bool inputLocked;

    public static TunesGame instance { get; private set; }

    void Awake()
    {
        instance = this;
        // With baseLine 100 and lineSpace 50 the lines are at 100, 150, 200 and 250.
        noteLine = new float[4];
        noteLine[0] = baseLine;
        for (int i = 1; i < 4; i++)
        {
            noteLine[i] = noteLine[i - 1] + lineSpace;
        }
    }

    void OnEnable()
    {
        // Each subscription is removed in OnDisable so a disabled game gets no round or voice
        // events.
        EventController.Instance.OnRoundProgressAnimationComplete += FillAnimationDone;
        EventController.Instance.OnContentPause += EggAnimationBegin;
        EventController.Instance.OnContentResume += EggAnimationDone;

        BraviRix.instance.OnVOComplete += HandleVOComplete;
    }

    void OnDisable()
    {
        EventController.Instance.OnRoundProgressAnimationComplete -= FillAnimationDone;
        EventController.Instance.OnContentPause -= EggAnimationBegin;
        EventController.Instance.OnContentResume -= EggAnimationDone;

        BraviRix.instance.OnVOComplete -= HandleVOComplete;
    }

    void Start()
    {
        ResetProgress();
        // Without fall-in, ShowDaldedor is skipped, so the characters stay hideHeight below their
        // shown positions and the notes are placed directly on the staff.
        Reset(false);

        inputLocked = true;
    }

    /// <summary>
    /// Order matters here. The song must load before SetupDaldedor reads its pitches, and
    /// SetupDaldedor must fill lineId before SetupNotes builds notes from it.
    /// </summary>
    public static void Reset(bool fallIn = true)
    {
        NewRandomSong();
        NewRandomGroup();

        SetupDaldedor();
        if (fallIn) ShowDaldedor();
        SetupNotes(fallIn);
        ResetPlayhead();

        EnableDaldedor(true);

        // Restarts both hint timers so the new round waits the full 3 and 5 seconds.
        helpDelay = 0;
        glowDelay = 0;
    }

    public static void ResetPlayhead()
    {
        // Parks the playhead at local x -1500 and hides it; Playback shows it again.
        instance.playhead.transform.SetXYLocal(-1500, instance.playhead.transform.localPosition.y);
        instance.playhead.GetComponent<MeshRenderer>().enabled = false;
    }
    void ResetPlayhead_Invoke()
    {
        // Called through Invoke one second after the player finishes the last note, playing a
        // jingle before the playhead is parked.
        BraviRix.instance.PlaySound("note_jingle", BraviRixSFX.Game_Tunes);
        ResetPlayhead();
    }

    void Update()
    {
        if (isPlaying)
        {
            // Moves playheadSpeed local units per second.
            playhead.transform.localPosition += new Vector3(Time.deltaTime * playheadSpeed, 0, 0);

            if (currNote)
            {
                // The note sings once the playhead is within 80 units of it, so the sound leads
                // the flash; didSing stops it from singing again on later frames.
                if (!currNote.didSing)
                    if (playhead.transform.position.x > (currNote.transform.position.x - 80))
                    {
                        PlayCurrentNote(currNote.lineId);
                        currNote.didSing = true;
                    }
            }

            if (currNote)
            {
                // Flashing advances currNote, so the next frame tests the following note.
                if (playhead.transform.position.x > (currNote.transform.position.x))
                {
                    FlashCurrentNote(currNote.lineId);
                }
            }

            // Ends playback well past the last note: for a visual length of 6000, playheadLimitX
            // is 4574 and playback ends beyond local x 6024.
            if (playhead.transform.localPosition.x > (staff.playheadLimitX + 700 + 750))
            {
                FinishPlaying();
            }
        }
        else
        {
            if (currNote != null)
            {
                // Idle hint: the waiting note bounces every 3 seconds while the player has not
                // matched it.
                helpDelay += Time.deltaTime;
                if (helpDelay >= 3)
                {
                    currNote.Bounce();
                    helpDelay = 0;
                }

                if (!inputLocked)
                {
                    if (glowDelay != -1)
                    {
                        glowDelay += Time.deltaTime;
                        if (glowDelay >= 5)
                        {
                            currNote.daldedor.ShowGlowingRays(true);
                            glowDelay = -1;
                        }
                    }
                }
            }
        }
    }

    static void NewRandomGroup()
    {
        // DestroyImmediate removes the old group at once, so FindObjectsOfType in SetupDaldedor
        // does not find its characters again.
        if (daldedorGroup) DestroyImmediate(daldedorGroup);

        if (groupList == null || groupList.Count == 0)
            groupList = instance.groupPrefabArray.ToList();
        daldedorGroup = groupList[UnityEngine.Random.Range(0, groupList.Count)];
        groupList.Remove(daldedorGroup);

        // The drawn prefab is replaced by its live copy, which the next call destroys.
        daldedorGroup = Instantiate(daldedorGroup);
    }

    public static void SetupDaldedor()
    {
        // Collects every character in the scene, which is why the old group must already be
        // destroyed.
        daldedorArray = GameObject.FindObjectsOfType<Daldedor_Tunes>();
        // Sorting by name makes the character named "1" fill lineId[0], "2" fill lineId[1], and so
        // on.
        Array.Sort(daldedorArray, new DaldedorSorter());
        int n = 0;
        foreach (Daldedor_Tunes p in daldedorArray)
        {
            print("SetupDaldedor: " + p.name + ", " + p.id);
            p.voiceString = p.voice.ToString() + "/";
            string pitch = string.Empty;
            // The name picks which of the song's first four pitches the character sings; any other
            // name leaves pitch empty, giving a voiceString of "-".
            switch (p.name)
            {
                default:
                    break;

                case "1":
                    pitch = song.notePitch[0].ToString().ToLower();
                    break;

                case "2":
                    pitch = song.notePitch[1].ToString().ToLower();
                    break;

                case "3":
                    pitch = song.notePitch[2].ToString().ToLower();
                    break;

                case "4":
                    pitch = song.notePitch[3].ToString().ToLower();
                    break;
            }
            // Converts this pitch name to the form used in voice strings.
            if (pitch == "highc") pitch = "c-high";
            p.voiceString = pitch + "-";
            p.voiceIndex = 1;
            instance.lineId[n++] = p.id;

            // The sfx group name is built from the voice name, so each voice needs a matching
            // BraviRixSFX member or Enum.Parse throws.
            p.sfxGroup = (BraviRixSFX)Enum.Parse(typeof(BraviRixSFX), "Game_Tunes__" + p.voice.ToString());
            BraviRix.instance.LoadSFXSet(p.sfxGroup);

            // Characters start hideHeight below their shown position so ShowDaldedor can raise them
            // into place.
            p.shownPosition = p.transform.position;
            p.transform.position += new Vector3(0, hideHeight, 0);
        }
    }

    public static void ShowDaldedor(bool show = true)
    {
        float duration = 0.5f;
        float delay = 0;
        Tweener t = null;
        // Each character's tween starts 0.1 seconds after the previous one.
        foreach (Daldedor_Tunes p in daldedorArray)
        {
            if (show)
            {
                BraviRix.instance.PlaySound("feed_up", BraviRixSFX.Game_Tunes);
                t = p.transform.DOMove(p.shownPosition, duration).SetDelay(delay).SetEase(Ease.InOutSine);
            }
            else
            {
                BraviRix.instance.PlaySound("feed_down", BraviRixSFX.Game_Tunes);
                t = p.transform.DOMoveY(p.transform.position.y + hideHeight, duration).SetDelay(delay).SetEase(Ease.InOutSine);
            }

            delay += 0.1f;
        }

        if (!show)
        {
            // The last tween has the largest delay and so finishes last; only then is the next
            // round started with Reset(true).
            t.OnComplete(() => Reset(true));
        }
    }

    public static void EnableDaldedor(bool enable)
    {
        foreach (Daldedor_Tunes p in daldedorArray)
        {
            p.SetClickable(enable);
        }
    }

    public static void AddNote(int line, NoteLength id)
    {
        TunesNote tn = Instantiate<TunesNote>(instance.notePrefab);
        tn.lineNum = line;
        tn.id = id;
        // Maps the line number to a character id through lineId, so SetupDaldedor must run first.
        tn.lineId = instance.lineId[tn.lineNum];

        notesList.Add(tn);
        tn.SetSprite(tn.lineId.ToString());
        // Links the note to the first character with the same id; if none matches, daldedor stays
        // unset.
        foreach (Daldedor_Tunes p in daldedorArray)
        {
            if (p.id == tn.lineId)
            {
                tn.daldedor = p;
                break;
            }
        }

        // Song length is the sum of every note and rest Length, so ClearNotes(false) zeroes it
        // before the song adds notes again.
        song.length += tn.Length();
    }

    public static void AddRest(NoteLength id, int count = 1)
    {
        // A rest is a bare object with no sprite, so TunesNote.SetupSprites stops early and only
        // its length matters.
        TunesNote tn = new GameObject().AddComponent<TunesNote>();
        tn.SetRest(true, id, count);
        notesList.Add(tn);

        song.length += tn.Length();
    }

    public static float GetSongVisualLength()
    {
        // World x distance from the first entry to the last, so the entries must already be
        // positioned by SetupNotes.
        return notesList[notesList.Count - 1].transform.position.x - notesList[0].transform.position.x;
    }

    public static void Playback(float speed = 1f)
    {
        // With staffScale 2 and speed 1, the playhead moves 500 units per second and the song
        // starts after 1.55 seconds; doubling speed halves the delay.
        float scrollDelay = 3.4f / staffScale;
        scrollDelay = 3.1f / staffScale;
        playheadSpeed = 1000 * 0.25f * staffScale;
        playheadSpeed *= speed;
        scrollDelay /= speed;

        instance.Invoke("PlaySong_Invoke", scrollDelay);
        isPlaying = true;
        currNoteIndex = 0;
        // Playback always starts from the first entry, regardless of where interactive play ended.
        currNote = notesList[0];
        ResetPlayhead();

        instance.playhead.GetComponent<MeshRenderer>().enabled = true;
    }

    public static float NoteSpacing()
    {
        return 600 * staffScale;
    }

    static void NewRandomSong()
    {
        if (song) Destroy(song.gameObject);

        if (songList == null || songList.Count == 0)
            songList = instance.songPrefabArray.ToList();
        song = songList[UnityEngine.Random.Range(0, songList.Count)];
        songList.Remove(song);

        // The copy gets the prefab's name back instead of the one Instantiate gives it.
        string originalName = song.name;
        song = Instantiate(song);
        song.name = originalName;
        song.Load();
    }

    public static void SetupNotes(bool fallIn = true)
    {
        float x = -700;
        float noteSpacing = NoteSpacing();
        float fallInDelay = 0;
        // Gives a fresh notesList and zero song length before the song adds its notes.
        ClearNotes(false);

        song.AddNotes();

        TunesStaff staff = GameObject.FindObjectOfType<TunesStaff>();
        notesContainer = staff.transform.GetNewChild("Notes");

        int count = 0;
        foreach (TunesNote tn in notesList)
        {
            tn.transform.SetParent(notesContainer.transform);
            // Entries are placed left to right from x -700; with spacing 1200, an entry of length
            // 0.25 moves the next one 300 units right.
            tn.transform.localPosition = new Vector3(x, instance.noteLine[tn.lineNum], 0);
            if (!tn.isRest)
            {
                tn.PrepFallIn();
                // Only non-rest notes are counted, so perNoteXP divides the half of progress among
                // playable notes.
                count++;
            }

            fallInDelay += 0.1f;
            x += tn.Length() * noteSpacing;
        }

        if (fallIn) song.FallIn();
        BraviRix.instance.PlaySound("scroll", BraviRixSFX.Game_Tunes);

        // The finish threshold in Update is derived from this limit.
        staff.playheadLimitX = GetSongVisualLength() - 1026 - 400;
        perNoteXP = (1f / count) / 2;     // 1/anything = how many notes are in song (/ 2 to stay at 50%)

        currNote = notesList[0];
        currNoteIndex = 0;
    }

    public static void ClearNotes(bool animate = true)
    {
        // The immediate path discards the list and the staff's note objects; the animated path
        // only drops the note sprites and leaves notesList in place for the next SetupNotes to
        // replace.
        if (!animate)
        {
            notesList = new List<TunesNote>();

            TunesStaff staff = GameObject.FindObjectOfType<TunesStaff>();
            notesContainer = staff.transform.GetNewChild("Notes");
            notesContainer.transform.DestroyChildren();
            song.length = 0;
        }
        else
        {
            float fallOutDelay = 0;
            foreach (TunesNote tn in notesList)
            {
                if (!tn.isRest)
                {
                    tn.FallOut(fallOutDelay);
                }
            }
        }
    }

    public static bool IsCorrectNote(DaldedorID_Tunes lineId)
    {
        // False when there is no current note, so a pick after the last note never matches.
        return (currNote && currNote.lineId == lineId);
    }

    /// <summary>
    /// Alternates the wrong-pick voice line between "music_04" and "music_05".
    /// </summary>
    static int voIndex;

    public static void PlayCurrentNote(DaldedorID_Tunes lineId)
    {
        if (IsCorrectNote(lineId))
        {
            // The character sings only during playback; a correct pick in interactive play just
            // stops any voice line.
            if (isPlaying)
                if (currNote)
                    if (!currNote.isRest)
                        currNote.daldedor.SingNote();

            BraviRix.instance.StopVO();
        }
        else
        {
            // Starting from 0, successive wrong picks give 4, 5, 4, 5, …
            if (voIndex == 4) voIndex = 5;
            else voIndex = 4;
            BraviRix.instance.PlayVO("music_0" + voIndex, BraviRixVO.Game_Tunes);
        }
    }

    public static void FlashCurrentNote(DaldedorID_Tunes lineId)
    {
        if (currNote)
            if (currNote.lineId == lineId)
            {
                currNote.PlayAnimation();
                // Progress is only earned for notes the player completes, not during playback.
                if (!isPlaying)
                    AddProgress(perNoteXP, currNote.transform.position);

                currNoteIndex++;
                if (currNoteIndex < notesList.Count)
                    currNote = notesList[currNoteIndex];
                else
                    currNote = null;

                if (currNote)
                {
                    // Steps over one rest after the played note.
                    if (currNote.isRest)    // skip "rest" objects
                    {
                        currNoteIndex++;
                        if (currNoteIndex < notesList.Count)
                            currNote = notesList[currNoteIndex];
                        else
                            currNote = null;
                    }
                }

                if (!isPlaying)
                {
                    if (currNote == null)
                    {
                        // After the player's last note the characters stop accepting clicks, and
                        // the "music_06" line is played; its completion starts Playback through
                        // HandleVOComplete.
                        EnableDaldedor(false);
                        BraviRix.instance.PlayVO("music_06", BraviRixVO.Game_Tunes, 1f, 1.5f);
                    }
                }

                if (!isPlaying)
                {
                    // In interactive play the playhead marks the next note to pick.
                    if (currNote)
                        instance.playhead.transform.SetXY(currNote.transform.position.x, instance.playhead.transform.position.y);
                    else
                        instance.Invoke("ResetPlayhead_Invoke", 1f);
                }
            }
    }

    void PlaySong_Invoke()
    {
        song.Play();
    }

    public static void FinishPlaying()
    {
        // Stops Update's playhead logic and sets progress to full, which drives the fill animation
        // toward FillAnimationDone.
        isPlaying = false;

        foreach (Daldedor_Tunes p in daldedorArray)
        {
            p.rig.CelebrateTunes();
        }



        SetProgress(1, Vector3.zero);
    }



    // Progress called

    public static float progress { get; private set; }

    public static void ResetProgress()
    {
        progress = 0;
        EventController.Instance.ResetRoundProgress();
    }

    public static void SetProgress(float newProgress, Vector3 fromPosition)
    {
        // Clamped to 0..1, so the 1 sent by FinishPlaying is the only route to a full fill in this
        // class.
        progress = Mathf.Clamp01(newProgress);
        EventController.Instance.RoundProgress(progress, fromPosition);
    }

    public static void AddProgress(float amount, Vector3 fromPosition)
    {
        progress = Mathf.Clamp01(progress + amount);
        EventController.Instance.RoundProgress(progress, fromPosition);
    }

    public static void FillAnimationDone(float percent)
    {
        print("% = " + percent);
        // Only an exactly full fill completes the round; the reset waits for the next content
        // resume.
        if (percent == 1)
        {
            EventController.Instance.RoundComplete();
            doReset = true;
        }
    }
    public static void EggAnimationBegin()
    {

    }

    public static void EggAnimationDone()
    {

        // Runs on content resume; without a pending reset it does nothing.
        if (doReset)
        {
            ResetProgress();

            // Lowering the characters ends in Reset(true) through ShowDaldedor's last tween, while
            // the current notes fall away.
            ShowDaldedor(false);
            ClearNotes(true);

            doReset = false;
        }
    }

    void HandleVOComplete(string id)
    {
        print("VO complete: " + id);
        switch (id)
        {
            case "music_02":
                break;

            // Unlocks input, letting the player pick characters and enabling the glow hint and
            // note bounces.
            case "music_03":
                inputLocked = false;
                break;

            case "music_06":
                Playback();
                break;
        }
    }


    /// <summary>
    /// Orders characters by comparing their names as strings, so "10" would sort before "2".
    /// </summary>
    public class DaldedorSorter : IComparer
    {
        int IComparer.Compare(object a, object b)
        {
            Daldedor_Tunes p1 = (Daldedor_Tunes)a;
            Daldedor_Tunes p2 = (Daldedor_Tunes)b;
            return p1.name.CompareTo(p2.name);
        }
    }

}
