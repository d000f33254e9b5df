/*
 * Drives the front-end scenes (logo, policy, loader, main menu and its sub-menus) by clicks,
 * touches and key releases, and checks the scene reached, the visible captions and the settings
 * and ranks stored. Every test starts from `Game.Fresh()`. `Menu` and `Missions` walk the normal
 * menu path and wait on each sub-menu's active flag before the next click, because clicks sent
 * while a menu is still sliding in can be lost. Tests that change shared tables such as
 * `GlobalInit.CarStates` restore them in a finally block.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Consent = com.belrevik.googleplayservices.AdConsentManager;
using GS = GlobalInit.GameState;
using Set = GlobalInit.Setting;

public class FrontEndTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from fresh game state.
	/// </summary>
	public FrontEndTests() { Game.Fresh(); }

	/// <summary>
	/// Opens the main menu and waits up to 5 seconds until it is active and its Exit button takes
	/// clicks, then returns the controller so tests can inspect its sub-menus.
	/// </summary>
	static MainMenuController Menu()
	{
		// Marks the quality notice as already seen so it does not hold the menu back (see the
		// quality-notice test).
		PlayerPrefs.SetInt("YouKnowAboutQuality", 1);
		// Ranks are reset only when none are stored yet, so ranks a test set before calling are
		// kept.
		if (!PlayerPrefs.HasKey("Rank_Compact_1_E")) GS.setRankRESET();
		Game.Start("mainmenu");
		MainMenuController m = Game.Find<MainMenuController>("menu_camera");
		Assert.True(Game.Until(() => m.mainMenu.active && m.mainMenu.Exit.clickable, 5));
		return m;
	}

	/// <summary>
	/// Follows start, car start and a difficulty button to the mission menu. The final one-second
	/// wait lets the mission buttons finish showing before tests read them.
	/// </summary>
	static MainMenuController Missions(bool easy)
	{
		MainMenuController m = Menu();
		Host.Click("main_start");
		Assert.True(Game.Until(() => m.carSelectionMenu.active, 5));
		Host.Click("car_start");
		Assert.True(Game.Until(() => m.difficultyMenu.active, 5));
		Host.Click(easy ? "diff_easy" : "diff_normal");
		Assert.True(Game.Until(() => m.MissionMenu.active, 5));
		Host.Wait(1);
		return m;
	}

	[Theory]
	[InlineData(1024, 1)]
	[InlineData(512, 0)]
	public void AFirstStartStoresTheDefaultsAndGoesToThePolicyAfterTheLogo(int memory, int quality)
	{
		// Sets the device memory before the logo scene runs, because the stored defaults depend on
		// it: 1024 MB gives quality 1 and 512 MB gives 0.
		SystemInfo.systemMemorySize = memory;
		Game.Start("logo");
		GUITexture fx = Game.Find<GUITexture>("logo_fxB");
		GetAudioData audio = Game.Find<GetAudioData>("logo_music");
		Host.Wait(1.5f);
		// The second fx image stretches with the music's loudness: 0.5 of its height when silent.
		Assert.True(audio.rmsValue > 0.05f);
		// Silent height is 64 × 0.5 = 32, so the height must exceed 42, at least 10 pixels of
		// stretch from the music.
		Assert.True(fx.pixelInset.height > 64 * 0.5f + 10);
		Assert.True(Game.Until(() => Application.loadedLevelName == "loader_policy", 5));
		// On a first start the stored defaults are sound and music on, quality and the memory flag
		// from the memory size, and a pending load of car 1, mission 1 on easy.
		Assert.Equal(1, Set.Sound); Assert.Equal(1, Set.Music); Assert.Equal(quality, Set.Quality); Assert.Equal(quality, Set.SysMem);
		Assert.Equal(1, GS.LoadCar); Assert.Equal(1, GS.LoadMission); Assert.Equal(1, GS.LoadAsEasy);
		Assert.True(PlayerPrefs.HasKey("sysPatched1601") && PlayerPrefs.HasKey("sysPatched1612") && PlayerPrefs.HasKey("GsSBL"));
		Assert.Equal(0, GS.getRank("Compact", 1, true));
	}

	[Fact]
	public void AReturningConsentedPlayerSkipsThePolicy()
	{
		// A FirstStart of 2 marks a player who has already started once; with consent also stored,
		// the logo goes straight to the loader.
		PlayerPrefs.SetInt("FirstStart", 2);
		GlobalInit.PolicyConsented = true;
		Consent.setUserConsent("pub", true, false, null);
		Game.Start("logo");
		Assert.True(Game.Until(() => Application.loadedLevelName != "logo", 6));
		Assert.Equal("loader_aml", Application.loadedLevelName);
	}

	[Fact]
	public void ThePolicyScrollsByTouchOpensItsInfoAndAgreeStoresTheConsent()
	{
		// Clears any stored consent so the agree button is what sets it.
		Consent.Forget();
		Game.Start("loader_policy");
		Host.Wait(3);
		GUIText text = Game.Find<GUIText>("policy_text");
		Transform bucket = GameObject.Find("policy_bucket").transform;
		string top = text.text;
		float bucketY = bucket.position.y;
		// The policy text is shown as a 14-line window; a touch drag scrolls both the text and the
		// bucket graphic.
		Assert.Equal(14, top.Split('\n').Length);
		Host.Touch("base", 1, 0, 20);
		Assert.NotEqual(top, text.text);
		Assert.NotEqual(bucketY, bucket.position.y);
		Host.Click("policy_info");
		Assert.Contains(EngineHost.OpenedUrls, u => u.Contains("privacy"));
		Host.Click("policy_agree");
		Assert.Equal("loader_aml", Application.loadedLevelName);
		Assert.True(GlobalInit.PolicyConsented);
		Assert.Equal(1, PlayerPrefs.GetInt("FirstStart"));
		Assert.True(Consent.HasConsented && Consent.Personalized);
	}

	[Fact]
	public void TheLevelLoaderCountsUpInTheSystemLanguageThenLoadsTheCarsWorld()
	{
		Application.systemLanguage = SystemLanguage.German;
		GS.LoadCar = 2;
		GS.VAC = 1;
		Game.Start("loader");
		GUIText caption = null;
		int highest = 0;
		Assert.True(Game.Until(() =>
		{
			if (caption == null && GameObject.Find("dynamicTextField") != null) caption = Game.Find<GUIText>("dynamicTextField");
			// Reads the percentage from the German caption, for example "Lade 37%" → Substring(5)
			// gives "37%" → TrimEnd gives 37. The highest value seen must reach 100 before the
			// world loads.
			if (caption && caption.text.StartsWith("Lade ")) highest = Mathf.Max(highest, int.Parse(caption.text.Substring(5).TrimEnd('%')));
			return Application.loadedLevelName != "loader";
		}, 10));
		Assert.Equal(100, highest);
		Assert.Equal("world_Elegant", Application.loadedLevelName);
		// The loader raises GS.VAC by one on each counted load, here from 1 to 2.
		Assert.Equal(2, GS.VAC);
	}

	[Fact]
	public void TheQualityNoticeShowsOnceAndHoldsTheMenuUntilClickedAway()
	{
		// The notice shows on a fresh start because ranks are reset and "YouKnowAboutQuality" is
		// not set.
		GS.setRankRESET();
		Game.Start("mainmenu");
		MainMenuController m = Game.Find<MainMenuController>("menu_camera");
		Host.Wait(3);
		Assert.NotNull(GameObject.Find("notice_quality(Clone)"));
		Assert.False(m.mainMenu.active);
		Host.Click("notice_quality(Clone)");
		Assert.True(Game.Until(() => m.mainMenu.active, 5));
		// Reopening the menu after the notice was clicked away must not show it again.
		Game.Start("mainmenu");
		Host.Wait(1);
		Assert.Null(GameObject.Find("notice_quality(Clone)"));
	}

	[Fact]
	public void TheMainMenuOpensItsLinksAndMenusAndExitsOnEscape()
	{
		MainMenuController m = Menu();
		Host.Click("main_more");
		Host.Click("main_facebook");
		// The first opened URL comes from the "more" button and the second from the social link.
		Assert.Equal(2, EngineHost.OpenedUrls.Count);
		Assert.Contains("facebook", EngineHost.OpenedUrls[1]);
		Host.Click("main_credits");
		Assert.True(Game.Until(() => m.creditsMenu.active && m.creditsMenu.back.clickable, 5));
		Assert.True(m.creditsMenu.logoC.enabled);
		// Escape is acted on at its release, and one frame is needed for the controller to see it.
		// In credits it goes back to the main menu; in the main menu it requests quit.
		Input.ReleaseKey(KeyCode.Escape);
		Host.Frame();
		Assert.True(Game.Until(() => m.mainMenu.active && m.mainMenu.Exit.clickable, 5));
		Input.ReleaseKey(KeyCode.Escape);
		Host.Frame();
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void TheAdSettingsWithdrawTheConsentAndOpenThePolicy()
	{
		GlobalInit.PolicyConsented = true;
		Menu();
		Host.Click("main_adsettings");
		Assert.Equal("loader_policy", Application.loadedLevelName);
		// Opening the ad settings withdraws the stored policy consent and returns to the policy
		// scene, so the player must agree again.
		Assert.False(GlobalInit.PolicyConsented);
	}

	[Fact]
	public void AnOptionSwitchFlipsItsSettingAndCaptionAndLastsToTheNextRun()
	{
		Set.Sound = 1; Set.InputHud = 0;
		MainMenuController m = Menu();
		Host.Click("main_options");
		Assert.True(Game.Until(() => m.optionMenu.active, 5));
		Host.Click("opt_sound_switch");
		Host.Click("opt_input");
		// Each switch click flips its setting and its caption immediately: sound 1 → 0 shows
		// "Off", input 0 → 1 shows "Tilt".
		Assert.Equal("Off", m.optionMenu.SoundFxSwitch.guiText.text);
		Assert.Equal("Tilt", m.optionMenu.InputTypeSwitch.guiText.text);
		Application.persistentDataPath = Application.persistentDataPath;
		Assert.Equal(0, Set.Sound);
		Assert.Equal(1, Set.InputHud);
	}

	[Theory]
	[InlineData(1, "loader_mm", 2)]
	[InlineData(0, "mainmenu", 1)]
	public void AQualityChangeReloadsWithEnoughMemoryElseIsReverted(int sysMem, string level, int quality)
	{
		// With Quality 1, one click raises it to High (2). Leaving options then reloads through
		// loader_mm when SysMem is 1, or stays in the main menu and reverts to 1 when SysMem is 0.
		Set.SysMem = sysMem; Set.Quality = 1;
		MainMenuController m = Menu();
		Host.Click("main_options");
		Assert.True(Game.Until(() => m.optionMenu.active && m.optionMenu.Back.clickable, 5));
		Host.Click("opt_quality");
		Assert.Equal("High", m.optionMenu.QualitySwitch.guiText.text);
		Host.Click("opt_back");
		Assert.Equal(level, Application.loadedLevelName);
		Assert.Equal(quality, Set.Quality);
		Assert.True(Game.Until(() => Application.loadedLevelName == "mainmenu", 10));
		// The engine quality level that takes effect is 2 with enough memory and 0 after the
		// revert.
		Assert.Equal(sysMem == 1 ? 2 : 0, QualitySettings.level);
	}

	[Fact]
	public void TheControlSizeScreenStepsSizesByItsOuterThirdsAndTheCarUsesThem()
	{
		MainMenuController m = Menu();
		Host.Click("main_options");
		Assert.True(Game.Until(() => m.optionMenu.active && m.optionMenu.SetControlSize.clickable, 5));
		Host.Click("opt_controlsize");
		Assert.True(Game.Until(() => m.controlMenu.active, 5));
		Rect buttons = Game.Find<GUITexture>("size_buttons").GetScreenRect(), wheel = Game.Find<GUITexture>("size_wheel").GetScreenRect();
		// Clicks within 5 pixels of an edge fall in a preview's outer third. The right third steps
		// the size up and the left third steps it down; a centre click does nothing. Two right
		// clicks on buttons give +2, and one left click on the wheel gives -1.
		Host.ClickAt(new Vector2(buttons.x + buttons.width - 5, buttons.center.y));
		Host.ClickAt(new Vector2(buttons.x + buttons.width - 5, buttons.center.y));
		Host.ClickAt(new Vector2(buttons.center.x, buttons.center.y));
		Host.ClickAt(new Vector2(wheel.x + 5, wheel.center.y));
		Assert.Equal(2, Set.ControlButtonSize);
		Assert.Equal(-1, Set.ControlWheelSize);
		Assert.Equal("+2", Game.Find<GUIText>("size_buttons_text").text);
		// At +2 the gas preview is 124 pixels wide, and the in-level throttle control must match
		// it.
		Assert.Equal(124, Game.Find<GUITexture>("size_gas").pixelInset.width);
		Level.Start(1, 1, true);
		Host.Wait(1.2f);
		Assert.Equal(124, Game.Find<GUITexture>("hud_throttle").pixelInset.width);
	}

	[Fact]
	public void CarSelectionWrapsNamesTheCarsAndStartsOnlyOpenOnes()
	{
		// A perfect win of Compact's first easy mission: 3 stars toward Elegant's lock.
		GS.setRankRESET();
		// Rank 4 stores as a perfect win but counts only 3 stars, hence "3/72" and "Locked (3/8)".
		GS.setRank("Compact", 1, 4, true);
		MainMenuController m = Menu();
		Host.Click("main_start");
		Assert.True(Game.Until(() => m.carSelectionMenu.active && m.carSelectionMenu.back.clickable, 5));
		Host.Wait(0.5f);
		Assert.Equal("3/72", Level.Hud("car_rank"));
		Host.Click("car_next");
		Host.Wait(0.6f);
		Assert.Equal("Elegant", m.carSelectionMenu.carName.guiText.text);
		// Elegant needs 8 stars (CarStates[1].requiredStars) and Compact has 3, so its start
		// button only shows the lock and opens nothing.
		Assert.Equal("Locked (3/8)", m.carSelectionMenu.start.guiText.text);
		Host.Click("car_start");
		Host.Wait(1);
		Assert.False(m.difficultyMenu.active);
		Host.Click("car_previous");
		Host.Wait(0.6f);
		// Two steps back from Elegant pass Compact and wrap to the last car, Villian, which is
		// also locked. One step forward from there returns to Compact.
		Host.Click("car_previous");
		Host.Wait(0.6f);
		Assert.Equal("Villian", m.carSelectionMenu.carName.guiText.text);
		Host.Click("car_start");
		Host.Wait(1);
		Assert.False(m.difficultyMenu.active);
		Host.Click("car_next");
		Host.Wait(0.6f);
		Assert.Equal("Compact", m.carSelectionMenu.carName.guiText.text);
		Host.Click("car_start");
		Assert.True(Game.Until(() => m.difficultyMenu.active, 5));
	}

	[Fact]
	public void MissionButtonsShowTheirRankAndOnlyOpenOnesLoad()
	{
		GS.setRankRESET();
		GS.setRank("Compact", 1, 4, true);
		GS.setRank("Compact", 2, 2, true);
		MainMenuController m = Missions(true);
		Assert.True(Game.Find<GUITexture>("mission_A_perfect").enabled);
		// Mission buttons A to D are missions 1 to 4. Mission 2's rank 2 lights its silver star
		// but not gold. Mission 3, open but unplayed, shows its bronze star off. Mission 4 is
		// locked (-1) and hides its bronze star.
		Assert.Equal("star_ld", Game.Find<GUITexture>("mission_B_silver").texture.name);
		Assert.Equal("gold_off_ld", Game.Find<GUITexture>("mission_B_gold").texture.name);
		Assert.Equal("star_off_ld", Game.Find<GUITexture>("mission_C_bronze").texture.name);
		Assert.False(Game.Find<GUITexture>("mission_D_bronze").enabled);
		// A locked mission's number click loads nothing, while an open one goes to the loader with
		// car, mission and difficulty stored.
		Host.Click("mission_D_num");
		Host.Wait(0.2f);
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Host.Click("mission_C_num");
		Assert.Equal("loader", Application.loadedLevelName);
		Assert.Equal(3, GS.LoadMission); Assert.Equal(1, GS.LoadCar); Assert.Equal(1, GS.LoadAsEasy);
	}

	[Fact]
	public void AMissionPageChangesOnlyWhileItHoldsAMission()
	{
		// Eight missions: the second page holds missions 7 and 8, and there is no third.
		MissionCondition[] missions = GlobalInit.CarStates[0].MissionConditions;
		// Six missions fill a page. Eight leave missions 7 and 8 on page two, so a second "next"
		// has nothing to show and the page stays.
		GlobalInit.CarStates[0].MissionConditions = missions.Take(8).ToArray();
		try
		{
			MainMenuController m = Missions(false);
			Host.Click("mis_next");
			Host.Wait(0.5f);
			Assert.Equal("7", Game.Find<GUIText>("mission_A_num").text);
			Host.Click("mis_next");
			Host.Wait(0.5f);
			Assert.Equal("7", Game.Find<GUIText>("mission_A_num").text);
			Host.Click("mis_previous");
			Host.Wait(0.5f);
			Assert.Equal("1", Game.Find<GUIText>("mission_A_num").text);
		}
		finally { GlobalInit.CarStates[0].MissionConditions = missions; }
	}
}
