/*
 * Pauses the game by setting Time.timeScale to 0 and showing this object, or resumes it with 1 and
 * hides the object, but only in a fully loaded game scene.
 */
using UnityEngine;

public class ForcePause : MonoBehaviour
{
    public void Pause(bool pause)
    {
        if (SceneManager.Instance.CurrentScene != SceneType.kGame)
        {
            return;
        }

        if (!SceneManager.Instance.IsSceneLoadedCompletly)
        {
            return;
        }

        if (pause)
        {
            Time.timeScale = 0;
            gameObject.SetActive(true);
        }
        else
        {
            Time.timeScale = 1;
            gameObject.SetActive(false);
        }
    }
}
