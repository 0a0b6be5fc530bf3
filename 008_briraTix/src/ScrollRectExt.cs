/*
 * A ScrollRect that passes a drag to the components on ParentTransfom when the drag starts along
 * an axis it does not scroll. A horizontal swipe on a vertical-only list then reaches an outer
 * handler such as a pager. The choice is made once in OnBeginDrag from the first delta and held in
 * routeToParent until OnEndDrag resets it. Potential-drag events go to both the parent and this
 * ScrollRect, and scroll-wheel events go to the parent only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectExt:ScrollRect
{
    public Transform ParentTransfom;
    private bool routeToParent = false;
    private void DoForParentGO<T>(Action<T> action) where T : IEventSystemHandler
    {
        if (ParentTransfom == null) { return; }
        // Every component on that object is checked, so each one that implements the handler
        // receives the event.
        var components = ParentTransfom.GetComponents<Component>();
        for (int i = 0; i < components.Length; i++)
        {
            if(components[i] is T){
                action((T)(IEventSystemHandler)components[i]);
            }
        }
    }

    public override void OnScroll(PointerEventData data)
    {
        Debug.Log("OnScroll");
        DoForParentGO<IScrollHandler>(parent => parent.OnScroll(data));
    }
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        DoForParentGO<IInitializePotentialDragHandler>(parent => parent.OnInitializePotentialDrag(eventData));
        base.OnInitializePotentialDrag(eventData);
    }
    public override void OnDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            DoForParentGO<IDragHandler>(parent => parent.OnDrag(eventData));
        }
        else
        {
            base.OnDrag(eventData);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // For a vertical-only list, a delta of (10, 3) routes to the parent; equal magnitudes
        // never route.
        if ((!horizontal && Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y))
        || ((!vertical) && Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y)))
        {
            routeToParent = true;
        }
        else
        {
            routeToParent = false;
        }

        if (routeToParent)
        {
            DoForParentGO<IBeginDragHandler>(parent => parent.OnBeginDrag(eventData));
        }
        else
        {
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            DoForParentGO<IEndDragHandler>(parent => parent.OnEndDrag(eventData));
        }
        else
        {
            base.OnEndDrag(eventData);
        }
        // Cleared so the next drag decides its direction again.
        routeToParent = false;
    }
}
