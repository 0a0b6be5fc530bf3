/*
 * Pooled text item that shows the string carried in Data.Param and goes back to the
 * DISPLAY_OBJECT_TEXT pool when recycled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayObjectText : DisplayObject
{
    [SerializeField]
    private Text textToShow;

    protected override void Initialize()
    {
        base.Initialize();

        // Param must be a string or null, or the cast throws.
        textToShow.text = (string)Data.Param;
    }

    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, gameObject); 
    }
}
