using UnityEngine;
using System.Collections;

public class AnimeObjectAtPos : MonoBehaviour
{
	public string onDownAnimName = string.Empty;

	tk2dUIItem uiItem;
	public FateAnimator fateObj = null;
	public BraviRixSFX sfxLocation = default(BraviRixSFX); // this class could have serious problems if it uses any string from sound manager class.

	public string sfxFile = string.Empty; // setting this to an empty string will make this class unable to play any sound.

	void OnEnable()
	{
		if(uiItem != null) uiItem.OnDown += OnDown;
	}

	void OnDisable()
	{
		if(uiItem != null) uiItem.OnDown -= OnDown;
	}

	void Awake()
	{
		// if you have an object that does not want to attach an animation to, my best guess is this object, still requires animation compoment.
		if(fateObj == null) fateObj = GetComponent<FateAnimator>();

		uiItem = GetComponent<tk2dUIItem>();
	}

	void OnDown()
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition); // vector pos.z will be camera z, so if anything does not save record, this is the potential problem.

        // Every tap makes its own animation copy, so fast taps can overlap.
        StartCoroutine(CreateAndPlayObject(pos));

		if(sfxFile != string.Empty)BraviRix.instance.PlaySound(sfxFile, sfxLocation, 1, 1);
	}

	IEnumerator CreateAndPlayObject(Vector3 pos)
	{
		GameObject fateObjInst = Instantiate(fateObj.gameObject);
		fateObjInst.transform.position = pos;
		FateAnimator fateAnime = fateObjInst.GetComponent<FateAnimator>();
		fateAnime.Play(onDownAnimName);

		yield return null; // instance must wait because fate animator must set itself ready (create a child node) before anything can execute.

		yield return fateAnime.WaitForFateAnimationComplete(); // even if the game plays infinite animation, this class can still be replayed because the last object will be destroyed.

		Destroy(fateObjInst);
	}
}
