using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the host's part: registers the scenes, starts at the first and reads input commands.
/// `dotnet run --project example` starts the game; `-- ads` the ad plugin's demo.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		bool ads = args.Length > 0 && args[0] == "ads";
		// The device it stands in for, and the analytics url.
		for (int i = 0; i + 1 < args.Length; i++)
			switch (args[i])
			{
				case "--stats": GameScenes.Stats = args[i + 1]; break;
				case "--screen": string[] wh = args[i + 1].Split('x'); Screen.width = int.Parse(wh[0]); Screen.height = int.Parse(wh[1]); break;
				case "--language": Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[i + 1], true); break;
				case "--memory": SystemInfo.systemMemorySize = int.Parse(args[i + 1]); break;
			}
		// Settings and progress last from one run to the next, in a folder of the example's own.
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, ads ? "data-ads" : "data");
		if (ads) AdScenes.Register(); else GameScenes.Register();
		EngineHost.Start(0);
		Host.Run(Console.In);
		Console.WriteLine("[host] end of input");
		return 0;
	}
}
