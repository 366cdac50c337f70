/*
 * Singleton that owns app-wide pause state and callbacks. Initialize creates the three callback
 * lists, flags low-memory devices and starts a coroutine that polls the Escape key every frame.
 * That key is the Android back button. Pause and Resume drive Time.timeScale and then notify their
 * lists in registration order. OnApplicationPause forwards Unity's pause message to the bool
 * callbacks. The Set methods register each delegate at most once, and they need Initialize to have
 * run first.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SystemManager : TMonoSingleton<SystemManager>
{
	public override void Initialize()
	{
		m_onApplicationPauseCallback = new List<BoolCallback>();
		m_onUpdatePauseCallback = new List<VoidCallback>();
		m_onUpdateResumeCallback = new List<VoidCallback>();
		
		// SystemInfo.systemMemorySize is in megabytes, so devices under 768 MB count as
		// low-memory.
		m_isLowMemoryDevice = SystemInfo.systemMemorySize < m_kLowMemoryValue;

		StartCoroutine(PauseCoroutine());
	}

	public override void Destroy()
	{
	}

	public event Action OnBackPressedCallback;

	List<BoolCallback> m_onApplicationPauseCallback;
	List<VoidCallback> m_onUpdatePauseCallback;
	List<VoidCallback> m_onUpdateResumeCallback;

	private void OnApplicationPause(bool pauseStatus)
	{
		if (m_onApplicationPauseCallback != null)
			foreach (var c in m_onApplicationPauseCallback)
				c(pauseStatus);
	}

	const int	m_kLowMemoryValue = 768;
	bool		m_isLowMemoryDevice;
	public bool IsLowMemoryDevice { get { return m_isLowMemoryDevice; } }

	/// <summary>
	/// Reads android.os.Build.VERSION.SDK_INT through JNI, which only works on an Android device.
	/// </summary>
	public static int getSDKInt()
	{
		using (var version = new AndroidJavaClass("android.os.Build$VERSION")) {
			return version.GetStatic<int>("SDK_INT");
		}
	}

	/// <summary>
	/// Uses wall-clock UtcNow and a yield return null each frame, so back presses still fire while
	/// timeScale is 0. Holding Escape fires OnBackPressedCallback at most once per 0.2 seconds.
	/// </summary>
	IEnumerator PauseCoroutine()
	{
		var delayTime = System.DateTime.UtcNow;

		while (true)
		{
			if (delayTime <= System.DateTime.UtcNow)
			{
				if (Input.GetKey(KeyCode.Escape))
				{
					if (OnBackPressedCallback != null)
						OnBackPressedCallback();

					delayTime = System.DateTime.UtcNow.AddSeconds(0.2f);
				}
			}

			yield return null;
		}
	}

    /// <summary>
    /// Paused means exactly zero, so a slow-motion scale such as 0.5 reports false.
    /// </summary>
    public bool IsPaused { get { return 0.0f == Time.timeScale; } }
    public void Pause()
    {
        Time.timeScale = 0.0f;

        if (m_onUpdatePauseCallback != null)
            foreach (var c in m_onUpdatePauseCallback)
                c();
    }

    public void Resume()
    {
        // Always restores a timeScale of 1, not whatever value was set before Pause.
        Time.timeScale = 1.0f;

        if (m_onUpdateResumeCallback != null)
            foreach (var c in m_onUpdateResumeCallback)
                c();
    }

    public void Quit()
    {
        Application.Quit();
    }

	/// <summary>
	/// Find returns null only when no equal delegate is present, so adding the same delegate twice
	/// registers it once.
	/// </summary>
	public void SetOnApplicationPauseCallback(BoolCallback callback)
	{
		if (m_onApplicationPauseCallback.Find(x => x == callback) == null)
			m_onApplicationPauseCallback.Add(callback);
	}

	public void SetOnUpdatePauseCallback(VoidCallback callback)
	{
		if (m_onUpdatePauseCallback.Find(x => x == callback) == null)
			m_onUpdatePauseCallback.Add(callback);
	}
	public void SetOnUpdateResumeCallback(VoidCallback callback)
	{
		if (m_onUpdateResumeCallback.Find(x => x == callback) == null)
			m_onUpdateResumeCallback.Add(callback);
	}
}
