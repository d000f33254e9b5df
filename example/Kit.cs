/*
 * Supplies the factory helpers that the scene builders call. Each helper creates a named
 * GameObject through Go, adds one component and fills it with placeholder content: a sized blank
 * texture, a synthesized sine tone, or captions whose German text comes from a fixed table. GUI
 * helpers take screen fractions for position and pixels for size, while Go and Mesh take positions
 * local to the parent. Nothing is cached, so every call makes new objects, even for a repeated
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the objects of the scenes with blank placeholder art: small textures, generated tones.
/// </summary>
public static class Kit
{
	/// <summary>
	/// One Font shared by every text the helpers and scene builders create.
	/// </summary>
	public static readonly Font BlankFont = new Font { name = "font" };

	public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		// The parent is set first, so x, y and z end up relative to it; without a parent they are
		// world coordinates.
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	public static Texture2D Tex(string name, int w = 64, int h = 64) { return new Texture2D(w, h) { name = name }; }
	public static Material Mat(string name) { return new Material((Material)null) { name = name }; }

	/// <summary>A texture of w x h pixels centred on (x, y) in screen fractions.</summary>
	public static GUITexture GuiTex(string name, float x, float y, int w, int h, Transform parent = null)
	{
		GameObject g = Go(name, parent);
		// GUITexture reads x and y of this position as screen fractions, and z 1 sets its draw
		// order among GUI elements.
		g.transform.position = new Vector3(x, y, 1);
		// Zero x and y scale makes the pixel inset alone decide the size on screen.
		g.transform.localScale = new Vector3(0, 0, 1);
		GUITexture t = g.AddComponent<GUITexture>();
		t.texture = Tex(name, w, h);
		// The inset is centred on the position: w = 128 spans -64 to +64 px.
		t.pixelInset = new Rect(-w / 2f, -h / 2f, w, h);
		return t;
	}

	public static GUIText GuiText(string name, float x, float y, string text, Transform parent = null)
	{
		GameObject g = Go(name, parent);
		g.transform.position = new Vector3(x, y, 1);
		GUIText t = g.AddComponent<GUIText>();
		t.text = text;
		// MiddleCenter is only the default; callers such as Policy change the anchor afterwards.
		t.anchor = TextAnchor.MiddleCenter;
		t.font = BlankFont;
		return t;
	}

	/// <summary>A tone of the given pitch whose loudness swells and fades over its length.</summary>
	public static AudioClip Clip(string name, float seconds, float hz = 220)
	{
		const int rate = 8000;
		// Mono at 8000 Hz, with the length truncated to whole samples: 3 s gives 24000 samples and
		// 0.3 s gives 2400.
		int n = (int)(seconds * rate);
		AudioClip clip = AudioClip.Create(name, n, 1, rate, false, false);
		float[] data = new float[n];
		// The first sine spans the whole clip as the envelope: 0 at the start, 1 at the middle and
		// near 0 at the end. It is scaled by 0.5 and multiplied by the carrier at hz.
		for (int i = 0; i < n; i++) data[i] = 0.5f * (float)Math.Sin(Math.PI * i / n) * (float)Math.Sin(2 * Math.PI * hz * i / rate);
		clip.SetData(data, 0);
		return clip;
	}

	public static AudioSource Sound(string name, Transform parent = null, float seconds = 1, bool playOnAwake = false, bool loop = false)
	{
		AudioSource a = Go(name, parent).AddComponent<AudioSource>();
		// Each source gets its own clip named after the object, at the default 220 Hz.
		a.clip = Clip(name, seconds);
		a.playOnAwake = playOnAwake;
		a.loop = loop;
		return a;
	}

	public static MenuTextButton.CaptionProps.Alts Alt(string english)
	{
		return new MenuTextButton.CaptionProps.Alts { English = english, German = De(english), French = "", Russian = "" };
	}

	/// <summary>The German captions that the example gives; the scripts show English for the rest.</summary>
	static readonly Dictionary<string, string> German = new Dictionary<string, string>
	{
		{ "Start", "Starten" }, { "Options", "Optionen" }, { "Exit", "Beenden" }, { "Back", "Zurück" }, { "Locked ", "Gesperrt " },
		{ "Easy", "Leicht" }, { "Restart", "Neustart" }, { "Mission failed", "Mission gescheitert" }, { "Mission complete", "Mission erfüllt" },
		{ "No lives left.", "Keine Leben mehr." }, { "You lost a life.", "Du hast ein Leben verloren." }, { "Zone complete!", "Zone geschafft!" },
		{ "Hold the throttle button to drive.", "Halte das Gaspedal, um zu fahren." },
	};

	/// <summary>
	/// The lookup is exact and case-sensitive, so a caption with other spacing or case gets an
	/// empty German text.
	/// </summary>
	public static string De(string english) { string de; return German.TryGetValue(english, out de) ? de : ""; }

	/// <summary>A menu entry that flies in from the left; its captions are the alternatives.</summary>
	public static MenuTextButton Button(string name, float x, float y, params string[] captions)
	{
		MenuTextButton b = Go(name).AddComponent<MenuTextButton>();
		// Captions map to alternatives in the given order; a call with no captions leaves an empty
		// array.
		b.caption = new MenuTextButton.CaptionProps { alts = captions.Select(Alt).ToArray() };
		b.Position = new MenuTextButton.PositionProp { x = x, y = y, zOrder = 1 };
		b.fonts = new MenuTextButton.FontProps { FontLD = BlankFont, FontHD = BlankFont, CustomColor = Color.white };
		b.shwubbleParameter = new MenuTextButton.ShwubbleProps { fromToSide = MenuTextButton.ShwubbleProps.Side.Left, DriveSpeed = 4, DistanceInPercent = 0.6f };
		b.guiText.anchor = TextAnchor.MiddleCenter;
		return b;
	}

	/// <summary>A HUD texture with an attached text, starting outside the screen until blended in.</summary>
	public static HudElement Hud(string name, float x, float y, HudElement.PositionProp.BlendMode mode = HudElement.PositionProp.BlendMode.DefaultOutside)
	{
		GameObject g = Go(name);
		g.transform.localScale = new Vector3(0, 0, 1);
		HudElement h = g.AddComponent<HudElement>();
		// The HD textures are about 2.15 times the LD ones, as throughout the builders: 96 x 48
		// against 206 x 103.
		h.texture = new HudElement.TextureProp { LD = Tex(name + "_ld", 96, 48), HD = Tex(name + "_hd", 206, 103) };
		// zOrder 2 places HUD elements above the menu buttons' 1 and below the hint button's 3.
		h.position = new HudElement.PositionProp { x = x, y = y, zOrder = 2, blendMode = mode, outsideFactor = 1, WaitThruBlending = false };
		h.enableAttachedText = true;
		h.attachedText = new HudElement.AttachedProp { anchor = TextAnchor.MiddleCenter, FontLD = BlankFont, FontHD = BlankFont, CustomColor = Color.white };
		return h;
	}

	/// <summary>Adds an Animation holding clips of those names; the first is the default clip.</summary>
	public static Animation Anim(GameObject g, float seconds, params string[] clips)
	{
		Animation a = g.AddComponent<Animation>();
		// DefaultIfEmpty gives a call without names one clip called default, so states[0] exists
		// when clip is set.
		foreach (string c in clips.DefaultIfEmpty("default")) a.AddClip(new AnimationClip { name = c, length = seconds }, c);
		a.clip = a.states[0].clip;
		return a;
	}

	public static MeshRenderer Mesh(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		MeshRenderer r = Go(name, parent, x, y, z).AddComponent<MeshRenderer>();
		// Each renderer gets its own new material named after it, never a shared one.
		r.sharedMaterial = Mat(name);
		return r;
	}

	public static BoxCollider Box(GameObject g, Vector3 size, bool trigger)
	{
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}
}
