/*
 * Plays music and sound effects named by SoundType. Initialize loads the mixer and the SoundBox
 * prefab, then creates two AudioSources routed to their own mixer groups: a looping one for music
 * and one for one-shot effects. It must run before any other member. A play request maps the type
 * to a clip name through SoundBox, loads the clip from the music or effects folder via
 * ResourceManager and plays it. Effects are throttled per type by CanPlay unless playAnyway is
 * set. Volumes go through exposed mixer parameters, and on/off goes through each source's mute
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using PelbeLor.Library;

public class SoundManager : TMonoSingleton<SoundManager>
{
	private const string BGMFolder = "Sounds/BGM";

	private const string SFXFolder = "Sounds/SFX";

	public AudioMixer m_audioMixer;

	public AudioSource m_bgmSource;

	public AudioSource m_fxSource;

	public SoundBox m_soundBox;

	public Dictionary<SoundType, float> m_recentSoundPlayTimeDict = new Dictionary<SoundType, float>();

	public override void Initialize()
	{
		m_audioMixer = Resources.Load<AudioMixer>("BPAudioMixer");
		// The SoundBox copy is parented under this object and its table is built at once; play
		// calls made before this point find m_soundBox null and return quietly.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SoundBox"));
		gameObject.transform.SetParent(base.transform);
		m_soundBox = gameObject.GetComponent<SoundBox>();
		m_soundBox.Initialize();
		m_bgmSource = base.gameObject.AddComponent<AudioSource>();
		m_bgmSource.loop = true;
		m_bgmSource.playOnAwake = false;
		// [0] takes the first matching group and throws if the mixer has none.
		m_bgmSource.outputAudioMixerGroup = m_audioMixer.FindMatchingGroups("BGM")[0];
		m_fxSource = base.gameObject.AddComponent<AudioSource>();
		m_fxSource.loop = false;
		m_fxSource.playOnAwake = false;
		m_fxSource.outputAudioMixerGroup = m_audioMixer.FindMatchingGroups("FX")[0];
	}

	public override void Destroy()
	{
	}

	public void ChangeBGMVolume(SoundVolumeStandard newVolume)
	{
		ChangeBGMVolume((float)newVolume);
	}

	public void ChangeBGMVolume(float newVolume)
	{
		m_audioMixer.SetFloat("BGMVolume", newVolume);
	}

	public void ChangeFXVolume(float newVolume)
	{
		m_audioMixer.SetFloat("FXVolume", newVolume);
	}

	private void PlayBGM(AudioClip clip, bool fadeIn)
	{
		if (!(clip == null))
		{
			if (fadeIn)
			{
				StartCoroutine(FadeIn());
			}
			m_bgmSource.clip = clip;
			m_bgmSource.Play();
		}
	}

	private IEnumerator FadeIn()
	{
		m_bgmSource.volume = 0f;
		while (m_bgmSource.volume < 1f)
		{
			// Adds a fraction of full volume each frame; the loop ends on the first frame the
			// volume reaches 1.
			m_bgmSource.volume += 1f / m_soundBox.BgmFadeInTime * Time.deltaTime;
			yield return null;
		}
	}

	private void PlayFX(AudioClip clip)
	{
		if (!(clip == null))
		{
			m_fxSource.PlayOneShot(clip);
		}
	}

	public virtual void PlayBGM(SoundType soundType, bool fadeIn = false)
	{
		if (!(m_soundBox == null))
		{
			string value = null;
			if (m_soundBox.AudioClipDictionary.TryGetValue(soundType, out value) && !string.IsNullOrEmpty(value))
			{
				AudioClip audioClip = ResourceManager.Instance.Load<AudioClip>(string.Format("{0}/{1}", BGMFolder, value));
				PlayBGM(audioClip, fadeIn);
			}
		}
	}

	public virtual void StopBGM()
	{
		m_bgmSource.Stop();
	}

	public virtual void PlayFX(SoundType soundType, bool playAnyway = false)
	{
		if (!(m_soundBox == null))
		{
			string value = null;
			if (m_soundBox.AudioClipDictionary.TryGetValue(soundType, out value) && !string.IsNullOrEmpty(value) && (playAnyway || CanPlay(soundType)))
			{
				AudioClip clip = ResourceManager.Instance.Load<AudioClip>(string.Format("{0}/{1}", SFXFolder, value));
				PlayFX(clip);
			}
		}
	}

	/// <summary>
	/// Per-type throttle: the first request for a type records the time and passes. Later requests
	/// pass only once DuplicateSFXIgnoreTime has elapsed, and only passing requests update the
	/// stored time.
	/// </summary>
	public bool CanPlay(SoundType soundType)
	{
		float value = 0f;
		if (!m_recentSoundPlayTimeDict.TryGetValue(soundType, out value))
		{
			m_recentSoundPlayTimeDict.Add(soundType, Time.time);
			return true;
		}
		if (value + m_soundBox.DuplicateSFXIgnoreTime > Time.time)
		{
			return false;
		}
		m_recentSoundPlayTimeDict[soundType] = Time.time;
		return true;
	}

	public bool IsBGMOn()
	{
		return !m_bgmSource.mute;
	}

	public bool IsFXOn()
	{
		return !m_fxSource.mute;
	}

	public void SetBGM(bool listen)
	{
		m_bgmSource.mute = !listen;
	}

	public void SetFX(bool listen)
	{
		m_fxSource.mute = !listen;
	}
}
