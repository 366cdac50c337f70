using UnityEngine;

public class DisableAfterParticleEnded : MonoBehaviour
{
	public ParticleSystem m_particleSystem = null;

	void LateUpdate()
	{
		// By default IsAlive also counts child systems, so every nested system must finish before
		// the object is deactivated.
		if (!m_particleSystem.IsAlive())
		{
			gameObject.SetActive(false);
		}
	}
}
