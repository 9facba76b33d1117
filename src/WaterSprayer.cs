/*
 * Builds a grabbable tool that, in its own stage, sends out one pooled drop per frame while held,
 * water for the sprayer or air for the dryer, and asks the creature to start fixing. The drop pool
 * is static and is filled only by a sprayer's Awake, which the dryer also draws from. On release,
 * stopFixing is set once, and the creature keeps retrying the stop until its animation allows it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterSprayer : GroomingTool
{
	public ParticleSystem particles;
	public WaterDrop dropPrefab;
	public WaterDrop airPrefab;
	List<WaterDrop> dropList;
	public int dropCount = 75;
	public int sprayAmount = 1;
	List<ParticleSystem.Particle> enterList = new List<ParticleSystem.Particle>();


	public override void Awake() {
		base.Awake();
		if (id == GroomingToolID.sprayer) {
			SetupDrops();
		}
		Reset();
	}

	public override void Reset() {
		base.Reset();
		wasFixing = false;
	}

	public override void Update() {
		base.Update();
			if (grabItem.grabbed) {
				if (id == GroomingToolID.dryer) {
					if (GroomingGame.stage == GroomingToolID.dryer) {
						BlowAir();
						GroomingGame.daldedor.StartFixingAnimation(this);
						wasFixing = true;
					}
				}
				else {
					if (GroomingGame.stage == GroomingToolID.sprayer) {
						SprayWater();
						GroomingGame.daldedor.StartFixingAnimation(this);
						wasFixing = true;
					}
				}
			}
			else {
				// Releasing the tool asks the creature to stop fixing once, and Daldedor_Grooming
				// retries until its animation allows it.
				if (wasFixing) {
					wasFixing = false;
					GroomingGame.daldedor.stopFixing = true;
				}
			}
		
	}

	void SetupDrops() {
		WaterDrop.SetupDrops(dropPrefab, dropCount);
	}

	public void SprayWater() {
		// The break stops after the first free drop, so each call sends out at most one drop
		// whatever sprayAmount is, and none if the pool is used up.
		for (int count = 0; count < sprayAmount; count++) {
			WaterDrop drop = WaterDrop.GetFreeDrop();
			if (drop) {
	            drop.gameObject.SetActive(true);
	            drop.transform.position = transform.position;
				drop.Spray();
				break;
	        }
		}
	}

	public void BlowAir() {
		float yRange = 75;
		for (int count = 0; count < sprayAmount; count++) {
			WaterDrop drop = WaterDrop.GetFreeDrop();
			if (drop) {
	            drop.gameObject.SetActive(true);
	            // Each air puff starts up to 75 units above or below the nozzle.
	            drop.transform.position = transform.position + new Vector3(0,Random.Range(-yRange,yRange),0);
				drop.Blow();
				break;
	        }
		}
	}

    void OnParticleTrigger() {
		// enterList is reused between calls; a splash appears wherever each particle entered a
		// trigger.
		particles.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enterList);

		foreach (ParticleSystem.Particle drop in enterList) {
			GroomingGame.DoSplash(drop.position);
		}		
    }
}
