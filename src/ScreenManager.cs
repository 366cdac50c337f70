/*
 * Keeps camera and UI scaling matched to the device orientation. Once Initialize runs, a coroutine
 * polls Screen.orientation every frame and, on each change, applies landscape or portrait settings
 * for the scene SceneManager reports, touching UIManager, StageMapManager and the cameras.
 * setCheckOrientation(false) ends the polling on its next frame.
 */
using UnityEngine;
using System.Collections;

using PelbeLor.Library;

public class ScreenManager : TMonoSingleton<ScreenManager> {
	private ScreenOrientation m_currentOrientation;

	private bool m_isUpdate = false;

	public ScreenManager()
	{
	}

	private IEnumerator checkOrientation()
	{
		while(m_isUpdate)
		{
			if(m_currentOrientation != Screen.orientation)
			{			
				m_currentOrientation = Screen.orientation;

				setOrientation();
			}

			yield return null;
		}
	}

	private void setOrientation(bool isInit = false)
	{
		// Only the two landscape orientations take the landscape path; portrait, upside-down and
		// any other value get portrait settings.
		if( m_currentOrientation == ScreenOrientation.LandscapeLeft || 
		    m_currentOrientation == ScreenOrientation.LandscapeLeft ||
		    m_currentOrientation == ScreenOrientation.LandscapeRight)
		{
			UseLandscapeCameraSettings(isInit);
		}
		else
		{
			UsePortraitCameraSettings(isInit);
		}
	}

	public override void Initialize()
	{
		setCheckOrientation(true);
	}

	public void setCheckOrientation(bool isUpdate)
	{
		m_isUpdate = isUpdate;

		if(m_isUpdate)
		{
			m_currentOrientation = Screen.orientation;

			// isInit is true only for this first application and is passed on to the stage map
			// positioning.
			setOrientation(true);

			StartCoroutine(checkOrientation());
		}
	}

	void UseLandscapeCameraSettings(bool isInit = false)
	{
		// Scenes other than main and game keep their current camera and canvas in landscape.
		switch(SceneManager.Instance.CurrentScene)
		{
		case SceneType.kMain:
			UIManager.Instance.SetCanvasScaleOrientation(true);
			StageMapManager.Instance.SetOrientationMapPos(true, isInit);
			Camera.main.orthographicSize = 320.0f; 
			break;
		case SceneType.kGame:
			UIManager.Instance.SetCanvasScaleOrientation(true);
			Camera.main.orthographicSize = 500.0f; 
			break;
		}	
	}

	void UsePortraitCameraSettings(bool isInit = false)
	{
		// Height over width, e.g. 1080x2340 gives about 2.167: main and event-stage scenes then
		// use a camera size near 655.7, while other scenes, being taller than 1.78, use 677 ×
		// 2.167 / 1.7786 ≈ 824.7 and widen the reference resolution. The logo scene keeps 677.
		float screenHeightPer = (float)Screen.height / (float)Screen.width; 

		float cameraSize = 677.0f; 

		switch(SceneManager.Instance.CurrentScene)
		{
		case SceneType.kLogo:
			break;
		case SceneType.kMain:
		case SceneType.kEventStage:
			cameraSize = 302.6263f * screenHeightPer;
			if(screenHeightPer > 1.78f)
			{
				UIManager.Instance.SetReferenceResolution(UIManager.kWidthScreen * screenHeightPer);
			}
			break;
		default:
			if(screenHeightPer > 1.78f)
			{
				cameraSize = 677.0f * screenHeightPer / 1.7786f;
				UIManager.Instance.SetReferenceResolution(UIManager.kWidthScreen * screenHeightPer);
			}
			break;
		}
		
		// Cameras are looked up by name, so a scene lacking one is skipped without error.
		GameObject mainCamera = GameObject.Find("Main Camera");
		if(null != mainCamera)
		{
			mainCamera.GetComponent<Camera>().orthographicSize = cameraSize;
		}
		
		GameObject tutorialCamera = GameObject.Find("TutorialCamera");
		if(null != tutorialCamera)
		{
			tutorialCamera.GetComponent<Camera>().orthographicSize = cameraSize;
		}

		if(SceneManager.Instance.CurrentScene == SceneType.kMain)
		{
			StageMapManager.Instance.SetOrientationMapPos(false, isInit);
		}
	}

	public override void Destroy()
	{
	}
}
