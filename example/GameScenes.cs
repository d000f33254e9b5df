using UnityEngine;

/// <summary>The game's scenes in build order; the logo scene first.</summary>
public static class GameScenes
{
	/// <summary>The analytics url that the scenes give the level, the menu and the promotion image; empty sends nothing.</summary>
	public static string Stats = string.Empty;

	public static void Register()
	{
		EngineHost.AddScene("logo", FrontScenes.Logo);
		EngineHost.AddScene("loader_policy", FrontScenes.Policy);
		EngineHost.AddScene("loader_aml", () => FrontScenes.Loader("mainmenu", false, false));
		EngineHost.AddScene("loader_mm", () => FrontScenes.Loader("mainmenu", true, false));
		EngineHost.AddScene("mainmenu", FrontScenes.MainMenu);
		EngineHost.AddScene("loader", () => FrontScenes.Loader("world", false, true));
		for (int i = 0; i < GlobalInit.CarStates.Length; i++)
		{
			int car = i;
			EngineHost.AddScene("world_" + GlobalInit.CarStates[i].Name, () => WorldScene.Build(car));
		}
	}
}
