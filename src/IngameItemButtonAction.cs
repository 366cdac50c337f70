/*
 * Parameterless public methods, each forwarding one in-game item action to the GameManager
 * singleton, usable as UnityEvent targets such as a button's click handler; the component keeps no
 * state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using PelbeLor.Library;

public class IngameItemButtonAction : MonoBehaviour
{

    public void UseIngameItemDrill()
    {
        GameManager.Instance.UseIngameItemDrill();
    }

    public void UseIngameItemHorizontalClear()
    {
        GameManager.Instance.UseIngameItemHorizontalClear();
    }

    public void UseIngameItemVerticalClear()
    {
        GameManager.Instance.UseIngameItemVerticalClear();
    }

    public void UseIngameItemColorClear()
    {
        GameManager.Instance.UseIngameItemColorClear();
    }

    public void UseIngameItemColorChanger()
    {
        GameManager.Instance.UseIngameItemColorChanger();
    }
}
