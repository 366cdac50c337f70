/*
 * Turns the first touch into board input events: a touch that begins sends OnInputBegin to the
 * GameManager, and its end sends OnInputEnd. Touches over UI are ignored. An end only counts if a
 * begin was seen since the last frame with no touches and the point lies inside the main camera's
 * pixel rectangle.
 */
using UnityEngine;
using PelbeLor.Library;
using UnityEngine.EventSystems;

public class TouchManager : TMonoSingleton<TouchManager>
{
    GameObject m_selectedObject = null;

    bool isTouchBegan = false;


    public override void Destroy()
    {
       
    }

    void Start()
    {

    }
    
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            // A touch over UI is dropped in every phase, so a touch that began over UI never sets
            // isTouchBegan.
            if (BPUtillity.IsPointerOverUIObject())
            {
                return;
            }

            if(touch.phase == TouchPhase.Began)
            {
                isTouchBegan = true;
                GameManager.Instance.OnInputBegin(touch.position);
            }

            
            // isTouchBegan is only reset when no finger is down, so it pairs this end with a begin
            // seen earlier in the same run of touches.
            if (isTouchBegan && touch.phase == TouchPhase.Ended)
            {
                if (!Camera.main.pixelRect.Contains(touch.position))
                    return;

                GameManager.Instance.OnInputEnd(touch.position);
            }
        }
        else
        {
            isTouchBegan = false;
        }
    }

    public override void Initialize()
    {
        
    }
}
