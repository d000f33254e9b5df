using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Game-wide data and state: the cars with their missions, the progress and settings kept in
/// PlayerPrefs, the analytics requests and the cross-promotion image cache.
/// </summary>
public static class GlobalInit
{
	/// <summary>
	/// The cars in menu order. Their names are the level names ("world_" + Name), the prefab names
	/// and the keys of their ranks, so they must not change.
	/// </summary>
	public static CarState[] CarStates = new CarState[] {
		Car("Compact", 0, false, 12),
		Car("Elegant", 8, false, 6),
		Car("Mountain", 16, false, 6),
		Car("Country", 24, false, 6),
		Car("Villian", 30, true, 6),
	};

	static CarState Car(string name, int requiredStars, bool commingSoon, int missions)
	{
		CarState car = new CarState { Name = name, requiredStars = requiredStars, CommingSoon = commingSoon };
		car.MissionConditions = new MissionCondition[missions];
		car.MissionEasyConditions = new MissionCondition[missions];
		for (int i = 0; i < missions; i++)
		{
			// Later missions get more time; easy ones more lives and half as much time again.
			float perfect = 25f + 5f * i;
			car.MissionConditions[i] = new MissionCondition { Lifes = 3, TimePerfect = perfect, TimeGold = perfect * 1.5f, TimeLimit = perfect * 3f };
			car.MissionEasyConditions[i] = new MissionCondition { Lifes = 5, TimePerfect = perfect * 1.5f, TimeGold = perfect * 2.25f, TimeLimit = perfect * 4.5f };
		}
		return car;
	}

	public static bool PolicyConsented
	{
		get { return PlayerPrefs.GetInt("PolicyConsented") == 1; }
		set { PlayerPrefs.SetInt("PolicyConsented", value ? 1 : 0); }
	}

	public static class GameState
	{
		/// <summary>1-based index into CarStates.</summary>
		public static int LoadCar { get { return PlayerPrefs.GetInt("LoadCar", 1); } set { PlayerPrefs.SetInt("LoadCar", value); } }
		/// <summary>1-based mission number.</summary>
		public static int LoadMission { get { return PlayerPrefs.GetInt("LoadMission", 1); } set { PlayerPrefs.SetInt("LoadMission", value); } }
		/// <summary>1 easy, 0 normal.</summary>
		public static int LoadAsEasy { get { return PlayerPrefs.GetInt("LoadAsEasy", 1); } set { PlayerPrefs.SetInt("LoadAsEasy", value); } }
		/// <summary>Counts loads toward the next video ad.</summary>
		public static int VAC { get { return PlayerPrefs.GetInt("VAC"); } set { PlayerPrefs.SetInt("VAC", value); } }

		static string RankKey(string carName, int mission, bool easy)
		{
			return "Rank_" + carName + "_" + mission + (easy ? "_E" : "_N");
		}

		static int MissionCount(string carName, bool easy)
		{
			foreach (CarState car in CarStates)
				if (car.Name == carName) return easy ? car.MissionEasyConditions.Length : car.MissionConditions.Length;
			return 0;
		}

		/// <summary>-1 locked, 0 open and not won, 1 won up to 4 perfect.</summary>
		public static int getRank(string carName, int mission, bool easy)
		{
			return PlayerPrefs.GetInt(RankKey(carName, mission, easy), -1);
		}

		/// <summary>Stores the rank; a won mission opens the next one.</summary>
		public static void setRank(string carName, int mission, int rank, bool easy)
		{
			PlayerPrefs.SetInt(RankKey(carName, mission, easy), rank);
			if (rank > 0 && mission < MissionCount(carName, easy) && getRank(carName, mission + 1, easy) < 0)
				PlayerPrefs.SetInt(RankKey(carName, mission + 1, easy), 0);
		}

		/// <summary>Stars won over the car's missions of that difficulty, 3 at most a mission.</summary>
		public static int getRankTotalBase(string carName, bool easy)
		{
			int stars = 0;
			for (int m = 1; m <= MissionCount(carName, easy); m++)
				stars += Mathf.Clamp(getRank(carName, m, easy), 0, 3);
			return stars;
		}

		/// <summary>A car is locked while the car before it has fewer stars than it requires.</summary>
		public static bool checkLock(int carIndex)
		{
			if (carIndex <= 0) return false;
			string before = CarStates[carIndex - 1].Name;
			return getRankTotalBase(before, true) + getRankTotalBase(before, false) < CarStates[carIndex].requiredStars;
		}

		/// <summary>
		/// Gives every mission a rank: the first of each car and difficulty is open, and so is any
		/// mission after a won one, so missions added later become playable.
		/// </summary>
		public static void checkUpdatedMissions()
		{
			foreach (CarState car in CarStates)
				for (int e = 0; e < 2; e++)
				{
					bool easy = e == 1;
					for (int m = 1; m <= MissionCount(car.Name, easy); m++)
						if (getRank(car.Name, m, easy) < 0)
							PlayerPrefs.SetInt(RankKey(car.Name, m, easy), m == 1 || getRank(car.Name, m - 1, easy) > 0 ? 0 : -1);
				}
		}

		/// <summary>All ranks back to the start: first missions open, the rest locked.</summary>
		public static void setRankRESET()
		{
			foreach (CarState car in CarStates)
				for (int e = 0; e < 2; e++)
					for (int m = 1; m <= MissionCount(car.Name, e == 1); m++)
						PlayerPrefs.SetInt(RankKey(car.Name, m, e == 1), m == 1 ? 0 : -1);
		}
	}

	public static class Setting
	{
		public static int Sound { get { return PlayerPrefs.GetInt("Sound"); } set { PlayerPrefs.SetInt("Sound", value); } }
		public static int Music { get { return PlayerPrefs.GetInt("Music"); } set { PlayerPrefs.SetInt("Music", value); } }
		/// <summary>0 low to 3 highest.</summary>
		public static int Quality { get { return PlayerPrefs.GetInt("Quality"); } set { PlayerPrefs.SetInt("Quality", value); } }
		public static int MirrorHud { get { return PlayerPrefs.GetInt("MirrorHud"); } set { PlayerPrefs.SetInt("MirrorHud", value); } }
		/// <summary>0 steering wheel, 1 tilt, 2 arrow buttons.</summary>
		public static int InputHud { get { return PlayerPrefs.GetInt("InputHud"); } set { PlayerPrefs.SetInt("InputHud", value); } }
		public static int AutoReverse { get { return PlayerPrefs.GetInt("AutoReverse"); } set { PlayerPrefs.SetInt("AutoReverse", value); } }
		/// <summary>1 when the device has the memory to reload for a quality change.</summary>
		public static int SysMem { get { return PlayerPrefs.GetInt("SysMem"); } set { PlayerPrefs.SetInt("SysMem", value); } }
		public static int ControlButtonSize { get { return PlayerPrefs.GetInt("ControlButtonSize"); } set { PlayerPrefs.SetInt("ControlButtonSize", value); } }
		public static int ControlWheelSize { get { return PlayerPrefs.GetInt("ControlWheelSize"); } set { PlayerPrefs.SetInt("ControlWheelSize", value); } }

		public static string SysLang { get { return Application.systemLanguage.ToString(); } }

		/// <summary>"ld" below 1280x800, "md" below 1920x1080, else "hd".</summary>
		public static string SizeMode()
		{
			int longSide = Mathf.Max(Screen.width, Screen.height);
			return longSide < 1280 ? "ld" : longSide < 1920 ? "md" : "hd";
		}

		public static float SizeMul { get { return SizeMode() == "ld" ? 1f : SizeMode() == "md" ? 1.6f : 2.15f; } }

		public static bool IsHD { get { return SizeMode() == "hd"; } }
	}

	public static void LogLevelStatus(string url, LevelLogState state)
	{
		Send(url, "state=" + state);
	}

	public static void LogActionCall(string url, ActionName action)
	{
		Send(url, "action=" + action);
	}

	static void Send(string url, string what)
	{
		if (string.IsNullOrEmpty(url)) return;
		wsBackgroundRequest.Create(url + (url.Contains("?") ? "&" : "?") + what + "&car=" + GameState.LoadCar + "&mission=" + GameState.LoadMission + "&easy=" + GameState.LoadAsEasy);
	}

	// Cached images are kept by their file name, so the image path and its full url find the same.
	static string AdCachePath(string imgUrl)
	{
		string dir = Path.Combine(Application.persistentDataPath, "adcache");
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, Uri.EscapeDataString(imgUrl.Substring(imgUrl.LastIndexOf('/') + 1)));
	}

	/// <summary>The cached image for that url, or a 2 px texture when there is none.</summary>
	public static Texture2D FromAdCache(string imgUrl)
	{
		Texture2D tex = new Texture2D(2, 2);
		string path = AdCachePath(imgUrl);
		if (File.Exists(path)) tex.LoadImage(File.ReadAllBytes(path));
		return tex;
	}

	public static void ToAdCache(WWW www)
	{
		File.WriteAllBytes(AdCachePath(www.url), www.bytes);
	}
}

public enum LevelLogState { Start, Fail, Success, RestartOnFail, RestartOnSuccess, RestartOnPause, Cancel }

public enum ActionName { MoreGamesButton, Fasche, SetButtonScale, AdImage }

public static class StartGameData
{
	public static class StartMissions
	{
		/// <summary>A first start plays the easy missions.</summary>
		public const int ASEASIER = 1;
	}
}
