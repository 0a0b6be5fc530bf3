/*
 * Base cell for the scrolling lists. SetData stores a DisplayObjectData and then calls the virtual
 * Initialize, which subclasses override to read Data.ObjectData. Recycle clears Data. Size comes
 * from a LayoutElement first, then RectToConsiderHeight, then ManualStandardSize.
 */
using System;
using EnhancedUI.EnhancedScroller;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class DisplayObject : EnhancedScrollerCellView
{
    private int index = int.MinValue;
    public Action<IDisplayData> onDisplayDataChanged;


    public DisplayObjectData Data;
    public RectTransform RectToConsiderHeight;

    public float ManualStandardSize = 110;

    public int Index
    {
        get { return index; }
        private set { index = value; }
    }

    public void SetData(DisplayObjectData creationData)
    {
        Data = creationData;
        Initialize();
    }

    protected virtual void Initialize()
    {

    }

    [UsedImplicitly]
    public virtual void OnClicked()
    {
        if (Data.OnClickAction != null)
        {
            Data.OnClickAction();
        }
    }

    public virtual void Recycle()
    {
        ClearData();
    }

    public virtual void ClearData()
    {
        Data = null;
    }

    public virtual float GetHeight()
    {
        // If a LayoutElement is present, its preferredHeight is returned as is. The 110 default
        // applies only when there is neither a LayoutElement nor a RectToConsiderHeight.
        if (GetComponent<LayoutElement>())
        {
            return GetComponent<LayoutElement>().preferredHeight;
        }

        if (RectToConsiderHeight != null)
        {
            return RectToConsiderHeight.rect.height;
        }

        return ManualStandardSize;
    }

    /// <summary>
    /// Uses the same order as GetHeight, and RectToConsiderHeight also supplies the width.
    /// </summary>
    public virtual float GetWidth()
    {
        if (GetComponent<LayoutElement>())
        {
            return GetComponent<LayoutElement>().preferredWidth;
        }

        if (RectToConsiderHeight != null)
        {
            return RectToConsiderHeight.rect.width;
        }

        return ManualStandardSize;
    }
}
