using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound clips and its music at the volumes the player chose. Each clip plays on
/// a channel of its own, whose number PlayClip returns so the caller can stop it. The engine
/// stand-in has no audio output: what plays is kept as state and logged.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public float soundVolume = 1f;
	public float musicVolume = 1f;

	private AudioClip currentMusic;
	// The looping clips still playing, by channel; a one-shot clip is over once played.
	private Dictionary<int, AudioClip> channels;
	private int nextChannel;

	void Awake()
	{
		// Only the first instance is kept across scenes; any later copy destroys itself.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			channels = new Dictionary<int, AudioClip>();
		}
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Plays a clip on a new channel at the sound volume and returns the channel.
	/// </summary>
	public int PlayClip(AudioClip clip, bool loop = false)
	{
		// Channel numbers only grow and are never reused, so an old number can never stop a later
		// clip.
		int channel = nextChannel;
		nextChannel++;
		if (loop)
		{
			// Only looping clips are recorded; StopChannel on a one-shot's channel finds nothing.
			channels[channel] = clip;
		}

		Utils.Log("Sound: " + ClipName(clip) + " channel " + channel + (loop ? " loop" : string.Empty) + " volume " + soundVolume);

		return channel;
	}

	public void StopChannel(int channel)
	{
		// An unknown or already stopped channel is ignored, so stopping twice does nothing.
		if (channels.ContainsKey(channel))
		{
			Utils.Log("Sound stopped: " + ClipName(channels[channel]) + " channel " + channel);
			channels.Remove(channel);
		}
	}

	/// <summary>
	/// Replaces the current music. volume scales the player's music volume.
	/// </summary>
	public void PlayMusic(AudioClip clip, bool loop, float volume)
	{
		currentMusic = clip;

		// A musicVolume of 0.5 with volume 0.8 plays at 0.4.
		Utils.Log("Music: " + ClipName(clip) + (loop ? " loop" : string.Empty) + " volume " + (musicVolume * volume));
	}

	public void StopMusic()
	{
		if (currentMusic != null)
		{
			Utils.Log("Music stopped: " + ClipName(currentMusic));
		}
		currentMusic = null;
	}

	public void SetVolumeMusic(float volume)
	{
		musicVolume = volume;
		EventsManager.ChangeSound();
	}

	/// <summary>
	/// Sets the volume of every sound clip.
	/// </summary>
	public void SetVolumeAll(float volume)
	{
		soundVolume = volume;
		EventsManager.ChangeSound();
	}

	string ClipName(AudioClip clip)
	{
		return clip != null ? clip.name : "(none)";
	}
}
