/*
 * Sets engine, transmission, brake, skid and collision sound levels and pitches from the
 * drivetrain, the wheels and collision data. Start finds the components, derives pitch spans and
 * starts a 1.5 s delay before the looping sources begin playing. FixedUpdate maps the rpm fraction
 * to idle, throttle and transmission sound and drives the split brake and skid sounds. Update sets
 * the brake volume and arms the split brake sound once velo reaches 4.5. The three collision
 * callbacks share Scrape: enter plays one-shot sounds, stay loops the scrape, and exit silences
 * it.
 */
using UnityEngine;
using System.Collections;

public class CarSoundController : MonoBehaviour {
		
	[System.Serializable]
	public class CarAudio {
		public AudioSource source;
		public float volume;
		public float pitch;
		/// <summary>
		/// Used when usePitchRange is set: x is the pitch at zero rpm and y the pitch at maxRPM.
		/// </summary>
		public Vector2 PitchRange = new Vector2(0.9f, 1.2f);
		public bool usePitchRange;
		/// <summary>
		/// Derived in Start as y minus x, which is 0.3 for the default range.
		/// </summary>
		public float pitchDiff;
	}
	public CarAudio Throttle = new CarAudio(), Idle = new CarAudio();
	/// <summary>
	/// When set, throttle volume never drops below loudIdleMinVolume.
	/// </summary>
	public bool loudIdle;
	public float loudIdleMinVolume = 0.5f;
	
	public bool TransmissionInReverseOnly;
	public CarAudio Transmission = new CarAudio();
	
	public CarAudio Brake = new CarAudio(), BrakeSplitFx = new CarAudio();
	public CarAudio Skid = new CarAudio();
	
	public CarAudio CrashFast = new CarAudio();
	public CarAudio CrashSlow = new CarAudio();
	public CarAudio Scrape = new CarAudio();
	
	/// <summary>
	/// Read by CarBehavior to decide whether blinker sounds play.
	/// </summary>
	[HideInInspector] public bool blinkerAudioIsUsable;
	
	[System.Serializable]
	public class BlinkAudio {
		public AudioSource On;
		public AudioSource Off;
		public AudioSource Loop;
	}
	public BlinkAudio blinker = new BlinkAudio();
	
	[HideInInspector] public CarController carController;
	private Drivetrain drivetrain;
	private Axles axles;
	private CarBehavior carBehavior;
	
	private float volumeFactor;
	
	/// <summary>
	/// Converts wheel slip into skid volume; a slip of 100 gives 0.425 before the cap at
	/// Skid.volume.
	/// </summary>
	public float SkidValue = 0.00425f;
	private bool brakeSplitCharged = false;
	
	// Use this for initialization
	void Start () {
		carController = GetComponent<CarController>();
		drivetrain = GetComponent<Drivetrain>();
		axles = GetComponent<Axles>();
		
		loudIdleMinVolume = Mathf.Clamp01(loudIdleMinVolume);
		
		// Split brake sound starts silent; FixedUpdate raises it only while braking after being
		// charged. It is optional, as in FixedUpdate.
		if (BrakeSplitFx.source != null)
			BrakeSplitFx.source.volume = 0f;
		
		// Needs all three blink sources plus a CarBehavior on the same object.
		blinkerAudioIsUsable = blinker.On != null && blinker.Off != null && blinker.Loop != null && GetComponent<CarBehavior>() != null;
		
		//pitchRange
		if (Idle.usePitchRange) {
			Idle.pitchDiff = Idle.PitchRange.y - Idle.PitchRange.x;
		}
		
		if (Throttle.usePitchRange) {
			Throttle.pitchDiff = Throttle.PitchRange.y - Throttle.PitchRange.x;
		}
		
		StartCoroutine(unmuteDelay());
	}
	
	IEnumerator unmuteDelay () {
		yield return new WaitForSeconds (1.5f);
		Throttle.source.Play();
		Idle.source.Play();
		Transmission.source.Play();
		Brake.source.Play();
		if (BrakeSplitFx.source != null)
			BrakeSplitFx.source.Play();
		if (Skid.source != null)
			Skid.source.Play();
	}
	
	void Update () {
		// Example: full brake at an average wheel speed of 5 gives 1*5*0.1 = 0.5, scaled by
		// Brake.volume.
		Brake.source.volume = Mathf.Clamp01(carController.brake * Mathf.Abs(AverageWheelVelo()) * 0.1f) * Brake.volume;
		
		if (drivetrain.velo >= 4.5f) brakeSplitCharged = true;
	}
	
	float AverageWheelVelo () {
		float averageWheelVelo = 0f;
		foreach (Wheel wheel in axles.allWheels) {
			averageWheelVelo += wheel.wheelTireVelo;
		}
		// An empty allWheels array divides 0 by 0, giving NaN.
		return averageWheelVelo / axles.allWheels.Length;
	}
	
	void FixedUpdate () {
		if (drivetrain) {
			// All engine sounds scale with rpm as a fraction of maxRPM. Idle fades as throttle
			// rises. With Idle.pitch 1 at half rpm, pitch is 0.5+0.5 = 1.0; with the 0.9–1.2 range
			// it is 0.9+0.3*0.5 = 1.05.
			float rpmCalc = drivetrain.rpm / drivetrain.maxRPM;
			
			if (!Idle.usePitchRange) {
				Idle.source.volume = Mathf.Clamp01((1f - drivetrain.throttle) * Idle.volume * rpmCalc);
				Idle.source.pitch = 0.5f + Idle.pitch * rpmCalc;
			} else {
				Idle.source.volume = Mathf.Clamp01((1f - drivetrain.throttle) * Idle.volume * rpmCalc);
				Idle.source.pitch = Idle.PitchRange.x + Idle.pitchDiff * rpmCalc;
			}
			
			if (!Throttle.usePitchRange) {
				// Example: with volume 1, rpm fraction 0.5 and zero throttle, the result is 0.1.
				// loudIdle raises that to loudIdleMinVolume (0.5 by default).
				Throttle.source.volume = loudIdle ? 
				Mathf.Clamp(drivetrain.throttle * Throttle.volume * rpmCalc + Throttle.volume * 0.2f * rpmCalc, loudIdleMinVolume, 1.0f) :
				Mathf.Clamp01(drivetrain.throttle * Throttle.volume * rpmCalc + Throttle.volume * 0.2f * rpmCalc);
				Throttle.source.pitch = 0.5f + Throttle.pitch * rpmCalc;
			} else {
				Throttle.source.volume = loudIdle ?
				Mathf.Clamp(drivetrain.throttle * Throttle.volume * rpmCalc + Throttle.volume * 0.2f * rpmCalc, loudIdleMinVolume, 1.0f) :
				Mathf.Clamp01(drivetrain.throttle * Throttle.volume * rpmCalc + Throttle.volume * 0.2f * rpmCalc);
				Throttle.source.pitch = Throttle.PitchRange.x + Throttle.pitchDiff * rpmCalc;
			}
			
			if (TransmissionInReverseOnly) {
				// In reverse-only mode, the transmission sound plays only in gear 0.
				Transmission.source.volume = drivetrain.gear == 0 ? Mathf.Clamp01(drivetrain.throttle * Transmission.volume * rpmCalc + Transmission.volume * 0.2f * rpmCalc) : 0f;
				Transmission.source.pitch = drivetrain.gear == 0 ? 0.5f + Transmission.pitch * rpmCalc : 0f;
			} else {
				Transmission.source.volume = Mathf.Clamp01(drivetrain.throttle * Transmission.volume * rpmCalc + Transmission.volume * 0.2f * rpmCalc);
				Transmission.source.pitch = 0.5f + Transmission.pitch * rpmCalc;
			}

			if (BrakeSplitFx.source != null) {
				// Plays only while velo is above 0.45, the charge is armed and the brake key is
				// held. At velo 4 the volume is 0.5-4/16 = 0.25 and the pitch is 0.5+0.8 = 1.3.
				// Otherwise the volume fades at 0.5 per second and the charge clears.
				if (drivetrain.velo > 0.45f && brakeSplitCharged && carController.brakeKey) {
					BrakeSplitFx.source.volume = Mathf.Clamp(0.5f - drivetrain.velo / 16f, -1f, 0.5f);
					BrakeSplitFx.source.pitch = Mathf.Clamp(0.5f + drivetrain.velo / 5f, 1.25f, 2.5f);
				} else if (BrakeSplitFx.source.volume > 0f) {
					BrakeSplitFx.source.volume -= Time.deltaTime * 0.5f;
					brakeSplitCharged = false;
				}
			}
		}
		
		// Each wheel overwrites the same volume, so the last wheel in allWheels sets it. Volumes
		// at or below 0.01 are forced to 0.
		if (Skid.source != null && drivetrain.gear > 0)
			foreach (Wheel wheel in axles.allWheels) {
				Skid.source.volume = Mathf.Clamp(Mathf.Abs(wheel.slipVelo) * SkidValue, 0f, Skid.volume);
				Skid.source.pitch = Skid.pitch;
				if (Skid.source.volume <= 0.01f ) Skid.source.volume = 0f;
			}
	}
	
	void OnCollisionEnter(Collision collInfo) {
		// Ignores contacts whose collider is on the Wheel layer. At a relative speed of 10, a
		// head-on hit (dot 1) gives 1*1 = 1 and plays CrashFast; a grazing hit (dot 0) gives 0.3.
		if (collInfo.contacts.Length > 0 && collInfo.contacts[0].thisCollider.gameObject.layer != LayerMask.NameToLayer("Wheel")) {
			volumeFactor = Mathf.Clamp01(collInfo.relativeVelocity.magnitude * 0.1f);
			volumeFactor *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));
			
			if (volumeFactor > 0.9f && !CrashFast.source.isPlaying) {
				CrashFast.source.volume = Mathf.Clamp01(volumeFactor * CrashFast.volume);
				CrashFast.source.Play();
			}
			
			if (!CrashSlow.source.isPlaying) {
				CrashSlow.source.volume = Mathf.Clamp01(volumeFactor * CrashSlow.volume);
				CrashSlow.source.Play();
			}
			
			if (!Scrape.source.isPlaying) {
				Scrape.source.volume = SetScrapeVolume(collInfo, 1.0f);
				Scrape.source.loop = false;
				Scrape.source.Play();
			}
		}
	}
	
	void OnCollisionExit () {
		Scrape.source.volume = 0f;
		Scrape.source.loop = false;
	}
	
	void OnCollisionStay(Collision collInfo) {
		Scrape.source.volume = SetScrapeVolume(collInfo, 10.0f);
		Scrape.source.loop = true;
		
		if (!Scrape.source.isPlaying) {
			Scrape.source.Play();
		}
	}
	
	float SetScrapeVolume(Collision collInfo, float factor) {
		// Contacts that are more glancing are louder through 1 - |dot|. Enter divides by 1 and
		// stay divides by 10, so an ongoing scrape is ten times quieter at the same speed. With no
		// contacts the result is 0.
		float volumeFactor = collInfo.relativeVelocity.magnitude / factor;
		float directionFactor = 0.0f;
		if (collInfo.contacts.Length > 0) {
			directionFactor = 1f - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
		}
		return Mathf.Clamp01(volumeFactor * directionFactor * Scrape.volume);
	}
}
