using BPClient;
using PelbeLor.Library;
using UnityEngine;

public class ParticleShooter : MonoBehaviour
{
    public ParticleSystem m_particleSystem;    // 우리가 사용하는 파티클 시스템.
    public Transform m_target;                 // 파티클이 향할 곳.
    ParticleSystem.Particle[] m_particles;
    public float m_travelDistance;           // 우리가 의도한 거리.<-선택적
    float m_travelTime;

    public float TravelTime
    {
        get { return m_travelTime; }
    }

    /// <summary>
    /// Aims the emitter at the target and tunes its speed so that particles reach the target at the
    /// end of their lifetime.
    /// </summary>
    public void Shoot()
    {
        // Look at the target.
        transform.LookAt(m_target);

        // Calculate the travel distance.
        m_travelDistance = Vector3.Distance(m_target.transform.position, transform.position);

        // A zero distance would give a zero speed and a division by zero in the travel time, so
        // nothing is changed.
        if (Mathf.Approximately(m_travelDistance, 0f))
            return;

        // Adjust the emission rate.
        m_particleSystem.emissionRate = m_travelDistance / 25f;

        // Adjust the speed.
        m_particleSystem.startSpeed = m_travelDistance / m_particleSystem.startLifetime;

        // Calculate the traveling time.
        m_travelTime = m_travelDistance / m_particleSystem.startSpeed;

        m_particles = new ParticleSystem.Particle[m_particleSystem.maxParticles];
    }
}
