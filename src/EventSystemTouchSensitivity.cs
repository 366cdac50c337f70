using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemTouchSensitivity : MonoBehaviour
{
    private const float inchToCm = 2.54f;

    private EventSystem eventSystem;

    [SerializeField]
    private float dragThresholdCM = 0.5f;

    // Modify the drag pixel threshold of the EventSystem based on the dpi of the screen
    private void SetDragThreshold()
    {
        // Must sit on the same GameObject as the EventSystem; otherwise nothing changes.
        eventSystem = GetComponent<EventSystem>();

        if (eventSystem != null)
        {
            // Converts centimetres to pixels via inches; e.g. 0.5 cm at 326 dpi gives 0.5*326/2.54
            // = 64 px after truncation. Screen.dpi can be 0 when unknown, which yields a threshold
            // of 0.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    // Called when object awakened
    private void Awake()
    {
        SetDragThreshold();
    }
}
