/*
 * Header cell whose write-only property sets both the object name and the visible text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayHeader : DisplayObject
{
    [SerializeField]
    private Text headerText;

    public string SetHeaderName { set {
            gameObject.name = value;
            headerText.text = value;
        } }
}
