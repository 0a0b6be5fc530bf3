/*
 * Renders a ButtonDisplayGroup as a button cell, using the group's ID as both the object name and
 * the label. The cell goes back to the button pool when recycled.
 */
using briraTix.Dalnodex.Audio;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

public class DisplayGroupButton : DisplayObject
{
    [SerializeField]
    private Image buttonIcon;
    [SerializeField]
    private Text buttonText;

    protected override void Initialize()
    {
        base.Initialize();
        ButtonDisplayGroup group = (ButtonDisplayGroup)Data.ObjectData;
        buttonIcon.sprite = group.IconSprite;
        gameObject.name = group.ID;
        buttonText.text = group.ID;
    }

    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON, gameObject);
    }
}
