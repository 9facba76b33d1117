using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GroomingGame : MonoBehaviour {

	public static Daldedor_Grooming daldedor;
	private static List<DaldedorID_Grooming> roundIdList;
	public static GroomingToolID stage;
	public static GroomingToolID startStage;
	public static GroomingToolID prevStage;
	public static int effectCount;

	public GroomingEffect mudPrefab;
	public FateAnimator bubblePrefab;
	public FateAnimator splashPrefab;
	public GroomingEffect lintPrefab;

	public int splashCount = 20;
	public int eggStageCount = 3;
	private float stageXP;

	public Bubble dripPrefab;
	public GroomingEffect showerDripPrefab;

	public static float helpDelay;
	
	public static bool introDone;
	private static ThoughtBubble thoughtBubble;
	private static tk2dSprite thoughtSprite;

	private static List<FateAnimator> splashes;
	private static GlowingRays[] raysArray;

	public float voDelay;
	private int voIndex = 5;
	private int voAttempt;
	private static List<GroomingToolID> stageList;

	public static bool isRoundComplete {get; private set;}
	public static GroomingGame instance {get; private set;}
	void Awake() {

		instance = this;
		helpDelay = -1;
		introDone = false;

		LockTools();

		thoughtBubble = GameObject.FindObjectOfType<ThoughtBubble>();
		if (thoughtBubble && thoughtBubble.content) {
			thoughtSprite = thoughtBubble.content.GetComponent<tk2dSprite>();
		}

		raysArray = GameObject.FindObjectsOfType<GlowingRays>();

	}
	
	void Start () {

		thoughtBubble.gameObject.SetActive(false);
		if (thoughtSprite) {
			thoughtSprite.gameObject.SetActive(false);
		}

		NewRandomStage();
		Reset();
		ResetProgress();

		SetupSplashes();

		ShowGlowingRays(false, false);

	}

	void OnEnable() {
		EventController.Instance.OnRoundProgressAnimationComplete += FillAnimationDone;
		EventController.Instance.OnContentResume += CrackAnimationDone;
		BraviRix.instance.OnVOComplete += HandleVOComplete;
	}

	void OnDisable() {
		EventController.Instance.OnRoundProgressAnimationComplete -= FillAnimationDone;
		EventController.Instance.OnContentResume -= CrackAnimationDone;
		BraviRix.instance.OnVOComplete -= HandleVOComplete;
	}

	public static void Reset() {

		isRoundComplete = false;

		if (daldedor) {
			daldedor.Unload();
		}
		NewRandomDaldedor();
		daldedor.Load();
		daldedor.Reset();

		switch (stage) {
			case GroomingToolID.sponge:
				instance.stageXP = ((1f / instance.eggStageCount) / 3);
				print("stageXP: "+instance.stageXP);
				break;
			case GroomingToolID.brush:
				instance.stageXP = (1f / instance.eggStageCount);
				print("stageXP: "+instance.stageXP);
				break;
			case GroomingToolID.bandaid:
			case GroomingToolID.dryer:
				instance.stageXP = (1f / instance.eggStageCount);
				print("stageXP: "+instance.stageXP);
				break;
		}


		GroomingTool[] tools = GameObject.FindObjectsOfType<GroomingTool>();
		foreach (GroomingTool tool in tools) {
			tool.Reset();
		}

		WaterSprayer[] sprayers = GameObject.FindObjectsOfType<WaterSprayer>();
		foreach (WaterSprayer sprayer in sprayers) {
			sprayer.Reset();
		}

		if (progress == 1) {
			ResetProgress();
		}

	}

	void Update() {

		if (daldedor.rig.animator.currentSequence.name == "GroomingIdleSad" ||
			daldedor.rig.animator.currentSequence.name == "GroomingIdle") {

			if (helpDelay < .5f && helpDelay != -1) {
				helpDelay +=  Time.deltaTime;
				if (helpDelay > .5f) {
					ShowThoughtBubble(true);
					helpDelay = -1 * (7f/2f);
				}
			}
		}

		#if !UNITY_IOS && !UNITY_ANDROID && !UNITY_WP_8_1

		if (Input.GetKeyDown(KeyCode.U)) {
			print("UnloadUnusedAssets...".Colorize(ZB_Colors.orange));
			Resources.UnloadUnusedAssets();
		}

		#endif

	}

	public void LockTools() {
		GrabItem[] grabItems = GameObject.FindObjectsOfType<GrabItem>();
		foreach (GrabItem grabItem in grabItems) {
			grabItem.isLockedDown = true;
		}
	}

	public void UnlockTools() {
		GrabItem[] grabItems = GameObject.FindObjectsOfType<GrabItem>();
		foreach (GrabItem grabItem in grabItems) {
			grabItem.isLockedDown = false;
		}
	}

	public void ShowGlowingRays(bool show = true, bool animate = true) {
		foreach (GlowingRays rays in raysArray) {
			if (show) rays.Show();
			else rays.Hide( animate );
		}
	}

	public static void ShowThoughtBubble(bool show = true) {

		if (!show) {
			thoughtBubble.Show(false);
		}
		else {
			if (thoughtBubble.IsVisible()) {
				thoughtBubble.Pulse();
			}
			else {

                BraviRix.instance.PlaySoundOverride("thought_bubble", BraviRixSFX.Game_Grooming, 1f, 0.35f, 1f);

                thoughtBubble.gameObject.SetActive(true);
				if (thoughtSprite) {
					switch (stage) {
						case GroomingToolID.sponge:
							thoughtBubble.Show(true, 1f, Vector3.zero, default(Quaternion));
							thoughtSprite.SetSprite("Sponge");
							break;
						case GroomingToolID.brush:
							thoughtBubble.Show(true, 0.85f, Vector3.zero, Quaternion.Euler(0, 0, 332));
							thoughtSprite.SetSprite("Brush");
							break;
						case GroomingToolID.bandaid:
							thoughtBubble.Show(true, 0.9f, new Vector3(0f, 28f, 0f), default(Quaternion));
							thoughtSprite.SetSprite("Bandaids");
							break;
						case GroomingToolID.dryer:
							thoughtBubble.Show(true, 0.75f, new Vector3(0f, 20f, 0f), default(Quaternion));
							thoughtSprite.SetSprite("Blowdryer");
							break;
						case GroomingToolID.sprayer:
							thoughtBubble.Show(true, 0.85f, new Vector3(0f, 12f, 0f), default(Quaternion));
							thoughtSprite.SetSprite("Sprayer");
							break;
					}
				}
			}
		}

	}

	private static void NewRandomStage() {

		bool fail = false;
		do {
			fail = false;
			if (stageList == null || stageList.Count == 0) {
				stageList = new List<GroomingToolID>();
				stageList.Add(GroomingToolID.sponge);
				stageList.Add(GroomingToolID.brush);
				stageList.Add(GroomingToolID.bandaid);
				stageList.Add(GroomingToolID.dryer);
			}
			startStage = stage = stageList[Random.Range(0, stageList.Count)];
			stageList.Remove(stage);

            if (stage == prevStage)
            {
                fail = true;
            }
            
			print(("new random STAGE: "+stage).Colorize(Color.green));
		}
		while (fail);

	}
	
	public static void NewRandomDaldedor() {

        if (!daldedor) {
            daldedor = FindObjectOfType<Daldedor_Grooming>();
        }

        bool fail = false;
        DaldedorID_Grooming prev = daldedor.id;
        do {
			fail = false;

			if (roundIdList == null || roundIdList.Count == 0) {
				roundIdList = new List<DaldedorID_Grooming>();

				int count = System.Enum.GetValues(typeof(DaldedorID_Grooming)).Length;
				for (int i=0;i<count;i++) {
					roundIdList.Add((DaldedorID_Grooming)i);
				}
			}

            daldedor.id = roundIdList[Random.Range(0, roundIdList.Count)];
			roundIdList.Remove(daldedor.id);

			string idStr = daldedor.id.ToString();
            DaldedorID daldedorID = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), idStr);
			DaldedorData data = DaldedorData.DataForDaldedor(daldedorID);
			if ((stage == GroomingToolID.sponge && !data.groomingMud) ||
				(stage == GroomingToolID.brush && !data.groomingFluff) ||
				(stage == GroomingToolID.bandaid && !data.groomingScrape) ||
				(stage == GroomingToolID.dryer && !data.groomingWet) ||
				(daldedor.id == prev)) {
				fail = true;
			}
			if (!data.AllowedOnThisPlatform()) fail = true;
		}
		while (fail);
	}

	public static void NextDaldedor() {

		helpDelay = 0f;
		if (isRoundComplete) {
			EventController.Instance.RoundComplete();
			isRoundComplete = false;
		}
		NewRandomStage();
		Reset();

	}

	private void SetupSplashes() {

		splashes = new List<FateAnimator>();

		GameObject splashParent = new GameObject();
		splashParent.name = "Splashes";	
		for (int i=0; i<splashCount;i++) {
			FateAnimator splash = Instantiate(instance.splashPrefab);
			splashes.Add(splash);
			splash.transform.SetParent(splashParent.transform);
		}

	}
	public static void DoSplash(Vector3 atPosition) {
		foreach (FateAnimator splash in splashes) {
			if (!splash.IsPlaying()) {
				splash.transform.position = atPosition;
				splash.Play();
				break;
			}
		}

	}

	public static void CheckStageProgress() {

		if (effectCount > 0) return;
		
		daldedor.tool.StopFixing();
		NextStage();

	}

	public static void NextStage() {

		bool reset = false;

		if (progress < 0.99f) {
			AddProgress(instance.stageXP, daldedor.center);
		}
		else {
			SetProgress(1, daldedor.center);
		}

		prevStage = stage;
		switch (stage) {
			case GroomingToolID.sponge:
				stage = GroomingToolID.sprayer;
				break;
			case GroomingToolID.sprayer:
				stage = GroomingToolID.dryer;
				daldedor.ShowShowerDrips();
				break;
			case GroomingToolID.dryer:
				stage = GroomingToolID.none;
				daldedor.CelebrateAnimation();
				instance.LockTools();
				reset = true;
				break;
			case GroomingToolID.brush:
				stage = GroomingToolID.none;
				daldedor.CelebrateAnimation();
				instance.LockTools();
				reset = true;
				break;
			case GroomingToolID.bandaid:
				stage = GroomingToolID.none;
				daldedor.CelebrateAnimation();
				instance.LockTools();
				reset = true;
				break;
		}

        if (reset && progress < 1f) {
			DaldedorSounds.PlayRandomPositiveVO();
		}

		daldedor.CountEffectsToClear();
		print("NextStage: "+stage);

	}

	public static float progress { get; private set; }
	public static void ResetProgress() {
		progress = 0f;
		EventController.Instance.ResetRoundProgress();
	}

	public static void SetProgress(float newProgress, Vector3 fromPosition) {
		progress = Mathf.Clamp01(newProgress);
		EventController.Instance.RoundProgress(progress, fromPosition);

		if (progress == 1) {
			BraviRix.instance.PlayVO("grooming_12", BraviRixVO.Game_Grooming, 1f, 0, false);
		}

	}

	public static void AddProgress(float amount, Vector3 fromPosition) {
		progress = Mathf.Clamp01(progress + amount);
		EventController.Instance.RoundProgress(progress, fromPosition);

		if (progress == 1) {
			BraviRix.instance.PlayVO("grooming_12", BraviRixVO.Game_Grooming, 1f, 0, false);
		}

	}

	public static void FillAnimationDone(float percent) {
		print("FillAnimationDone % = "+percent);
		if (percent == 1) {
			isRoundComplete = true;
		}
	}
	public static void CrackAnimationDone() {
	}

	public static void CheckToolVO(GroomingToolID toolId) {
		if (stage != toolId) {
			if (instance.voDelay > 0) {
				instance.voDelay -= Time.deltaTime;
				if (instance.voDelay <= 0) {
					if (instance.voAttempt < 2) {
						BraviRix.instance.PlayVO("grooming_0"+instance.voIndex, BraviRixVO.Game_Grooming, 1, 0, false);
						if (instance.voIndex == 5) instance.voIndex = 6;
						else instance.voIndex = 5;
					}
					else {
						switch (stage) {
							case GroomingToolID.dryer:
                                BraviRix.instance.PlayVO("grooming_07", BraviRixVO.Game_Grooming, 1, 0, false);
								break;
							case GroomingToolID.brush:
                                BraviRix.instance.PlayVO("grooming_08", BraviRixVO.Game_Grooming, 1, 0, false);
								break;
							case GroomingToolID.bandaid:
								BraviRix.instance.PlayVO("grooming_09", BraviRixVO.Game_Grooming, 1, 0, false);
								break;
							case GroomingToolID.sponge:
                                BraviRix.instance.PlayVO("grooming_10", BraviRixVO.Game_Grooming, 1, 0, false);
								break;
							case GroomingToolID.sprayer:
                                BraviRix.instance.PlayVO("grooming_11", BraviRixVO.Game_Grooming, 1, 0, false);
								break;
						}
					}
					instance.voDelay = 5;
					instance.voAttempt++;
					ShowThoughtBubble(true);
				}
			}
		}
		else {
			instance.voAttempt = 0;
		}
	}

    private void HandleVOComplete(string id)
    {
        print("VO complete: " + id);
        switch (id)
        {
            case "grooming_02":
                break;
            case "grooming_03":
                BraviRix.instance.PlayVO("grooming_04", BraviRixVO.Game_Grooming, 1, 0, false);
                ShowGlowingRays(false, true);
                ShowThoughtBubble(true);
                helpDelay = 0;
                break;
            case "grooming_04":
                UnlockTools();
                break;
        }
    }

}
