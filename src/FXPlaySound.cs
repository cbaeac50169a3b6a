/*
 * Plays a clip once, delay seconds after Start, and keeps the returned AudioSource so Stop can cut
 * it off, whether called from the context menu or on destruction.
 */
using UnityEngine;

[AddComponentMenu("CardDefense/FX Play Sound")]
public class FXPlaySound : MonoBehaviour {
	public AudioClip audioClip;
	public float delay;

	[Range(0f,1f)]
	public float volume=1.0f;
	[Range(0f,2f)]
	public float pitch=1.0f;

	protected AudioSource CurrentAudioSource{get;set;}
	
	protected void Start () {
		// Play is invoked by name, so renaming it breaks this call.
		Invoke("Play",delay);
	}

	[ContextMenu("Play")]
	protected void Play(){
		CurrentAudioSource=CardDefense.Audio.PlayOneShot(audioClip,volume,pitch);
	}

	[ContextMenu("Stop")]
	protected void Stop(){
		if(CurrentAudioSource==null){
			return;
		}
		CurrentAudioSource.Stop();
	}

	protected void OnDestroy(){
		Stop();
	}
}
