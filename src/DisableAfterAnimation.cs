using UnityEngine;

public class DisableAfterAnimation : MonoBehaviour {

    public Animator m_animator;

	// Use this for initialization
	void Start () {
        m_animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

        // Layer 0 state only; a normalizedTime of 1 or more means the current state has played
        // through once.
        if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            gameObject.SetActive(false);
        }
    }
}
