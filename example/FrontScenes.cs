/*
 * Builds the front scenes entirely in code. Each public method creates the GameObjects of one
 * scene and fills the serialized fields of that scene's controller, so the controller finds its
 * references already set. GUI elements are placed by screen fraction with Kit's placeholder art,
 * and menu texts go through Kit.Button so each caption carries its German alternative. MainMenu is
 * the largest: it assembles the menu panels, adds one view entry per car in GlobalInit.CarStates,
 * then calls UiHelpers. UiHelpers registers resources with EngineHost under the paths the UI
 * builders are told to look in, and writes a small promo folder under persistentDataPath.
 */
using System.Linq;
using UnityEngine;
using static Kit;

/// <summary>The game's scenes up to the level: logo, policy, loaders and the main menu.</summary>
public static class FrontScenes
{
	/// <summary>
	/// Everything hangs on one teaser object. The icon, glow and both effect textures share the
	/// centre point (0.5, 0.6), and the two type lines sit lower at (0.5, 0.3).
	/// </summary>
	public static void Logo()
	{
		GameObject teaser = Go("teaser");
		WsLogoController logo = teaser.AddComponent<WsLogoController>();
		logo.Icon = GuiTex("logo_icon", 0.5f, 0.6f, 128, 128);
		logo.Glow = GuiTex("logo_glow", 0.5f, 0.6f, 160, 160);
		logo.FxA = GuiTex("logo_fxA", 0.5f, 0.6f, 256, 64);
		logo.FxB = GuiTex("logo_fxB", 0.5f, 0.6f, 256, 64);
		logo.TypeA = GuiTex("logo_typeA", 0.5f, 0.3f, 300, 40);
		logo.TypeB = GuiTex("logo_typeB", 0.5f, 0.3f, 300, 40);
		// The two glow colours are the same grey and differ only in alpha, 0 against 0.5.
		logo.GlowColA = new Color(0.5f, 0.5f, 0.5f, 0);
		logo.GlowColB = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		// A 3 s tone that starts on awake and does not loop. GetAudioData goes on the
		// AudioSource's own object, not on the teaser.
		logo.Audio = Sound("logo_music", null, 3, true);
		logo.Audio.gameObject.AddComponent<GetAudioData>();
		// TeaserController is added last, after every logo field is filled in.
		teaser.AddComponent<TeaserController>();
	}

	public static void Policy()
	{
		GameObject cam = Go("policy_camera");
		// Tagged MainCamera so that Camera.main resolves to this camera.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The base panel is kept in no field, so it stays visible while the textures below are
		// disabled.
		GuiTex("base", 0.5f, 0.55f, 600, 300);
		PolicyController p = cam.AddComponent<PolicyController>();
		p.Headline = GuiTex("policy_headline", 0.5f, 0.93f, 400, 30);
		p.Header = GuiTex("policy_header", 0.5f, 0.86f, 400, 20);
		p.ScrollBar = GuiTex("policy_scrollbar", 0.5f, 0.55f, 8, 280);
		p.ScrollBucket = GuiTex("policy_bucket", 0.5f, 0.55f, 12, 40);
		p.ScrollBackground = GuiTex("policy_scroll_bg", 0.5f, 0.55f, 600, 300);
		// The text starts empty and, after the anchor change, hangs down and to the right from
		// (0.14, 0.82).
		p.txField = GuiText("policy_text", 0.14f, 0.82f, "");
		p.txField.anchor = TextAnchor.UpperLeft;
		p.txField.fontSize = 12;
		p.Agree = GuiTex("policy_agree", 0.5f, 0.1f, 140, 40);
		p.Info = GuiTex("policy_info", 0.5f, 0.1f, 140, 40);
		// Every policy texture starts hidden. txField and the base panel are not in this list and
		// stay enabled.
		foreach (GUITexture t in new[] { p.Headline, p.Header, p.ScrollBar, p.ScrollBucket, p.ScrollBackground, p.Agree, p.Info }) t.enabled = false;
	}

	/// <summary>A loading screen: its caption counts up, a spinner turns, then the level loads.</summary>
	public static void Loader(string levelToLoad, bool applyQuality, bool levelLoader)
	{
		// UnloadAll is always set, while isLevelLoader and CnVac both take the same levelLoader
		// flag through the chained assignment.
		LoadingController l = Go("loading").AddComponent<LoadingController>();
		l.LevelToLoad = levelToLoad;
		l.UnloadAll = true;
		l.applyQualityLevel = applyQuality;
		l.isLevelLoader = l.CnVac = levelLoader;
		l.caption = new LoadingController.Caption { English = "Loading", German = "Lade", French = "Chargement", Russian = "" };
		// All three font sizes share the single BlankFont instance.
		l.FontLD = l.FontMD = l.FontHD = BlankFont;
		RotGuiTest spinner = Go("spinner").AddComponent<RotGuiTest>();
		// The spinner gets a 48 px icon for low resolution and a 103 px one for high, the same
		// pair of sizes the menu's hint button uses.
		spinner.ProgressIconLD = Tex("progress_ld", 48, 48);
		spinner.ProgressIconHD = Tex("progress_hd", 103, 103);
	}

	public static void MainMenu()
	{
		// The camera starts at (0, 3, -10), the same spot as entry 0's camera point.
		GameObject cam = Go("menu_camera", null, 0, 3, -10);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// An 8 s looping tone that plays on awake and is tagged Music. The object keeps the name
		// menu_music, which the lookup below depends on.
		Sound("menu_music", null, 8, true, true).tag = "Music";
		MainMenuController m = cam.AddComponent<MainMenuController>();
		m.Version = 1.2f;
		m.BlendInOffset = 0.05f;
		m.MenuOutTime = 0.3f;
		m.camTarget = Go("menu_camTarget").transform;
		// GameObject.Find looks the object up by the name Sound gave it, so renaming either side
		// breaks this lookup.
		m.Music = GameObject.Find("menu_music").audio;

		// The four main buttons share x 0.2 and step down 0.1 from y 0.7. The two Hud elements sit
		// at x 0.85 and start outside the screen, as Kit.Hud's default blend mode sets.
		m.mainMenu = new MainMenuController.MainMenuProps
		{
			Start = Button("main_start", 0.2f, 0.7f, "Start"),
			Options = Button("main_options", 0.2f, 0.6f, "Options"),
			Credits = Button("main_credits", 0.2f, 0.5f, "Credits"),
			Exit = Button("main_exit", 0.2f, 0.4f, "Exit"),
			Version = GuiText("main_version", 0.5f, 0.03f, ""),
			More = Hud("main_more", 0.85f, 0.3f).guiTexture,
			Fakkebuk = Hud("main_facebook", 0.85f, 0.15f).guiTexture,
			AdSet = GuiTex("main_adsettings", 0.95f, 0.93f, 40, 40),
		};
		// The version GUIText is created empty and starts disabled.
		m.mainMenu.Version.enabled = false;

		// Each row pairs a label at x 0.2 with its switch at x 0.55, with rows 0.1 apart from 0.85
		// down to 0.25. A switch gets one caption alternative per state, in the order listed;
		// quality, for example, gets four.
		m.optionMenu = new MainMenuController.OptionsMenuProps
		{
			SoundFx = Button("opt_sound", 0.2f, 0.85f, "Sound"),
			SoundFxSwitch = Button("opt_sound_switch", 0.55f, 0.85f, "Off", "On"),
			MusicMenu = Button("opt_music", 0.2f, 0.75f, "Music"),
			MusicMenuSwitch = Button("opt_music_switch", 0.55f, 0.75f, "Off", "On"),
			Quality = Button("opt_quality", 0.2f, 0.65f, "Quality"),
			QualitySwitch = Button("opt_quality_switch", 0.55f, 0.65f, "Low", "Normal", "High", "Ultra"),
			MirrorHud = Button("opt_mirror", 0.2f, 0.55f, "Mirror HUD"),
			MirrorHudSwitch = Button("opt_mirror_switch", 0.55f, 0.55f, "Off", "On"),
			InputType = Button("opt_input", 0.2f, 0.45f, "Steering"),
			InputTypeSwitch = Button("opt_input_switch", 0.55f, 0.45f, "Wheel", "Tilt", "Buttons"),
			AutoRev = Button("opt_autorev", 0.2f, 0.35f, "Auto reverse camera"),
			AutoRevSwitch = Button("opt_autorev_switch", 0.55f, 0.35f, "Off", "On"),
			SetControlSize = Button("opt_controlsize", 0.2f, 0.25f, "Control sizes"),
			Back = Button("opt_back", 0.2f, 0.12f, "Back"),
		};

		SetupControlSizes sizes = Go("controlsizes").AddComponent<SetupControlSizes>();
		// Each emulated button pairs a texture and a text centred on the same screen point.
		sizes.ButtonScaleButtons = new SetupControlSizes.EmulatedUiButton { Graphic = GuiTex("size_buttons", 0.6f, 0.7f, 240, 60), Message = GuiText("size_buttons_text", 0.6f, 0.7f, "") };
		sizes.ButtonScaleWheel = new SetupControlSizes.EmulatedUiButton { Graphic = GuiTex("size_wheel", 0.6f, 0.5f, 240, 60), Message = GuiText("size_wheel_text", 0.6f, 0.5f, "") };
		sizes.Gas = GuiTex("size_gas", 0.9f, 0.2f, 112, 112);
		sizes.Brake = GuiTex("size_brake", 0.75f, 0.15f, 112, 112);
		sizes.Reverse = GuiTex("size_reverse", 0.9f, 0.45f, 112, 112);
		sizes.Wheel = new SetupControlSizes.EmulatedSteerWheel { texture = Tex("size_wheel_tex", 240, 240) };
		// The control-size panel carries the SetupControlSizes component itself as its Node.
		m.controlMenu = new MainMenuController.ControlSizeMenuProps { Back = Button("ctl_back", 0.2f, 0.12f, "Back"), Node = sizes };

		m.creditsMenu = new MainMenuController.CreditsMenuProps
		{
			header = Button("cr_header", 0.3f, 0.85f, "Made by"),
			names = Button("cr_names", 0.3f, 0.75f, "The studio"),
			stHeader = Button("cr_st_header", 0.3f, 0.6f, "Thanks to"),
			stNames = Button("cr_st_names", 0.3f, 0.5f, "Everyone who played"),
			disclaimer = Button("cr_disclaimer", 0.3f, 0.35f, "All cars are fictional."),
			back = Button("cr_back", 0.2f, 0.12f, "Back"),
			logoA = GuiTex("cr_logoA", 0.7f, 0.8f, 64, 64),
			logoB = GuiTex("cr_logoB", 0.7f, 0.6f, 64, 64),
			logoC = GuiTex("cr_logoC", 0.7f, 0.4f, 64, 64),
		};

		// The start button's second caption keeps its trailing space because the German table is
		// keyed on "Locked " exactly. Without the space, De finds no entry.
		m.carSelectionMenu = new MainMenuController.SelectionMenuProps
		{
			carName = Button("car_name", 0.5f, 0.85f, "Car"),
			next = Button("car_next", 0.85f, 0.5f, ">"),
			previous = Button("car_previous", 0.15f, 0.5f, "<"),
			start = Button("car_start", 0.5f, 0.2f, "Start", "Locked "),
			back = Button("car_back", 0.15f, 0.1f, "Back"),
			rankBase = Hud("car_rank", 0.5f, 0.7f),
		};

		// Only the underlay uses BlendMode.None. The two rank elements sit 0.15 below their
		// buttons.
		m.difficultyMenu = new MainMenuController.DifficultyMenuProps
		{
			title = Button("diff_title", 0.5f, 0.85f, "Difficulty"),
			easy = Button("diff_easy", 0.35f, 0.5f, "Easy"),
			normal = Button("diff_normal", 0.65f, 0.5f, "Normal"),
			back = Button("diff_back", 0.15f, 0.1f, "Back"),
			underlay = Hud("diff_underlay", 0.5f, 0.5f, HudElement.PositionProp.BlendMode.None),
			rankEasy = Hud("diff_rank_easy", 0.35f, 0.35f),
			rankNormal = Hud("diff_rank_normal", 0.65f, 0.35f),
		};

		// The six mission buttons form a 3 x 2 grid: x 0.3, 0.5 and 0.7 on rows y 0.65 and 0.35.
		// The overlay is only an 8 x 8 texture.
		m.MissionMenu = new MainMenuController.MissionMenuProps
		{
			overlay = Tex("missions_overlay", 8, 8),
			name = Button("mis_name", 0.5f, 0.9f, "Missions"),
			back = Button("mis_back", 0.15f, 0.1f, "Back"),
			previous = Button("mis_previous", 0.1f, 0.5f, "<"),
			next = Button("mis_next", 0.9f, 0.5f, ">"),
			mButtonA = Mission("A", 0.3f, 0.65f), mButtonB = Mission("B", 0.5f, 0.65f), mButtonC = Mission("C", 0.7f, 0.65f),
			mButtonD = Mission("D", 0.3f, 0.35f), mButtonE = Mission("E", 0.5f, 0.35f), mButtonF = Mission("F", 0.7f, 0.35f),
		};

		// Entry 0 is the main-menu view; then one entry a car, parked at its store point.
		m.entry = new MainMenuController.EntryProps[GlobalInit.CarStates.Length + 1];
		// Entry 0 looks from (0, 3, -10) at (0, 1, 0). That is near the origin, where no car is
		// parked, since Entry starts the cars at x 10.
		m.entry[0] = new MainMenuController.EntryProps { name = "menu", CamPos = Go("view_menu_cam", null, 0, 3, -10).transform, TarPos = Go("view_menu_target", null, 0, 1, 0).transform };
		// Car i becomes entry i + 1 and so sits at x = 10 * (i + 1). With three cars the entries
		// are the menu view, then cars at x 10, 20 and 30.
		for (int i = 0; i < GlobalInit.CarStates.Length; i++) m.entry[i + 1] = Entry(GlobalInit.CarStates[i].Name, i);
		m.CarMat = new MainMenuController.CarMaterials { Body = Mat("car_body"), Lights = Mat("car_lights"), Shadow = Mat("car_shadow"), Wheel = Mat("car_wheel"), Hidden = Mat("hidden") };

		// UiHelpers runs after mainMenu is assigned because it parents the promo object under
		// mainMenu.More and reads that same field.
		UiHelpers(m);

		// The notice that the first start shows; it closes itself when clicked.
		EngineHost.AddResource("Prefabs/notice_quality", EngineHost.Prefab(() =>
		{
			// The notice is 400 x 200 px at the screen centre. ClickThruTip sits on the texture's
			// own object, which is what the factory returns.
			GUITexture notice = GuiTex("notice_quality", 0.5f, 0.5f, 400, 200);
			notice.gameObject.AddComponent<ClickThruTip>();
			return notice.gameObject;
		}));
	}

	/// <summary>The menu's art and effects, taken from Resources by size mode and language.</summary>
	static void UiHelpers(MainMenuController m)
	{
		// Background and title are registered for all three size modes. The flag is registered
		// only in LD, for English and German, matching the flag builder's Low capability and
		// language check.
		foreach (string mode in new[] { "_LD", "_MD", "_HD" })
		{
			EngineHost.AddResource("UI/Menu/background" + mode, Tex("background" + mode, 8, 8));
			EngineHost.AddResource("UI/Menu/title" + mode, new Font { name = "title" + mode });
		}
		foreach (string language in new[] { "_EN", "_DE" })
			EngineHost.AddResource("UI/Menu/flag_LD" + language, Tex("flag_LD" + language, 32, 20));
		// UI/Global/fallback is registered once, outside both loops.
		EngineHost.AddResource("UI/Global/fallback", Tex("fallback", 16, 16));

		GameObject background = Go("menu_background");
		background.transform.localScale = new Vector3(0, 0, 1);
		UiTextureBuilder bg = background.AddComponent<UiTextureBuilder>();
		bg.SubPath = "Menu"; bg.TexName = "background"; bg.Capable = UiTextureBuilder.Capabilities.LowMedHigh;
		bg.Stretch = UiTextureBuilder.StretchMode.FullScreen; bg.AnchorAt = UiTextureBuilder.Anchors.BottomLeft;
		// The flag sits at z 2, one above the z 1 that Kit gives GUI elements, near the
		// bottom-left corner it is anchored to.
		GameObject flag = Go("menu_flag", null, 0.05f, 0.05f, 2);
		flag.transform.localScale = new Vector3(0, 0, 1);
		UiTextureBuilder fl = flag.AddComponent<UiTextureBuilder>();
		fl.SubPath = "Menu"; fl.TexName = "flag"; fl.Capable = UiTextureBuilder.Capabilities.Low; fl.LanguageCheck = true; fl.AnchorAt = UiTextureBuilder.Anchors.BottomLeft;
		UiTextBuilder title = Go("menu_title", null, 0.5f, 0.95f, 2).AddComponent<UiTextBuilder>();
		title.SubPath = "Menu"; title.FontName = "title"; title.AdoptToSize = UiTextBuilder.AdoptSizeMode.LdMdHd;
		title.guiText.text = "CAR PARKING";

		// The 1024 x 512 splash sits on the bottom edge at y 0.
		GUITexture splash = GuiTex("menu_splash", 0.5f, 0, 1024, 512);
		splash.gameObject.AddComponent<TexToFit>();
		splash.gameObject.AddComponent<UiFade>().DestroyCompletely = true;
		GUITexture hint = GuiTex("menu_hint", 0.1f, 0.9f, 8, 8);
		HudTexButton hb = hint.gameObject.AddComponent<HudTexButton>();
		hb.texture = new HudTexButton.TextureProp { LD = Tex("hint_ld", 48, 48), HD = Tex("hint_hd", 103, 103) };
		// The HudTexButton repeats the texture's position (0.1, 0.9) in its own PositionProp, at
		// zOrder 3, above the Hud elements' 2 and the buttons' 1.
		hb.position = new HudTexButton.PositionProp { x = 0.1f, y = 0.9f, zOrder = 3 };
		hb.MirrorAblility = true;
		GuiTex("menu_ad_banner", 0, 0, 8, 8).gameObject.AddComponent<TempAdController>().infoFont = BlankFont;
		UiShwubble slide = GuiTex("menu_slide", 0.5f, 0.8f, 300, 30).gameObject.AddComponent<UiShwubble>();
		slide.StartPosition = -0.5f;

		// The cross-promotion image: its path and picture lie in the example's own data folder.
		string dir = System.IO.Path.Combine(Application.persistentDataPath, "promo");
		// CreateDirectory does nothing when the folder exists. The two writes below replace both
		// files on every MainMenu call, so the folder always matches this code.
		System.IO.Directory.CreateDirectory(dir);
		// ad.txt holds only the image's file name, relative to the folder.
		System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "ad.txt"), "promo.png");
		// The image is the 512 x 256 header that Png builds.
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, "promo.png"), Png(512, 256));
		// A child of the More button, so that the image placed at the button flies in with it.
		wsSuperAd ad = Go("menu_superad", m.mainMenu.More.transform).AddComponent<wsSuperAd>();
		ad.ReferenceField = m.mainMenu.More;
		// ca is the file URI of ad.txt. caa is the folder's URI with a trailing slash, so
		// appending the name read from ad.txt gives the URI of promo.png in the same folder.
		ad.ca = new System.Uri(System.IO.Path.Combine(dir, "ad.txt")).AbsoluteUri;
		ad.caa = new System.Uri(dir).AbsoluteUri + "/";
		// ad.cla and the menu's lac are given the same GameScenes.Stats reference, which the
		// level's lga also receives in WorldScene.
		ad.cla = m.lac = GameScenes.Stats;
	}

	/// <summary>The header of a PNG image of that size; the stand-in reads no pixels.</summary>
	public static byte[] Png(int w, int h)
	{
		// The header is 29 bytes. Offsets 16 to 23 are zero here and filled below; every other
		// byte stays fixed.
		byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0 };
		// Each size is written big-endian over four bytes, and each cast keeps the low 8 bits of
		// its shift. For example, w = 512 gives 0, 0, 2, 0 and h = 256 gives 0, 0, 1, 0.
		png[16] = (byte)(w >> 24); png[17] = (byte)(w >> 16); png[18] = (byte)(w >> 8); png[19] = (byte)w;
		png[20] = (byte)(h >> 24); png[21] = (byte)(h >> 16); png[22] = (byte)(h >> 8); png[23] = (byte)h;
		return png;
	}

	/// <summary>
	/// Builds one mission button at (x, y, 3). It gets a child number text showing the slot letter,
	/// glow and lock textures parented to it, and four medal textures.
	/// </summary>
	static ComplexButton Mission(string slot, float x, float y)
	{
		GameObject g = Go("mission_" + slot, null, x, y, 3);
		ComplexButton b = g.AddComponent<ComplexButton>();
		GUIText num = Go("mission_" + slot + "_num", g.transform).AddComponent<GUIText>();
		num.fontSize = 32;
		b.count = new ComplexButton.Count
		{
			element = num, caption = slot, fontLD = BlankFont, fontHD = BlankFont, colorEnabled = Color.white, colorDisabled = Color.grey,
			glow = GuiTex("mission_" + slot + "_glow", x, y, 100, 100, g.transform), glowSizeInPx = new Vector2(215, 215), glowRecolor = Color.yellow,
			Locked = GuiTex("mission_" + slot + "_lock", x, y, 32, 32, g.transform),
		};
		string[] medals = { "bronze", "silver", "gold", "perfect" };
		// The lock starts hidden.
		b.count.Locked.enabled = false;
		b.rank = new ComplexButton.Ranking
		{
			elements = medals.Select((md, i) =>
			{
				// Medals sit 0.1 below the button, in columns by i % 3: bronze at x - 0.05, silver
				// at x, gold at x + 0.05. Perfect (i = 3) wraps back to x - 0.05.
				GUITexture t = GuiTex("mission_" + slot + "_" + md, x - 0.05f + 0.05f * (i % 3), y - 0.1f, 24, 24, g.transform);
				// Only bronze, silver and gold get an Animation, each with an LD and an HD clip;
				// the first, LD, becomes the default.
				if (i < 3) Anim(t.gameObject, 0.5f, "ld_rank_" + md, "hd_rank_" + md);
				return t;
			}).ToArray(),
			baseGraphics = new ComplexButton.Ranking.BaseGraphic { graphicLD = Tex("star_ld"), disabledLD = Tex("star_off_ld"), graphicHD = Tex("star_hd"), disabledHD = Tex("star_off_hd") },
			goldGraphics = new ComplexButton.Ranking.GoldGraphic { graphicLD = Tex("gold_ld"), disabledLD = Tex("gold_off_ld"), graphicHD = Tex("gold_hd"), disabledHD = Tex("gold_off_hd") },
			superGraphics = new ComplexButton.Ranking.SuperGraphic { graphicLD = Tex("perfect_ld", 48, 48), graphicHD = Tex("perfect_hd", 103, 103) },
		};
		return b;
	}

	/// <summary>
	/// Parks each car 10 units apart along x, away from entry 0 at the origin: index 0 gives x 10,
	/// index 2 gives x 30. The spawn point is 1 above the car and the store point 50 below. The
	/// camera sits at (x, 2, -6) looking at (x, 0.5, 0).
	/// </summary>
	static MainMenuController.EntryProps Entry(string car, int index)
	{
		float x = 10 * (index + 1);
		GameObject visual = Go("menu_car_" + car, null, x, 0, 0);
		Rigidbody rb = visual.AddComponent<Rigidbody>();
		MeshRenderer body = Mesh("body", visual.transform), lights = Mesh("lights", visual.transform), shadow = Mesh("shadow", visual.transform);
		return new MainMenuController.EntryProps
		{
			name = car, visual = visual, rigidbody = rb, shadow = shadow.transform,
			spawnPoint = Go("spawn_" + car, null, x, 1, 0).transform, storePoint = Go("store_" + car, null, x, -50, 0).transform,
			CamPos = Go("cam_" + car, null, x, 2, -6).transform, TarPos = Go("target_" + car, null, x, 0.5f, 0).transform,
			rBody = body, rLights = lights, rShadow = shadow,
			rWheels = Enumerable.Range(0, 4).Select(w => (Renderer)Mesh("wheel" + w, visual.transform)).ToArray(),
			BodyTex = Tex(car + "_body"), AlphaTex = Tex(car + "_alpha"), WheelTex = Tex(car + "_wheel"),
		};
	}
}
