/*
 * Runs a particle system on unscaled time: the system is kept paused and stepped by hand each
 * frame with the real frame delta, so Time.timeScale does not slow it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[AddComponentMenu("CardDefense/Particle Ignore Time")]
public class ParticleIgnoreTime : MonoBehaviour {

	protected bool mIgnoreTime = true;
	
	protected void Start () {
		PauseParticleSystem();
	}

	public bool IgnoreTime{
		get{
			return mIgnoreTime;
		}
		set{
			mIgnoreTime=value;

			// Outside play mode only the flag changes.
			if(!Application.isPlaying){
				return;
			}
			PauseParticleSystem();
		}
	}

	protected void PauseParticleSystem(){
		if(IgnoreTime){
			particleSystem.Pause(true);
		}else{
			particleSystem.Play(true);
		}
	}

	protected void Update () {
		if(!IgnoreTime) {
			return;
		}

		if(!particleSystem.isPaused){
			return;
		}
		particleSystem.Simulate(Time.unscaledDeltaTime,true,false);
	}
}
