using briraTix.Dalnodex.Models;

using UnityEngine;

/// <summary>
/// A hand-made object that lives outside the pool; recycling hides it and returns it to its first
/// parent.
/// </summary>
public class CustomDisplay : DisplayObject, IDisplayData
{
    [SerializeField]
    private Transform startParent;

    public void SetStartParent(Transform parent)
    {
        startParent = parent;
    }

    public override void Recycle()
    {
        //Item was made from scratch so lets just desactivate it and put it back under its start parent
        gameObject.SetActive(false);
        transform.SetParent(startParent);
    }

    public Transform GetStartParent()
    {
        return startParent;
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.CUSTOM_OBJECT;
    }
}
