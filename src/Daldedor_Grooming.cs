/*
 * Runs the creature being groomed: Load builds its rig, keeps the rig's resting position and
 * starts the jump-in, which fits a trigger box to the rig and hides its numbered spot layers.
 * Reset clears the old effects and builds new ones for the current stage under one "Effects"
 * object: mud, bubbles, lint or shower drips on each EffectSpot sprite, or a single bruise in the
 * bandaid stage. It then writes the number of GroomingEffect objects into
 * GroomingGame.effectCount. Each frame, Update pins every effect to its spot sprite, moves the
 * jump-down arc and retries StopFixingAnimation while stopFixing is set. Tools start fixing
 * through StartFixingAnimation, and the current animation sequence name decides whether each
 * request is accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Daldedor_Grooming : MonoBehaviour
{
    public DaldedorID_Grooming id;
	public bool jumpingIn {get; private set;}
	public GroomingTool tool;
	public DaldedorRig rig {get; private set;}
	public Vector3 center {get; private set;}
	Vector3 startPosition;
	bool jumpingDown = false;
	float jumpDelay = 0;
	Vector3 moveVector = Vector3.zero;
	public List<GroomingEffect> effectList;
	public bool stopFixing;
	float heartDelay;

	public CelebrationHeart heart {get; private set;}

	/// <summary>
	/// Needs a CelebrationHeart in the scene; it starts hidden and is shown by CelebrateAnimation.
	/// </summary>
	void Start() {
		heart = FindObjectOfType<CelebrationHeart>();
		heart.gameObject.SetActive(false);
	}

	/// <summary>
	/// Old effects are reset while effectList still refers to them; only after that is the old
	/// container destroyed and a new list built.
	/// </summary>
	public void Reset() {
		stopFixing = false;
		foreach (GroomingEffect effect in effectList) {
			effect.Reset();
		}
		HideAllBandaids();
		DisposeEffects();
		if (GroomingGame.stage != GroomingToolID.bandaid) {
			SetupEffects();
			ShowBruise(false);
		}
		else {
			ShowBruise(true);
			SetupBruise();
		}
		// Runs last so it counts the new effects; FindObjectsOfType skips inactive objects by
		// default and searches the whole scene.
		CountEffectsToClear();
	}


	void Update() {
		// CelebrateAnimation sets this to 2 seconds; the heart is hidden once when the value
		// crosses zero, and a negative value triggers nothing more.
		if (heartDelay > 0) {
			heartDelay -= Time.deltaTime;
			if (heartDelay <= 0) {
				heart.Show(false, false);
			}
		}

		if (stopFixing) {
			if (StopFixingAnimation()) {
				stopFixing = false;
			}
		}

		foreach (GroomingEffect effect in effectList) {
			// The parent EffectContainer is moved rather than the effect, so each effect's own
			// local offset, such as a drip's z of -10, is kept while it follows the animated spot.
			if (effect.alignSprite) {
				effect.transform.parent.position =	effect.alignSprite.transform.position;
			}
			if (effect.id == EffectID.showerDrip) {
				if (effect.transform.position.y < -245) {
					effect.transform.position = new Vector3(effect.transform.position.x, -245, effect.transform.position.z);
				}
			}
		}

		// Once the delay runs out, the position moves by moveVector per second, while 1000 is
		// taken from its y on every frame; starting at y 2000, the rig rises for two frames and
		// falls from the fourth.
		if (jumpingDown) {
			if (jumpDelay > 0) {
				jumpDelay -= Time.deltaTime;
			}
			else {
				rig.animator.transform.localPosition += moveVector * Time.deltaTime;
				moveVector += new Vector3(0, -1000, 0);
			}
		}
	}

	/// <summary>
	/// The repeat guard keeps a second call from restarting the arc; the z shift of -250 and the
	/// arc are both undone by StopJumping, which restores startPosition.
	/// </summary>
	public void JumpDown() {
		if (jumpingDown) return;
		jumpingDown = true;
		jumpDelay = 18f / 100f;
		rig.animator.transform.localPosition += new Vector3(0, 0, -250);
		moveVector = new Vector3(-3500, 2000, 0);
	}

	public void StopJumping() {
		jumpingDown = false;
		rig.animator.transform.localPosition = startPosition;
	}

	public void Load() {
		// DaldedorID_Grooming must use the same member names as DaldedorID; Enum.Parse throws on a
		// name with no match.
		DaldedorID daldedorId = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), id.ToString());
		rig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(daldedorId), transform, LoadableScene.Game_Grooming);
		// Taken right after loading so StopJumping can put the rig back exactly here.
		startPosition = rig.animator.transform.localPosition;
		JumpIn();
	}

	public void JumpIn() {
		// Stays blocked until JumpIn_Complete clears the flag.
		if (jumpingIn) return;
		jumpingIn = true;
		rig.Grooming_IdleFixing();
		SetupCollider();
		rig.GroomingIn(0.5f);
		HideEffectSpots();
	}

	public void JumpIn_Complete() {
		jumpingIn = false;
	}

	public void Unload() {
		// Does nothing if Load never ran; only the rig object is destroyed, and UnloadUnusedAssets
		// then frees assets nothing references any more.
		if (rig == null) return;
		Destroy(rig.gameObject);
		Resources.UnloadUnusedAssets();
	}

	public void CountEffectsToClear() {
		GroomingEffect[] effects = FindObjectsOfType<GroomingEffect>();
		GroomingGame.effectCount = effects.Length;
	}

	public void SetupCollider() {
		var col = GetComponent<BoxCollider2D>();
		if (!col) {
			col = gameObject.AddComponent<BoxCollider2D>();
		}
		// The size is taken straight from the animator's current bounds. The offset is the bounds
		// centre relative to this object, scaled by localScale; with the object at the origin,
		// scale (2,2) and centre (10,5), the offset is (20,10).
		Bounds bounds = rig.animator.GetCurrentBounds();
		col.size = bounds.size;
		col.offset = Vector2.Scale(-(transform.position - bounds.center), transform.localScale);
		col.isTrigger = true;
		center = bounds.center;
	}


    void HideEffectSpots() {
		// Checks EffectSpot1, EffectSpot2 and so on, and stops at the first number with no sprite,
		// so spots after a gap in the numbering are left alone.
		for (int i = 1; true; i++) {
			string spotName = "EffectSpot" + i;
			FateSprite sprite = rig.animator.GetLayerSprite(spotName);
			if (!sprite) break;
			rig.animator.SetLayerVisibility(spotName, false);
			rig.animator.SetLayerPlaceholder(spotName, true);
		}
    }


    void DisposeEffects() {
        // GameObject.Find returns only one active object with this name; DestroyImmediate removes
        // it and all its child effects at once, so later searches in the same frame don't see
        // them.
        var prevEffects = GameObject.Find("Effects");
        if (prevEffects) {
            DestroyImmediate(prevEffects);
        }
    }

    void SetupEffects() {
		GroomingEffect newEffect = null;
		if (GroomingGame.stage == GroomingToolID.none) return;

        DisposeEffects();

		GameObject effectContainer = new GameObject();
		effectContainer.name = "Effects";
        effectList = new List<GroomingEffect>();

		FateSprite[] fateSprites = rig.animator.transform.GetComponentsInChildren<FateSprite>(true);
		// Inactive sprites are included; each spot gets its own EffectContainer under "Effects".
		foreach (FateSprite fateSprite in fateSprites) {
			if (fateSprite.name.Contains("EffectSpot")) {
				
				GameObject subContainer = new GameObject();
				subContainer.name = "EffectContainer";
				subContainer.transform.SetParent(effectContainer.transform);

				if (GroomingGame.stage == GroomingToolID.sponge) {
					newEffect = Instantiate(GroomingGame.instance.mudPrefab);
				}
				else if (GroomingGame.stage == GroomingToolID.sprayer) {
					// The sprayer stage reuses the mud prefab retagged as a bubble, so the switch
					// below adds bubbles and hides the effect itself.
					newEffect = Instantiate(GroomingGame.instance.mudPrefab);
					newEffect.id = EffectID.bubble;

				}
				else if (GroomingGame.stage == GroomingToolID.dryer) {
					// Drips are built and listed by SetupShowerDrip, so the rest of the loop is
					// skipped for them.
					SetupShowerDrip(subContainer,fateSprite);
					continue;
				}
				else if (GroomingGame.stage == GroomingToolID.brush) {
					newEffect = Instantiate(GroomingGame.instance.lintPrefab);
				}

				tk2dSprite sprite = null;
				if (newEffect.id != EffectID.showerDrip) {
					sprite = newEffect.GetComponent<tk2dSprite>();
					// Random.Range(0,2) with ints returns 0 or 1, so each axis is flipped half the
					// time.
					if (Random.Range(0,2) == 0) {
						sprite.FlipX = true;
					}
					else {
						sprite.FlipX = false;
					}
					if (Random.Range(0,2) == 0) {
						sprite.FlipY = true;
					}
					else {
						sprite.FlipY = false;
					}
				}
				
			
				newEffect.transform.SetParent(subContainer.transform);
				newEffect.transform.localPosition = Vector3.zero;

				effectList.Add(newEffect);

				newEffect.alignSprite = fateSprite;
                newEffect.rigAnimator = rig.animator;
				newEffect.daldedor = this;


				switch (newEffect.id) {
					case EffectID.mud:
						// The int range excludes its top, so the name is Mud1, Mud2 or Mud3.
						sprite.SetSprite("Mud" + Random.Range(1,4));
					break;
					case EffectID.bubble: 
						newEffect.AddBubbles(false, fateSprite);
						newEffect.gameObject.SetActive(false);
					break;
					case EffectID.water:
						newEffect.AddBubbles(true, null);
						newEffect.gameObject.SetActive(false);
					break;
					case EffectID.lint:
						newEffect.RandomScale();
					break;
				}

				if (sprite) {
					// Lets the effect's sprite be hit by trigger colliders.
					BoxCollider2D col = sprite.gameObject.AddComponent<BoxCollider2D>();
					col.isTrigger = true;
				}
			}
		}
	}

	public void ShowShowerDrips() {
		print ("effects to show shower drips: " + effectList.Count);

		// Entries that were destroyed or have no animator are skipped; SetupShowerDrip assigns an
		// animator to each drip.
		foreach (GroomingEffect effect in effectList) {
			if (effect && effect.animator) {
				effect.ScaleShow();
			}
		}
	}



	public void SetupShowerDrip(GameObject subContainer, FateSprite fateSprite) { 
		GroomingEffect newEffect = Instantiate(GroomingGame.instance.showerDripPrefab);
		newEffect.id = EffectID.showerDrip;


		newEffect.transform.SetParent(subContainer.transform);
		newEffect.transform.localPosition = Vector3.zero;

		effectList.Add(newEffect);

		newEffect.alignSprite = fateSprite;
		newEffect.rigAnimator = rig.animator;
		newEffect.daldedor = this;

		newEffect.transform.localPosition = new Vector3(0,0,-10);

		newEffect.animator = newEffect.GetComponent<FateAnimator>();
		// The start time is picked at random within the current sequence's length so the drips
		// don't move in step.
		newEffect.animator.Play("ShowerDrip", Random.Range(0,newEffect.animator.currentSequence.duration));
		newEffect.SetAnimationHandler();


		// Air drops in WaterDrop take 0.1 off this per hit, so about ten hits bring it to zero and
		// hide the drip.
		newEffect.drip = 1;

		// The drip starts invisible; it is shown at once only in the dryer stage, and otherwise
		// later through ShowShowerDrips.
		newEffect.animator.alpha = 0;
		if (GroomingGame.stage == GroomingToolID.dryer) {
			newEffect.ScaleShow();
		}

	}

    void SetupBruise() {
		GroomingEffect newEffect = null;
		
		// Cleared before the layer check, so a rig with no Bruise layer ends up with an empty list
		// and no container.
		effectList = new List<GroomingEffect>();
		
		FateSprite fateSprite = rig.animator.GetLayerSprite("Bruise");
		if (!fateSprite) return;
		
		GameObject effectContainer = new GameObject();
		effectContainer.name = "Effects";
		
		GameObject subContainer = new GameObject();
		subContainer.name = "EffectContainer";
		subContainer.transform.SetParent(effectContainer.transform);
		
		newEffect = new GameObject().AddComponent<GroomingEffect>();
		newEffect.name = "Bruise";
		newEffect.id = EffectID.bruise;
		newEffect.transform.SetParent(subContainer.transform);
		newEffect.transform.localPosition = Vector3.zero;
		
		effectList.Add(newEffect);
		
		newEffect.alignSprite = fateSprite;
		newEffect.rigAnimator = rig.animator;
		newEffect.daldedor = this;

		// A trigger circle of radius 100 on the bruise object marks where it can be hit.
		var col = newEffect.gameObject.AddComponent<CircleCollider2D>();
		col.radius = 100;
		col.isTrigger = true;
    }

    public void ShowBandaid(string bandaidName, bool show = true) {
        rig.animator.SetLayerVisibility(bandaidName, show);
    }

    void HideAllBandaids() {
        ShowBandaid("BandaidGreen",false);
        ShowBandaid("BandaidYellow",false);
        ShowBandaid("BandaidRed",false);
    }

    void ShowBruise (bool show = true) {
        rig.animator.SetLayerVisibility("Bruise", show);
    }

	public void StartFixingAnimation(GroomingTool newTool) {
		// The request is accepted only from the idle sequences or a move into them, so a tool
		// calling this every frame doesn't restart fixing, and tool is replaced only when it is
		// accepted.
		if (rig.animator.currentSequence.name == "GroomingIdle" ||
			rig.animator.currentSequence.name == "GroomingIdleSad" ||
			rig.animator.currentSequence.name == "GroomingIdleFixing-GroomingIdle" ||
			rig.animator.currentSequence.name == "GroomingIdleFixing-GroomingIdleSad") {
				rig.Grooming_StartFixing();
				GroomingGame.ShowThoughtBubble(false);
				tool = newTool;
				tool.StartToolLoopSound();
		}
	}
	

	public bool StopFixingAnimation() {
		// Returns false while another sequence is playing, which makes Update call this again each
		// frame until it succeeds.
		if (rig.animator.currentSequence.name == "GroomingIdleFixing" ||
			rig.animator.currentSequence.name == "GroomingIdleSad-GroomingIdleFixing" ||
			rig.animator.currentSequence.name == "GroomingIdle") {
				rig.Grooming_StopFixing();
				GroomingGame.helpDelay = -1.5f;
				GroomingGame.instance.voDelay = 2.0f;
				return true;
		}
		return false;
	}

	public bool IsFixing() {
		 return (rig.animator.currentSequence.name == "GroomingIdleFixing" ||
		 		rig.animator.currentSequence.name == "GroomingIdle-GroomingIdleFixing" ||
				rig.animator.currentSequence.name ==  "GroomingIdleSad-GroomingIdleFixing");
	}
	
	
	public void CelebrateAnimation() {
		rig.Grooming_Celebrate();
		// Update hides the heart again 2 seconds later.
		heart.Show(true, false);
		heartDelay = 2;
		GroomingGame.instance.voDelay = 3;
	}
}
