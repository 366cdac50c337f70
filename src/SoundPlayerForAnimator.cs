/*
 * Forwards a SoundType to SoundManager's throttled effect playback.
 */
using UnityEngine;
using PelbeLor.Library;

public class SoundPlayerForAnimator : MonoBehaviour
{
	public void PlayFX(SoundType soundType)
	{
		TMonoSingleton<SoundManager>.Instance.PlayFX(soundType);
	}
}
