using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Java = com.belrevik.googleplayservices;

/// <summary>
/// Reads the input commands, one a line, and plays them into the running scenes:
/// wait SECONDS, click NAME, touch NAME SECONDS [DX DY], key Escape, tilt X, app pause|resume, show,
/// quit. NAME may also be a point X,Y in screen pixels (y up).
/// </summary>
public static class Host
{
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>One frame, with the contacts of the player's car checked before it.</summary>
	public static void Frame()
	{
		Contacts.Check();
		EngineHost.Frame();
	}

	public static void Wait(float seconds)
	{
		int n = Mathf.Max(1, (int)Math.Ceiling(seconds / EngineHost.FrameTime - 1e-4));
		for (int i = 0; i < n && !EngineHost.QuitRequested; i++) Frame();
	}

	/// <summary>
	/// The centre (y up) of the named GUI element, or of an OnGUI button with that label (spaces
	/// written as underscores).
	/// </summary>
	public static Vector2? Find(string name)
	{
		string[] xy = name.Split(',');
		float x, y;
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return new Vector2(x, y);
		GUIElement e = EngineHost.FindGuiElement(name);
		if (e != null) return e.GetScreenRect().center;
		foreach (var b in GUI.LastButtons)
			if (b.Key == name.Replace('_', ' ')) return new Vector2(b.Value.center.x, Screen.height - b.Value.center.y);
		return null;
	}

	public static bool Click(string name)
	{
		Vector2? p = Find(name);
		if (p == null) { Console.WriteLine("[host] nothing named '" + name + "' to click"); return false; }
		ClickAt(p.Value);
		return true;
	}

	/// <summary>The mouse goes down there for a frame, then up for the next.</summary>
	public static void ClickAt(Vector2 p)
	{
		Input.PressMouse(p);
		Frame();
		Input.ReleaseMouse(p);
		Frame();
	}

	/// <summary>Holds a touch on the element, moving it by (dx, dy) a frame, then lifts it.</summary>
	public static bool Touch(string name, float seconds, float dx = 0, float dy = 0)
	{
		if (!Hold(name, seconds, dx, dy)) return false;
		Lift();
		return true;
	}

	static Vector2? held;

	/// <summary>Holds a touch on the element for that long, moving it by (dx, dy) a frame; Lift ends it.</summary>
	public static bool Hold(string name, float seconds, float dx = 0, float dy = 0)
	{
		Vector2? p = Find(name);
		if (p == null) { Console.WriteLine("[host] nothing named '" + name + "' to touch"); return false; }
		Vector2 pos = p.Value, delta = new Vector2(dx, dy);
		int frames = Mathf.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
		Input.touches = new[] { new UnityEngine.Touch(1, pos, TouchPhase.Began, Vector2.zero) };
		Frame();
		for (int i = 1; i < frames; i++)
		{
			pos += delta;
			Input.touches = new[] { new UnityEngine.Touch(1, pos, delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved, delta) };
			Frame();
		}
		held = pos;
		return true;
	}

	/// <summary>Lifts the held touch, if any: it ends in one frame.</summary>
	public static void Lift()
	{
		if (held == null) return;
		Input.touches = new[] { new UnityEngine.Touch(1, held.Value, TouchPhase.Ended, Vector2.zero) };
		held = null;
		Frame();
		Input.touches = new UnityEngine.Touch[0];
	}

	public static void Show()
	{
		foreach (GUIElement e in EngineHost.VisibleGuiElements())
		{
			GUIText t = e as GUIText;
			Rect r = e.GetScreenRect();
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[screen] {0} {1} at ({2:F0}, {3:F0})", t != null ? "text" : "texture", t != null ? "'" + t.text.Replace("\n", " / ") + "'" : string.Format(CultureInfo.InvariantCulture, "{0} {1:F0}x{2:F0}", e.name, r.width, r.height), r.center.x, r.center.y));
		}
		foreach (wsCarGlow g in UnityEngine.Object.FindObjectsOfType<wsCarGlow>())
			if (g.renderer.enabled) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[screen] glow {0} intensity {1:F2}", g.name, g.Intensity.current));
		if (Java.BannerManager.Showing) Console.WriteLine("[screen] banner " + Java.BannerManager.Size + " " + (BannerManager.BannerPlacement)Java.BannerManager.Placement + (Java.BannerManager.Paused ? " (paused)" : ""));
		if (Java.AppManager.ImmersiveMode) Console.WriteLine("[screen] immersive mode on");
		foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType<AudioSource>())
			if (s.isPlaying) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[screen] sound {0} volume {1:F2} pitch {2:F2}{3}", s.name, s.volume, s.pitch, s.mute ? " (muted)" : ""));
		foreach (string l in GUI.LastLabels) Console.WriteLine("[screen] label '" + l.Trim().Replace("\n", " / ") + "'");
		foreach (var b in GUI.LastButtons) Console.WriteLine("[screen] button '" + b.Key + "'");
		foreach (GUI.Drawn d in GUI.LastTextures)
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[screen] drawn {0} {1:F0}x{2:F0} at ({3:F0}, {4:F0}) turned {5:F0}", d.name, d.rect.width, d.rect.height, d.rect.center.x, Screen.height - d.rect.center.y, d.turn));
	}

	public static void Run(TextReader input)
	{
		string line;
		while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
		{
			string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			// A touch stays down for a show right after it, so that the screen shows it held.
			if (a[0] != "show") Lift();
			switch (a[0])
			{
				case "wait": Wait(F(a[1])); break;
				case "click": Click(a[1]); break;
				case "touch": Hold(a[1], F(a[2]), a.Length > 4 ? F(a[3]) : 0, a.Length > 4 ? F(a[4]) : 0); break;
				case "key": Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); Frame(); break;
				case "tilt": Input.acceleration = new Vector3(F(a[1]), 0, 0); break;
				case "app":
					// Leaving the app shows the system bars again, as a device does.
					if (a[1] == "pause") Java.AppManager.ImmersiveMode = false;
					EngineHost.ApplicationPause(a[1] == "pause");
					break;
				case "show": Show(); break;
				case "quit": return;
				default: Console.WriteLine("[host] unknown command"); break;
			}
		}
	}
}
