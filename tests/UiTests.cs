/*
 * Checks the UI building blocks in the main menu and in a level. It covers texture and font choice
 * by screen size and language, placement and mirroring, fades and slides, the level clock, the
 * promotion image fetched from a local Server, and the stats requests. Network tests set the
 * component's URLs to the Server before the first frame that uses them and wait on the server's
 * request log, since fetches finish on their own time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests
{
	public UiTests() { Game.Fresh(); }

	/// <summary>
	/// Unlike the front-end helper it always resets ranks and does not wait for the menu.
	/// </summary>
	static void Menu()
	{
		PlayerPrefs.SetInt("YouKnowAboutQuality", 1);
		GlobalInit.GameState.setRankRESET();
		Game.Start("mainmenu");
	}

	[Theory]
	[InlineData(800, 480, "_LD")]
	[InlineData(1280, 800, "_MD")]
	[InlineData(1920, 1080, "_HD")]
	public void BuildersTakeTheirArtBySizeModeAndPlaceIt(int w, int h, string mode)
	{
		Screen.width = w; Screen.height = h;
		Menu();
		Host.Frame();
		GUITexture bg = Game.Find<GUITexture>("menu_background");
		Assert.Equal("background" + mode, bg.texture.name);
		Assert.Equal(new Rect(0, 0, w, h).ToString(), bg.pixelInset.ToString());
		Assert.Equal("title" + mode, Game.Find<GUIText>("menu_title").font.name);
		// The text builder removes itself once it has set the font.
		Assert.Null(GameObject.Find("menu_title").GetComponent<UiTextBuilder>());
		Assert.Equal("flag_LD_EN", Game.Find<GUITexture>("menu_flag").texture.name);
	}

	[Fact]
	public void TheFlagFollowsTheLanguageAndAMissingTextureFallsBack()
	{
		Application.systemLanguage = SystemLanguage.German;
		Menu();
		Assert.Equal("flag_LD_DE", Game.Find<GUITexture>("menu_flag").texture.name);
		GameObject missing = new GameObject("menu_missing", typeof(GUITexture));
		// Inactive while its fields are set, so the builder runs only at activation. A texture
		// that cannot be found becomes the 16×16 "fallback" anchored at the bottom left.
		missing.SetActive(false);
		UiTextureBuilder builder = missing.AddComponent<UiTextureBuilder>();
		builder.SubPath = "Menu"; builder.TexName = "missing"; builder.AnchorAt = UiTextureBuilder.Anchors.BottomLeft;
		missing.SetActive(true);
		Assert.Equal("fallback", missing.guiTexture.texture.name);
		Assert.Equal(new Rect(0, 0, 16, 16).ToString(), missing.guiTexture.pixelInset.ToString());
	}

	[Fact]
	public void HelpersFitMirrorAndLabelTheirTextures()
	{
		GlobalInit.Setting.MirrorHud = 1;
		Menu();
		Host.Frame();
		Assert.Equal(new Rect(-400, 40, 800, 400).ToString(), Game.Find<GUITexture>("menu_splash").pixelInset.ToString());
		Assert.Equal(0.9f, GameObject.Find("menu_hint").transform.position.x, 3);
		Assert.Equal(new Rect(-24, -24, 48, 48).ToString(), Game.Find<GUITexture>("menu_hint").pixelInset.ToString());
		Assert.Equal(48f, Game.Find<GUITexture>("menu_ad_banner").pixelInset.height);
		Assert.Equal("Ad-Size in width*height: 800px X 48px", Game.Find<GUIText>("adInfo").text);
		// A button of the same font in its own colour leaves the others' colour as it is.
		Kit.Button("menu_red", 0.5f, 0.5f, "Red").fonts.CustomColor = Color.red;
		Host.Frame();
		Assert.Equal(Color.red, Game.Find<GUIText>("menu_red").material.color);
		// The green channel of 1 shows the start button did not turn red.
		Assert.Equal(1f, Game.Find<GUIText>("main_start").material.color.g);
	}

	[Fact]
	public void FadesAndSlidesRunAndQueueTheLastOrder()
	{
		Menu();
		Host.Frame();
		GUITexture splash = Game.Find<GUITexture>("menu_splash");
		Transform slide = GameObject.Find("menu_slide").transform;
		// The slide starts at x -0.5 and ends at 0.5. Halfway through the splash fade its alpha is
		// between 0.1 and 0.4.
		Assert.Equal(-0.5f, slide.position.x, 2);
		Host.Wait(0.5f);
		Assert.True(splash.color.a > 0.1f && splash.color.a < 0.4f);
		Assert.True(slide.position.x > -0.5f && slide.position.x < 0.5f);
		UiShwubble s = slide.GetComponent<UiShwubble>();
		// An order given while one is running is queued, and only the last one (in) runs after the
		// first finishes.
		s.shwubbleOut();
		s.shwubbleIn();
		Host.Wait(0.6f);
		Assert.True(GameObject.Find("menu_splash") == null);
		// The queued order starts again from the start position once the first slide is done.
		Assert.True(slide.position.x < 0);
		Host.Wait(1);
		Assert.True(s.FinalPos);
		Assert.Equal(0.5f, slide.position.x, 2);
		// A local slide under a parent at x 0.2 ends where the element stood, then removes itself.
		Transform parent = new GameObject("slide_parent").transform;
		parent.position = new Vector3(0.2f, 0, 0);
		UiShwubble local = new GameObject("slide_local").AddComponent<UiShwubble>();
		local.transform.parent = parent;
		local.transform.position = new Vector3(0.7f, 0.5f, 0);
		local.AnimateLocal = local.DestroyOnTarget = true;
		local.AutomaticStart = false;
		Host.Wait(1.2f);
		// Set as not automatic, it still ends at its world x 0.7 after 1.2 seconds and removes its
		// component.
		Assert.Equal(0.7f, local.transform.position.x, 3);
		Assert.Null(GameObject.Find("slide_local").GetComponent<UiShwubble>());
	}

	[Fact]
	public void TheLevelClockShowsDifficultyMissionAndTime()
	{
		Level.Start(1, 3, true);
		Host.Wait(2.1f);
		Assert.StartsWith("[EASY] [3] 00:00:02", Game.Find<GUIText>("showtime").text);
	}

	[Fact]
	public void ThePromotionImageIsFetchedCachedShownAndClickedOnce()
	{
		using (Server server = new Server())
		{
			server.Answer("/ad.txt", "promo.png");
			server.Answers["/promo.png"] = FrontScenes.Png(200, 100);
			server.Answer("/log", "ok");
			wsSuperAd ad = Start(server.Url + "ad.txt", server);
			Assert.True(Game.Until(() => ad.displayTex != null, 10));
			Assert.Equal(200, ad.displayTex.texture.width);
			// The 200×100 image is shown at 93×47, placed just to the left of and below the
			// reference field.
			Assert.Equal(new Rect(-93, ad.ReferenceField.pixelInset.y - 49, 93, 47).ToString(), ad.displayTex.pixelInset.ToString());
			Vector2 p = ad.displayTex.GetScreenRect().center;
			Host.ClickAt(p);
			// The second click is ignored: only one URL opens, and the image click is logged once.
			Host.ClickAt(p);
			Assert.Single(EngineHost.OpenedUrls);
			Assert.Contains("play.google.com", EngineHost.OpenedUrls[0]);
			Assert.True(Game.Until(() => server.Count("action=AdImage") == 1, 10));

			// The second run reads the text file again but takes the image from the cache, so
			// "/promo.png" is fetched once.
			ad = Start(server.Url + "ad.txt", server);
			Assert.True(Game.Until(() => ad.displayTex != null, 10));
			Assert.Equal(1, server.Count("/promo.png"));
		}
	}

	[Theory]
	[InlineData("missing.txt", "/missing.txt")]
	[InlineData("ad.txt", "/missing.png")]
	public void AFailedFetchOfTheTextOrTheImageIsRetriedAfterSixSeconds(string text, string failing)
	{
		using (Server server = new Server())
		{
			server.Answer("/ad.txt", "missing.png");
			wsSuperAd ad = Start(server.Url + text, server);
			Assert.True(Game.Until(() => server.Count(failing) == 1, 10));
			Host.Wait(5);
			Assert.Equal(1, server.Count(failing));
			Assert.True(Game.Until(() => server.Count(failing) == 2, 3));
			Assert.Null(ad.displayTex);
		}
	}

	/// <summary>
	/// Opens the menu and points the ad component at the given text URL, the server root and its
	/// log path before it fetches.
	/// </summary>
	static wsSuperAd Start(string ca, Server server)
	{
		Menu();
		wsSuperAd ad = Game.Find<wsSuperAd>("menu_superad");
		ad.ca = ca; ad.caa = server.Url; ad.cla = server.Url + "log";
		return ad;
	}

	[Fact]
	public void LevelStatesAndMenuActionsReachTheirUrl()
	{
		using (Server server = new Server())
		{
			server.Answer("/stats", "ok");
			GameScenes.Stats = server.Url + "stats";
			LevelController level = Level.Start(1, 2, false);
			Input.ReleaseKey(KeyCode.Escape);
			Host.Frame();
			Host.Click("pause_exit");
			Assert.True(Game.Until(() => server.Count("state=Cancel") == 1, 10));
			// Starting a level sends car, mission and difficulty (easy=0 for normal). Leaving
			// through pause sends a Cancel state.
			Assert.Contains("/stats?state=Start&car=1&mission=2&easy=0", server.Requests);
			// The request object is removed once its request is done.
			Assert.True(Game.Until(() => GameObject.Find("BackgroundRequest") == null, 3));

			Menu();
			MainMenuController m = Game.Find<MainMenuController>("menu_camera");
			Game.Until(() => m.mainMenu.active, 5);
			Host.Click("main_facebook");
			Assert.True(Game.Until(() => server.Count("action=Fasche") == 1, 10));
		}
	}
}
