/*
 * Plays missions in the Compact world by moving the car along its track with Level.Teleport and
 * Level.Drive, waiting on game time, and reading the level controller, zone decals and HUD texts.
 * It covers zones, sector timers, lives lost to obstacles, crashes and tipping, and the rank
 * stored at a win. It also covers the victory, failed and pause dialogs and the tutorial pages.
 * Level.Start returns once the level has begun. Level.Load returns during the countdown, which
 * lets tests act before the start. Restarts build a new level controller, so tests take a fresh
 * one from Logic after each.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using GS = GlobalInit.GameState;

public class LevelTests
{
	public LevelTests() { Game.Fresh(); }

	/// <summary>
	/// Found again on every read, because a restart or Next replaces the controller object.
	/// </summary>
	static LevelController Logic { get { return Game.Find<LevelController>("_logic"); } }

	[Fact]
	public void OnlyTheChosenMissionIsSetUpAndTheHudFollowsTheCountdown()
	{
		// Only mission 2's normal objects exist, and the countdown is still running after 1.5
		// seconds.
		LevelController level = Level.Load(1, 2, false);
		Host.Wait(1.5f);
		Assert.True(Game.Find<GUITexture>("counter_2").enabled);
		Assert.False(level.levelHasStarted);
		Assert.True(Game.Until(() => level.levelHasStarted, 3));
		Assert.True(GameObject.Find("normal_2").activeInHierarchy);
		Assert.Null(GameObject.Find("normal_1"));
		Assert.Null(GameObject.Find("missions_easy"));
		// Normal mission 2 starts with 3 lives. The HUD texts are refreshed a frame after the
		// level begins, hence the Host.Frame.
		Assert.Equal(3, level.lifes);
		Host.Frame();
		Assert.Equal("3", Level.Hud("hud_lifes"));
		Assert.Equal("0/2", Level.Hud("hud_zones"));
		Level.Teleport(3);
		Host.Frame();
		Assert.True(level.sectorTimer.enabled);
		Level.Teleport(0);
		Host.Wait(1);
		Assert.Equal("9sec", Level.Hud("hud_sector"));
	}

	[Fact]
	public void AParkingZonePassesAfterAnUnbrokenStayFacingTheRightWay()
	{
		LevelController level = Level.Start(1, 4, true);
		Renderer decal = GameObject.Find("parking_1").transform.FindChild("decal").renderer;
		// Easy mission 4 needs two zones, a parking zone at 12 and another at 24.
		Assert.Equal(2, level.zonesToComplete);
		Level.Teleport(12);
		Host.Wait(2);
		// Decal textures report the zone state: waiting while parked at 12, "p_match" on a
		// different position at 11, and "p_turn" when facing 180° the wrong way.
		Assert.Equal("p_wait3", decal.material.mainTexture.name);
		Level.Teleport(11);
		Host.Wait(0.5f);
		Assert.Equal("p_match", decal.material.mainTexture.name);
		Level.Teleport(12);
		Host.Wait(4);
		// Leaving the zone in between restarts the stay. After 4 unbroken seconds it has not
		// passed; 1.5 seconds more and zoneID moves to the next zone.
		Assert.Equal(1, level.zoneID);
		Host.Wait(1.5f);
		Assert.Equal(2, level.zoneID);
		Assert.Equal(1, level.zonesToComplete);
		Assert.True(GameObject.Find("env_zone_complete").audio.isPlaying);
		Level.Teleport(24, 180);
		Host.Wait(0.5f);
		Assert.Equal("p_turn", GameObject.Find("parking_2").transform.FindChild("decal").renderer.material.mainTexture.name);
		Level.Teleport(24);
		Assert.True(Game.Until(() => level.FinishVictory.active, 10));
	}

	[Theory]
	[InlineData(true, 10.3f, 2)]
	[InlineData(false, 10.3f, 1)]
	[InlineData(false, 9.8f, 2)]
	public void DriveThroughZonesPassInOrderWithinTheirDistance(bool easy, float z, int zoneAfter)
	{
		LevelController level = Level.Start(1, 2, easy);
		Assert.True(GameObject.Find("hint").renderer.enabled);
		Assert.Equal("d_next", GameObject.Find("drivethru_2").transform.FindChild("decal").renderer.material.mainTexture.name);
		Level.Teleport(16);
		Host.Wait(0.3f);
		Assert.Equal(1, level.zoneID);
		Level.Teleport(z);
		Host.Wait(0.3f);
		Assert.Equal(zoneAfter, level.zoneID);
		Assert.Equal(zoneAfter > 1, GameObject.Find("hint") == null);
	}

	[Fact]
	public void TheSectorTimerStartsAtItsZoneAndAFailedSectorRemovesTheTimeZones()
	{
		LevelController level = Level.Start(1, 2, false);
		Level.Teleport(3);
		Host.Wait(0.5f);
		Assert.True(level.sectorTimer.enabled);
		Level.Teleport(0);
		Assert.True(Game.Until(() => level.sectorTimer.failed, 11));
		Host.Wait(0.2f);
		// Once the sector fails, every "timezone" object is removed and the HUD shows the failure
		// text.
		Assert.Null(GameObject.Find("timezone"));
		Assert.Equal("Sector failed!", Level.Hud("hud_sector"));
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	[InlineData(2, false)]
	public void AnObstacleCostsOneLifeOnceThenQualityDecidesItsFate(int quality, bool destroyed)
	{
		LevelController level = Level.Start(1, 3, true, quality);
		GameObject obstacle = GameObject.FindObjectsOfType<ObstacleController>()[0].gameObject;
		Level.Teleport(5.5f);
		Host.Frame();
		// Easy mission 3 starts with 5 lives; the first hit costs one and kicks the obstacle
		// upward.
		Assert.Equal(4, level.lifes);
		Assert.True(obstacle.rigidbody.velocity.y > 0);
		Level.Teleport(0);
		Host.Frame();
		// A second hit on the same obstacle costs nothing. After 2.5 seconds quality 0 destroys
		// it, quality 1 leaves it kinematic and quality 2 leaves it physical.
		Level.Teleport(5.5f);
		Host.Wait(2.5f);
		Assert.Equal(4, level.lifes);
		Assert.Equal(destroyed, obstacle == null);
		if (!destroyed) Assert.Equal(quality == 1, obstacle.rigidbody.isKinematic);
	}

	[Fact]
	public void CrashingIntoACarCostsALifeWithImmunityForHalfASecondMoreUntilNoneAreLeft()
	{
		LevelController level = Level.Start(1, 1, false);
		Vector3 parked = Level.IntoParkedCar;
		Level.Car.position = parked; Host.Frame();
		// Normal mission 1 starts with 3 lives. An immediate second crash is ignored, but after
		// 1.6 seconds a crash costs again, and the last life lost shows the failed dialog with its
		// reason.
		Assert.Equal(2, level.lifes);
		Level.Teleport(0); Host.Frame();
		Level.Car.position = parked; Host.Frame();
		Assert.Equal(2, level.lifes);
		Level.Teleport(0); Host.Wait(1.6f);
		Level.Car.position = parked; Host.Frame();
		Assert.Equal(1, level.lifes);
		Level.Teleport(0); Host.Wait(1.6f);
		Level.Car.position = parked;
		Assert.True(Game.Until(() => level.FinishFailed.active, 3));
		Host.Wait(1);
		Assert.Equal("No lives left.\n", Level.Hud("hud_reason"));
	}

	[Fact]
	public void TwoWheelsOffTheGroundForThreeSecondsFailsTheLevelByTheRamp()
	{
		LevelController level = Level.Start(1, 1, true);
		Axles axles = Level.Car.GetComponent<Axles>();
		// A wheelie, both front wheels up, is tolerated.
		axles.frontAxle.leftWheel.onGroundDown = axles.frontAxle.rightWheel.onGroundDown = false;
		Host.Wait(3.5f);
		Assert.False(level.failByRamp);
		axles.frontAxle.leftWheel.onGroundDown = axles.frontAxle.rightWheel.onGroundDown = true;
		axles.rearAxle.leftWheel.onGroundDown = axles.rearAxle.rightWheel.onGroundDown = false;
		Host.Wait(2.5f);
		// At 2.5 seconds of rear wheels up nothing is lost yet; by 3.5 seconds the ramp failure is
		// set.
		Assert.Equal(5, level.lifes);
		Host.Wait(1);
		Assert.True(level.failByRamp);
		Assert.True(Game.Until(() => level.FinishFailed.active, 3));
		Host.Wait(1.5f);
		Assert.Equal("Your car tipped over.\n", Level.Hud("hud_reason"));
	}

	[Fact]
	public void TimeUpShowsTheFailedDialogWhoseButtonsRestartOrLeave()
	{
		LevelController level = Level.Start(1, 1, false);
		// Standing still until the time limit fails the level with all 3 lives kept; the limit is
		// under 80 seconds.
		Assert.True(Game.Until(() => level.FinishFailed.active, 80));
		Assert.Equal(3, level.lifes);
		// The language is switched before the restart so the restarted level's reason text comes
		// out in German.
		Application.systemLanguage = SystemLanguage.German;
		Host.Click("failed_restart");
		Assert.Equal("world_Compact", Application.loadedLevelName);
		Assert.NotSame(level, Logic);
		level = Logic;
		Game.Until(() => level.levelHasStarted, 5);
		// Setting lives to zero directly is enough for the level to fail on its own.
		level.lifes = 0;
		Assert.True(Game.Until(() => level.FinishFailed.active, 3));
		Host.Wait(1);
		Assert.Equal("Keine Leben mehr.\n", Level.Hud("hud_reason"));
		Host.Click("failed_exit");
		Assert.Equal("loader_mm", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(0, 0, 4)]
	[InlineData(28, 0, 3)]
	[InlineData(0, 1, 2)]
	[InlineData(40, 1, 1)]
	public void TheRankFollowsLivesAndTime(float idle, int livesLost, int rank)
	{
		LevelController level = Level.Start(1, 1, false);
		Host.Wait(idle);
		level.lifes -= livesLost;
		Level.Drive(5, 10.12f);
		Assert.True(Game.Until(() => level.FinishVictory.active, 10));
		Assert.Equal(rank, GS.getRank("Compact", 1, false));
		Assert.Equal(0, GS.getRank("Compact", 2, false));
		Host.Wait(2);
		// The third star shows from rank 3 up, the perfect badge only at 4.
		Assert.Equal(rank >= 3, Game.Find<GUITexture>("rank_starC").enabled);
		Assert.Equal(rank == 4, Game.Find<GUITexture>("rank_perfect").enabled);
	}

	[Fact]
	public void AFailedSectorTimerDeniesPerfectAndGold()
	{
		LevelController level = Level.Start(1, 2, false);
		Level.Teleport(3);
		Host.Wait(0.2f);
		Level.Teleport(0);
		Assert.True(Game.Until(() => level.sectorTimer.failed, 11));
		Level.Drive(8, 16);
		Assert.True(Game.Until(() => level.FinishVictory.active, 5));
		// A failed sector caps the rank at 2, even for a win otherwise within time.
		Assert.Equal(2, GS.getRank("Compact", 2, false));
	}

	[Fact]
	public void AWorseRankIsNotStoredAndEnoughStarsAnnounceTheNextCarOnce()
	{
		GS.setRankRESET();
		for (int m = 1; m <= 2; m++) GS.setRank("Compact", m, 2, true);
		GS.setRank("Compact", 1, 3, false);
		LevelController level = Level.Start(1, 1, false);
		// One lost life makes this run rank 2, lower than the stored 3, which is kept. The stars
		// stay at 2 + 2 + 3 = 7, so no unlock is announced.
		level.lifes -= 1;
		Level.Drive(5, 10.12f);
		Assert.True(Game.Until(() => level.FinishVictory.active, 10));
		Host.Wait(2);
		Assert.Equal(3, GS.getRank("Compact", 1, false));
		Assert.False(Game.Find<GUITexture>("rank_unlock").enabled);

		// Rank 0 opens easy mission 4. Winning it adds at least one star, reaching Elegant's 8;
		// the victory shows the unlock and stores "ElegantE" so it is announced once.
		GS.setRank("Compact", 4, 0, true);
		level = Level.Start(1, 4, true);
		Level.Teleport(12);
		Host.Wait(5.5f);
		Level.Teleport(24);
		Assert.True(Game.Until(() => level.FinishVictory.active, 15));
		Host.Wait(2);
		Assert.True(Game.Find<GUITexture>("rank_unlock").enabled);
		Assert.True(PlayerPrefs.HasKey("ElegantE"));
		Assert.False(GS.checkLock(1));
	}

	[Fact]
	public void NextLoadsTheFollowingMissionAndEveryFourthCountedLoadShowsAnAd()
	{
		// GS.VAC at 3 makes the load started by Next the fourth counted one. It shows one ad,
		// resets the counter to 0 and loads easy mission 2.
		GS.VAC = 3;
		LevelController level = Level.Start(1, 1, true);
		Level.Drive(5, 10.12f);
		Assert.True(Game.Until(() => level.FinishVictory.active && level.FinishVictory.Next.clickable, 15));
		Host.Wait(1);
		Host.Click("victory_next");
		Assert.Equal(2, GS.LoadMission);
		Assert.Equal(1, UnityEngine.Advertisements.Advertisement.ShowCount);
		Assert.Equal(0, GS.VAC);
		Assert.NotSame(level, Logic);
		Assert.True(GameObject.Find("easy_2").activeInHierarchy);
	}

	[Fact]
	public void EscapePausesUntilContinueAndPauseCanRestartOrLeave()
	{
		LevelController level = Level.Start(1, 1, true);
		Input.ReleaseKey(KeyCode.Escape);
		Host.Frame();
		Assert.True(level.PauseDialog.active);
		// Pausing sets timeScale to 0, so a second of host time leaves timeSinceLevelLoad
		// unchanged. Continue restores 1, and restarting from pause must also leave it at 1.
		Assert.Equal(0, Time.timeScale);
		float clock = Time.timeSinceLevelLoad;
		Host.Wait(1);
		Assert.Equal(clock, Time.timeSinceLevelLoad);
		Host.Click("pause_continue");
		Assert.False(level.PauseDialog.active);
		Assert.Equal(1, Time.timeScale);
		Input.ReleaseKey(KeyCode.Escape);
		Host.Frame();
		Host.Click("pause_restart");
		Assert.NotSame(level, Logic);
		Assert.Equal(1, Time.timeScale);
		level = Logic;
		Game.Until(() => level.levelHasStarted, 5);
		Input.ReleaseKey(KeyCode.Escape);
		Host.Frame();
		Host.Click("pause_exit");
		Assert.Equal("loader_mm", Application.loadedLevelName);
	}

	[Fact]
	public void TheFirstLevelShowsItsTutorialPagesUntilPassed()
	{
		// The very first start: no FirstStart stored yet.
		LevelController level = Level.Load(1, 1, true);
		// The key is removed while the level is still counting down, so the start sees a first run
		// and shows the tutorial with the HUD throttle hidden (alpha 0).
		PlayerPrefs.DeleteKey("FirstStart");
		Game.Until(() => level.levelHasStarted, 10);
		Host.Frame();
		Assert.True(Game.Find<GUITexture>("tut_page1").enabled);
		Assert.Equal(0f, Game.Find<GUITexture>("hud_throttle").color.a);
		// Each page accepts its click only after about a second. Passing page 2 stores FirstStart
		// 2 and shows the HUD, and later starts leave out the tutorial object.
		Host.Wait(1.1f);
		Host.Click("tut_page1");
		Host.Wait(1.1f);
		Host.Click("tut_page2");
		Assert.Equal(2, PlayerPrefs.GetInt("FirstStart"));
		Assert.True(Game.Find<GUITexture>("hud_throttle").color.a > 0);
		Level.Start(1, 1, true);
		Host.Frame();
		Assert.Null(GameObject.Find("tutorial"));
	}

	[Fact]
	public void ATutorialZoneHoldsTheCameraAndTheCarWhileItsPagesShow()
	{
		PlayerPrefs.SetInt("FirstStart", 2);
		LevelController level = Level.Start(1, 2, true);
		CameraController cam = Game.Find<CameraController>("camera");
		// A camera switch zone passed earlier leaves the tutorial's fixed camera alone.
		Level.Teleport(34);
		Host.Frame(); Host.Frame();
		Level.Teleport(0);
		Host.Frame(); Host.Frame();
		Assert.False(cam.switchToStatic);
		Level.Teleport(4);
		Host.Wait(1.2f);
		Assert.True(cam.switchToStatic);
		// While the zone's pages show, drag 120 holds the car and the camera is static. Passing
		// them stores FirstStart 3, clears the drag and gives the camera back its car target.
		Assert.Equal(120f, Level.Car.rigidbody.drag);
		Assert.True(Game.Find<GUITexture>("tutzone_page1").enabled);
		Host.Click("tutzone_page1");
		Host.Click("tutzone_page2");
		Assert.Equal(3, PlayerPrefs.GetInt("FirstStart"));
		Assert.False(cam.switchToStatic);
		Assert.Equal(0f, Level.Car.rigidbody.drag);
		Host.Frame();
		Assert.Same(Level.Car.FindChild("camTarget"), cam.camTarget);
	}
}
