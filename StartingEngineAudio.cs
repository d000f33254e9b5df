using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class StartingEngineAudio : MonoBehaviour {
	public AudioClip startEngineAudio;
	
	bool isReallyPlaying;

	void Start() {
		audio.clip = startEngineAudio;
	}

	/// <summary>
	/// This keeps calling Play until isPlaying reports true, then destroys the object once playback
	/// ends. The flag stops the destroy from firing before playback has begun.
	/// </summary>
	void Update() {
		if(!isReallyPlaying) { // wait until Audio is lauched
			if(!audio.isPlaying) { // Play Audio or
				audio.Play();
			} else {
				isReallyPlaying = true; // determine Audio is playing
			}
		} else if(isReallyPlaying && !audio.isPlaying) Destroy(gameObject); // when Audio stop playing, destroy this current GameObject
	}
}
