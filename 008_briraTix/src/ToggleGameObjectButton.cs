/*
 * A Button with an on/off flag, shown by activating exactly one of the On and Off objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleGameObjectButton : Button
{
    public GameObject On;
    public GameObject Off;

    public bool Toggled = true;

    public void SetToggle(bool value)
    {
        Toggled = value;
        On.SetActive(value);
        Off.SetActive( ! value);
    }
}
