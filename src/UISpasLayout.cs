using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a prefab reference only; Start and Update are empty, so attaching it adds no behaviour.
/// </summary>
public class UISpasLayout : MonoBehaviour
{
    public GameObject PreFab;

    // Use this for initialization
    void Start() { }
    // Update is called once per frame  
    void Update() { }
}
