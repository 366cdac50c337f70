/*
 * Coroutine that sets a UI Text label, then yields one frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITextMeshAutoSize : MonoBehaviour {
	Text m_text;

	public IEnumerator SetText(string text) {
		m_text.text = text;
		yield return null;
	}
}	
