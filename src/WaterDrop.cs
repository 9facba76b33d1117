/*
 * Manages pooled droplet sprites that move under a Rigidbody2D. SetupDrops fills a shared pool of
 * inactive drops under "WaterDrops", and GetFreeDrop hands out the first inactive one. The caller
 * activates and places it, then calls Spray, Blow, Drop or SmallDrop, each of which begins with
 * Reset. Update fades a drop in, turns it to face its direction of travel and sends it back to the
 * pool once it crosses the bottom or right edge. On a trigger hit, sprayer drops wear down idle
 * bubbles, air drops dry bubbles and shower drips, and water that reaches "Table" becomes a fading
 * wet spot.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;


public class WaterDrop : MonoBehaviour
{	
	static Vector2 worldSize;
	Rigidbody2D body;
	float alpha;
	tk2dSprite sprite;
	DropState state;
	static List<WaterDrop> dropList;

	Vector3 prevPosition;

	void Awake() {

		// Worked out by the first drop to wake and then shared by all drops.
		if (worldSize == Vector2.zero) {
			worldSize = ZB_Utilities.WorldSize(true);
		}
        sprite = GetComponent<tk2dSprite>();
		body = GetComponent<Rigidbody2D>();
   }	

	void Update () {
		if (state == DropState.wetSpot) return;
		
		// The world is centred on the origin; only the bottom and right edges are checked, and the
		// rest of Update still runs for this frame.
		if (transform.position.y < -worldSize.y/2) {
			gameObject.SetActive(false);
		}
		if (transform.position.x > worldSize.x/2) {
			gameObject.SetActive(false);
		}

		float angle = ZB_Utilities.AngleFromPoints(prevPosition, transform.position, 0f);
		transform.rotation = Quaternion.Euler(0,0,angle);
		prevPosition = transform.position;

		// Air drops reach full opacity in 0.1 seconds and all others in 0.2 seconds.
		if (alpha < 1) {
			if (state == DropState.air) {
				alpha += Time.deltaTime*10;
			}
			else {
				alpha += Time.deltaTime*5;
			}
			if (alpha > 1) alpha = 1;
			sprite.color = new Color(1,1,1,alpha);
		}
	}

	public static void SetupDrops(WaterDrop dropPrefab, int dropCount) {
		GameObject dropsBin = GameObject.Find("WaterDrops");
		if (!dropsBin) {
			dropsBin = new GameObject();
			dropsBin.name ="WaterDrops";
		}
		// A new call replaces the list, so drops from an earlier pool stay in the scene but are
		// never handed out again.
		dropList = new List<WaterDrop>();


		for (int count = 0; count < dropCount; count++) {
			WaterDrop newDrop = Instantiate(dropPrefab);
			newDrop.transform.SetParent(dropsBin.transform);
			newDrop.gameObject.SetActive(false);
			dropList.Add(newDrop);	
		}
	}

	/// <summary>
	/// Returns null when every drop is active, so callers must check the result.
	/// </summary>
	public static WaterDrop GetFreeDrop() {
		foreach (WaterDrop drop in dropList) {
            if (!drop.gameObject.activeSelf) {
                return drop;
            }
        }
        return null;
	}

	void Reset() {
		body.velocity = Vector3.zero;
		body.angularVelocity = 0;
		body.gravityScale = 1;
		body.isKinematic = false;
		transform.localScale = Vector3.one;
		alpha = 0;
		sprite.color = new Color(1,1,1,0);
		state = DropState.sprayerDrop;
	}

	public void Spray() {
		Reset();
		Vector3 position = transform.position;
		float magnitude = 120;
		// The float overload includes both ends, giving -110 to -35 degrees. At -90 the offset is
		// (-120,0), straight left; at -35 it is about (-69,98), up and to the left. The drop is
		// moved out by this offset and pushed along it.
		float rndAngle = Random.Range(-35-75, -35);
		float rad = rndAngle * Mathf.Deg2Rad;
		Vector3 offset = new Vector3(Mathf.Sin (rad), Mathf.Cos(rad), 0) * magnitude;
		position += offset;
		transform.rotation = Quaternion.Euler(0,0,360-rndAngle-90);
		transform.position = position;
		body.AddForce(offset * 400, ForceMode2D.Force);
		sprite.SetSprite("ShowerWater");
		prevPosition = position;
		state = DropState.sprayerDrop;
	}

	public void Blow() {
		Reset();
		state = DropState.air;
		Vector3 position = transform.position;
		transform.position = position;
		// Gravity is turned off, so the air puff travels straight right until it leaves the
		// screen.
		body.AddForce(Vector3.right * 400 * 300, ForceMode2D.Force);
		body.gravityScale = 0;
		sprite.SetSprite("AirJet");
		prevPosition = position;
	}

	public void Drop() {
		Reset();
		state = DropState.bigDrop;		
		sprite.SetSprite("ShowerWater");
		prevPosition = transform.position;
	}

	public void SmallDrop() {
		Reset();
		Vector3 position = transform.position;
		float magnitude = 1;
		// With ints the top is excluded, giving 45 to 134 degrees; (sin,cos) then points right,
		// from about (0.71,0.71) through (1,0) to about (0.72,-0.69), and the drop is drawn at
		// half size.
		float rndAngle = Random.Range(45, 45*3);
		float rad = rndAngle * Mathf.Deg2Rad;
		Vector3 offset = new Vector3(Mathf.Sin (rad), Mathf.Cos(rad), 0) * magnitude;
		position += offset;
		transform.rotation = Quaternion.Euler(0,0,360-rndAngle-90);
		transform.position = position;
		body.AddForce(offset * 400 * 100, ForceMode2D.Force);
		transform.localScale = Vector3.one*0.5f;
		state = DropState.smallDrop;		
		sprite.SetSprite("ShowerWater");
		prevPosition = position;
	}

	void OnTriggerEnter2D(Collider2D collider) {
		// Targets are matched by name: anything whose name contains "Bubble" or "Drip".
		if (collider.gameObject.name.Contains("Bubble") ||
			collider.gameObject.name.Contains("Drip")) {
			Bubble bubble = collider.gameObject.GetComponent<Bubble>();
			GroomingEffect effect = collider.gameObject.GetComponent<GroomingEffect>();

			if (bubble) {
				FateAnimator animator = collider.GetComponent<FateAnimator>();
				// Only sprayer drops hitting an idle bubble count; each hit takes 0.2 off pop,
				// pops the bubble at or below zero and wobbles it otherwise, and the drop is used
				// up.
				if (state == DropState.sprayerDrop && animator && animator.currentSequence.name == "BubbleIdle") {

					bubble.pop-= 0.2f;
					if (bubble.pop <= 0) animator.Play("BubblePop");
					else bubble.Wobble();
					gameObject.SetActive(false);

				 	GroomingGame.DoSplash(transform.position);
				}
				// An air drop takes 0.2 off the bubble's drip and carries on as a small drop; the
				// drip > 0 check makes sure the effect count drops only once per bubble.
				if (bubble.drip > 0 && state == DropState.air) {
					bubble.drip -= 0.2f;
					SmallDrop();
					if (bubble.drip <= 0) {
						GroomingGame.effectCount--;
						GroomingGame.CheckStageProgress();
					}

				}	
			}
			if (state == DropState.air && effect && effect.id == EffectID.showerDrip && effect.drip > 0) {
				effect.drip -= 0.1f;
				SmallDrop();
				if (effect.drip <= 0) {
					effect.ScaleHide();
				}
			}
		}
		// Only water sprites land, and air puffs pass through; small drops land without a splash.
		// The drop stops moving and shrinks to nothing over one second, then returns to the pool.
		if (collider.gameObject.name == "Table" &&
			sprite.CurrentSprite.name == "ShowerWater") {
				if (state != DropState.smallDrop) {
					GroomingGame.DoSplash(transform.position);
				}
				state = DropState.wetSpot;
				sprite.SetSprite("WetSpot");
				sprite.color = new Color(1,1,1,0.25f);
				body.isKinematic = true;
				body.angularVelocity = 0;
				body.velocity = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.DOScale(Vector3.zero, 1).OnComplete(WetSpot_Complete);
				transform.SetZLocal(10);
		}
	}

	public void WetSpot_Complete() {
		gameObject.SetActive(false);
	}
}
