/*
 * Manages one slot on a playground toy that can hold a single Daldedor. WillAllowDaldedor screens
 * a candidate by occupancy, the linked spot, an inclusive size range and facing rules. AddDaldedor
 * loads the rig as a child, may turn it right, adds a circle collider sized to the occupant and
 * raises OnDaldedorAdded. RemoveDaldedor destroys the rig and collider, then raises
 * OnDaldedorRemoved. The tk2dUIItem added in Awake is what owners hook to detect presses on an
 * occupied spot. In the editor, gizmos show the allowed directions and size tiers.
 */
using System;
using UnityEngine;

public class PlaygroundDaldedorSpot : MonoBehaviour {
	/// <summary>
	/// Set true only at the end of AddDaldedor and false in RemoveDaldedor.
	/// </summary>
	public bool occupied { get; private set; }
	/// <summary>
	/// Created in Awake, which Unity runs before OnEnable, so the subscriptions there always find
	/// it.
	/// </summary>
	public tk2dUIItem button { get; private set; }

	/// <summary>
	/// Both bounds are inclusive and compared by the enum's underlying order, so minSize must not
	/// exceed maxSize or every Daldedor is refused.
	/// </summary>
	public DaldedorSize maxSize = DaldedorSize.Large;
	public DaldedorSize minSize = DaldedorSize.XXSmall;
	public DaldedorDirection allowDirection;
	public DaldedorDirection startDirection;
	/// <summary>
	/// While the linked spot is occupied, this spot refuses new occupants.
	/// </summary>
	public PlaygroundDaldedorSpot linkedSpot;

	/// <summary>
	/// Both events start with an empty delegate, so invoking them with no subscribers does not
	/// throw; the bool is always passed as true here.
	/// </summary>
	public event Action<PlaygroundDaldedorSpot, DaldedorData, bool> OnDaldedorAdded = delegate {};
	public event Action<PlaygroundDaldedorSpot, DaldedorData> OnDaldedorRemoved = delegate {};

	[HideInInspector]
	public DaldedorRig daldedorRig;

	DaldedorData daldedorData;
	CircleCollider2D circleCollider;

	void Awake() {
		button = gameObject.AddComponent<tk2dUIItem>();
	}

	void OnEnable() {
		button.OnDown += HandleDown;
		button.OnRelease += HandleRelease;
	}

	void OnDisable() {
		button.OnDown -= HandleDown;
		button.OnRelease -= HandleRelease;
	}

	void HandleDown() {
	}

	void HandleRelease() {
	}

	/// <summary>
	/// Pass false to clear the spot without notifying listeners, so owners do not unsubscribe or
	/// forward the removal.
	/// </summary>
	public void RemoveDaldedor(bool broadcastEvent = true) {
		if(daldedorRig == null) {
			return;
		}

		Destroy(daldedorRig.gameObject);
		// The collider is added per occupant in AddDaldedor, so it is destroyed with the rig to
		// keep a single collider on the spot.
		Destroy(circleCollider);

		daldedorRig = null;
		circleCollider = null;

		occupied = false;

		if(broadcastEvent) {
			// The event carries the data being removed, so daldedorData is cleared only after
			// listeners have run.
			OnDaldedorRemoved(this, daldedorData);
		}

		daldedorData = null;
	}

	/// <summary>
	/// Does not check WillAllowDaldedor or occupancy itself.
	/// </summary>
	public void AddDaldedor(DaldedorData daldedorData) {
		daldedorRig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(daldedorData, transform, LoaderManager.Instance.currentScene);

		// Facing is only changed when neither direction is forced left and the data allows
		// flipping; a spot that starts or allows only Right faces right, any other spot half the
		// time at random.
		if(startDirection != DaldedorDirection.Left && allowDirection != DaldedorDirection.Left && daldedorData.allowFlip) {
			// SetDirection is only ever called with Right, so otherwise the rig keeps the facing
			// it was loaded with.
			if(startDirection == DaldedorDirection.Right || allowDirection == DaldedorDirection.Right || UnityEngine.Random.value > 0.5f) {
				daldedorRig.SetDirection(DaldedorDirection.Right);
			}
		}

		circleCollider = gameObject.AddComponent<CircleCollider2D>();
		// Radius is half the size's integer value times the data's scale; for example, a value of
		// 100 at scale 1 gives radius 50, and the upward offset of 50 makes the circle's bottom
		// touch the spot's origin.
		circleCollider.radius = (int)daldedorData.size * daldedorData.playgroundScale * 0.5f;
		circleCollider.offset = Vector2.up * circleCollider.radius;

		daldedorRig.HideShadow();

		daldedorRig.Idle(true);

		this.daldedorData = daldedorData;

		occupied = true;

		// Raised last, after occupied and daldedorData are set, so listeners see a fully filled
		// spot.
		OnDaldedorAdded(this, daldedorData, true);
	}

	public bool WillAllowDaldedor(DaldedorData daldedorData) {
		if(occupied) {
			return false;
		}

		if(linkedSpot != null && linkedSpot.occupied) {
			return false;
		}

		if(maxSize < daldedorData.size) {
			return false;
		}

		if(minSize > daldedorData.size) {
			return false;
		}

		// Facing right is only reached by flipping the rig, so a spot that needs right must refuse
		// data that cannot flip.
		if(allowDirection == DaldedorDirection.Right && !daldedorData.allowFlip) {
			return false;
		}

		if(startDirection == DaldedorDirection.Right && !daldedorData.allowFlip) {
			return false;
		}

		return true;
	}

	void OnDrawGizmos() {
		// Converts a size's integer value to the gizmo's vertical offset, so each tier bar sits at
		// 0.6 times its size value.
		float scale = 0.6f;

		Gizmos.color = Color.white * 2f;
		Gizmos.DrawCube(transform.position, new Vector3(200f, 8f, 0f));

		Gizmos.color = Color.blue * 2f;
		if(allowDirection == DaldedorDirection.Left || allowDirection == DaldedorDirection.None) {
			Gizmos.DrawCube(transform.position + Vector3.left * 50f, new Vector3(100f, 4f, 0f));
		}
		Gizmos.color = Color.red * 2f;
		if(allowDirection == DaldedorDirection.Right || allowDirection == DaldedorDirection.None) {
			Gizmos.DrawCube(transform.position + Vector3.right * 50f, new Vector3(100f, 4f, 0f));
		}

		// One bar is drawn per tier that lies within minSize..maxSize.
		if(minSize <= DaldedorSize.Gen1Tier1 && maxSize >= DaldedorSize.Gen1Tier1) {
			Gizmos.color = Color.red * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen1Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen1Tier1_5 && maxSize >= DaldedorSize.Gen1Tier1_5) {
			Gizmos.color = Color.magenta * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen1Tier1_5 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen2Tier1 && maxSize >= DaldedorSize.Gen2Tier1) {
			Gizmos.color = Color.yellow * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen2Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen3Tier1 && maxSize >= DaldedorSize.Gen3Tier1) {
			Gizmos.color = Color.green * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen3Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen4Tier1 && maxSize >= DaldedorSize.Gen4Tier1) {
			Gizmos.color = Color.cyan * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen4Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen5Tier1 && maxSize >= DaldedorSize.Gen5Tier1) {
			Gizmos.color = Color.blue * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen5Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen6Tier1 && maxSize >= DaldedorSize.Gen6Tier1) {
			Gizmos.color = Color.black * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen6Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		if(minSize <= DaldedorSize.Gen7Tier1 && maxSize >= DaldedorSize.Gen7Tier1) {
			Gizmos.color = Color.white * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)DaldedorSize.Gen7Tier1 * scale, new Vector3(100f, 4f, 0f));
		}

		// A wider bar marks the current occupant's size.
		if(daldedorRig != null) {
			Gizmos.color = Color.white * 2f;
			Gizmos.DrawCube(transform.position + Vector3.up * (int)daldedorData.size * scale, new Vector3(300f, 2f, 0f));
		}
	}
}
