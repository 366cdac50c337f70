using UnityEngine;

/// <summary>
/// Runs around each render of this camera, so BlurBehind uses its viewport only for this draw.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Blur Behind Viewport")]
[RequireComponent(typeof(Camera))]
public class BlurBehindViewport : MonoBehaviour 
{
	void OnPreRender()
	{
		// Ensure valid rect.
		BlurBehind.SetViewport();
	}
	
	void OnPostRender()
	{
		// Reset viewport when finished.
		BlurBehind.ResetViewport();
	}
}
