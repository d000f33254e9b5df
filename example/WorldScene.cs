/*
 * Builds one level scene in code for the car at carIndex. It first creates a camera with
 * CameraController, environment audio, props and a camera-switch trigger. It then creates a _logic
 * object whose LevelController receives the mission groups, dialogs, HUD elements, reason strings
 * and a car template factory. Mission groups are built for both difficulties from the lengths of
 * the car's condition arrays and start inactive, with their zones laid out along +z by mission
 * index. The car template comes from a closure that captures the camera controller and seven touch
 * buttons, which are built once in the scene.
 */
using System.Linq;
using UnityEngine;
using static Kit;

/// <summary>
/// A level, world_[car]: the mission groups with their zones, the dialogs and HUD, the camera, the
/// environment audio, a few props, and the car that LevelController instantiates. The car starts
/// at the origin heading +z; the zones of a mission lie ahead of it.
/// </summary>
public static class WorldScene
{
	/// <summary>
	/// Each reason becomes one multiLangString in Build, with the English text also used as
	/// usingName. Only three of the seven have an entry in Kit's German table.
	/// </summary>
	static string[] reasons = { "Sector failed!", "Zone complete!", "The sector time ran out.", "No lives left.", "You lost a life.", "You took too long for gold.", "Your car tipped over." };

	public static void Build(int carIndex)
	{
		// carIndex indexes GlobalInit.CarStates directly, so it must lie within that array.
		CarState car = GlobalInit.CarStates[carIndex];
		GameObject camera = Go("camera", null, 0, 4, -10);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// camControl is kept for the car template, which hands it to both MobileCarController and
		// CarBehavior.
		CameraController camControl = camera.AddComponent<CameraController>();
		// Two empty markers: _startPos at the origin and _tempTarget 100 units behind it on -z.
		Go("_startPos");
		Go("_tempTarget", null, 0, 0, -100);
		Environment();
		Props();
		CamSwitch();

		GameObject logic = Go("_logic");
		LevelController level = logic.AddComponent<LevelController>();
		// lga gets the same GameScenes.Stats reference that the main menu hands to lac and cla.
		level.lga = GameScenes.Stats;
		// Missions must be assigned before the two queries below, which read topEasyGroup and
		// topNormalGroup from it.
		level.Missions = new LevelController.MissionProps { topEasyGroup = Go("missions_easy"), topNormalGroup = Go("missions_normal") };
		// One group is built per entry in the car's condition arrays, so the number of missions
		// follows CarState. The displayed name counts from 1, while Mission receives the
		// zero-based index.
		level.Missions.Easy = Enumerable.Range(0, car.MissionEasyConditions.Length)
			.Select(i => new LevelController.MissionProps.EasyProp { Name = "Easy " + (i + 1), Group = Mission(level.Missions.topEasyGroup.transform, carIndex, i, true) }).ToArray();
		level.Missions.Normal = Enumerable.Range(0, car.MissionConditions.Length)
			.Select(i => new LevelController.MissionProps.NormalProp { Name = "Normal " + (i + 1), Group = Mission(level.Missions.topNormalGroup.transform, carIndex, i, false) }).ToArray();

		// Order counts here: the full-screen cover comes first, then the 3, 2 and 1 textures, all
		// three at the screen centre.
		level.StartCounter = new[] { GuiTex("counter_cover", 0, 0, 800, 480), GuiTex("counter_3", 0.5f, 0.5f, 245, 165), GuiTex("counter_2", 0.5f, 0.5f, 245, 165), GuiTex("counter_1", 0.5f, 0.5f, 245, 165) };
		level.PauseDialog = new LevelController.PauseDialogProps
		{
			Head = Button("pause_head", 0.5f, 0.8f, "Pause"), Continue = Button("pause_continue", 0.5f, 0.6f, "Continue"),
			Restart = Button("pause_restart", 0.5f, 0.45f, "Restart"), Exit = Button("pause_exit", 0.5f, 0.3f, "Exit"),
			Overlay = GuiTex("pause_overlay", 0, 0, 8, 8),
		};
		level.FinishFailed = new LevelController.FinishFailedProps
		{
			Head = Button("failed_head", 0.5f, 0.8f, "Mission failed"), Restart = Button("failed_restart", 0.35f, 0.2f, "Restart"),
			Exit = Button("failed_exit", 0.65f, 0.2f, "Exit"), Overlay = GuiTex("failed_overlay", 0, 0, 8, 8), Audio = Sound("failed_jingle", null, 2, true),
		};
		// The RankControl exists before FinishVictory so that the dialog can hold it. Rank fills
		// it afterwards, which works because both refer to the same object.
		RankControl rank = Go("rank").AddComponent<RankControl>();
		level.FinishVictory = new LevelController.FinishVictoryProps
		{
			Head = Button("victory_head", 0.5f, 0.8f, "Mission complete"), Restart = Button("victory_restart", 0.3f, 0.2f, "Restart"),
			Next = Button("victory_next", 0.5f, 0.2f, "Next"), Exit = Button("victory_exit", 0.7f, 0.2f, "Exit"), rankControl = rank,
			Overlay = GuiTex("victory_overlay", 0, 0, 8, 8), Audio = Sound("victory_jingle", null, 2, true),
		};
		Rank(rank);
		// Lives and zones start inside the screen; sector time and reason use the default and
		// start outside.
		level.outHUD = new LevelController.OutHUD
		{
			Lifes = Hud("hud_lifes", 0.1f, 0.92f, HudElement.PositionProp.BlendMode.DefaultInside),
			SectorTime = Hud("hud_sector", 0.5f, 0.92f),
			Reason = Hud("hud_reason", 0.5f, 0.5f),
			Zones = Hud("hud_zones", 0.9f, 0.92f, HudElement.PositionProp.BlendMode.DefaultInside),
		};
		level.outHUD.Lifes.attachedSound = Sound("hud_lifes_sound", null, 0.3f);
		level.simLoad = Button("sim_load", 0.5f, 0.5f, "Loading...");
		level.multiLangStrings = reasons.Select(r => new LevelController.multiLangString { usingName = r, English = r, German = De(r), French = "", Russian = "" }).ToArray();
		// The order is fixed: Car reads hud[0] to hud[6] as throttle, brake, reverse, left, right,
		// camera reset and top view. Moving an entry rewires a control.
		MobileCarController.TouchButton[] hud = new[] { Touch("hud_throttle", 0.9f, 0.2f), Touch("hud_brake", 0.74f, 0.15f), Touch("hud_reverse", 0.9f, 0.47f),
			Touch("hud_left", 0.1f, 0.2f), Touch("hud_right", 0.26f, 0.2f), Touch("hud_camreset", 0.95f, 0.9f), Touch("hud_camtop", 0.85f, 0.9f) };
		// The factory captures car, camControl and hud, so every car it builds shares the same
		// touch buttons and camera controller.
		level.Car = EngineHost.Prefab(() => Car(car.Name, camControl, hud));

		Tutorial();
		GuiText("showtime", 0.5f, 0.05f, "").gameObject.AddComponent<ShowTime>();
	}

	/// <summary>The zones of one mission; the group stays inactive until the level picks it.</summary>
	static GameObject Mission(Transform parent, int carIndex, int index, bool easy)
	{
		// Names count from 1: index 0 gives easy_1 or normal_1.
		GameObject group = Go((easy ? "easy_" : "normal_") + (index + 1), parent);
		// Inactive, so none of its zones run until the group is switched on.
		group.SetActive(false);
		switch (index)
		{
			case 0:
				// The sample input stops the car here: 2.15 s of throttle, then the brake.
				DriveThru(group.transform, 1, 5, false);
				Parking(group.transform, 2, 10.12f);
				break;
			case 1:
				// A time zone at z 3 comes before drive-thru 1 at 8 and drive-thru 2 at 16, and
				// only the second drive-thru may disable the sector time. The hint at z 8, offset
				// to x 2, is tied to zone 1.
				TimeZone(group.transform, 3, 1, 2);
				DriveThru(group.transform, 1, 8, false);
				DriveThru(group.transform, 2, 16, true);
				Hint(group.transform, 8, 1, 1);
				// The tutorial zone at z 4 exists only in the second easy mission of the first
				// car.
				if (easy && carIndex == 0) TutorialZone(group.transform, 4);
				break;
			case 2:
				// The obstacle at z 6 sits between the car's start and the parking zone at 14.
				Obstacle(group.transform, 6);
				Parking(group.transform, 1, 14);
				break;
			default:
				// Every later mission gets parking at 12, and odd indexes get a second zone at 24:
				// index 3 has two zones, index 4 has one.
				Parking(group.transform, 1, 12);
				if (index % 2 == 1) Parking(group.transform, 2, 24);
				break;
		}
		return group;
	}

	static Transform Decal(Transform zone, params string[] clips)
	{
		// Parking and DriveThru pass no clip names, so Anim gives the decal a single clip named
		// default.
		MeshRenderer decal = Mesh("decal", zone);
		Anim(decal.gameObject, 0.5f, clips);
		return decal.transform;
	}

	static void Parking(Transform group, int id, float z)
	{
		GameObject g = Go("parking_" + id, group, 0, 0, z);
		g.AddComponent<MeshRenderer>().sharedMaterial = Mat("parking");
		ParkingZoneController p = g.AddComponent<ParkingZoneController>();
		p.id = id;
		// The test points lie 1.5 ahead of and behind the zone centre, the same offsets as the
		// car's point_frontal and point_rear.
		p.test_front = Go("front", g.transform, 0, 0, 1.5f).transform;
		p.test_rear = Go("rear", g.transform, 0, 0, -1.5f).transform;
		// texWait holds eight textures, p_wait0 to p_wait7.
		p.parkZoneDecal = new ParkingZoneController.ParkZoneDecal
		{
			element = Decal(g.transform), texWrong = Tex("p_wrong"), texTurn = Tex("p_turn"), texHere = Tex("p_here"), texMatch = Tex("p_match"),
			texClear = Tex("p_clear"), texNext = Tex("p_next"), texWait = Enumerable.Range(0, 8).Select(i => Tex("p_wait" + i)).ToArray(),
		};
	}

	static void DriveThru(Transform group, int id, float z, bool disablesSector)
	{
		GameObject g = Go("drivethru_" + id, group, 0, 0, z);
		g.AddComponent<MeshRenderer>().sharedMaterial = Mat("drivethru");
		DriveThruZone d = g.AddComponent<DriveThruZone>();
		d.id = id;
		// In the layouts above, only drive-thru 2 of mission index 1 is built with disablesSector
		// true.
		d.canDisableSectorTime = disablesSector;
		d.parkZoneDecal = new DriveThruZone.ParkZoneDecal { element = Decal(g.transform), texWrong = Tex("d_wrong"), texHere = Tex("d_here"), texClear = Tex("d_clear"), texNext = Tex("d_next") };
	}

	static void TimeZone(Transform group, float z, int minZoneId, int connectToZone)
	{
		GameObject g = Go("timezone", group, 0, 0, z);
		TimeZoneController t = g.AddComponent<TimeZoneController>();
		t.zone = Mesh("timezone_visual", g.transform).gameObject;
		// Every time zone gets 10 as givenTime. minZoneId and connectToZone come from the caller:
		// 1 and 2 in mission index 1, matching the ids of its two drive-thru zones.
		t.givenTime = 10;
		t.minZoneId = minZoneId;
		t.connectToZone = connectToZone;
	}

	static void Hint(Transform group, float z, int showOnID, int destroyAfter)
	{
		// The hint stands 2 to the side of the track at the given z.
		GameObject g = Go("hint", group, 2, 0, z);
		g.AddComponent<MeshRenderer>();
		HintPointController h = g.AddComponent<HintPointController>();
		h.showOnID = showOnID;
		h.destoryOnIdCleared = destroyAfter;
	}

	static void Obstacle(Transform group, float z)
	{
		GameObject g = Go("obstacle", group, 0, 0, z);
		// The obstacle gets the obstacle layer, a non-kinematic body and a solid 1 x 1 x 1 box, so
		// physics can push it.
		g.layer = LayerMask.NameToLayer("obstacle");
		g.AddComponent<Rigidbody>().isKinematic = false;
		Box(g, new Vector3(1, 1, 1), false);
		ObstacleController o = g.AddComponent<ObstacleController>();
		o.TerminateTimeInSec = 2;
		o.liftForce = 3;
		GameObject warning = Go("obstacle_warning", g.transform, 0, 2, 0);
		// warning_decal_on is listed first and so becomes the default clip.
		Anim(warning, 0.5f, "warning_decal_on", "warning_decal_off", "warning_decal_idle");
		o.effects = new ObstacleController.Fx { warning = warning.transform, warningDist = 8 };
	}

	static void TutorialZone(Transform group, float z)
	{
		GameObject g = Go("tutorial_zone", group, 0, 0, z);
		// A trigger box 4 wide, 2 high and 2 deep around the zone's origin.
		Box(g, new Vector3(4, 2, 2), true);
		TutorialZone t = g.AddComponent<TutorialZone>();
		t.tutorialBox = new[] { GuiTex("tutzone_page1", 0.5f, 0.5f, 400, 200, g.transform), GuiTex("tutzone_page2", 0.5f, 0.5f, 400, 200, g.transform) };
		t.captions = new[] { Caption("Drive through the gates in order."), Caption("Beat the sector time!") };
		t.captionFontLD = t.captionFontHD = BlankFont;
		// The camera and target points are local to the zone. The target starts 6 ahead, and
		// moveTargetSmoothTo lies 12 ahead, with enableTargetMovement set.
		t.CamPos = Go("tutzone_cam", g.transform, 5, 5, 0).transform;
		t.CamTargetPos = Go("tutzone_target", g.transform, 0, 0, 6).transform;
		t.moveTargetSmoothTo = Go("tutzone_target_to", g.transform, 0, 0, 12).transform;
		t.enableTargetMovement = true;
		t.isEasyTutorial = true;
		// missionLink and carLink equal index + 1 and carIndex + 1 of the only mission that builds
		// this zone (index 1, carIndex 0).
		t.missionLink = 2;
		t.carLink = 1;
	}

	static TutorialZone.tutorialBoxCaption Caption(string english)
	{
		// Every caption box uses the same pixel offset, -180 by 80.
		return new TutorialZone.tutorialBoxCaption { PxArrange = new Vector2(-180, 80), English = english, German = De(english), French = "", Russian = "" };
	}

	static void Tutorial()
	{
		TutorialController t = Go("tutorial").AddComponent<TutorialController>();
		// Both pages are children of the tutorial object and share one spot at the screen centre.
		t.tutorialBox = new[] { GuiTex("tut_page1", 0.5f, 0.5f, 400, 200, t.transform), GuiTex("tut_page2", 0.5f, 0.5f, 400, 200, t.transform) };
		// Only the first caption has an entry in Kit's German table; the second gets an empty
		// German text.
		t.captions = new[] { "Hold the throttle button to drive.", "Park in the marked spot to pass a zone." }
			.Select(c => new TutorialController.tutorialBoxCaption { PxArrange = new Vector2(-180, 80), English = c, German = De(c), French = "", Russian = "" }).ToArray();
		t.captionFontLD = t.captionFontHD = BlankFont;
	}

	static void Rank(RankControl rank)
	{
		// The same four clip names go to each of the three stars; the first, the LD in clip,
		// becomes the default.
		string[] stars = { "rank_star_in_ld", "rank_star_idle_ld", "rank_star_in_hd", "rank_star_idle_hd" };
		rank.StarA = GuiTex("rank_starA", 0.35f, 0.5f, 8, 8);
		rank.StarB = GuiTex("rank_starB", 0.5f, 0.5f, 8, 8);
		rank.StarC = GuiTex("rank_starC", 0.65f, 0.5f, 8, 8);
		foreach (GUITexture s in new[] { rank.StarA, rank.StarB, rank.StarC }) Anim(s.gameObject, 0.3f, stars);
		rank.Perfect = GuiTex("rank_perfect", 0.5f, 0.65f, 8, 8);
		// Perfect gets one default clip of 0.5 s, while UnlockCar below gets one of 1 s.
		Anim(rank.Perfect.gameObject, 0.5f);
		rank.PerfectEffect = GuiTex("rank_perfect_fx", 0.5f, 0.5f, 8, 8);
		rank.UnlockCar = GuiTex("rank_unlock", 0.5f, 0, 8, 8);
		Anim(rank.UnlockCar.gameObject, 1f);
		// HD sizes are about 2.15 times LD: 64 to 138, 128 x 64 to 275 x 138, and 300 x 60 to 645
		// x 129.
		rank.StarLD = Tex("star_ld", 64, 64); rank.StarHD = Tex("star_hd", 138, 138);
		rank.PerfectLD = Tex("perfect_ld", 128, 64); rank.PerfectHD = Tex("perfect_hd", 275, 138);
		rank.PerfectFx = Tex("perfect_fx");
		rank.UnlockCarLD = Tex("unlock_ld", 300, 60); rank.UnlockCarHD = Tex("unlock_hd", 645, 129);
		rank.AudioStar = Sound("rank_star_sound");
		rank.AudioPerfect = Sound("rank_perfect_sound");
	}

	static MobileCarController.TouchButton Touch(string name, float x, float y)
	{
		// Each touch control is a 112 x 112 texture at the given screen point, the same size
		// MainMenu's control-size screen uses for gas, brake and reverse.
		return new MobileCarController.TouchButton { texture = GuiTex(name, x, y, 112, 112) };
	}

	/// <summary>The car template: its root named after the car, holding "Car" and its points.</summary>
	static GameObject Car(string name, CameraController camControl, MobileCarController.TouchButton[] hud)
	{
		// The root carries only the car's name; all parts hang under the child Car.
		GameObject root = Go(name);
		GameObject car = Go("Car", root.transform);
		car.layer = LayerMask.NameToLayer("chassie");
		// A body of mass 1000 with a solid 1.8 x 1.4 x 4 box, the same box size the NPC cars get.
		car.AddComponent<Rigidbody>().mass = 1000;
		Box(car, new Vector3(1.8f, 1.4f, 4), false);
		car.AddComponent<CarDynamics>().controller = controllerType.MobileInput;
		car.AddComponent<Drivetrain>();
		Axles axles = car.AddComponent<Axles>();
		// Wheel order fixes the axles: entries 0 and 1 go to the front axle, and 2 and 3 to the
		// rear.
		Wheel[] wheels = new[] { "wheel_fl", "wheel_fr", "wheel_rl", "wheel_rr" }.Select(w => Go(w, car.transform).AddComponent<Wheel>()).ToArray();
		axles.frontAxle = new Axle { leftWheel = wheels[0], rightWheel = wheels[1] };
		axles.rearAxle = new Axle { leftWheel = wheels[2], rightWheel = wheels[3] };
		Mesh("Body", car.transform);
		// The front and rear points lie 1.5 from the centre, the same offsets the parking zones'
		// test points use.
		Go("point_frontal", car.transform, 0, 0, 1.5f);
		Go("point_rear", car.transform, 0, 0, -1.5f);
		Go("camTarget", car.transform, 0, 1, 0);

		MobileCarController control = car.AddComponent<MobileCarController>();
		control.throttleButton = hud[0]; control.brakeButton = hud[1]; control.reverseButton = hud[2];
		control.steerArrowLeft = hud[3]; control.steerArrowRight = hud[4]; control.camReset = hud[5]; control.camTop = hud[6];
		// maximumAngle and wheelFreeSpeed are both 500.
		control.steeringWheel = new MobileCarController.MobileSteeringWheel { texture = Tex("steering_wheel", 240, 240), maximumAngle = 500, wheelFreeSpeed = 500 };
		control.cam = camControl;

		// Before CarBehavior, which asks in its Start whether the blinker sounds are usable.
		CarSoundController sounds = car.AddComponent<CarSoundController>();
		sounds.Throttle = Audio("snd_throttle", car, 0.8f, 1, true);
		sounds.Idle = Audio("snd_idle", car, 0.6f, 1, true);
		sounds.Transmission = Audio("snd_transmission", car, 0.3f, 1, true);
		sounds.TransmissionInReverseOnly = true;
		sounds.Brake = Audio("snd_brake", car, 0.5f, 1, true);
		sounds.BrakeSplitFx = Audio("snd_brake_split", car, 0.5f, 1, true);
		sounds.Skid = Audio("snd_skid", car, 0.5f, 1, true);
		sounds.CrashFast = Audio("snd_crash_fast", car, 1, 1, false);
		sounds.CrashSlow = Audio("snd_crash_slow", car, 1, 1, false);
		sounds.Scrape = Audio("snd_scrape", car, 0.7f, 1, false);
		sounds.blinker = new CarSoundController.BlinkAudio { On = Sound("snd_blink_on", car.transform, 0.2f), Off = Sound("snd_blink_off", car.transform, 0.2f), Loop = Sound("snd_blink_loop", car.transform, 0.4f, false, true) };
		// Only direct children that exist at this point are checked. The sound sources get
		// SoundFx, while engine_start, added at the end, does not.
		foreach (Transform t in car.transform) if (t.GetComponent<AudioSource>() != null) t.gameObject.tag = "SoundFx";

		CarBehavior behavior = car.AddComponent<CarBehavior>();
		behavior.cam = camControl;
		behavior.rampCheck = true;
		behavior.throttleProcessing = true;
		// The first shift point, 3000, equals the value given to exhaustSmoke.shotAtRpm below.
		behavior.shiftUpOne = 3000; behavior.shiftUpTwo = 4200;
		// Gear one's curve falls linearly from 1 to 0.6, and gear two's from 1 to 0.8.
		behavior.accelGearOne = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.6f));
		behavior.accelGearTwo = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.8f));
		behavior.BlinkerSounds = true;
		behavior.CameraStats = new CarBehavior.CameraStat { distance = 7, height = 3, pitch = -1.5f, fov = 45, topViewHeight = 10, topViewFov = 55 };
		// Brake and reverse glows face backward (yaw 180), while the blinker glows face forward.
		behavior.lightFx = new CarBehavior.LightFx
		{
			brakeLights = Mesh("brake_lights", car.transform).gameObject, brakeGlow = new[] { Glow("brake_glow", car.transform, 180) },
			reverseLights = Mesh("reverse_lights", car.transform).gameObject, reverseGlow = new[] { Glow("reverse_glow", car.transform, 180) },
			blinkerLeft = Mesh("blinker_left", car.transform).gameObject, blinkerLeftGlow = new[] { Glow("blinker_left_glow", car.transform) },
			blinkerRight = Mesh("blinker_right", car.transform).gameObject, blinkerRightGlow = new[] { Glow("blinker_right_glow", car.transform) },
			shadow = Mesh("car_shadow", car.transform).gameObject, shadowAlign = true, blinkThreshold = 0.6f, minTimeBeforeBlink = 2.5f,
		};
		behavior.skidSmoke = new CarBehavior.SkidSmoke { RearLeft = Go("skid_left", car.transform).AddComponent<ParticleSystem>(), RearRight = Go("skid_right", car.transform).AddComponent<ParticleSystem>(), minSlipTime = 0.3f };
		behavior.exhaustSmoke = new CarBehavior.ExhaustSmoke { PsIdle = Go("exhaust_idle", car.transform).AddComponent<ParticleSystem>(), PsDrive = Go("exhaust_drive", car.transform).AddComponent<ParticleSystem>(), shotAtRpm = 3000 };

		car.AddComponent<AerodynamicResistance>();
		// The start sound gets its own AudioSource that does not play on awake. Its clip lasts 1.2
		// s at 110 Hz, half of Kit's default 220 Hz.
		GameObject engine = Go("engine_start", car.transform);
		engine.AddComponent<AudioSource>().playOnAwake = false;
		engine.AddComponent<StartingEngineAudio>().startEngineAudio = Clip("engine_start", 1.2f, 110);
		return root;
	}

	static CarSoundController.CarAudio Audio(string name, GameObject car, float volume, float pitch, bool loop)
	{
		// Every car source holds a 1 s clip; volume and pitch are stored beside it rather than set
		// on the source.
		return new CarSoundController.CarAudio { source = Sound(name, car.transform, 1, false, loop), volume = volume, pitch = pitch };
	}

	/// <summary>A glow facing the way it shines: the rear ones (yaw 180) toward a camera behind the car.</summary>
	static wsCarGlow Glow(string name, Transform car, float yaw = 0)
	{
		wsCarGlow g = Mesh(name, car).gameObject.AddComponent<wsCarGlow>();
		// The rotation is local to the car, so yaw 180 turns the glow toward the car's rear.
		g.transform.localRotation = Quaternion.Euler(0, yaw, 0);
		g.Intensity = new wsCarGlow.IntensityParam { changeType = wsCarGlow.IntensityParam.Type.Fade };
		g.AutoDisabling = new wsCarGlow.AutoDisablingParam { DisableType = wsCarGlow.AutoDisablingParam.Type.Fade };
		g.Zoom = new wsCarGlow.Zooming();
		return g;
	}

	static void Environment()
	{
		AudioEnvironment env = Go("audio_env").AddComponent<AudioEnvironment>();
		// The ambience is a 6 s, 90 Hz tone, given as the only base clip.
		env.baseAudio = new AudioEnvironment.BaseAudio { mode = AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly, volume = 0.5f, clips = new[] { Clip("ambience", 6, 90) } };
		env.fxAudios = new[] { new AudioEnvironment.FxAudio { name = "birds", source = Sound("env_birds", env.transform, 2, false, true), mode = AudioEnvironment.FxAudio.Mode.Loop } };
		env.indirectAudios = new[]
		{
			new AudioEnvironment.indirectAudio { tag = "zoneComplete", source = Sound("env_zone_complete", env.transform, 0.5f) },
			new AudioEnvironment.indirectAudio { tag = "zoneTime", source = Sound("env_zone_time", env.transform, 0.5f) },
		};
		// The looping effect sources are tagged Music, while the car's sound sources are tagged
		// SoundFx.
		foreach (AudioEnvironment.FxAudio fx in env.fxAudios) fx.source.tag = "Music";
	}

	/// <summary>A fixed camera over the far end of the track, sliding closer as the car nears.</summary>
	static void CamSwitch()
	{
		// The trigger at z 34 spans z 30 to 38 and is 6 wide, beyond every zone the missions
		// place, the farthest of which is at 24.
		GameObject g = Go("camswitch", null, 0, 0, 34);
		Box(g, new Vector3(6, 3, 8), true);
		TriggerCamSwitch s = g.AddComponent<TriggerCamSwitch>();
		s.CamOverridePos = Go("camswitch_pos", g.transform, 8, 6, 0).transform;
		s.enableNearPoint = true;
		// The near point and the lock box lie 3 further along, at z 37; the near camera sits 4 to
		// the side and 3 up.
		s.NearPoint = Go("camswitch_near", g.transform, 0, 0, 3).transform;
		s.NearPointCamPos = Go("camswitch_near_cam", g.transform, 4, 3, 3).transform;
		GameObject lockZone = Go("camswitch_lock", g.transform, 0, 0, 3);
		Box(lockZone, new Vector3(3, 3, 2), true);
		s.NearPointLock = lockZone.AddComponent<NearPointLockZone>();
		s.Farest = 8;
	}

	/// <summary>Props beside the track that quality and the car decide on.</summary>
	static void Props()
	{
		// Each prop is switched off by its own setting: the statics and the HQ-only prop at
		// Normal, the gate at Low, and one prop for the car named Compact.
		Go("prop_statics", null, 20, 0, 0).AddComponent<StaticsController>().disableAtQuality = StaticsController.DisableAtQuality.Normal;
		GateController gate = Go("prop_gate", null, 20, 0, 10).AddComponent<GateController>();
		// The gate starts closed, at 90 degrees, with mass 20.
		gate.isClosed = true; gate.closedAngle = 90; gate.mass = 20; gate.disableAtQuality = GateController.DisableAtQuality.Low;
		Go("prop_hq_only", null, 20, 0, 20).AddComponent<DisableAtQualityState>().disableAtQuality = DisableAtQualityState.DisableAtQuality.Normal;
		GameObject shadowed = Mesh("prop_shadowed", null, 25, 0, 0).gameObject;
		AdvancedShadow shadow = shadowed.AddComponent<AdvancedShadow>();
		shadow.AmbientOcclusion = Go("prop_ao", shadowed.transform).transform;
		shadow.Shadow = Go("prop_shadow", shadowed.transform).transform;
		shadow.MatLow = Mat("prop_low"); shadow.MatHigh = Mat("prop_high"); shadow.LightDirection = 45;
		Go("prop_not_for_compact", null, 25, 0, 10).AddComponent<DisableOnCarId>().CarNames = new[] { "Compact" };

		GameObject npc = Go("npc_car", null, -6, 0, 10);
		npc.AddComponent<Rigidbody>();
		npc.AddComponent<Drivetrain>();
		npc.AddComponent<NpcCarController>();
		NpcController npcControl = npc.AddComponent<NpcController>();
		// The NPC body mesh is both the renderer listed in ApplyMats and the object listed to
		// become static.
		npcControl.ApplyMats = new[] { Mesh("npc_body", npc.transform) };
		npcControl.BecomeStatic = new[] { npcControl.ApplyMats[0].gameObject };
		// Solid, so that driving into it costs a life; on the body, which stays when the car turns static.
		Box(npcControl.BecomeStatic[0], new Vector3(1.8f, 1.4f, 4), false);
		// Registers npc_lo and npc_hi under both Materials/ and Textures/ with EngineHost.
		foreach (string q in new[] { "npc_lo", "npc_hi" })
		{
			EngineHost.AddResource("Materials/" + q, Mat(q));
			EngineHost.AddResource("Textures/" + q, Tex(q));
		}

		GameObject parked = Go("npc_parked", null, -6, 0, 20);
		Mesh("Body", parked.transform);
		Box(parked, new Vector3(1.8f, 1.4f, 4), false);
		NpcStaticController stat = parked.AddComponent<NpcStaticController>();
		// The parked NPC gets separate low, medium and high materials for the body and for the
		// wheels.
		stat.BodyMatLow = Mat("npc_body_lo"); stat.BodyMatMedium = Mat("npc_body_md"); stat.BodyMatHigh = Mat("npc_body_hi"); stat.HighColor = Tex("npc_color");
		stat.wheels = new NpcStaticController.mWheels
		{
			RndFwdRotation = true, RndSteerAngle = true, MatLow = Mat("npc_wheel_lo"), MatMedium = Mat("npc_wheel_md"), MatHigh = Mat("npc_wheel_hi"),
			FrontLeft = Mesh("fl", parked.transform).gameObject, FrontRight = Mesh("fr", parked.transform).gameObject,
			RearLeft = Mesh("rl", parked.transform).gameObject, RearRight = Mesh("rr", parked.transform).gameObject,
		};

		LiftRampController lift = Go("lift_ramp", null, 30, 0, 0).AddComponent<LiftRampController>();
		// One pass of the lift's four times adds up to 6 s: 2 travel, 1 wait, 2 travel back, 1
		// wait. The seesaw's pass adds up to 4 s.
		lift.Height = 2; lift.TravelStartToEndTime = 2; lift.WaitAtEndTime = 1; lift.TravelEndToStartTime = 2; lift.WaitAtStartTime = 1;
		SeesawRampController seesaw = Go("seesaw_ramp", null, 30, 0, 10).AddComponent<SeesawRampController>();
		seesaw.TravelStartToEndTime = 1.5f; seesaw.WaitAtEndTime = 0.5f; seesaw.TravelEndToStartTime = 1.5f; seesaw.WaitAtStartTime = 0.5f;
	}
}
