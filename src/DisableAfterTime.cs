/*
 * Deactivates its GameObject after m_time seconds; OnEnable resets the count, so each reactivation
 * restarts it.
 */
using UnityEngine;

public class DisableAfterTime : MonoBehaviour {

    public float m_time;
    float m_elapsedTime = 0;

    void Update()
    {
        m_elapsedTime += Time.deltaTime;

        if (m_elapsedTime >= m_time)
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        m_elapsedTime = 0;
    }
}
