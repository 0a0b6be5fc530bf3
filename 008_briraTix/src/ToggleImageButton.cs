/*
 * A Button with an on/off flag, shown by activating the GameObject of exactly one of the On and
 * Off images.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleImageButton : Button
{
    public Image On;
    public Image Off;

    public bool Toggled = true;

    public void SetToggle(bool value)
    {
        Toggled = value;
        On.gameObject.SetActive(value);
        Off.gameObject.SetActive(!value);
    }
}
