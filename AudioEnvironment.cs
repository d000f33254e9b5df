using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class handles the environment audio.
/// </summary>
public class AudioEnvironment : MonoBehaviour
{
	/// <summary>
	/// This struct holds and defines the continous background loop.
	/// </summary>
	[System.Serializable]
	public class BaseAudio
	{
		/// <summary>
		/// Enumeration used to switch playback between multiple clips.
		/// </summary>
		public enum Mode
		{
			/// <summary>
			/// Use the order given in the inspector.
			/// </summary>
			Playlist,
			/// <summary>
			/// Pick a random clip and play it with duration of clip length.
			/// </summary>
			Randomize,
			/// <summary>
			/// Plays the first clip in a loop. All other clips aren't used.
			/// </summary>
			FirstAsLoopOnly
		}
		
		/// <summary>
		/// Playback mode.
		/// </summary>
		public Mode mode;
		
		/// <summary>
		/// Sets the priority of all playback audio clips this object could have.
		/// </summary>
		public int priority;
		
		/// <summary>
		/// Controls the volume of the audio clip.
		/// </summary>
		public float volume;

		/// <summary>
		/// If set to true, the audio clip will be played even if the general music playback of the game is muted. Also if set to true, general game music will have a higher audio priority.
		/// </summary>
		public bool ignoreMusicMute;
		
		/// <summary>
		/// Used if mode equals Randomize or Playlist. If true, the audio clip is played back after 2 seconds instead of instantly. Additionally the volume of the clip is set to zero at the beginning.
		/// </summary>
		/// <remarks>Rendering issues or making use of the Unity's preloading function could occur.</remarks>
		public bool JumpInRndSample;
		
		/// <summary>
		/// A playlist of continuous background audio clips. If mode equals FirstAsLoopOnly, the first audio clip of this list is used to play a continous loop.
		/// </summary>
		public AudioClip[] clips;
	}


	/// <summary>
	/// This struct holds and defines a perma-playback-loop.
	/// </summary>
	[System.Serializable]
	public class FxAudio
	{
		/// <summary>
		/// Enumeration used to switch playback mode between loop (endless) and random. 
		/// </summary>
		/// <seealso cref="RandomByTime"/>
		public enum Mode
		{
			/// <summary>
			/// Plays endless loop without any interaction. Audio Source has to handle this.
			/// </summary>
			Loop,
			/// <summary>
			/// Plays audio clip for a duration of clip lent. Additional fade-out for 3 seconds is used to avoid abrupt ending of clip. After play back ends, the clip has a RndMinMaxTimeInSec-duration pause.
			/// </summary>
			RandomByTime
		}
		
		/// <summary>
		/// Audio identification name.
		/// </summary>
		public string name;
		
		/// <summary>
		/// Audiosource Component holding the clip, the pitch and the volume.
		/// </summary>
		public AudioSource source;
		
		/// <summary>
		/// Playback mode.
		/// </summary>
		public Mode mode;

		/// <summary>
		/// Used only if mode is set to RandomByTime. Sets a random time interval the audio clip will be played back.
		/// </summary>
		public Vector2 RndMinMaxTimeInSec = new Vector2(10.0f, 30.0f);
		
		/// <summary>
		/// Used only if mode is set to RandomByTime. Repeats playback of audio clip before clip will fade out. Minimal value is 1, maximum value is 1000.
		/// </summary>
		/// <remarks>Please enable the looping checkmark in the inspector of the Audiosource attached to this object in Unity.</remarks>
		public int RepeatOnPlay = 1;
		
		/// <summary>
		/// Used only if mode is set to RandomByTime. Time value which sets actual clip playback time minus this value for the fading effect.
		/// </summary>
		public int FadeOutTime = 3;
	}
	
	
	/// <summary>
	/// This struct defines blind audios not managed by the Environment. They will be triggered by third classes.
	/// </summary>
	[System.Serializable]
	public class indirectAudio
	{
		/// <summary>
		/// Enumeration used to switch playback between a single playback and an eternal loop.
		/// </summary>
		public enum Mode
		{
			/// <summary>
			/// The audio clip is played back once.
			/// </summary>
			Once,
			/// <summary>
			/// Repeat playback of audio clip infinitely 
			/// </summary>
			Loop
		}
		
		/// <summary>
		/// Playback mode.
		/// </summary>
		public Mode mode;
		
		/// <summary>
		/// Audiosource Component holding the clip, the pitch and the volume.
		/// </summary>
		public AudioSource source;
		
		/// <summary>
		/// Uniq tag, which gives access to trigger the source externally.
		/// </summary>
		/// <seealso cref="playIndirect"/>
		public string tag = "null";
	}

	/// <summary>
	/// Data for base playback.
	/// </summary>
	public BaseAudio baseAudio;
	
	/// <summary>
	/// Holds the runtime instance of base audio played back and controlled by AudioEnvironment object.
	/// </summary>
	private AudioSource myBase;

	/// <summary>
	/// Array of effect audios played back as continuous (looped) or random mode.
	/// </summary>
	public AudioEnvironment.FxAudio[] fxAudios;
	
	/// <summary>
	/// Array of environment audios wherein the playback process is triggered by another classes in order of their tag.
	/// </summary>
	public AudioEnvironment.indirectAudio[] indirectAudios;

	/// <summary>
	/// Holds the number of latest random played audio clip.
	/// </summary>
	private int lastBaseAudioId = 100;


	/// <summary>
	/// Plays audio clip back if music is enabled in game settings.
	/// </summary>
	void Start()
	{
		// fxAudios play only when music is on; otherwise their objects are destroyed, and base
		// audio plays only if ignoreMusicMute is set.
		bool _playMusic;
		
		if (GlobalInit.Setting.Music != 0)
		{
			for (int i = 0; i < fxAudios.Length; ++i)
			{
				fxAudios[i].source.Stop();
				fxAudios[i].source.loop = true;
				if (fxAudios[i].mode == AudioEnvironment.FxAudio.Mode.Loop)
				{
					fxAudios[i].source.Play();
				}
				else if (fxAudios[i].mode == AudioEnvironment.FxAudio.Mode.RandomByTime)
				{
					// Keeps the repeat count in 1..1000 so the fade wait in randomFxAudio stays
					// above zero for normal clips.
					fxAudios[i].RepeatOnPlay = Mathf.Clamp(fxAudios[i].RepeatOnPlay, 1, 1000);
					StartCoroutine(randomFxAudio(fxAudios[i].source, i));
				}
			}
			_playMusic = true;
		}
		else
		{
			for (int i = 0; i < fxAudios.Length; ++i)
			{
				Destroy(fxAudios[i].source.gameObject);
			}
			_playMusic = baseAudio.ignoreMusicMute;
		}

		// The base track also needs sound enabled; an empty clips array skips base audio
		// completely.
		if (baseAudio.clips.Length > 0 && _playMusic && GlobalInit.Setting.Sound > 0)
		{
			myBase = new GameObject("environment").AddComponent<AudioSource>();
			myBase.transform.parent = transform;
			myBase.clip = baseAudio.clips[0];
			myBase.priority = baseAudio.priority;
			myBase.volume = baseAudio.volume;
			// A single clip, or the first clip in FirstAsLoopOnly mode, loops on its own; several
			// clips are switched by coroutines.
			myBase.loop = baseAudio.clips.Length <= 1 || baseAudio.mode == AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly;
			
			if (baseAudio.clips.Length == 1 || baseAudio.mode == AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly)
			{
				// Starts at a random point between 5% and 95% of the samples. Example: 44100
				// samples gives a start between 2205 and 41895.
				myBase.timeSamples = baseAudio.JumpInRndSample ? Random.Range(Mathf.RoundToInt(baseAudio.clips[0].samples * 0.05f), Mathf.RoundToInt(baseAudio.clips[0].samples * 0.95f)) : 0;
				myBase.Play();
				// With a single clip the mode is forced to FirstAsLoopOnly, whatever was set.
				baseAudio.mode = AudioEnvironment.BaseAudio.Mode.FirstAsLoopOnly;
			}
			else if (baseAudio.mode == AudioEnvironment.BaseAudio.Mode.Randomize)
			{
				StartCoroutine(randomBaseAudio());
			}
			else
			{
				// -1 makes the first playlist step move to index 0.
				lastBaseAudioId = -1;
				StartCoroutine(playlistBaseAudio());
			}
		}
	}


	/// <summary>
	/// Triggers a random audio clip selection and plays the track back with the length of track duration.
	/// </summary>
	/// <returns>System.Collections.IEnumerator</returns>
	IEnumerator randomBaseAudio()
	{
		int _genClipId = Random.Range(0, baseAudio.clips.Length);
		
		// Never repeats the previous clip; this needs at least two clips, which Start ensures
		// before it gets here.
		while (_genClipId == lastBaseAudioId)
		{
			_genClipId = Random.Range(0, baseAudio.clips.Length);
		}
		myBase.clip = baseAudio.clips[_genClipId];
		lastBaseAudioId = _genClipId;
		
		if (!myBase.isPlaying)
		{
			myBase.Play();
		}
		
		yield return new WaitForSeconds(baseAudio.clips[_genClipId].length);
		
		if (myBase.isPlaying)
		{
			myBase.Stop();
		}
		
		// Each pass starts a new coroutine instead of looping, so the chain runs until the object
		// is destroyed.
		StartCoroutine(randomBaseAudio());
	}
	

	/// <summary>
	/// Plays audio clips in order as defined in inspector with duration of track lent.
	/// </summary>
	/// <returns>System.Collections.IEnumerator</returns>
	IEnumerator playlistBaseAudio()
	{
		// Wraps to 0 after the last clip.
		if (lastBaseAudioId < (baseAudio.clips.Length - 1))
		{
			lastBaseAudioId++;			
		}
		else
		{
			lastBaseAudioId = 0;				
		}
		myBase.clip = baseAudio.clips[lastBaseAudioId];
		
		if (!myBase.isPlaying)
		{
			myBase.Play();
		}
		
		yield return new WaitForSeconds(baseAudio.clips[lastBaseAudioId].length);
		
		if (myBase.isPlaying)
		{
			myBase.Stop();
		}
		
		StartCoroutine(playlistBaseAudio());
	}


	/// <summary>
	/// Randomly starts track and plays it back with given track lent and a little fade out at the end. Continously loops this method. Plays only if overall music playback wasn't disabled from settings.
	/// </summary>
	/// <param name="a">Audiosource class object containing the clip.</param>
	/// <param name="index">Number of class object in the array fxAudios.</param>
	/// <returns>System.Collections.IEnumerator</returns>
	IEnumerator randomFxAudio(AudioSource a, int index)
	{
		float wait = Random.Range(fxAudios[index].RndMinMaxTimeInSec.x, fxAudios[index].RndMinMaxTimeInSec.y);
		yield return new WaitForSeconds(wait);
		if (!a.isPlaying)
		{
			a.Play();
		}
		
		// The source loops, so playback runs RepeatOnPlay clip lengths, and the fade takes the
		// final FadeOutTime seconds. Example: a 5 s clip, 2 repeats and a 3 s fade gives a 7 s
		// wait.
		yield return new WaitForSeconds(a.clip.length * fxAudios[index].RepeatOnPlay - fxAudios[index].FadeOutTime);
		float offset = Time.time;
		float lerp;
		float fade = lerp = fxAudios[index].FadeOutTime;
		float storedVolume = a.volume;
		
		while (lerp > 0f)
		{
			lerp = fade - (Time.time - offset);
			// Volume ramps from 1 down to 0, capped at the original volume.
			a.volume = Mathf.Clamp(lerp / fade, 0, storedVolume);
			yield return new WaitForEndOfFrame();
		}
		
		if (a.isPlaying)
		{
			a.Stop();
			// Volume is restored only after a stop, so the next random play starts at full level.
			a.volume = storedVolume;
		}
		StartCoroutine(randomFxAudio(a, index));
	}
	
	
	/// <summary>
	/// Triggers an indirect audio clip.
	/// </summary>
	/// <remarks>The method is triggered from other classes inside this application with the tag of the source as parameter.</remarks>
	/// <seealso cref="indirectAudios"/>
	/// <param name="tag">The tag identifing the chang source.</param>
	public void playIndirect(string tag)
	{
		// Every source with a matching tag is played, not only the first.
		for (int i = 0; i < indirectAudios.Length; ++i)
		{
			if (tag == indirectAudios[i].tag)
			{
				indirectAudios[i].source.Play();
			}
		}
	}
}
