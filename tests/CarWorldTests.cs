using System.Linq;
using UnityEngine;
using Xunit;
using Set = GlobalInit.Setting;

public class CarWorldTests
{
	public CarWorldTests() { Game.Fresh(); }

	/// <summary>
	/// Looked up on every use, so they always refer to the car of the level that is currently
	/// running.
	/// </summary>
	static MobileCarController Control { get { return Level.Car.GetComponent<MobileCarController>(); } }
	static Drivetrain Drive { get { return Level.Car.GetComponent<Drivetrain>(); } }
	static CameraController Cam { get { return Game.Find<CameraController>("camera"); } }

	/// <summary>
	/// Stores the input mode before the level is started, starts level 1 at the given quality, then
	/// lets 1.2 seconds pass before the test's own input.
	/// </summary>
	static LevelController Start(int input, int quality = 1)
	{
		Set.InputHud = input;
		LevelController level = Level.Start(1, 5, true, quality);
		Host.Wait(1.2f);
		return level;
	}

	/// <summary>Holds a touch still on that HUD button until the touches are changed.</summary>
	static void Press(string button)
	{
		Input.touches = new[] { new Touch(4, Game.Find<GUITexture>(button).GetScreenRect().center, TouchPhase.Stationary, Vector2.zero) };
	}

	/// <summary>Holds a touch at p for that many frames, moving it by delta each frame, then lifts it.</summary>
	static void Hold(Vector2 p, int frames, Vector2 delta)
	{
		Input.touches = new[] { new Touch(7, p, TouchPhase.Began, Vector2.zero) };
		Host.Frame();
		for (int i = 0; i < frames; i++)
		{
			p += delta;
			Input.touches = new[] { new Touch(7, p, TouchPhase.Moved, delta) };
			Host.Frame();
		}
		// One frame with the Ended phase is delivered before the touches are cleared, so code
		// looking for Ended sees the lift.
		Input.touches = new[] { new Touch(7, p, TouchPhase.Ended, Vector2.zero) };
		Host.Frame();
		Input.touches = new Touch[0];
	}

	[Fact]
	public void TheSteeringWheelTurnsByDragUpToItsMaximumAndReturnsToCentre()
	{
		Start(0);
		Assert.Null(GameObject.Find("hud_left"));
		// The wheel's centre is 25 + 120 px from the lower left corner; drag its right side upward.
		Input.touches = new[] { new Touch(7, new Vector2(245, 145), TouchPhase.Began, Vector2.zero) };
		Host.Frame();
		// The touch starts 100 px right of the centre and is dragged 100 px up, so its direction
		// from the centre turns by 45 degrees, which the private wheelAngle must match.
		Input.touches = new[] { new Touch(7, new Vector2(245, 245), TouchPhase.Moved, new Vector2(0, 100)) };
		Host.Frame(); Host.Frame();
		float angle = Game.Field<float>(Control, "wheelAngle");
		Assert.Equal(45f, angle, 1);
		// steering is -wheelAngle / 500, so 45 degrees gives -0.09.
		Assert.Equal(-angle / 500f, Control.steering, 3);
		// Forty frames of (-10, 10) steps, 400 px each way, keep turning the wheel, and the angle
		// still stays at most 500.
		Hold(new Vector2(245, 145), 40, new Vector2(-10, 10));
		Assert.True(Game.Field<float>(Control, "wheelAngle") <= 500);
		// After the touch is lifted the wheel is back at exactly 0 within 1.5 seconds.
		Host.Wait(1.5f);
		Assert.Equal(0f, Game.Field<float>(Control, "wheelAngle"));
	}

	[Fact]
	public void TiltSteersByTheDevicesSideways()
	{
		Start(1);
		Input.acceleration = new Vector3(0.5f, 0, 0);
		Host.Frame();
		// Tilt steering is the sideways acceleration to the power 1.5 times 3.45: 0.5 gives about
		// 0.354 × 3.45 ≈ 1.22.
		Assert.Equal(Mathf.Pow(0.5f, 1.5f) * 3.45f, Control.steering, 3);
		// A tilt as small as 0.02 gives exactly 0 steering.
		Input.acceleration = new Vector3(0.02f, 0, 0);
		Host.Frame();
		Assert.Equal(0f, Control.steering);
	}

	[Fact]
	public void TheArrowButtonsSteer()
	{
		Start(2);
		Assert.True(Host.Touch("hud_right", 0.5f));
		Press("hud_left");
		Host.Frame();
		// Holding the left arrow gives full steering of -1.
		Assert.Equal(-1f, Control.steering);
	}

	[Fact]
	public void ReverseBrakesWhileRollingForwardThenChangesGearAndBacksUp()
	{
		Start(0);
		Assert.Equal(1, Drive.gear);
		Host.Touch("hud_throttle", 1.5f);
		Assert.True(Drive.gear >= 2);
		Assert.True(Drive.velo > 2);
		// Reverse while still rolling forward acts as a full brake and leaves the forward gear;
		// only after the car has slowed, within 2 seconds, does gear 0 engage and the car move
		// along negative z.
		Press("hud_reverse");
		Host.Frame(); Host.Frame();
		Assert.Equal(1f, Control.brake);
		Assert.True(Drive.gear >= 2);
		Host.Wait(2);
		Assert.Equal(0, Drive.gear);
		Assert.True(Level.Car.rigidbody.velocity.z < -1);
		// Throttle while reversing likewise brakes fully and keeps gear 0.
		Press("hud_throttle");
		Host.Frame(); Host.Frame();
		Assert.Equal(1f, Control.brake);
		Assert.Equal(0, Drive.gear);
	}

	[Fact]
	public void TheSwipeAreaTurnsTheCameraAndTheCameraButtonsSwitchViews()
	{
		Start(0);
		// Five frames of 10 px sideways drag turn the camera's yaw by 50 degrees, one degree per
		// pixel.
		Hold(new Vector2(400, 400), 5, new Vector2(10, 0));
		Assert.Equal(50f, Cam.yawAngle);
		// The top view button sets the yaw to 0; a second later the camera looks down at 88
		// degrees and is level with the car along z.
		Host.Touch("hud_camtop", 0.1f);
		Assert.True(Cam.topView);
		Assert.Equal(0f, Cam.yawAngle);
		Host.Wait(1);
		Assert.Equal(88f, Cam.transform.eulerAngles.x, 1);
		Assert.Equal(Level.Car.position.z, Cam.transform.position.z, 1);
		Host.Touch("hud_camreset", 0.1f);
		Assert.False(Cam.topView);
	}

	[Fact]
	public void HiddenControlsTakeNoInput()
	{
		Set.InputHud = 0;
		Level.Load(1, 1, true);
		Host.Wait(0.5f);
		Assert.Equal(0f, Game.Find<GUITexture>("hud_throttle").color.a);
		Host.Touch("hud_throttle", 1);
		Assert.Equal(1, Drive.gear);
		Assert.Equal(0f, Drive.velo);
	}

	[Theory]
	[InlineData(1, 180f)]
	[InlineData(0, 0f)]
	public void TheCameraFollowsBehindAndTurnsRoundInReverseWhenAutoReverseIsOn(int autoReverse, float yaw)
	{
		// With AutoReverse 1 the camera swings round to yaw -180 (the data's 180 is checked as
		// -180) and ends ahead of the car along z in reverse; with 0 it keeps yaw 0 behind the
		// car.
		Set.AutoReverse = autoReverse;
		Start(0);
		Host.Wait(1);
		// Before reversing, the camera sits more than 3 units behind and more than 1 unit above
		// the car.
		Assert.True(Cam.transform.position.z < Level.Car.position.z - 3);
		Assert.True(Cam.transform.position.y > Level.Car.position.y + 1);
		Host.Touch("hud_reverse", 1);
		Host.Wait(3);
		Assert.Equal(0, Drive.gear);
		Assert.Equal(yaw == 0 ? 0f : -180f, Cam.yawAngle);
		Assert.Equal(yaw == 0, Cam.transform.position.z < Level.Car.position.z);
	}

	[Fact]
	public void ACameraSwitchZoneHoldsTheCameraWhileTheCarIsInsideSlidingTowardItsNearPoint()
	{
		Start(0);
		// Positions 30, 33, 37 and 37.5 lie inside the zone and 10 outside it: from 30 to 33 the
		// camera moves nearer camswitch_near_cam, from 37 to 37.5 it stays exactly where it is,
		// and at 10 it is released.
		Level.Teleport(30);
		Host.Frame(); Host.Frame();
		Assert.True(Cam.switchToStatic);
		Vector3 far = Cam.transform.position;
		Level.Teleport(33);
		Host.Frame();
		Vector3 near = Cam.transform.position;
		Assert.True(Vector3.Distance(near, GameObject.Find("camswitch_near_cam").transform.position) < Vector3.Distance(far, GameObject.Find("camswitch_near_cam").transform.position));
		Level.Teleport(37);
		Host.Frame(); Host.Frame();
		Vector3 locked = Cam.transform.position;
		Level.Teleport(37.5f);
		Host.Frame();
		Assert.Equal(locked, Cam.transform.position);
		Level.Teleport(10);
		Host.Frame(); Host.Frame();
		Assert.False(Cam.switchToStatic);
	}

	[Fact]
	public void LightsFollowTheBrakeAndReverseButNoGlowInTopView()
	{
		Start(0);
		GameObject brake = GameObject.Find("brake_lights"), reverse = GameObject.Find("reverse_lights");
		wsCarGlow glow = Game.Find<wsCarGlow>("brake_glow");
		// Braking lights the brake lights and sets the glow's wanted intensity to 1, while its
		// current intensity rises over time, so Game.Until waits for it up to the limit of 2.
		Press("hud_brake");
		Host.Frame(); Host.Frame();
		Assert.True(brake.renderer.enabled);
		Assert.Equal(1f, glow.Intensity.wanted);
		// The rear glow faces the camera behind the car.
		Assert.True(Game.Until(() => glow.renderer.enabled && glow.Intensity.current > 0.5f, 2));
		Input.touches = new Touch[0];
		Host.Frame(); Host.Frame();
		Assert.False(brake.renderer.enabled);
		Assert.Equal(0f, glow.Intensity.wanted);
		// In top view the brake lights still switch on but the glow's wanted intensity stays 0.
		Cam.topView = true;
		Press("hud_brake");
		Host.Frame(); Host.Frame();
		Assert.True(brake.renderer.enabled);
		Assert.Equal(0f, glow.Intensity.wanted);
		Host.Touch("hud_reverse", 0.3f);
		Assert.True(reverse.renderer.enabled);
	}

	[Fact]
	public void TheBodyTiltsByThrottleAndBrakeAndHeldSteeringBlinksWithSound()
	{
		Start(2);
		Transform body = Level.Car.FindChild("Body");
		CarBehavior behavior = Level.Car.GetComponent<CarBehavior>();
		// Within 0.3 seconds of full throttle the gearbox is in gear 2 with a 3000 rpm shift point
		// and overrideThrottle is held under 1.
		Press("hud_throttle");
		Host.Wait(0.3f);
		Assert.Equal(2, Drive.gear);
		Assert.Equal(3000f, Drive.shiftUpRPM);
		Assert.True(behavior.overrideThrottle < 1);
		Host.Wait(0.7f);
		// DeltaAngle maps the Euler angle into -180..180, so 359 reads as -1; the body must be
		// tilted more than 1 degree that way.
		Assert.True(Mathf.DeltaAngle(0, body.localRotation.eulerAngles.x) < -1);
		// Past the first shift point the gearbox is in gear 3, which takes the second one and curve.
		Assert.Equal(3, Drive.gear);
		Assert.Equal(4200f, Drive.shiftUpRPM);
		Assert.True(behavior.overrideThrottle < 1);
		Host.Wait(1);
		float pulled = Mathf.DeltaAngle(0, body.localRotation.eulerAngles.x);
		// Braking turns the body back by more than 2 degrees within 0.2 seconds.
		Press("hud_brake");
		Host.Wait(0.2f);
		Assert.True(Mathf.DeltaAngle(0, body.localRotation.eulerAngles.x) > pulled + 2);
		// With left held, the blinker sound starts between 2.4 and 2.6 seconds, its loop plays by
		// 2.9, the left blinker lights within a second, and after release the loop stops within a
		// second.
		Press("hud_left");
		Host.Wait(2.4f);
		Assert.False(Game.Find<AudioSource>("snd_blink_on").isPlaying);
		Host.Wait(0.2f);
		Assert.True(Game.Find<AudioSource>("snd_blink_on").isPlaying);
		Host.Wait(0.3f);
		Assert.True(Game.Find<AudioSource>("snd_blink_loop").isPlaying);
		Assert.True(Game.Until(() => GameObject.Find("blinker_left").renderer.enabled, 1));
		Input.touches = new Touch[0];
		Host.Wait(1);
		Assert.False(Game.Find<AudioSource>("snd_blink_loop").isPlaying);
	}

	[Theory]
	[InlineData(3, true)]
	[InlineData(2, false)]
	public void SmokeOnlyAboveQualityTwo(int quality, bool smoke)
	{
		Start(0, quality);
		Assert.Equal(smoke, GameObject.Find("skid_left") != null);
		Assert.Equal(smoke, GameObject.Find("exhaust_drive") != null);
		if (!smoke) return;
		// Sliding rear wheels smoke once the slide lasts longer than minSlipTime.
		Level.Car.rigidbody.velocity = new Vector3(0, 0, 12);
		Press("hud_brake");
		Host.Frame();
		Assert.False(Game.Find<ParticleSystem>("skid_left").enableEmission);
		Host.Wait(0.5f);
		Assert.True(Game.Find<ParticleSystem>("skid_left").enableEmission);
	}

	[Fact]
	public void EngineSoundsFollowRpmAndThrottleAndCollisionsSound()
	{
		Start(0);
		AudioSource idle = Game.Find<AudioSource>("snd_idle"), throttle = Game.Find<AudioSource>("snd_throttle");
		// engine_start is already gone after Start's 1.2-second wait.
		Assert.Null(GameObject.Find("engine_start"));
		Host.Wait(0.5f);
		Assert.True(idle.isPlaying && throttle.isPlaying);
		// Baseline volume and pitch of the throttle sound, which a second of throttle must raise,
		// along with a positive aerodynamic drag.
		float quiet = throttle.volume, low = throttle.pitch;
		Press("hud_throttle");
		Host.Wait(1);
		Assert.True(throttle.volume > quiet && throttle.pitch > low);
		Assert.True(Level.Car.GetComponent<AerodynamicResistance>().dragForce > 0);
		// A hard brake at speed: the rolling wheels sound the brake, their sliding the skid.
		Level.Car.rigidbody.velocity = new Vector3(0, 0, 12);
		Press("hud_brake");
		Host.Frame(); Host.Frame();
		Assert.True(Game.Find<AudioSource>("snd_brake").volume > 0);
		Assert.True(Game.Find<AudioSource>("snd_skid").volume > 0.01f);
		Input.touches = new Touch[0];
		// With the car placed at Level.IntoParkedCar and moving at 12 along z, a single frame sets
		// off both crash sounds and the scrape.
		Level.Car.position = Level.IntoParkedCar;
		Level.Car.rigidbody.velocity = new Vector3(0, 0, 12);
		Host.Frame();
		Assert.True(Game.Find<AudioSource>("snd_crash_fast").isPlaying);
		Assert.True(Game.Find<AudioSource>("snd_crash_slow").isPlaying);
		Assert.True(Game.Find<AudioSource>("snd_scrape").isPlaying);
	}

	[Fact]
	public void TheStartingEngineSoundPlaysOnceAndGivesWayToTheEngineEvenWithoutASplitBrakeSound()
	{
		// With the split brake source removed, the start sound must still play, be gone after 1.5
		// seconds, and give way to the idle sound on the next frame.
		Level.Load(1, 1, true).Car.transform.FindChild("Car").GetComponent<CarSoundController>().BrakeSplitFx.source = null;
		Host.Frame();
		Assert.True(Game.Find<AudioSource>("engine_start").isPlaying);
		Host.Wait(1.5f);
		Assert.Null(GameObject.Find("engine_start"));
		Host.Frame();
		Assert.True(Game.Find<AudioSource>("snd_idle").isPlaying);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void PropsFollowTheQuality(int quality)
	{
		// At quality 0 only the plain props stay; 1 adds the gate hinge, ambient occlusion and the
		// md wheel material; 2 adds hinges on statics, HQ-only props, the high material, shadows
		// and the NPC car. With first argument 1 the gate ends at 90 degrees yaw.
		Level.Start(1, 1, true, quality);
		Host.Wait(2.5f);
		Assert.Equal(quality > 1, GameObject.Find("prop_statics").GetComponent<HingeJoint>() != null);
		Assert.Equal(quality > 0, GameObject.Find("prop_gate").GetComponent<HingeJoint>() != null);
		Assert.Equal(90f, GameObject.Find("prop_gate").transform.eulerAngles.y, 1);
		Assert.Equal(quality > 1, GameObject.Find("prop_hq_only") != null);
		Assert.Equal(quality > 1 ? "prop_high" : "prop_low", GameObject.Find("prop_shadowed").renderer.material.name);
		Assert.Equal(quality > 1, GameObject.Find("prop_shadow") != null);
		Assert.Equal(quality > 0, GameObject.Find("prop_ao") != null);
		Assert.Null(GameObject.Find("prop_not_for_compact"));
		Assert.Equal(quality > 1, GameObject.Find("npc_car") != null);
		Assert.NotNull(GameObject.Find("npc_body"));
		Assert.Equal(quality > 1 ? "npc_hi" : "npc_lo", GameObject.Find("npc_body").renderer.sharedMaterial.name);
		Assert.Equal(new[] { "npc_wheel_lo", "npc_wheel_md", "npc_wheel_md" }[quality], GameObject.Find("fl").renderer.material.name);
	}

	[Fact]
	public void GatesStandOpenForTheBiggerCarsAndCarOnlyPropsStay()
	{
		Level.Start(3, 1, true);
		Host.Frame();
		// With first argument 3 the gate stands at 0 degrees and prop_not_for_compact stays.
		Assert.Equal(0f, GameObject.Find("prop_gate").transform.eulerAngles.y, 1);
		Assert.NotNull(GameObject.Find("prop_not_for_compact"));
	}

	[Fact]
	public void AParkedNpcCarHoldsItsBrake()
	{
		Level.Start(1, 1, true, 3);
		Host.Wait(1);
		NpcCarController npc = Game.Find<NpcCarController>("npc_car");
		// At quality 3 the parked NPC holds full brake, no throttle and zero velo.
		Assert.Equal(1f, npc.brake);
		Assert.Equal(0f, npc.throttle);
		Assert.Equal(0f, npc.GetComponent<Drivetrain>().velo);
	}

	[Fact]
	public void RampsCycleBetweenTheirEnds()
	{
		Level.Load(1, 1, true);
		Transform lift = GameObject.Find("lift_ramp").transform, seesaw = GameObject.Find("seesaw_ramp").transform;
		// Under an offset parent the ramp still rises by its height from where it stands.
		lift.parent = new GameObject("lift_base").transform;
		lift.parent.position = new Vector3(0, 1, 0);
		lift.position = new Vector3(30, 0, 0);
		// At 1.6 seconds the seesaw is at 10 degrees, at 2.1 the lift is 2 up from world y 0, at
		// 3.6 the seesaw is at 350, that is -10, and at 5.1 the lift is back at 0.
		Host.Wait(1.6f);
		Assert.Equal(10f, seesaw.localRotation.eulerAngles.x, 1);
		Host.Wait(0.5f);
		Assert.Equal(2f, lift.position.y, 2);
		Host.Wait(1.5f);
		Assert.Equal(350f, seesaw.localRotation.eulerAngles.x, 1);
		Host.Wait(1.5f);
		Assert.Equal(0f, lift.position.y, 2);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(0)]
	public void TheEnvironmentPlaysItsTrackAndLoopsWhenMusicIsOn(int music)
	{
		Level.Load(1, 1, true);
		// Music is set after the level loads; one frame then decides whether the environment track
		// plays looped together with the birds.
		GlobalInit.Setting.Music = music;
		Host.Frame();
		GameObject environment = GameObject.Find("environment");
		Assert.Equal(music == 1, environment != null && environment.audio.isPlaying && environment.audio.loop);
		Assert.Equal(music == 1, GameObject.Find("env_birds") != null && GameObject.Find("env_birds").audio.isPlaying);
	}

	[Theory]
	[InlineData(AudioEnvironment.BaseAudio.Mode.Playlist)]
	[InlineData(AudioEnvironment.BaseAudio.Mode.Randomize)]
	[InlineData(AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly)]
	public void SeveralBaseTracksPlayInTurnOrAtRandomWithoutRepeatingOrLoopTheFirst(AudioEnvironment.BaseAudio.Mode mode)
	{
		GlobalInit.Setting.Sound = GlobalInit.Setting.Music = 1;
		// A scene built in code with one AudioEnvironment and three half-second clips, so each
		// 0.5-second wait moves on to the next clip.
		EngineHost.AddScene("audio", () =>
		{
			AudioEnvironment env = new GameObject("env").AddComponent<AudioEnvironment>();
			env.baseAudio.mode = mode;
			env.baseAudio.clips = new[] { Kit.Clip("a", 0.5f), Kit.Clip("b", 0.5f), Kit.Clip("c", 0.5f) };
		});
		Game.Start("audio");
		Host.Frame();
		AudioSource track = GameObject.Find("environment").audio;
		// Records the current clip name, then waits one clip length, six times over.
		string[] played = Enumerable.Range(0, 6).Select(i => { string n = track.clip.name; Host.Wait(0.5f); return n; }).ToArray();
		// FirstAsLoopOnly must loop clip a the whole time; the other modes must never play a clip
		// twice in a row, and Playlist must keep the order a b c.
		Assert.Equal(mode == AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly, track.loop && played.All(n => n == "a"));
		if (mode == AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly) return;
		for (int i = 1; i < played.Length; i++) Assert.NotEqual(played[i - 1], played[i]);
		if (mode == AudioEnvironment.BaseAudio.Mode.Playlist) Assert.Equal("a b c a b c", string.Join(" ", played));
	}
}
