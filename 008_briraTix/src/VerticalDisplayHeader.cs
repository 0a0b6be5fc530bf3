/*
 * Pooled header row: Initialize takes the title from a HeaderDisplayGroup payload, and Recycle
 * clears the base data before returning to the VERTICAL_HEADER_DISPLAY pool.
 */
using UnityEngine;
using briraTix.Dalnodex.Models;

public class VerticalDisplayHeader : DisplayHeader
{
    #region INHERITANCE

    public override void Recycle()
    {
        base.ClearData();
        PoolManager.instance.Recycle(PoolManager.PoolType.VERTICAL_HEADER_DISPLAY, this.gameObject);
    }

    protected override void Initialize()
    {
        base.Initialize();

        HeaderDisplayGroup headerStringDisplayData = (HeaderDisplayGroup)Data.ObjectData;
        SetHeaderName = headerStringDisplayData.HeaderTittle;
    }

    #endregion
}
