using UnityEngine;

public class UnscaledTimeParticleSystem : MonoBehaviour {
	
	//Particle system we're using
	private ParticleSystem ps;
	
	void Awake () {
		ps = GetComponent<ParticleSystem>();
	}
	
	void Update () {
		//Only do this if the game is paused
		if(Time.timeScale == 0){
			//Simulate particles based on unscaled deltaTime, which means they'll be unaffected by timeScale
			ps.Simulate(Time.unscaledDeltaTime,true,false);
		}
	}
}
