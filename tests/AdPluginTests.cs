using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using JavaBanner = com.belrevik.googleplayservices.BannerManager;
using JavaConsent = com.belrevik.googleplayservices.AdConsentManager;
using JavaInterstitial = com.belrevik.googleplayservices.InterstitialManager;

public class AdPluginTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this list always starts empty.
	/// </summary>
	readonly List<string> printed = new List<string>();

	public AdPluginTests()
	{
		Game.Fresh(true);
		// Assigned after Game.Fresh, so nothing printed during the reset lands in the list.
		EngineHost.Print = printed.Add;
	}

	/// <summary>
	/// Read from the last GUI pass only, so they show what the most recent frame drew.
	/// </summary>
	static string[] Buttons { get { return GUI.LastButtons.Select(b => b.Key).ToArray(); } }
	static string Labels { get { return string.Join("\n", GUI.LastLabels); } }

	[Fact]
	public void WhereConsentIsNeededAnAnswerIsStoredAndTheCountdownLoadsTheFirstScene()
	{
		// Seven providers, each as id|name|privacy URL, two more than the screen lists, so the
		// test can check that only the first five get View buttons.
		JavaConsent.Providers = string.Join("\n", Enumerable.Range(1, 7).Select(i => i + "|Provider " + i + "|https://p" + i + ".example.org/privacy"));
		Game.Start("consent");
		Host.Frame();
		Assert.Contains("simulates an EEA user", Labels);
		Assert.Contains("We will display the first 5", Labels);
		Assert.Equal(5, Buttons.Count(b => b.StartsWith("View ")));
		Host.Click("View_Provider_2's_privacy_policy");
		Assert.Equal("https://p2.example.org/privacy", EngineHost.OpenedUrls.Single());
		Host.Click("No,_show_me_generic_ads");
		Assert.True(JavaConsent.HasConsented);
		Assert.False(JavaConsent.Personalized);
		Assert.Contains("only display non-personalized ads", Labels);
		Assert.Contains("I want to change my consent..", Buttons);
		// At 19 seconds the countdown has not run out; 1.2 more passes the 20 seconds it starts
		// from, and the first scene, overlay_banner, is loaded.
		Host.Wait(19);
		Assert.Equal("consent", Application.loadedLevelName);
		Host.Wait(1.2f);
		Assert.Equal("overlay_banner", Application.loadedLevelName);
	}

	[Fact]
	public void OutsideADebugBuildTheRealLocationDecidesAndNoConsentMeansAnImmediateCountdown()
	{
		// Outside a debug build the debug location is dropped: the Java side receives 0 and a
		// warning is printed.
		Debug.isDebugBuild = false;
		// Entered after the app has run a while: the countdown still counts from the scene's load.
		Host.Wait(5);
		Game.Start("consent");
		Host.Frame();
		Assert.Equal(0, JavaConsent.LastDebugLocation);
		Assert.Contains(printed, p => p.StartsWith("[warning] Debug location"));
		Assert.Contains("production build", Labels);
		Assert.Contains("The game will start in 20 seconds..", Labels);
		Assert.DoesNotContain("Yes, show me relevant ads only", Buttons);
	}

	[Fact]
	public void PrepareRejectsAMissingCallbackOrPublisher()
	{
		Assert.Throws<ArgumentNullException>(() => AdConsentManager.Prepare("pub-1", null, DebugLocation.UseRealUserLocation));
		// Assert.Throws demands the exact type, so an empty publisher must throw ArgumentException
		// itself, while a null callback throws its subclass ArgumentNullException.
		Assert.Throws<ArgumentException>(() => AdConsentManager.Prepare("", i => { }, DebugLocation.UseRealUserLocation));
	}

	[Fact]
	public void ProviderInfoReadsBackWhatItWritesAndSkipsMalformedLines()
	{
		AdProviderInfo a = new AdProviderInfo("7", "Seven", "https://seven.example.org");
		// The input holds a round-tripped entry, a line with no separators, an empty line and a
		// line with a fourth field; only the first and the four-field line come back, so an extra
		// field is ignored rather than rejecting the line.
		AdProviderInfo[] read = AdProviderInfo.Parse(a + "\nbroken line\n\n8|Eight|https://eight.example.org|extra");
		Assert.Equal(new[] { "Seven", "Eight" }, read.Select(p => p.Name));
		Assert.Equal(a.ToString(), read[0].ToString());
		// null input gives an empty array instead of throwing.
		Assert.Empty(AdProviderInfo.Parse(null));
	}

	[Fact]
	public void ABannerPreparesLoadsAndShowsAndFollowsItsComponent()
	{
		Game.Start("separate_banner");
		BannerAd banner = Game.Find<BannerAd>("banner");
		Assert.Equal(1, JavaBanner.Prepared);
		Assert.True(JavaBanner.Showing && BannerManager.IsReady);
		Assert.Equal("SMART_BANNER", JavaBanner.Size);
		// The placement reaches the Java side as a raw code; the test pins its value for this
		// scene's default and, at the end, for OverlayOnTopLeft.
		Assert.Equal(-0x51, JavaBanner.Placement);
		// A second BannerAd has its object destroyed by the next frame while the first keeps
		// showing, so only one banner component stays alive.
		new GameObject("second").AddComponent<BannerAd>();
		Host.Frame();
		Assert.Null(GameObject.Find("second"));
		Assert.True(JavaBanner.Showing);
		// Turning the screen makes the banner prepare again, seen as Prepared going from 1 to 2.
		Screen.orientation = ScreenOrientation.Portrait;
		Host.Frame();
		Assert.Equal(2, JavaBanner.Prepared);
		banner.enabled = false;
		Assert.False(JavaBanner.Showing);
		EngineHost.ApplicationPause(true);
		Assert.True(JavaBanner.Paused);
		EngineHost.ApplicationPause(false);
		Assert.False(JavaBanner.Paused);
		banner.BackgroundColor = new Color(1, 0.5f, 0);
		banner.Placement = BannerManager.BannerPlacement.OverlayOnTopLeft;
		banner.ReInit();
		// Color(1, 0.5, 0) arrives as 0xFF7F00: 0.5 times 255 is 127.5 and ends as 0x7F, so the
		// fraction is dropped rather than rounded.
		Assert.Equal(0xFF7F00, JavaBanner.BackgroundColor);
		Assert.Equal(0x33, JavaBanner.Placement);
	}

	[Fact]
	public void AFailedBannerLoadIsRetriedAfterAMinute()
	{
		Game.Start("overlay_banner");
		Assert.Equal("BANNER", JavaBanner.Size);
		JavaBanner.FailNextLoadWith = (int)BannerManager.AdRequestErrorCode.NoFill;
		BannerAd banner = Game.Find<BannerAd>("banner");
		// Disabling and re-enabling the component starts a new load, and that load is the one set
		// to fail.
		banner.enabled = false;
		banner.enabled = true;
		Assert.False(BannerManager.IsReady);
		int loads = JavaBanner.Loads;
		// 59 seconds after the failure no new load has been made; 1.5 more passes the sixty-second
		// retry, and that load succeeds, so the failure set above applied once.
		Host.Wait(59);
		Assert.Equal(loads, JavaBanner.Loads);
		Host.Wait(1.5f);
		Assert.Equal(loads + 1, JavaBanner.Loads);
		Assert.True(BannerManager.IsReady);
	}

	[Fact]
	public void TheInterstitialOpensOnlyWhenLoadedAndItsDelayHasPassedAndThenReloads()
	{
		Game.Start("interstitial");
		InterstitialAd ad = Game.Find<InterstitialAd>("interstitial");
		Assert.True(JavaInterstitial.Loads >= 1);
		Host.Frame();
		int loads = JavaInterstitial.Loads;
		Host.Click("Show_Interstitial");
		Assert.Equal(1, JavaInterstitial.Opened);
		Assert.Equal(loads + 1, JavaInterstitial.Loads);
		// After an opening, the caption shows the remaining delay, and clicking it does not open
		// another ad.
		Assert.Contains("Not ready (9sec)", Buttons);
		Host.Click("Not_ready_(9sec)");
		Assert.Equal(1, JavaInterstitial.Opened);
		ad.enabled = false;
		ad.enabled = true;
		// Re-enabling the component asks for one more load.
		Assert.Equal(loads + 2, JavaInterstitial.Loads);
		// An opened ad is used up until the reload that its closing asks for.
		InterstitialManager.OpenInterstitial();
		Assert.Equal(2, JavaInterstitial.Opened);
		Assert.False(InterstitialManager.IsReady);
		Host.Frame();
		Assert.True(InterstitialManager.IsReady);
	}

	[Fact]
	public void AnInterstitialSetToOpenWhenReadyOpensByItself()
	{
		Game.Start("interstitial");
		InterstitialAd ad = Game.Find<InterstitialAd>("interstitial");
		// A zero delay leaves loading as the only condition for the ad to open by itself.
		ad.MinDelayBetweenInterstitials = 0;
		ad.OpenAutomaticallyWhenReady = true;
		Host.Frame();
		Assert.Equal(1, JavaInterstitial.Opened);
	}

	[Fact]
	public void TheInterstitialsButtonsOpenTheDemoScenes()
	{
		Game.Start("interstitial");
		Host.Frame();
		Host.Click("Open_Overlay_Banner_Scene");
		Assert.Equal("overlay_banner", Application.loadedLevelName);
		Host.Click("Open_Separate_Banner_Scene");
		Assert.Equal("separate_banner", Application.loadedLevelName);
		// Across the two scene loads exactly one InterstitialAd exists, so the object carried
		// between scenes is not duplicated.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<InterstitialAd>());
	}

	[Fact]
	public void ImmersiveModeIsPreparedOnceKeptAcrossScenesAndFollowsTheApp()
	{
		Game.Start("consent");
		Assert.Equal(1, com.belrevik.googleplayservices.AppManager.Prepared);
		Assert.True(com.belrevik.googleplayservices.AppManager.ImmersiveMode);
		// Starting the same scene again must neither add a second ImmersiveMode nor prepare the
		// Java side a second time.
		Game.Start("consent");
		Host.Frame();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ImmersiveMode>());
		Assert.True(com.belrevik.googleplayservices.AppManager.ImmersiveMode);
		Assert.Equal(1, com.belrevik.googleplayservices.AppManager.Prepared);
		ImmersiveMode mode = UnityEngine.Object.FindObjectsOfType<ImmersiveMode>()[0];
		mode.enabled = false;
		Assert.False(com.belrevik.googleplayservices.AppManager.ImmersiveMode);
		// Resuming the app switches immersive mode back on even though the component was disabled.
		EngineHost.ApplicationPause(false);
		Assert.True(com.belrevik.googleplayservices.AppManager.ImmersiveMode);
	}

	[Fact]
	public void TheFpsDisplayCountsFramesPerInterval()
	{
		Game.Start("consent");
		Host.Wait(2);
		// Two seconds of frames must measure between 28 and 34 fps, and that same number is drawn
		// as a label.
		Assert.InRange(ShowRealFPS.FPS, 28, 34);
		Assert.Contains(ShowRealFPS.FPS + " fps", GUI.LastLabels);
	}
}
