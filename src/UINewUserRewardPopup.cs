/*
 * A popup with no content logic of its own. Closing runs the base close, then ClosePopUp with no
 * animator, and then deactivates the GameObject directly.
 */
using ElneFen;
using ElneFen.Logic;
using BPProtocol;
using UnityEngine;

public class UINewUserRewardPopup : UIPopupBase 
{
    public override void Dispose() 
    {
    }

    public override UIType GetUIType()
    {
        return UIType.kNewUserRewardPopup;
    }

    public override void Initialize() 
    {
    }

    public override void Close() 
    {
        base.Close();

        // close
        ClosePopUp(null, false, false);
        this.gameObject.SetActive(false);
        
    }
    public override void Open()
    {
        base.Open();
    }
}
