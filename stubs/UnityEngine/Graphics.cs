// Stand-in of the Unity 4 engine API (not the engine, and no renderer): GUI elements with their
// screen placement and hit tests, immediate-mode GUI buttons, and plain holders for textures,
// materials, fonts, renderers, cameras, animations and particles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's GUI and rendering classes without drawing anything: GUI elements derive
	/// their screen rects from the transform and the screen size, the immediate-mode GUI records
	/// each OnGUI pass between BeginFrame and EndFrame, and GUILayout stacks every control down one
	/// column of the current area.
	/// </summary>
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class GUIElement : Behaviour
	{
		/// <summary>The covered screen rect, in pixels with y up.</summary>
		public virtual Rect GetScreenRect() { return new Rect(); }
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		public override Rect GetScreenRect()
		{
			float w = Screen.width, h = Screen.height;
			Vector3 p = transform.position, s = transform.lossyScale;
			return new Rect(p.x * w - s.x * w / 2 + pixelInset.x, p.y * h - s.y * h / 2 + pixelInset.y, s.x * w + pixelInset.width, s.y * h + pixelInset.height);
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		Material ownMaterial;
		public int fontSize;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Vector2 pixelOffset;
		public Color color = Color.white;

		public Material material
		{
			get
			{
				if (ownMaterial == null) ownMaterial = font != null ? font.material : new Material((Material)null);
				return ownMaterial;
			}
			set { ownMaterial = value; }
		}

		public override Rect GetScreenRect()
		{
			string[] lines = (text ?? "").Split('\n');
			float size = fontSize > 0 ? fontSize : 16;
			// Width is guessed as 0.6 of the font size per character of the longest line, unlike
			// Unity, which measures the font's glyphs.
			float tw = lines.Max(l => l.Length) * 0.6f * size, th = lines.Length * size;
			Vector3 p = transform.position;
			float x = p.x * Screen.width + pixelOffset.x, y = p.y * Screen.height + pixelOffset.y;
			int a = (int)anchor;
			x -= (a % 3) * tw / 2;
			y -= (2 - a / 3) * th / 2;
			return new Rect(x, y, tw, th);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Takes the size from a PNG header; the pixels are not decoded.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only a PNG header is accepted, so JPEG data returns false here, unlike Unity, which
			// loads both PNG and JPEG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;

		public Material(Material source)
		{
			if (source == null) return;
			name = source.name; mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, Color> c in source.colors) colors[c.Key] = c.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
	}

	public class Font : Object
	{
		Material fontMaterial;
		public Material material { get { return fontMaterial ?? (fontMaterial = new Material((Material)null) { name = name }); } set { fontMaterial = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared, instance;
		public Material sharedMaterial { get { return shared; } set { shared = value; instance = null; } }
		/// <summary>The renderer's own copy, made on first use.</summary>
		public Material material
		{
			get { return instance ?? (instance = shared = new Material(shared)); }
			set { shared = instance = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				return EngineHost.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
		/// <summary>
		/// Always the main camera here, unlike Unity, where this is the camera doing the current
		/// render.
		/// </summary>
		public static Camera current { get { return main; } }
	}

	public class AnimationClip : Object
	{
		public float length = 1;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1;
	}

	/// <summary>Named clips; playing one makes isPlaying true for the clip's length.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public List<AnimationState> states = new List<AnimationState>();
		float playingUntil = -1;

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); }
		public bool isPlaying { get { return Time.time < playingUntil; } }

		public bool Play()
		{
			AnimationState s = states.FirstOrDefault(x => x.clip == clip);
			return clip != null && Start(clip, s != null ? s.speed : 1);
		}
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			return s != null && Start(s.clip, s.speed);
		}
		bool Start(AnimationClip c, float speed)
		{
			playingUntil = Time.time + c.length / Mathf.Max(speed, 0.001f);
			return true;
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Evaluates linearly between its keys, clamped at the ends.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		/// <summary>
		/// Keyframe tangents are not used, unlike Unity, which shapes each span between keys from
		/// their tangents.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10;
		public Color startColor = Color.white;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	/// <summary>
	/// Immediate-mode GUI. A button returns true in the OnGUI of a frame whose mouse-down lands in its
	/// rect (y down). The labels and buttons of the last OnGUI pass are kept for the host.
	/// </summary>
	public static class GUI
	{
		public static Color color = Color.white, backgroundColor = Color.white;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static List<KeyValuePair<string, Rect>> drawing = new List<KeyValuePair<string, Rect>>();
		static List<KeyValuePair<string, Rect>> buttons = new List<KeyValuePair<string, Rect>>();
		static List<string> labels = new List<string>(), drawingLabels = new List<string>();
		static List<Drawn> textures = new List<Drawn>(), drawingTextures = new List<Drawn>();

		/// <summary>A texture drawn by name, its rect (y down) and the GUI matrix's turn in degrees.</summary>
		public struct Drawn { public string name; public Rect rect; public float turn; }

		/// <summary>Buttons (label, rect with y down) drawn in the last finished OnGUI pass.</summary>
		public static IList<KeyValuePair<string, Rect>> LastButtons { get { return buttons; } }
		/// <summary>Label texts drawn in the last finished OnGUI pass.</summary>
		public static IList<string> LastLabels { get { return labels; } }
		/// <summary>Textures drawn in the last finished OnGUI pass.</summary>
		public static IList<Drawn> LastTextures { get { return textures; } }

		internal static void BeginFrame()
		{
			drawing = new List<KeyValuePair<string, Rect>>(); drawingLabels = new List<string>();
			drawingTextures = new List<Drawn>();
			color = backgroundColor = Color.white; enabled = true; matrix = Matrix4x4.identity;
			GUILayout.Reset();
		}
		internal static void EndFrame() { buttons = drawing; labels = drawingLabels; textures = drawingTextures; }

		public static bool Button(Rect position, string text)
		{
			drawing.Add(new KeyValuePair<string, Rect>(text, position));
			Vector3 m = Input.mousePosition;
			// True on mouse-down, unlike Unity, where a button reports its click on release inside
			// it.
			return enabled && Input.GetMouseButtonDown(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
		public static void Label(Rect position, string text) { drawingLabels.Add(text); }
		public static void DrawTexture(Rect position, Texture image)
		{
			drawingTextures.Add(new Drawn { name = image != null ? image.name : "", rect = position, turn = matrix.angle });
		}
	}

	public static class GUILayout
	{
		static Rect area;
		static float nextY;

		internal static void Reset() { area = new Rect(0, 0, Screen.width, Screen.height); nextY = 0; }

		static Rect Next(float height, GUILayoutOption[] options)
		{
			float w = area.width, h = height;
			foreach (GUILayoutOption o in options)
			{
				if (o.kind == "MaxWidth") w = Mathf.Min(w, o.value);
				if (o.kind == "MinHeight") h = Mathf.Max(h, o.value);
			}
			Rect r = new Rect(area.x, area.y + nextY, w, h);
			nextY += h;
			return r;
		}

		public static void BeginArea(Rect screenRect) { area = screenRect; nextY = 0; }
		public static void EndArea() { Reset(); }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// Horizontal groups do nothing here, so controls inside them still stack down one column,
		/// unlike Unity, which lays them side by side.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.Label(Next(20 * text.Split('\n').Length, options), text);
		}
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(20, options), text); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// The pivot point is ignored and only the turn is added, unlike Unity, which rotates the
		/// GUI matrix around that point.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { GUI.matrix.angle += angle; }
	}
}
