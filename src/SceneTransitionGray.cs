/*
 * Plays a scene-change transition: a screenshot of the current frame blends to black and white, an
 * overlay image then fades in over it, and EndAnimation later hides the screenshot and fades the
 * overlay out before running the caller's callback. The coroutines are started by name and
 * chained, with isAnimating marking the running span.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SceneTransitionGray : SceneTransition
{
	[SerializeField]
	private Text m_textProgress;
	
	[SerializeField]
	private RawImage m_rawImageScreenShot;

	[SerializeField]
	private Image m_imageFadeIn;
	
	[SerializeField]
	private float m_durationGray = 1.0f;

	[SerializeField]
	private float m_durationFadeIn = 1.0f;
	
	public override void SetProgressValue(float progress, string description)
	{
		// P1 renders a 0 to 1 fraction as a percentage with one decimal, so 0.456 shows as 45.6
		// percent; description is ignored.
		m_textProgress.text = string.Format ("{0:P1}", progress);
	}
	
	public override void PlayAnimation() 
	{
		this.SetScreenShot ();
		StartCoroutine ("Gray");
	}

	private void SetScreenShot()
	{
		m_rawImageScreenShot.material.mainTexture = null;
		m_rawImageScreenShot.texture = null;
		m_rawImageScreenShot.texture = ScreenTextureGenerator.GetScreenTexture ();
	}

	private IEnumerator Gray()
	{
		isAnimating = true;

		float timeLeft = m_durationGray;
		float gray = 0.0f;

		while (timeLeft > 0.0f) 
		{
			m_rawImageScreenShot.material.SetFloat("_bwBlend", gray);
			gray += Time.deltaTime / m_durationGray;

			yield return null;

			timeLeft -= Time.deltaTime;
		}

		// FadeIn never clears isAnimating itself; it is cleared here once that fade finishes.
		yield return StartCoroutine ("FadeIn");

		isAnimating = false;
	}

	private IEnumerator FadeIn()
	{
		isAnimating = true;
		
		Color targetColor = m_imageFadeIn.color;
		
		// Alpha climbs by deltaTime over m_durationFadeIn each frame from the image's current
		// alpha, so one second at 60 fps takes about 60 frames.
		while(m_imageFadeIn.color.a < 1.0f)
		{
			targetColor.a += Time.deltaTime / m_durationFadeIn;
			m_imageFadeIn.color = targetColor;
			yield return null;
		}
	}
	
	public override void EndAnimation(Action AnimationDone) 
	{
		m_rawImageScreenShot.enabled = false;
		m_textProgress.enabled = false;

		StartCoroutine ("FadeOut", AnimationDone);
	}

	private IEnumerator FadeOut(Action AnimationDone)
	{
		isAnimating = true;
		
		Color targetColor = m_imageFadeIn.color;
		
		while(m_imageFadeIn.color.a > 0.0f)
		{
			targetColor.a -= Time.deltaTime / m_durationFadeIn;
			m_imageFadeIn.color = targetColor;
			yield return null;
		}
		
		isAnimating = false;
		
		// AnimationDone must not be null; it runs after the overlay has become fully transparent.
		AnimationDone();
	}
}
