using UnityEngine;

/// <summary>
/// The pitches a tunes song gives its four lines; the lower-cased names are the note sounds' prefixes.
/// </summary>
public enum NotePitch { C, D, E, F, G, A, B, HighC }

/// <summary>
/// The staff the notes sit on; TunesGame sets how far the playhead runs for the current song.
/// </summary>
public class TunesStaff : MonoBehaviour
{
	[HideInInspector]
	public float playheadLimitX;
}
