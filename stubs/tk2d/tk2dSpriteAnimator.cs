// Stand-in for 2D Toolkit's tk2dSpriteAnimator (library not available here): plays or stops its animation (no frames are stepped).
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool playAutomatically;
	bool playing;

	public bool Playing
	{
		get { return playing; }
	}

	void Start()
	{
		if (playAutomatically)
			Play();
	}

	public void Play()
	{
		playing = true;
	}

	public void Stop()
	{
		playing = false;
	}
}
