using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and sound effects on audio sources of its own object, which survives scene loads.
/// A clip is looked up by name in the current game's asset bundle, then under Resources. A sound is
/// known by its clip name (the part of the path after the last '/'), so IsPlaying and StopSound
/// take either the path or the bare name. A sound from Play ends when its clip has played through
/// and then calls its OnDonePlaying; a sound from PlayLoop plays until it is stopped.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private class Sound
	{
		public string name;
		public SoundType type;
		public AudioSource source;
		public bool loop;
		public float endTime;
		public OnDonePlaying onDonePlaying;
		public float volume;
		public float fadeStart;
		public float fadeTime;
	}

	private static AudioManager _instance;

	/// <summary>
	/// The asset bundle of the game being played; its clips are used before those under Resources.
	/// </summary>
	public AssetBundle bundle;

	private List<Sound> _sounds = new List<Sound>();
	private List<AudioSource> _sources = new List<AudioSource>();

	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;

				if (_instance == null)
				{
					var audioManager = new GameObject("AudioManager");
					_instance = audioManager.AddComponent<AudioManager>();
					DontDestroyOnLoad(audioManager);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Plays the sound once. With randomizePitch the pitch is picked between pitch / pitchBlendFactor
	/// and pitch * pitchBlendFactor; with randomizeVolume the volume between volume /
	/// volumeBlendFactor and volume. With unique, the sound stops first if it is already playing.
	/// </summary>
	public static void Play(string name, SoundType type = SoundType.SFX, float volume = 1f, OnDonePlaying onDonePlaying = null,
		bool randomizePitch = false, bool randomizeVolume = false, bool unique = false,
		float pitchBlendFactor = 1f, float volumeBlendFactor = 1f, float pitch = 1f)
	{
		if (unique)
		{
			StopSound(name);
		}
		if (randomizePitch && pitchBlendFactor > 0f)
		{
			pitch = Random.Range(pitch / pitchBlendFactor, pitch * pitchBlendFactor);
		}
		if (randomizeVolume && volumeBlendFactor > 0f)
		{
			volume = Random.Range(volume / volumeBlendFactor, volume);
		}
		Sound sound = Instance.StartSound(name, type, volume, pitch, false, 0f);
		if (sound != null)
		{
			sound.onDonePlaying = onDonePlaying;
		}
	}

	/// <summary>
	/// Plays the sound in a loop until it is stopped; if it is already looping it goes on, unless
	/// restart is set. With a fadeTime the volume rises from 0 over that many seconds.
	/// </summary>
	public static void PlayLoop(string name, SoundType type = SoundType.SFX, float volume = 1f, bool restart = false, float fadeTime = 0f)
	{
		string key = Key(name);
		foreach (Sound sound in Instance._sounds)
		{
			if (sound.loop && sound.name == key && sound.type == type)
			{
				if (!restart)
				{
					return;
				}
				Instance.Stop(sound);
				break;
			}
		}
		Instance.StartSound(name, type, volume, 1f, true, fadeTime);
	}

	public static bool IsPlaying(string name)
	{
		string key = Key(name);
		return Instance._sounds.Exists(s => s.name == key);
	}

	public static bool IsPlaying(string name, SoundType type)
	{
		string key = Key(name);
		return Instance._sounds.Exists(s => s.name == key && s.type == type);
	}

	/// <summary>
	/// Stops every playing sound of that name; their OnDonePlaying is not called.
	/// </summary>
	public static void StopSound(string name)
	{
		string key = Key(name);
		Instance.StopWhere(s => s.name == key);
	}

	/// <summary>
	/// Stops every playing sound of that type; their OnDonePlaying is not called.
	/// </summary>
	public static void StopSoundOfType(SoundType type)
	{
		Instance.StopWhere(s => s.type == type);
	}

	private static string Key(string name)
	{
		return name.Substring(name.LastIndexOf('/') + 1);
	}

	private Sound StartSound(string name, SoundType type, float volume, float pitch, bool loop, float fadeTime)
	{
		AudioClip clip = null;
		if (bundle != null)
		{
			clip = bundle.LoadAsset<AudioClip>(Key(name));
		}
		if (clip == null)
		{
			clip = Resources.Load<AudioClip>(name);
		}
		if (clip == null)
		{
			PlatformDebugConsole.Print("AudioManager: no clip " + name);
			return null;
		}

		AudioSource source = FreeSource();
		source.clip = clip;
		source.loop = loop;
		source.pitch = pitch;
		source.volume = fadeTime > 0f ? 0f : volume;
		source.Play();

		Sound sound = new Sound();
		sound.name = Key(name);
		sound.type = type;
		sound.source = source;
		sound.loop = loop;
		sound.volume = volume;
		sound.fadeStart = Time.unscaledTime;
		sound.fadeTime = fadeTime;
		sound.endTime = Time.unscaledTime + (pitch != 0f ? clip.length / Mathf.Abs(pitch) : 0f);
		_sounds.Add(sound);
		return sound;
	}

	private AudioSource FreeSource()
	{
		foreach (AudioSource source in _sources)
		{
			if (!_sounds.Exists(s => s.source == source))
			{
				return source;
			}
		}
		AudioSource newSource = gameObject.AddComponent<AudioSource>();
		_sources.Add(newSource);
		return newSource;
	}

	private void Stop(Sound sound)
	{
		sound.source.Stop();
		sound.source.clip = null;
		_sounds.Remove(sound);
	}

	private void StopWhere(System.Predicate<Sound> match)
	{
		foreach (Sound sound in _sounds.FindAll(match))
		{
			Stop(sound);
		}
	}

	void Update()
	{
		foreach (Sound sound in _sounds.ToArray())
		{
			if (!_sounds.Contains(sound))
			{
				continue;
			}
			if (sound.fadeTime > 0f)
			{
				float t = (Time.unscaledTime - sound.fadeStart) / sound.fadeTime;
				sound.source.volume = Mathf.Lerp(0f, sound.volume, t);
			}
			if (!sound.loop && (!sound.source.isPlaying || Time.unscaledTime >= sound.endTime))
			{
				Stop(sound);
				if (sound.onDonePlaying != null)
				{
					sound.onDonePlaying();
				}
			}
		}
	}
}
