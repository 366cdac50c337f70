using UnityEngine;
using System;

public class UnityDeeplinks : MonoBehaviour
{
	public const String DeeplinkKey = "UnityDeeplinkKey";

	public Action DeepLinkReceived;

	void Awake()
	{
		// Kept across scene loads so the receiver object still exists when a link arrives.
		DontDestroyOnLoad(this);
	}

	void Start()
	{
	}

	/// <summary>
	/// The link is saved to PlayerPrefs before the event fires, because handlers get no argument.
	/// Each link overwrites the previous one.
	/// </summary>
	public void onDeeplink(string deeplink)
	{
		// deeplink will be string like: "unitydl://mylink?foo=bar"

		// Cache it in PlayerPrefs
		PlayerPrefs.SetString(DeeplinkKey, deeplink);

		if (DeepLinkReceived != null)
		{
			DeepLinkReceived();
		}
	}
}
