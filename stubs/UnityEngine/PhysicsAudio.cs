// Stand-in of the Unity 4 engine API (not the engine): plain physics without collision detection
// (the host raises collisions and triggers with SendMessage) and audio with sample data.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's physics and audio classes: bodies move only by velocity and drag in
	/// Physics.Step, and an AudioSource derives its play position from unscaled time since Play.
	/// </summary>
	public enum ForceMode { Force, Impulse }
	public enum RigidbodyInterpolation { None, Interpolate }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, detectCollisions = true;
		public RigidbodyInterpolation interpolation;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += force / mass * (mode == ForceMode.Force ? Time.deltaTime : 1);
		}
	}

	public static class Physics
	{
		/// <summary>Moves the non-kinematic bodies by their velocity, slowed by their drag.</summary>
		internal static void Step(float dt)
		{
			foreach (GameObject g in EngineHost.SceneObjects().Where(x => x.activeInHierarchy).ToList())
			{
				Rigidbody rb = g.GetComponent<Rigidbody>();
				if (rb == null || rb.isKinematic) continue;
				// Gravity and the constraints flags are not applied here, unlike Unity, which
				// applies gravity and holds frozen axes.
				rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
				rb.transform.position += rb.velocity * dt;
			}
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; }
		public Collision() { contacts = new ContactPoint[0]; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct JointLimits
	{
		public float min, max;
	}

	public class HingeJoint : Component
	{
		public Vector3 anchor, axis;
		public bool useSpring, useLimits;
		public JointSpring spring;
		public JointLimits limits;
	}

	public static class LayerMask
	{
		static readonly string[] names = { "chassie", "wheel", "ground", "obstacle", "dead", "goundCarOnly" };
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(names, layerName);
			return i < 0 ? -1 : 8 + i;
		}
	}

	public class AudioClip : Object
	{
		float[] data;
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}
		public bool SetData(float[] source, int offsetSamples) { Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels)); return true; }
		public bool GetData(float[] target, int offsetSamples) { Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels)); return true; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	/// <summary>Plays its clip from timeSamples for the clip's length, in unscaled time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, mute, playOnAwake = true;
		public int priority = 128;
		bool playing;
		float playedFrom;
		int startSample;

		int Position()
		{
			// Pitch is ignored, so playback always runs at the clip's frequency, unlike Unity,
			// where pitch changes the playback rate.
			int p = startSample + (int)((Time.realtimeSinceStartup - playedFrom) * (clip != null ? clip.frequency : 0));
			return clip == null || clip.samples == 0 ? 0 : loop ? p % clip.samples : p;
		}

		public bool isPlaying { get { return playing && clip != null && (loop || Position() < clip.samples); } }
		public int timeSamples
		{
			get { return playing ? Position() : startSample; }
			set { startSample = value; playedFrom = Time.realtimeSinceStartup; }
		}

		public void Play()
		{
			if (clip == null) return;
			if (!playing && startSample >= clip.samples) startSample = 0;
			if (isPlaying) startSample = 0;
			playing = true; playedFrom = Time.realtimeSinceStartup;
		}
		public void Pause() { if (playing) { startSample = Position(); playing = false; } }
		public void Stop() { playing = false; startSample = 0; }

		/// <summary>The clip's samples just before the play position, times volume; zeros when silent.</summary>
		public void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
			if (!isPlaying || mute) return;
			int end = Position(), n = samples.Length, ch = clip.channels;
			float[] all = new float[clip.samples * ch];
			clip.GetData(all, 0);
			for (int i = 0; i < n; i++)
			{
				int s = end - n + i;
				if (loop) s = ((s % clip.samples) + clip.samples) % clip.samples;
				if (s >= 0 && s < clip.samples) samples[i] = all[s * ch + Math.Min(channel, ch - 1)] * volume;
			}
		}
	}
}
