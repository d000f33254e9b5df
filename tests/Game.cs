using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// The engine stand-in is one per process, so the tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes on a fresh engine and a fresh data folder.</summary>
public static class Game
{
	public static void Fresh(bool ads = false)
	{
		EngineHost.Reset();
		EngineHost.Print = s => { };
		Contacts.Reset();
		GameScenes.Stats = string.Empty;
		Screen.width = 800; Screen.height = 480;
		Time.timeScale = 1;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "parking-tests", Guid.NewGuid().ToString("N"));
		if (ads) AdScenes.Register(); else GameScenes.Register();
		// The Java side keeps its state for the process; each test starts it anew.
		com.belrevik.googleplayservices.AppManager.free();
		com.belrevik.googleplayservices.BannerManager.free();
		com.belrevik.googleplayservices.BannerManager.Loads = com.belrevik.googleplayservices.BannerManager.Prepared = 0;
		com.belrevik.googleplayservices.InterstitialManager.free();
		com.belrevik.googleplayservices.InterstitialManager.Loads = com.belrevik.googleplayservices.InterstitialManager.Opened = 0;
		UnityEngine.Advertisements.Advertisement.ShowCount = 0;
		com.belrevik.googleplayservices.AdConsentManager.RealLocationRequiresConsent = false;
		com.belrevik.googleplayservices.AdConsentManager.Providers = "1|Example Ad Network|https://ads.example.org/privacy";
		typeof(InterstitialManager).GetField("lastOpened", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, default(DateTime));
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Debug.isDebugBuild = true;
		SystemInfo.systemMemorySize = 1024;
		QualitySettings.level = 0;
		Application.systemLanguage = SystemLanguage.English;
	}

	public static void Start(string scene) { EngineHost.Start(EngineHost.SceneIndex(scene)); }

	/// <summary>Runs frames until the condition holds, for at most that many seconds of game time.</summary>
	public static bool Until(Func<bool> condition, float seconds = 30)
	{
		for (int i = 0; i < seconds * 30 && !condition(); i++) Host.Frame();
		return condition();
	}

	public static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}

public static class Level
{
	/// <summary>Starts world_[car] at that mission, past the first-start tutorial, and waits out the countdown.</summary>
	public static LevelController Start(int car, int mission, bool easy, int quality = 1)
	{
		LevelController level = Load(car, mission, easy, quality);
		Game.Until(() => level.levelHasStarted, 10);
		return level;
	}

	/// <summary>Loads world_[car] at that mission, past the first-start tutorial; no frame runs yet.</summary>
	public static LevelController Load(int car, int mission, bool easy, int quality = 1)
	{
		if (!PlayerPrefs.HasKey("FirstStart")) PlayerPrefs.SetInt("FirstStart", 9);
		if (!PlayerPrefs.HasKey("Rank_Compact_1_E")) GlobalInit.GameState.setRankRESET();
		GlobalInit.Setting.Sound = GlobalInit.Setting.Music = 1;
		GlobalInit.Setting.Quality = quality;
		GlobalInit.GameState.LoadCar = car;
		GlobalInit.GameState.LoadMission = mission;
		GlobalInit.GameState.LoadAsEasy = easy ? 1 : 0;
		Game.Start("world_" + GlobalInit.CarStates[car - 1].Name);
		return Game.Find<LevelController>("_logic");
	}

	public static Transform Car { get { return GameObject.Find("Car").transform; } }

	/// <summary>A point where the car overlaps the parked NPC car, just short of its centre.</summary>
	public static Vector3 IntoParkedCar { get { return GameObject.Find("npc_parked").transform.position + new Vector3(0, 0, -3); } }

	/// <summary>Puts the car at that point of the track, heading on and standing still.</summary>
	public static void Teleport(float z, float heading = 0)
	{
		Car.position = new Vector3(0, 0, z);
		Car.rotation = Quaternion.Euler(0, heading, 0);
		Car.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public static string Hud(string name) { return GameObject.Find(name + "_attachedText").guiText.text; }

	/// <summary>Passes each zone of the current mission in turn, as far as the given zone id.</summary>
	public static void Drive(params float[] stops)
	{
		foreach (float z in stops) { Teleport(z); Host.Wait(0.2f); }
	}
}

public static class Repo
{
	/// <summary>A file of the repository, found upward from the test binaries.</summary>
	public static string File(string relative)
	{
		string dir = AppContext.BaseDirectory;
		while (!System.IO.File.Exists(Path.Combine(dir, "Parking.slnx"))) dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, relative);
	}
}
