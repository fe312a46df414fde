using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays sound effects, named loops and the background music. It lives across scene loads, so the
/// clips load once (startLoadData) and the music keeps playing. Clips are Resources under
/// Audio/Sounds, Audio/Loops and Audio/Music named after their ids; an id without a clip is silent.
/// Fades tween an AudioSource's volume with the source as target, so DOKill on it stops a fade.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
	private Dictionary<Audio, AudioClip> soundClips = new Dictionary<Audio, AudioClip>();
	private Dictionary<Music, AudioClip> musicClips = new Dictionary<Music, AudioClip>();
	private Dictionary<LoopAudio, AudioSource> loopSources = new Dictionary<LoopAudio, AudioSource>();
	private AudioSource sfxSource;
	private AudioSource bgmSource;
	private float bgmVolume = 1f;

	public bool IsAudioManagerReady { get; private set; }

	protected override void init()
	{
		base.init();
		DontDestroyOnLoad(gameObject);
		sfxSource = gameObject.AddComponent<AudioSource>();
		bgmSource = gameObject.AddComponent<AudioSource>();
	}

	public void startLoadData(Action onComplete)
	{
		StartCoroutine(LoadData(onComplete));
	}

	private IEnumerator LoadData(Action onComplete)
	{
		LoadClips(soundClips, "Audio/Sounds/");
		yield return null;
		LoadClips(musicClips, "Audio/Music/");
		foreach (LoopAudio loopAudio in Enum.GetValues(typeof(LoopAudio)))
		{
			if (loopAudio != LoopAudio.NONE)
			{
				GetLoopSoundSource(loopAudio);
			}
		}
		yield return null;
		IsAudioManagerReady = true;
		onComplete();
	}

	private static void LoadClips<T>(Dictionary<T, AudioClip> clips, string folder) where T : struct, Enum
	{
		foreach (T id in Enum.GetValues(typeof(T)))
		{
			if (Convert.ToInt32(id) != 0)
			{
				clips[id] = Resources.Load<AudioClip>(folder + id);
			}
		}
	}

	/// <summary>
	/// A looped effect keeps playing on the effect source until another looped effect replaces it.
	/// </summary>
	public void PlaySoundEffect(Audio sound, bool isLoop = false, float volume = 1f)
	{
		AudioClip clip;
		if (!soundClips.TryGetValue(sound, out clip))
		{
			return;
		}
		if (isLoop)
		{
			sfxSource.clip = clip;
			sfxSource.loop = true;
			sfxSource.Play();
		}
		else
		{
			sfxSource.PlayOneShot(clip, volume);
		}
	}

	public AudioSource GetLoopSoundSource(LoopAudio loopAudio)
	{
		AudioSource source;
		if (!loopSources.TryGetValue(loopAudio, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			source.clip = Resources.Load<AudioClip>("Audio/Loops/" + loopAudio);
			source.loop = true;
			loopSources[loopAudio] = source;
		}
		return source;
	}

	/// <summary>
	/// A loop already playing is not restarted, only faded back to full volume.
	/// </summary>
	public void PlayLoopSound(LoopAudio loopAudio, float fadeInDuration = 0.5f)
	{
		AudioSource source = GetLoopSoundSource(loopAudio);
		if (!source.isPlaying)
		{
			source.volume = 0f;
			source.Play();
		}
		Fade(source, 1f, fadeInDuration);
	}

	public void StopLoopSound(LoopAudio loopAudio, float fadeOutDuration = 0.5f)
	{
		AudioSource source = GetLoopSoundSource(loopAudio);
		Fade(source, 0f, fadeOutDuration, source.Stop);
	}

	/// <summary>
	/// Fades the current music out, then starts the new one and fades it in to the tuned volume.
	/// </summary>
	public void ChangeBGM(Music music, float fadeOutDuration, float fadeInDuration, bool loop)
	{
		Fade(bgmSource, 0f, fadeOutDuration, () =>
		{
			AudioClip clip;
			musicClips.TryGetValue(music, out clip);
			bgmSource.clip = clip;
			bgmSource.loop = loop;
			bgmSource.Play();
			Fade(bgmSource, bgmVolume, fadeInDuration);
		});
	}

	public void TuneDownBgm(float volume, float duration)
	{
		TuneBgm(volume, duration);
	}

	public void TuneUpBgm(float volume, float duration)
	{
		TuneBgm(volume, duration);
	}

	private void TuneBgm(float volume, float duration)
	{
		bgmVolume = volume;
		Fade(bgmSource, volume, duration);
	}

	public void TuneSFX(float volume, float duration)
	{
		Fade(sfxSource, volume, duration);
	}

	private static void Fade(AudioSource source, float volume, float duration, TweenCallback onComplete = null)
	{
		source.DOKill();
		if (duration > 0f)
		{
			DOTween.To(() => source.volume, value => source.volume = value, volume, duration).SetTarget(source).OnComplete(onComplete);
			return;
		}
		source.volume = volume;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
