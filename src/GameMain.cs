/*
 * MonoBehaviour whose Start method is empty; it holds no fields or state.
 */
using PelbeLor.Library;
using UnityEngine;

public class GameMain : MonoBehaviour {
    #region Method
    void Start() {
    }
    #endregion
}
