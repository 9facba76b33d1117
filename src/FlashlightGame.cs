/*
 * Runs one flashlight search round and its reveal. Reset clears the tray and old rigs, rebuilds
 * the pool of allowed ids, spawns a random group prefab whose children name the characters to
 * find, then fills hiding spots until six characters are loaded and listed in the tray. Progress
 * is a static value clamped to 0..1 and reported through EventController. ShowRoundComplete(true)
 * reveals the group and starts a countdown in Update that either raises RoundComplete or reverses
 * the reveal. Many members are static but read `instance`, so Awake must run before any of them is
 * used.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class FlashlightGame : MonoBehaviour {

	public static FlashlightGame instance { get; private set; }

	// Properties
	public GameObject tray;
	/// <summary>
	/// Shared with the static fade methods, which tween its color between black and white.
	/// </summary>
	public static tk2dSprite traySprite;
	/// <summary>
	/// Characters placed in hiding spots this round. NewRandomDaldedorGroup makes a new list, and
	/// LoadDaldedor tops it up to six.
	/// </summary>
	static List<Daldedor_Flashlight> daldedorLoadedList;

	/// <summary>
	/// Holds the current round's reveal group. It stays inactive until ShowRoundComplete(true) and
	/// is destroyed when the next group spawns.
	/// </summary>
	public static GameObject daldedorGroup;


	public Material trayMaterial;
	public GameObject trayDaldedorPrefab;
	public tk2dSpriteCollectionData spriteData;

	public GameObject bigFlashlight;

	public static float scrollLoc;
	/// <summary>
	/// Half of the amount by which 2852 exceeds the world width. For a width of 2048 it is (2852 -
	/// 2048) / 2 = 402, so Scroll clamps scrollLoc to ±2450.
	/// </summary>
	private float scrollOverlap;

	[HideInInspector]
	public Daldedor_Flashlight[] daldedorArray;


	public GameObject[] roundGroupPrefabs;
	/// <summary>
	/// Group prefabs not yet used in this cycle. Each pick removes one, and the list is refilled
	/// from roundGroupPrefabs only when empty, so every prefab is used once before any repeats.
	/// </summary>
	public List<GameObject> roundGroupList;


	/// <summary>
	/// Hiding spots still free this round. Both pick methods remove the spot they return, so no
	/// spot holds two characters.
	/// </summary>
	List<HidingSpot> hidingSpotList;

	public static bool isRoundComplete;

	/// <summary>
	/// Counted down in Update only while isRoundComplete is true. ShowRoundComplete(true) sets it
	/// to 3.5 seconds.
	/// </summary>
	private static float roundCompleteDelay;

	public static int voIndex;
	/// <summary>
	/// Queue of names read from the front by HandleVOComplete after clips flashlight_04 to
	/// flashlight_06.
	/// </summary>
	public static List<string> voDaldedorList;

	/// <summary>
	/// Seconds until the next drag hint; zero or less means the hint is off. Once it fires, it
	/// repeats every 5 seconds.
	/// </summary>
	public static float dragGuideDelay;

	private static List<DaldedorID_Flashlight> idList;


	public GameObject[] bigBursts;

	// Methods

	void Awake() 
	{

		instance = this;

		scrollOverlap = (2852 - ZB_Utilities.WorldSize().x) / 2;
		traySprite = tray.GetComponent<tk2dSprite>();
		// Collects every Daldedor_Flashlight in the scene once, so hiding spots must already carry
		// this component when Awake runs; later loops only reset and reuse them.
		daldedorArray = FindObjectsOfType<Daldedor_Flashlight>();

		voDaldedorList = new List<string>();
	}



	void OnEnable()
	{
		// OnDisable removes each of these handlers, so enable and disable must stay paired to
		// avoid double calls.
		EventController.Instance.OnRoundProgressAnimationComplete += FillAnimationDone;
		EventController.Instance.OnContentResume += CrackAnimationDone;

		BraviRix.instance.OnVOComplete += HandleVOComplete;
	}

	void OnDisable()
	{
		EventController.Instance.OnRoundProgressAnimationComplete -= FillAnimationDone;
		EventController.Instance.OnContentResume -= CrackAnimationDone;

		BraviRix.instance.OnVOComplete -= HandleVOComplete;

		UnloadDaldedor();
	}


	// Use this for initialization
	void Start() 
	{
		Reset();

		BraviRix.instance.PlaySoundLooping("ambient_flashlight", BraviRixSFX.Game_Flashlight);

		// Input stays locked until the flashlight_03 clip finishes (see HandleVOComplete).
		Flashlight.locked = true;
	}

	// Update is called once per frame
	void Update() 
	{

		// Active bursts spin at 10 degrees per second.
		foreach (GameObject burst in instance.bigBursts)
		{
			if (burst.activeSelf)
			{
				burst.transform.localEulerAngles += new Vector3(0, 0, Time.deltaTime * 10);
			}
		}

		if (isRoundComplete && roundCompleteDelay > 0)
		{
			roundCompleteDelay -= Time.deltaTime;
			// This fires only once per reveal, because the delay is then zero or less and the
			// outer check fails until ShowRoundComplete(true) sets it again.
			if (roundCompleteDelay <= 0)
			{
				if (FlashlightGame.progress == 1)
				{
					EventController.Instance.RoundComplete();
				}
				else
				{
					ShowRoundComplete(false);
				}

			}
		}

		if (dragGuideDelay > 0)
		{

			dragGuideDelay -= Time.deltaTime;

			if (dragGuideDelay <= 0)
			{
				dragGuideDelay = 5.0f;

				GuideFinger.SideToSide(new Vector2(-200, 0), new Vector2(200, 0), true);
			}
		}
	}

	/// <summary>
	/// Eases toward scrollLoc by Time.deltaTime * 5 of the remaining gap each frame. It returns
	/// start minus new position, which is the negative of this frame's move. At 60 fps the factor
	/// is about 0.083, so from x 0 toward 1000 it moves about 83 and returns (-83, 0, 0).
	/// </summary>
	public static Vector3 Scroll()
	{
		float speed = 5.0f;

		Vector3 tempStart = instance.transform.position;

		scrollLoc = Mathf.Clamp(scrollLoc, -(2048 + instance.scrollOverlap), 2048 + instance.scrollOverlap);

		instance.transform.position = Vector3.Lerp(instance.transform.position, new Vector3(scrollLoc, 0, 0), (Time.deltaTime * speed));

		return tempStart - instance.transform.position;
	}

	/// <summary>
	/// Pops in after 0.5 s, holds for 4 s and shrinks, about 5.5 s in all. The completion handler
	/// then arms the drag hint for 3 s later.
	/// </summary>
	public void ShowBigFlashlight()
	{
		bigFlashlight.SetActive(true);
		bigFlashlight.transform.localScale = Vector3.zero;

		Sequence seq = DOTween.Sequence();

		seq.AppendInterval(0.5f);

		seq.Append(bigFlashlight.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		seq.AppendInterval(4.0f);
		seq.Append(bigFlashlight.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));

		seq.OnComplete(ShowBigFlashlight_Complete);
	}

	void ShowBigFlashlight_Complete()
	{
		bigFlashlight.SetActive(false);
		dragGuideDelay = 3.0f;
	}

	/// <summary>
	/// Order matters: old rigs and clips are cleared before the id pool is rebuilt, the group spawn
	/// takes its ids from the pool, and LoadDaldedor fills the rest.
	/// </summary>
	void Reset()
	{
		EmptyTray();

		UnloadDaldedor();


		InitIDList();

		NewRandomDaldedorGroup();

		LoadDaldedor();

		float fadeSpeed = 1.0f;
		Flashlight.Reset();
		Flashlight.instance.FadeIn(fadeSpeed);

		ResetProgress();
		isRoundComplete = false;
	}

	/// <summary>
	/// Rebuilds the full pool, keeping only ids whose data allows this platform.
	/// </summary>
	static void InitIDList()
	{
		idList = new List<DaldedorID_Flashlight>();

		// Walks the enum by integer cast, so the values of DaldedorID_Flashlight must run 0 to
		// Count-1 and each name must also exist in DaldedorID, or Parse throws.
		for (int i = 0; i < System.Enum.GetValues(typeof(DaldedorID_Flashlight)).Length; i++)
		{

			string pokeName = ((DaldedorID_Flashlight)i).ToString();

			DaldedorID pokeId = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), pokeName);
			DaldedorData data = DaldedorData.DataForDaldedor(pokeId);

			if (data.AllowedOnThisPlatform())
			{
				idList.Add((DaldedorID_Flashlight)i);
			}
		}
	}

	void NewRandomDaldedorGroup()
	{
		// Clear out previous round busines
		if (daldedorGroup)
			Destroy(daldedorGroup);

		daldedorLoadedList = new List<Daldedor_Flashlight>();


		Resources.UnloadUnusedAssets();

		if (roundGroupList == null || roundGroupList.Count == 0)
		{
			roundGroupList = roundGroupPrefabs.ToList();
		}

		// Spots are gathered fresh from the scene each round, including those already used last
		// round.
		hidingSpotList = FindObjectsOfType<HidingSpot>().ToList();

		foreach (var hidingSpot in hidingSpotList)
		{ // Renamimg for SortedSprite, to be added before spawning pkmn!
			hidingSpot.gameObject.name = "(HidingSpot)";
		}

		// The integer Random.Range excludes its upper bound, so any index up to Count-1 can be
		// picked.
		GameObject template = roundGroupList[Random.Range(0, roundGroupList.Count)];
		roundGroupList.Remove(template);

		daldedorGroup = Instantiate(template);
		{

			Daldedor_Flashlight pkmnFlash;
			HidingSpot hidingSpot;

			// Load daldedor already in scene
			foreach (Transform child in daldedorGroup.transform)
			{

				// Each child's name must parse in both enums, or Parse throws. The added component
				// shows the character in the reveal group, and the second Load below puts the same
				// character in a hiding spot whose exclude list permits it.
				pkmnFlash = child.gameObject.AddComponent<Daldedor_Flashlight>();
				DaldedorID pokeId = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), child.name);
				DaldedorID_Flashlight flashlightId = (DaldedorID_Flashlight)System.Enum.Parse(typeof(DaldedorID_Flashlight), child.name);

				// Recreate component based off of gameObject's name property
				pkmnFlash.Load(pokeId);
				// Grows the reveal copy 5% per load.
				pkmnFlash.rig.gameObject.transform.localScale *= 1.05f;


				hidingSpot = GetRandomHidingSpotForDaldedor(flashlightId);
				pkmnFlash = hidingSpot.GetComponent<Daldedor_Flashlight>();
				pkmnFlash.Load(pokeId);
				pkmnFlash.AddToTray(instance.tray, instance.spriteData, pkmnFlash.name);
				daldedorLoadedList.Add(pkmnFlash);

				// Removing the id keeps LoadDaldedor from choosing the same character twice.
				idList.Remove(flashlightId);

				BraviRix.instance.LoadVOClips("names_" + pkmnFlash.name.ToLower(), BraviRixVO.Registry);

			}


			// Kept hidden so the player sees only the hiding-spot copies until the reveal.
			daldedorGroup.SetActive(false);

			foreach (GameObject burst in instance.bigBursts)
			{
				burst.SetActive(false);
			}

		}
	}


	/// <summary>
	/// Returns null and logs an error when no spots remain. Otherwise it removes the chosen spot
	/// from the free list.
	/// </summary>
	HidingSpot GetRandomHidingSpot()
	{
		if (hidingSpotList.Count == 0) {
			Debug.LogError("GetRandomHidingSpot() failed because hidingSpotList is empty!");
			return null;
		}
		
		HidingSpot spot = hidingSpotList[UnityEngine.Random.Range(0, hidingSpotList.Count)];
		
		hidingSpotList.Remove(spot);
		
		return spot;
	}

	/// <summary>
	/// Draws spots at random without replacement from a copy. Spots that exclude this id are
	/// skipped but stay free for others, and only the accepted spot leaves hidingSpotList.
	/// </summary>
	HidingSpot GetRandomHidingSpotForDaldedor(DaldedorID_Flashlight flashlightId)
	{
		List<HidingSpot> originalSpotList = new List<HidingSpot>(hidingSpotList);

		HidingSpot spot = null;

		if (originalSpotList.Count == 0) {
			Debug.LogError("GetRandomHidingSpotForDaldedor() failed because hidingSpotList is empty!");
			return null;
		}

		while (true)
		{
			spot = originalSpotList[UnityEngine.Random.Range(0, originalSpotList.Count)];
			
			originalSpotList.Remove(spot);

			if (!spot.excludeList.Contains(flashlightId))
			{
				hidingSpotList.Remove(spot);

				return spot;
			}

			if (originalSpotList.Count == 0)
			{
				Debug.LogError("GetRandomHidingSpotForDaldedor() failed because we ran out of choices!");
				break;
			}
		}

		return null;
	}

	void LoadDaldedor()
	{
		// Creates 6 daldedor and loads them into the gameScene

		while (daldedorLoadedList.Count < 6)
		{
			HidingSpot spot = GetRandomHidingSpot();

			List<DaldedorID_Flashlight> originalList = new List<DaldedorID_Flashlight>(idList);

			Daldedor_Flashlight checkDaldedor = null;

			foreach (Daldedor_Flashlight pkmn in daldedorLoadedList)
			{
				// Loaded ids are DaldedorID, so they are mapped to the flashlight enum by name.
				DaldedorID_Flashlight toRemove = (DaldedorID_Flashlight)System.Enum.Parse(typeof(DaldedorID_Flashlight), pkmn.id.ToString());

				originalList.Remove(toRemove);
			}

			foreach (DaldedorID_Flashlight pkmnId in spot.excludeList)
			{
				originalList.Remove(pkmnId);
			}

			if (originalList.Count == 0)
			{
				Debug.LogError("GetRandomHidingSpot() failed because we ran out of choices!");
				break;
			}

			int randomIndex = UnityEngine.Random.Range(0, originalList.Count);

			string pokeIdNameShared = originalList[randomIndex].ToString();

			DaldedorID pokeId = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), pokeIdNameShared);

			checkDaldedor = spot.GetComponent<Daldedor_Flashlight>();
			checkDaldedor.Load(pokeId);
			checkDaldedor.AddToTray(instance.tray, instance.spriteData, pokeIdNameShared);


			daldedorLoadedList.Add(checkDaldedor);


			// Taking the id out of the pool stops later rounds of this loop from reusing it.
			idList.Remove(originalList[randomIndex]);

			BraviRix.instance.LoadVOClips("names_" + checkDaldedor.name.ToLower(), BraviRixVO.Registry);

		}

		// Correct layer sorting
		Transform midgroundTransform = GameObject.Find("Midground").transform;

		// Moves every scene character under Midground so the sorter orders their sprites together
		// with the scenery.
		foreach (SortedSprite sprite in instance.daldedorArray)
		{
			sprite.transform.SetParent(midgroundTransform);
		}

		midgroundTransform.GetComponent<SpriteSorter>().Sort();
	}

	/// <summary>
	/// Destroys the rig and unloads name clips only for characters that have a rig, but resets all
	/// of them.
	/// </summary>
	static void UnloadDaldedor()
	{
		foreach (Daldedor_Flashlight child in instance.daldedorArray)
		{
			if (child.rig)
			{
				Destroy(child.rig.gameObject);

				BraviRix.instance.UnloadVOClips("names_" + child.name.ToLower(), BraviRixVO.Registry);
			}

			child.Reset();

		}
	}


	public static void EmptyTray()
	{
		ZB_Utilities.DestroyChildren_Immediate(instance.tray.transform);
	}



	/// <summary>
	/// When the tray's tween ends, TrayFadeOut_Complete queues Reset, so fading out starts the next
	/// round.
	/// </summary>
	public static void TrayFadeOut(float speed)
	{

		DOTween.To(() => traySprite.color, x => traySprite.color = x, Color.black, speed).OnComplete(TrayFadeOut_Complete);

		foreach (Daldedor_Flashlight child in instance.daldedorArray)
		{
			child.TrayFadeToBlack(speed);
		}
	}

	public static void TrayFadeIn(float speed)
	{

		DOTween.To(() => traySprite.color, x => traySprite.color = x, Color.white, speed);

		foreach (Daldedor_Flashlight child in instance.daldedorArray)
		{
			child.TrayFadeFromBlack(speed);
		}
	}
	
	public static void TrayFadeOut_Complete()
	{
		// Invoke looks the method up by its string name, so renaming Reset stops this call without
		// a compile error.
		instance.Invoke("Reset", 1.0f);
	}


	#region ProgressStuff
	
	public static void ResetProgress()
	{
		progress = 0;

		EventController.Instance.ResetRoundProgress();
	}
	
	/// <summary>
	/// Clamp01 keeps the value in 0..1 before it is broadcast.
	/// </summary>
	public static void SetProgress (float newProgress, Vector3 fromPosition)
	{
		progress = Mathf.Clamp01 (newProgress);

		EventController.Instance.RoundProgress(progress, fromPosition);
	}
	
	public static void AddProgress (float amount, Vector3 fromPosition)
	{
		// For example, 0.9 + 0.25 clamps to exactly 1, which is what the equality checks on
		// progress rely on.
		progress = Mathf.Clamp01 (progress + amount);

		EventController.Instance.RoundProgress(progress, fromPosition);
	}
	
	public static float progress { get; private set; }
	
	public static void FillAnimationDone(float percent)
	{

	}

	public static void CrackAnimationDone()
	{
		
		// A full bar reverses the reveal after the crack animation ends.
		if (progress == 1)
		{
			ShowRoundComplete(false);
		}
	}

	public static void HideAllDaldedor()
	{
		foreach (Daldedor_Flashlight child in instance.daldedorArray)
		{
			child.Hide();
		}
	}

	/// <summary>
	/// The true path turns the flashlight on, plays flashlight_07 and slides the group up from 1050
	/// below. The false path turns the light off, fades out and slides the group down 1050. Both
	/// paths toggle and scale the bursts.
	/// </summary>
	public static void ShowRoundComplete(bool show = true)
	{
		float distance = 1050;

		if (show)
		{
			Flashlight.instance.TurnOn(new Vector2(0, -390), 1.9f, .35f);
			BraviRix.instance.PlayVO("flashlight_07", BraviRixVO.Game_Flashlight, 1.0f, 0, false);

		}
		else
		{
			Flashlight.instance.TurnOff(0.5f);
		}

		isRoundComplete = show;

		if (show)
		{
			roundCompleteDelay = 3.5f;
			daldedorGroup.SetActive(true);
		}
		else
		{
			Flashlight.instance.FadeOut();
		}

		foreach (Daldedor_Flashlight daldedor in daldedorGroup.GetComponentsInChildren<Daldedor_Flashlight>())
		{
			if (show)
			{
				// These three rigs idle instead of playing Celebrate.
				if (daldedor.rig.name == "Combee" || daldedor.rig.name == "AlolanRaichu" || daldedor.rig.name == "Rowlet")
				{
					daldedor.rig.Idle(false);
				}
				else
				{
					daldedor.rig.Celebrate();
				}

				daldedor.rig.animator.tint = false;
				// From() starts each one 1050 lower and tweens it back to its current position.
				daldedor.transform.DOMoveY(daldedor.transform.position.y - distance, .35f).From();
			}
			else
			{
				daldedor.transform.DOMoveY(daldedor.transform.position.y - distance, .35f);
			}
		}


		foreach (GameObject burst in instance.bigBursts)
		{
			var emission = burst.GetComponentInChildren<ParticleSystem>().emission;

			emission.enabled = show;

			if (show)
			{
				burst.SetActive(true);
				burst.transform.localScale = Vector3.zero;
				// Bursts grow to twice their size. Update spins them while they are active.
				burst.transform.DOScale(Vector3.one * 2, .25f).SetEase(Ease.OutBack);
			}
			else
			{
				burst.transform.DOScale(Vector3.zero, .25f).SetEase(Ease.InBack);
			}
		}
	}

	void HandleVOComplete(string id)
	{
		switch (id)
		{
			case "flashlight_02":
				{
					break;
				}

			case "flashlight_03":
				{
					Flashlight.locked = false;
					break;
				}
				
			case "flashlight_04":
			case "flashlight_05":
			case "flashlight_06":
				{
					// Expects at least one queued name. It removes the first name and plays that
					// character's name clip.
					string daldedorName = voDaldedorList[0];
					voDaldedorList.Remove(daldedorName);
					BraviRix.instance.PlayVO("names_" + daldedorName.ToLower(), BraviRixVO.Registry);
				}
				break;
				
		}

		// When any name clip ends, the ray burst hides and input unlocks unless the round is
		// complete.
		if (id.Contains("names_"))
		{
			Flashlight.instance.HideRayBurst();

			if (!isRoundComplete)
			{
				Flashlight.locked = false;
			}
		}
	}


	#endregion
}
