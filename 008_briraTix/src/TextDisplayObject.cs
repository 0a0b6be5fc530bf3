/*
 * Pooled text row whose Recycle returns it to the DISPLAY_OBJECT_TEXT pool without calling
 * base.Recycle.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Utilities;


public class TextDisplayObject : DisplayObject
{
    #region INITIALISATION

    public override void Recycle()
    {
        PoolManager.instance.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, this.gameObject);
    }

    #endregion
}
