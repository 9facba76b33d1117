/*
 * Drives one hidden character in the flashlight search game. Load builds its rig tinted black and
 * records where its visual center lies; Found tweens the tint to white and fades in its tray icon;
 * Hide shrinks it away and Reset restores it. AddToTray creates the tray icon and its shadow with
 * their own materials, which the tray fade methods then tween, so AddToTray must run before them.
 * Awake must run before Load, because Load reads the flip flag that Awake derives.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using tk2dRuntime.TileMap;

public class Daldedor_Flashlight : SortedSprite {

	[HideInInspector] public Vector3		centerOffset;
	public DaldedorID 						id { get; private set; }
	public DaldedorSize 						size { get; private set; }
	public DaldedorRig 						rig { get; private set; }
	Material 								trayMaterial;
	Material								shadMaterial;
	public static Color trayBlueColor		{ get { return ZB_Colors.HexToColor(0x091338); } }
	public static Color trayShadowColor		{ get { return ZB_Colors.HexToColor(0x350D8E); } }
	public tk2dSprite	traySprite			{ get; private set; }
	public bool found						{ get; private set; }
	float trayFade							= 0;
	bool trayFadeIn;

	[HideInInspector]
	public int foundIndex					= 0;

	bool flipHorizontal;
	Vector3 originalScale;

	/// <summary>
	/// A negative x scale is made positive and kept as a flag, so mirroring is done by the rig's
	/// direction in Load and not by the transform, and originalScale holds the positive value.
	/// </summary>
	void Awake() {
		if (transform.localScale.x < 0) {
			transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			flipHorizontal = true;
		}

		originalScale = transform.localScale;
	}
		
	public void Load(DaldedorID theId)
	{	

		DaldedorData daldedorData = DaldedorData.DataForDaldedor(theId);
		id = theId;

		// Load Daldedor Prefab into Parent Transform
		rig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(daldedorData, this.transform, LoadableScene.Game_Flashlight);

		rig.animator.tint			= true;
		rig.animator.tintColor 		= Color.black;

		size = daldedorData.size;

		if (flipHorizontal)
			rig.SetDirection (DaldedorDirection.Right);
		

		SpriteRenderer spriteRenderer	= gameObject.GetComponent<SpriteRenderer> ();
		if (spriteRenderer)
			spriteRenderer.enabled = false;

		gameObject.name		= rig.name;

		HidingSpot hidingSpot		= GetComponent<HidingSpot>();
		if (hidingSpot) 
			hidingSpot.ApplyCompOffset(this);
		
		// The offset is taken after any hiding-spot adjustment, so GetCenter keeps returning the
		// rig's bounds center as the object moves: position (10,0) and center (12,3) give offset
		// (-2,-3), and GetCenter returns (12,3).
		Bounds bounds		= rig.animator.GetCurrentBounds();
		centerOffset		= transform.position - bounds.center;

		foundIndex = 0;
	}

	public Vector3 GetCenter() {
		
		return this.transform.position - centerOffset;
	}

	public void Found() {

		DOTween.To((() => rig.animator.tintColor), x => rig.animator.tintColor = x, Color.white, 1);

		TrayFadeIn ();

		found = true;
		rig.Idle(false);
	}

	/// <summary>
	/// originalScale is still zero if Awake never ran; the check then leaves the scale as it is
	/// instead of setting it to zero. Otherwise this undoes Hide's shrink to zero.
	/// </summary>
	public void Reset() {
		found		= false;

		// Reset Size
		if (originalScale != Vector3.zero)
			transform.localScale		= originalScale;

		gameObject.SetActive(true);
	}

	public void AddToTray(GameObject tray, tk2dSpriteCollectionData spriteData, string theName) {
		GameObject trayDaldedor			= Instantiate(FlashlightGame.instance.trayDaldedorPrefab);
		traySprite						= trayDaldedor.GetComponent<tk2dSprite>();

		int childCount					= tray.transform.childCount;
		float spacing					= 280;

		trayDaldedor.name				= theName;
		traySprite.SetSprite(spriteData, theName);
		traySprite.transform.SetParent(tray.transform);
		// The first icon sits at x = -840 + 140 = -700, and each later one sits 280 further right,
		// so childCount 5 lands at 700.
		traySprite.transform.localPosition = new Vector3(-((6 * spacing) / 2) + (spacing / 2) + (childCount * spacing), 140, -2);
		traySprite.gameObject.layer 	= LayerMask.NameToLayer("UI");

		// Renderer.material gives this icon its own material instance, so the color and _Fade
		// tweens change only this icon.
		trayMaterial					= trayDaldedor.GetComponent<Renderer>().material;
		trayMaterial.shader				= FlashlightGame.instance.trayMaterial.shader;
		trayMaterial.color				= trayBlueColor;

		GameObject shadow 				= trayDaldedor.transform.Find("Shadow").gameObject;
		shadow.GetComponent<tk2dSprite>().SetSprite(spriteData, theName);
		shadMaterial					= shadow.GetComponent<Renderer>().material;
		shadMaterial.shader				= trayMaterial.shader;
		shadMaterial.color				= trayShadowColor.WithAlpha(0.15f);
	}

	public void TrayFadeIn() {
		DOTween.To (() => trayFade, x => trayFade = x, 1, 0.5f)
			.OnUpdate(TrayFade_Update);
	}

	public void TrayFadeToBlack(float speed) {
		DOTween.To (() => trayFade, x => trayFade = x, 0, speed)
			.OnUpdate(TrayFade_Update);
		DOTween.To (() => trayMaterial.color, x => trayMaterial.color = x, Color.black, speed);
		DOTween.To (() => shadMaterial.color, x => shadMaterial.color = x, Color.black, speed);
	}

	public void TrayFadeFromBlack(float speed) {
        if (trayMaterial == null || shadMaterial == null) return;

		trayMaterial.color				= Color.black;
		shadMaterial.color				= Color.black;

		DOTween.To (() => trayFade, x => trayFade = x, 0, speed)
			.OnUpdate(TrayFade_Update);
		DOTween.To (() => trayMaterial.color, x => trayMaterial.color = x, trayBlueColor, speed);
		DOTween.To (() => shadMaterial.color, x => shadMaterial.color = x, trayShadowColor.WithAlpha(0.15f), speed);
	}
		
	/// <summary>
	/// Runs on each tween step to push trayFade into the shader's _Fade property. It is skipped
	/// while no tray icon exists, as when Found runs before AddToTray.
	/// </summary>
	public void TrayFade_Update() {
		if (trayMaterial)
			trayMaterial.SetFloat("_Fade", trayFade);
	}

	public void Hide() {
		transform.DOScale (Vector3.zero, 0.25f).SetEase (Ease.InBack).OnComplete(Hide_Complete);
	}

	public void Hide_Complete() {
		gameObject.SetActive(false);
	}

}
