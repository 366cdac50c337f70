using UnityEngine;

public class LifeInfoUpdater : MonoBehaviour {
    [SerializeField]
    private UICurrency m_uiCurrency;

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        // Refreshes the life display every frame; skipped until the data manager exists.
        if( ClientDataManager.Instance != null )
        {
            m_uiCurrency.UpdateLifeInfo(ClientDataManager.Instance.LifeInfo.Value, ClientDataManager.Instance.GetLifeRemainTime());
        }
	}
}
