using UnityEngine;

/// <summary>
/// Measures the loudness of the AudioSource on the same object every frame.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GetAudioData : MonoBehaviour {
	public float rmsValue; // Root mean square of the current output samples.

	private float[] samples = new float[1024];

	void Update () {
		audio.GetOutputData(samples, 0);
		float sum = 0f;
		for (int i = 0; i < samples.Length; i++) {
			sum += samples[i] * samples[i];
		}
		rmsValue = Mathf.Sqrt(sum / samples.Length);
	}
}
