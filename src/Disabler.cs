/*
 * Deactivates its GameObject either at once or after a delay run as a coroutine. Deactivation
 * stops the object's coroutines, so any other pending delay is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Disabler : MonoBehaviour {
	
    public void Disable()
    {
        gameObject.SetActive(false);
	}
	
    public void DisableAfterTime(float time)
    {
        StartCoroutine(DisableAfterTimeCoroutine(time));
	}
	
    private IEnumerator DisableAfterTimeCoroutine(float time)
    {
        yield return Yielders.WaitForSeconds(time);
        gameObject.SetActive(false);
    }
}
