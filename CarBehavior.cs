/*
 * Drives a car's visual and gameplay effects each frame from its drivetrain and its active car
 * controller. Start finds the sibling components, removes skid and exhaust particle objects at low
 * quality settings, and pushes per-car camera values into the main camera's controller. Update
 * then eases the Body child toward a target tilt, updates smoke, checks for a ramp failure,
 * adjusts shift points and the throttle override, and switches brake, reverse and blinker lights.
 * Collisions with layers outside a fixed list cost one life and start a short immunity window.
 * Update and the blink coroutine share the blinking flag, so a new blink loop starts only after
 * the running one ends.
 */
using UnityEngine;
using System.Collections;

public class CarBehavior : MonoBehaviour {

	public float pullAngle = 5.0f;
	public float brakeAngle = 5.0f;
	public float centrifugalAngle = 10.0f;
	
	private AudioSource audioFail;
	private Transform body;
	
	private float slipTime;
	/// <summary>
	/// Lerp speed for the body rotation. Update sets it to 8 when not braking and to 5 when
	/// braking, and leaves the last value when the car is below gear 2 or slower than 0.2.
	/// </summary>
	private float snapBackStrenght = 1.0f;
	
	//Camera //
	[System.Serializable]
	public class CameraStat {
		public CameraController camControl;
		public float distance, height, pitch, fov, topViewHeight, topViewFov;
	}
	/// <summary>
	/// Copied into the main camera's CameraController in Start, which also overwrites camControl.
	/// </summary>
	public CameraStat CameraStats = new CameraStat();
	
	//---------//
	
	//Skid Smoke
	[System.Serializable]
	public class SkidSmoke {
		[HideInInspector] public bool enable;
		public ParticleSystem RearLeft, RearRight;
		public float minSlipTime = 2.0f;
	}
	public SkidSmoke skidSmoke = new SkidSmoke();
	
	//-------//
	
	//ExhaustSmoke
	[System.Serializable]
	public class ExhaustSmoke {
		[HideInInspector] public bool enable;
		public ParticleSystem PsIdle;
		public ParticleSystem PsDrive;
		public ParticleSystem PsDualIdle;
		public ParticleSystem PsDualDrive;
		public bool useDual;
		public float shotAtRpm;
		public float idleEmit = 2.0f;
		public float maxEmit = 4.0f;
	}
	public ExhaustSmoke exhaustSmoke = new ExhaustSmoke();
	
	//-----------//
	
	//Light Fx
	[System.Serializable]
	public class LightFx {
		public GameObject brakeLights;
		public wsCarGlow[] brakeGlow;
		public GameObject reverseLights;
		public wsCarGlow[] reverseGlow;
		public GameObject blinkerLeft;
		public wsCarGlow[] blinkerLeftGlow;
		public GameObject blinkerRight;
		public wsCarGlow[] blinkerRightGlow;
		public GameObject shadow;
		public bool shadowAlign;
		public float blinkThreshold = 0.6f, minTimeBeforeBlink = 2.5f;
	}
	public LightFx lightFx = new LightFx();

	public bool BlinkerSounds;
	private float shadowDepth;
	/// <summary>
	/// Seconds the steering has stayed past blinkThreshold; it stops growing once it reaches
	/// minTimeBeforeBlink.
	/// </summary>
	private float timeBeforeBlink = 0;
	
	//---------//
	
	//Checks
	public bool rampCheck;
	/// <summary>
	/// Seconds RampFailCheck has seen the wheels off the ground without a break; it resets to 0 as
	/// soon as enough wheels are grounded.
	/// </summary>
	private float failTValue;
	//------//
	
	//DrivetrainProcessing
	public bool throttleProcessing;
	/// <summary>
	/// Starts at 1; Update replaces it with a gear curve value only when throttleProcessing is set.
	/// </summary>
	public float overrideThrottle = 1.0f;
	/// <summary>
	/// Both curves take the current rpm as a fraction of shiftUpRPM. The default single key returns
	/// 1 at every input, which leaves the throttle unchanged.
	/// </summary>
	public AnimationCurve accelGearOne = new AnimationCurve(new Keyframe[] { new Keyframe(0, 1f) });
	public AnimationCurve accelGearTwo = new AnimationCurve(new Keyframe[] { new Keyframe(0, 1f) });
	/// <summary>
	/// A ratio of drivetrain.rpm to shiftUpRPM, not an absolute rpm.
	/// </summary>
	private float rpm;
	public float shiftUpDefault = 3600, shiftUpOne = 3600, shiftUpTwo = 3600;
	//----------------//
	
	//blink check
	private bool blinker, blinking;
	
	private bool immun;
	private bool rampCheckTolerance;
	
	//object stuff
	private Drivetrain drivetrain;
	private CarController carControl;
	private LevelController levelControl;
	private CarSoundController soundControl;
	private Vector3 wantedBodyAngle;
	public CameraController cam;
	private Axles axles;
	
	//hide/show stuff on topview
	private bool glowVisible = true;
	/// <summary>
	/// True when quality is above 0. Glow intensities change only while this is set.
	/// </summary>
	private bool enlight = true;
	
	// Use this for initialization
	void Start () {
		// Picks the input component that matches the CarDynamics controller type; any type other
		// than AxisInput uses MobileCarController.
		if (GetComponent<CarDynamics>().controller == controllerType.AxisInput)
			carControl = GetComponent<AxisCarController>();
		else
			carControl = GetComponent<MobileCarController>();

		drivetrain = GetComponent<Drivetrain>();
		body = transform.FindChild("Body");
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		soundControl = GetComponent<CarSoundController>();
		axles = GetComponent<Axles>();
		
		// Blinker sounds stay on only if a sound controller exists and reports usable blink audio.
		// CarSoundController sets that flag in its own Start, so this reads whatever value it
		// holds at this point.
		BlinkerSounds = BlinkerSounds && soundControl != null && soundControl.blinkerAudioIsUsable;
		
		// Both blinkers start hidden; only the blink coroutine shows them.
		if (lightFx.blinkerLeft != null && lightFx.blinkerRight != null)
			lightFx.blinkerLeft.renderer.enabled = lightFx.blinkerRight.renderer.enabled = false;
		
		enlight = GlobalInit.Setting.Quality > 0;
		
		//skid smoke
		skidSmoke.enable = skidSmoke.RearLeft != null && skidSmoke.RearRight != null && GlobalInit.Setting.Quality > 2;
		// Skid smoke needs both rear particle systems and a quality above 2. Emission starts off,
		// and SkidSmokeCalculation switches it on. When disabled, the objects are destroyed, and
		// Update never touches them because enable stays false.
		if (skidSmoke.enable) {
			skidSmoke.RearLeft.enableEmission = skidSmoke.RearRight.enableEmission = false;
		} else {
			if (skidSmoke.RearLeft != null && skidSmoke.RearRight != null) {
				Destroy(skidSmoke.RearLeft.gameObject);
				Destroy(skidSmoke.RearRight.gameObject);
			}
		}
		
		//exhaust smoke
		exhaustSmoke.enable = exhaustSmoke.PsIdle != null && exhaustSmoke.PsDrive != null && GlobalInit.Setting.Quality > 2;
		// When exhaust smoke is off, both main systems are destroyed. The dual pair is destroyed
		// only if useDual is set and both dual systems exist.
		if (!exhaustSmoke.enable) {
			if (exhaustSmoke.PsIdle != null && exhaustSmoke.PsDrive != null) {
				Destroy(exhaustSmoke.PsIdle.gameObject);
				Destroy(exhaustSmoke.PsDrive.gameObject);
				if (exhaustSmoke.useDual && exhaustSmoke.PsDualIdle != null && exhaustSmoke.PsDualDrive != null) {
					Destroy(exhaustSmoke.PsDualIdle.gameObject);
					Destroy(exhaustSmoke.PsDualDrive.gameObject);
				}
			}
		}
		
		// Requires Camera.main to carry a CameraController. applySettings runs after every car
		// value has been copied in.
		CameraStats.camControl = Camera.main.GetComponent<CameraController>();
		CameraStats.camControl.carSpecDistance = CameraStats.distance;
		CameraStats.camControl.carSpecHeight = CameraStats.height;
		CameraStats.camControl.carSpecPitch = CameraStats.pitch;
		CameraStats.camControl.carSpecFov = CameraStats.fov;
		CameraStats.camControl.carSpecTopViewHeight = CameraStats.topViewHeight;
		CameraStats.camControl.carSpecTopViewFov = CameraStats.topViewFov;
		CameraStats.camControl.applySettings(true);
	}
	
	/// <summary>
	/// The body lerps toward the wantedBodyAngle computed in the previous frame, because the new
	/// target is set after the lerp.
	/// </summary>
	void Update () {
		//Computing body
		body.localRotation = Quaternion.Lerp(body.localRotation, Quaternion.Euler(wantedBodyAngle), Time.deltaTime * snapBackStrenght);
		
		// Tilt applies only in gear 2 or higher and at velo 0.2 or more; otherwise the target is
		// level.
		if (drivetrain.gear >= 2 && drivetrain.velo >= 0.2f) {
			if (carControl.brake < 0.1f) {
				// Pitch is -(pullAngle*gear)*throttle + velo/3, capped at 0. With pullAngle 5,
				// gear 2, full throttle and velo 6 this gives -10+2 = -8, and at velo 30 it
				// reaches 0. Roll is centrifugalAngle*steering*velo*0.1, clamped to
				// ±centrifugalAngle, so 10*0.5*1 = 5 at velo 10.
				wantedBodyAngle = new Vector3( Mathf.Min(-(pullAngle * drivetrain.gear) * carControl.throttle + drivetrain.velo / 3f, 0f),
																				 0f,
										 				 		 Mathf.Clamp(centrifugalAngle * carControl.steering * (drivetrain.velo * 0.1f), -centrifugalAngle, centrifugalAngle));
				snapBackStrenght = 8.0f;
			} else {
				// While braking (brake 0.1 or more), the nose dips by velo*0.5, up to brakeAngle.
				// Velo 6 gives 3, and velo 20 is capped at 5 by default.
				wantedBodyAngle = new Vector3( Mathf.Clamp(drivetrain.velo * 0.5f, 0f, brakeAngle), 0, 0);
				snapBackStrenght = 5.0f;
			}			
		} else {
			wantedBodyAngle = Vector3.zero;
		}
		
		//skid smoke
		if (skidSmoke.enable) {
			SkidSmokeCalculation();
		}
		
		//exhaust smoke
		if (exhaustSmoke.enable) {
			ExhaustSmokeCalculation();
		}

		//check if level failed by driving corner/upside down
		if (rampCheck && !rampCheckTolerance) {
			RampFailCheck();
		}

		//process gear-aware throttle//shift-point
		if (throttleProcessing) {
			// Gear 2 uses shiftUpOne with accelGearOne, and gear 3 uses shiftUpTwo with
			// accelGearTwo. Any other gear restores shiftUpDefault and full throttle. The ratio is
			// taken before shiftUpRPM is reassigned, so it uses the value left by the previous
			// frame.
			rpm = drivetrain.rpm / drivetrain.shiftUpRPM;
			if (drivetrain.gear == 2) {
				drivetrain.shiftUpRPM = shiftUpOne;
				overrideThrottle = accelGearOne.Evaluate(rpm);
			} else if (drivetrain.gear == 3) {
				drivetrain.shiftUpRPM = shiftUpTwo;
				overrideThrottle = accelGearTwo.Evaluate(rpm);
			} else {
				drivetrain.shiftUpRPM = shiftUpDefault;
				overrideThrottle = 1f;
			}
		}
		
		//if topView => lights off
		glowVisible = !cam.topView;
		
		//brake-light
		if (carControl.brakeKey && !lightFx.brakeLights.renderer.enabled) {
			// The lights switch only when brakeKey and the renderer state disagree, so glow
			// targets are written once per change. Glow turns on only while not in top view, but
			// always turns off.
			lightFx.brakeLights.renderer.enabled = true;
			if (enlight && glowVisible)
				foreach(wsCarGlow lightFxGlow in lightFx.brakeGlow) lightFxGlow.Intensity.wanted = lightFxGlow.Intensity.initial;
		} else if(!carControl.brakeKey && lightFx.brakeLights.renderer.enabled) {
			lightFx.brakeLights.renderer.enabled = false;
			if (enlight)
				foreach(wsCarGlow lightFxGlow in lightFx.brakeGlow) lightFxGlow.Intensity.wanted = 0f;
		}
		
		//reverse-light
		if (drivetrain.gear == 0 && !lightFx.reverseLights.renderer.enabled) {
			// Reverse lights follow gear 0, the gear that also sets cam.reverse below.
			lightFx.reverseLights.renderer.enabled = true;
			if (enlight && glowVisible)
				foreach(wsCarGlow lightFxGlow in lightFx.reverseGlow) lightFxGlow.Intensity.wanted = lightFxGlow.Intensity.initial;
		} else if (drivetrain.gear != 0 && lightFx.reverseLights.renderer.enabled) {
			lightFx.reverseLights.renderer.enabled = false;
			if (enlight)
				foreach(wsCarGlow lightFxGlow in lightFx.reverseGlow) lightFxGlow.Intensity.wanted = 0f;
		}
		
		//blinker
		if (carControl.steering < -lightFx.blinkThreshold || carControl.steering > lightFx.blinkThreshold) {
			// Example: with blinkThreshold 0.6 and minTimeBeforeBlink 2.5, steering held at 0.8
			// for about 2.5 s starts a blink. Returning inside ±0.6 resets the timer.
			timeBeforeBlink += timeBeforeBlink >= lightFx.minTimeBeforeBlink ? 0 : Time.deltaTime;
		} else {
			timeBeforeBlink = 0;
		}
		if (lightFx.blinkerLeft != null && lightFx.blinkerRight != null) {
			blinker = carControl.steering < -lightFx.blinkThreshold || carControl.steering > lightFx.blinkThreshold;
			// The blinking flag is set for the coroutine's whole run, so no second blink starts
			// until it finishes.
			if (blinker && !blinking && timeBeforeBlink >= lightFx.minTimeBeforeBlink) {
				StartCoroutine(blink());
			}
		}
		
		//ShadowAlign with hillclimb
		if (lightFx.shadowAlign) {
			// The shadow keeps only the car's yaw and drops pitch and roll, so it stays flat on
			// slopes.
			Vector3 alignEuler = new Vector3(0, transform.rotation.eulerAngles.y, 0);
			lightFx.shadow.transform.rotation = Quaternion.Euler(alignEuler);
		}
		
		cam.reverse = drivetrain.gear == 0;
	}
	
	void OnCollisionEnter(Collision collInfo) {
		// A contact on any layer other than the five named here costs a life, unless immunity is
		// active.
		if (collInfo.collider.gameObject.layer != LayerMask.NameToLayer("obstacle") &&
				collInfo.collider.gameObject.layer != LayerMask.NameToLayer("dead") &&
				collInfo.collider.gameObject.layer != LayerMask.NameToLayer("wheel") &&
				collInfo.collider.gameObject.layer != LayerMask.NameToLayer("ground") &&
				collInfo.collider.gameObject.layer != LayerMask.NameToLayer("goundCarOnly") &&
				!immun) {
			levelControl.lifes--;
			immun = true;
			// Immunity lasts 1.5 s, so repeated contacts in that window do not take more lives.
			StartCoroutine(grandImmunity(1.5f));
		}
	}
	
	void SkidSmokeCalculation() {
		// Averages the slip of rear wheels 0 and 1; an average of 3 gives an emission rate of 8.
		// Smoke shows only after the slip stays above 0.5 for longer than minSlipTime (2 s by
		// default).
		float calc = (axles.rearAxle.wheels[0].slipVelo + axles.rearAxle.wheels[1].slipVelo) / 2;
		if (calc > 0.5f) { slipTime += Time.deltaTime; } else { slipTime = 0; }
		float smokeValues = 5f + calc;
		skidSmoke.RearRight.emissionRate = smokeValues;
		skidSmoke.RearLeft.emissionRate = smokeValues;
		bool skiding = slipTime > skidSmoke.minSlipTime;
		skidSmoke.RearRight.enableEmission = skiding;
		skidSmoke.RearLeft.enableEmission = skiding;									
	}

	void ExhaustSmokeCalculation() {
		// Idle smoke alpha is 0.3 plus the torque fraction, so half of maxTorque gives 0.8.
		float torqueCalc = drivetrain.torque / drivetrain.maxTorque;
		
		exhaustSmoke.PsIdle.startColor = new Color(1f, 1f, 1f, 0.3f + torqueCalc);
		if (exhaustSmoke.useDual)
			exhaustSmoke.PsDualIdle.startColor = new Color(1f, 1f, 1f, 0.3f + torqueCalc);
			
		// Drive puffs appear only with accelKey held in gear 2 below shotAtRpm, at a rate of 10 +
		// velo.
		if (carControl.accelKey && drivetrain.gear == 2 && drivetrain.rpm < exhaustSmoke.shotAtRpm) {
			exhaustSmoke.PsDrive.emissionRate = 10f + drivetrain.velo;
			if (exhaustSmoke.useDual)
				exhaustSmoke.PsDualDrive.emissionRate = 10f + drivetrain.velo;
		} else {
			exhaustSmoke.PsDrive.emissionRate = 0f;
			if (exhaustSmoke.useDual)
				exhaustSmoke.PsDualDrive.emissionRate = 0f;
		}
	}
	
	void RampFailCheck() {
		// Counts as airborne when a front wheel and at least one rear wheel are off the ground, or
		// when both rear wheels are.
		if (!axles.frontAxle.leftWheel.onGroundDown && (
			!axles.rearAxle.leftWheel.onGroundDown || 
			!axles.rearAxle.rightWheel.onGroundDown
		) ||
			!axles.frontAxle.rightWheel.onGroundDown && (
			!axles.rearAxle.leftWheel.onGroundDown ||
			!axles.rearAxle.rightWheel.onGroundDown
		) ||
			!axles.rearAxle.leftWheel.onGroundDown &&
			!axles.rearAxle.rightWheel.onGroundDown
		) {
			failTValue += Time.deltaTime;
		} else {
			failTValue = 0;
		}		
		// After more than 3 continuous seconds the level fails. While the car stays airborne, both
		// assignments repeat every frame.
		if (failTValue > 3f) {
			levelControl.failByRamp = true;
			levelControl.lifes = 0;
		}
	}
	
	/// <summary>
	/// With sounds on, the coroutine waits for the On clip, then picks the side from the steering
	/// at that moment. Each loop pass shows the lamp for 0.4 s and hides it for 0.4 s. The first
	/// pass stops On and starts Loop. On exit it stops Loop, plays Off and clears blinking.
	/// </summary>
	IEnumerator blink() {
		blinking = true;
		if (BlinkerSounds && !soundControl.blinker.On.isPlaying) {
			soundControl.blinker.On.Play();
		}
		
		if (BlinkerSounds) yield return new WaitForSeconds(soundControl.blinker.On.clip.length);
		GameObject element = null;
		bool left = (carControl.steering < -lightFx.blinkThreshold);
		bool right = (carControl.steering > lightFx.blinkThreshold);
		if (left) {
			element = lightFx.blinkerLeft;
		} else if (right) {
			element = lightFx.blinkerRight;
		}
		while (blinker && left ? carControl.steering < -lightFx.blinkThreshold : carControl.steering > lightFx.blinkThreshold) {
			if (BlinkerSounds && soundControl.blinker.On.isPlaying) {
				soundControl.blinker.On.Stop();
			}
			if (BlinkerSounds && !soundControl.blinker.Loop.isPlaying) {
				soundControl.blinker.Loop.Play();
			}
			
			element.renderer.enabled = true;
			
			if (left) {
				if (enlight && glowVisible)
					foreach(wsCarGlow lightFxGlow in lightFx.blinkerLeftGlow) lightFxGlow.Intensity.wanted = lightFxGlow.Intensity.initial;
			} else if (enlight && glowVisible)
				foreach(wsCarGlow lightFxGlow in lightFx.blinkerRightGlow) lightFxGlow.Intensity.wanted = lightFxGlow.Intensity.initial;
				
			yield return new WaitForSeconds(0.4f);
			element.renderer.enabled = false;
			if (left) {
				if (enlight)
					foreach(wsCarGlow lightFxGlow in lightFx.blinkerLeftGlow) lightFxGlow.Intensity.wanted = 0f;
			} else if (enlight)
				foreach(wsCarGlow lightFxGlow in lightFx.blinkerRightGlow) lightFxGlow.Intensity.wanted = 0f;
				
			yield return new WaitForSeconds(0.4f);
		}
		if (BlinkerSounds && soundControl.blinker.Loop.isPlaying) {
			soundControl.blinker.Loop.Stop();
		}
		if (BlinkerSounds && !soundControl.blinker.Off.isPlaying) {
			soundControl.blinker.Off.Play();
		}
		blinking = false;
	}
	
	/// <summary>
	/// Clears the flag set in OnCollisionEnter once the duration has passed.
	/// </summary>
	IEnumerator grandImmunity (float duration) {
		yield return new WaitForSeconds(duration);
		immun = false;
	}
}
