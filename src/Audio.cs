/*
 * Plays looping background tracks and short sound effects through one AudioSource taken in Start,
 * which must run before Init. Init loads the clips from Resources and registers SetMusic in this
 * component's per-frame list, so when music is on and a track has ended the next one starts. Each
 * sound effect gets a temporary child AudioSource that destroys itself when it is done.
 */
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour
{
	private static AudioSource audioSource;

	private static List<System.Action> updateCallbacks = new List<System.Action>();
	private static int id;
	private static Transform tf;

	private int methodId;

	public static int startId = 0;
	public static int endId = 1;
	public static int buttonId = 2;
	public static int starsId = 3;

	/// <summary>
	/// Names under Resources/sounds, in the order of startId to starsId, so one id indexes both
	/// this array and soundsClips.
	/// </summary>
	private static string[] sounds = { "start", "end", "button", "stars" };

	private static AudioClip[] soundsClips = new AudioClip[4];
	private static AudioClip[] musicClips = new AudioClip[5];

	void Start()
	{
		tf = transform;
		audioSource = GetComponent<AudioSource>();
	}

	public static void Init()
	{
		id = Random.Range(0, musicClips.Length);
		audioSource.volume = 0.6f;
		for (int i = 0; i < sounds.Length; i++)
		{
			soundsClips[i] = Resources.Load("sounds/" + sounds[i]) as AudioClip;
		}
		for (int i = 0; i < musicClips.Length; i++)
		{
			musicClips[i] = Resources.Load("music/" + i.ToString()) as AudioClip;
		}
		SetMusicPlaying();
		AddUpdate(SetMusic);
	}

	private static void AddUpdate(System.Action _method)
	{
		if (updateCallbacks.IndexOf(_method) == -1)
		{
			updateCallbacks.Add(_method);
		}
	}

	private static void RemoveUpdate(System.Action _method)
	{
		updateCallbacks.Remove(_method);
	}

	void Update()
	{
		for (methodId = 0; methodId < updateCallbacks.Count; methodId++)
		{
			updateCallbacks[methodId]();
		}
	}

	public static void SetMusicPlaying()
	{
		if (State.isMusicEnabling == 1)
		{
			BtnAudio.disable.SetActive(false);
			audioSource.Play();
		}
		else
		{
			BtnAudio.disable.SetActive(true);
			audioSource.Stop();
			// While music is off the next track is already chosen, so turning music back on plays
			// a different track.
			ChangeMusic();
		}
	}

	private static void SetMusic()
	{
		if ((State.isMusicEnabling == 1) && (!audioSource.isPlaying))
		{
			ChangeMusic();
			audioSource.Play();
		}
	}

	private static void ChangeMusic()
	{
		id++;
		// Cycles through the five tracks, so id 4 becomes 0. Init's random start picks where the
		// cycle begins.
		if (id > 4) id = 0;
		if (audioSource.clip) audioSource.clip.UnloadAudioData();
		audioSource.clip = musicClips[id];
	}

	public static void PlayMusic()
	{
		if (State.isMusicEnabling == 1)
			audioSource.Play();
	}

	public static void PauseMusic()
	{
		if (State.isMusicEnabling == 1)
			audioSource.Pause();
	}

	public static void PlaySound(int _sound)
	{
		if (State.isMusicEnabling == 0) return;
		GameObject s = new GameObject();
		s.name = "s";
		s.GetComponent<Transform>().parent = tf;
		AudioSource sound = s.AddComponent<AudioSource>();
		sound.clip = soundsClips[_sound];
		if (_sound == starsId) sound.volume = 0.3f;
		else if (_sound == buttonId) sound.volume = 0.6f;
		else sound.volume = 1;
		sound.Play();
		AddUpdate(removeWhenFinished);
		// Each call builds its own closure over s and sound, so these delegates differ between
		// calls and AddUpdate keeps one per playing sound. The same delegate is removed once its
		// clip stops.
		void removeWhenFinished()
		{
			if (!sound.isPlaying)
			{
				RemoveUpdate(removeWhenFinished);
				Destroy(s);
			}
		}
	}

	public static void PlayButton()
	{
		PlaySound(buttonId);
	}
}
