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
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--stats") GameScenes.Stats = args[i + 1];
		// Settings and progress last from one run to the next, in a folder of the example's own.
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, ads ? "data-ads" : "data");
		if (ads) AdScenes.Register(); else GameScenes.Register();
		EngineHost.Start(0);
		Host.Run(Console.In);
		Console.WriteLine("[host] end of input");
		return 0;
	}
}
