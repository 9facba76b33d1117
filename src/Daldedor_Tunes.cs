using UnityEngine;

/// <summary>
/// One of the four singers of the tunes game (children "1" to "4" of a group): loads its creature, sings its
/// line's note and hands a tap to TunesGame.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class Daldedor_Tunes : MonoBehaviour
{
	public DaldedorID_Tunes id;
	public DaldedorVoice voice;

	[HideInInspector] public string voiceString;
	[HideInInspector] public int voiceIndex;
	[HideInInspector] public BraviRixSFX sfxGroup;
	[HideInInspector] public Vector3 shownPosition;

	public DaldedorRig rig { get; private set; }

	bool clickable;
	GlowingRays glowingRays;

	void Awake()
	{
		// The enums number the creatures differently, so the id goes across by name.
		DaldedorID daldedorId = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), id.ToString());
		rig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(daldedorId), transform, LoadableScene.Game_Tunes);
		rig.Idle(true);

		glowingRays = GetComponentInChildren<GlowingRays>();
		GetComponent<tk2dUIItem>().OnDown += HandleOnDown;
	}

	public void SetClickable(bool clickable)
	{
		this.clickable = clickable;
	}

	public void SingNote()
	{
		rig.Sing();
		BraviRix.instance.PlaySound(voiceString + voiceIndex, sfxGroup);
	}

	public void ShowGlowingRays(bool show)
	{
		if (!glowingRays)
			return;

		if (show)
			glowingRays.Show();
		else
			glowingRays.Hide(true);
	}

	void HandleOnDown()
	{
		if (!clickable || TunesGame.inputLocked)
			return;

		ShowGlowingRays(false);
		SingNote();
		TunesGame.PlayCurrentNote(id);
		TunesGame.FlashCurrentNote(id);
	}
}
