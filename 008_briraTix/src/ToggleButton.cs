/*
 * A Button with an on/off flag shown on targetImage, by swapping the On and Off sprites when both
 * are set, otherwise by enabling or disabling the image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ToggleButton : Button
{
    public Image targetImage;

    public Sprite On;
    public Sprite Off;

    public bool Toggled = true;

    public void SetToggle(bool value)
    {
        Toggled = value;
        if (On != null && Off != null)
            targetImage.sprite = value ? On : Off;
        else
            targetImage.enabled = value;
    }
}
