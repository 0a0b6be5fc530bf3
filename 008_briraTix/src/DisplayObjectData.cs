/*
 * Bundles a pooled row's parent group, display type, payload, extra parameter and click callback.
 */
using UnityEngine;
using briraTix.Dalnodex.Enum;

public class DisplayObjectData
{
    public DisplayGroup ParentGroup;

    public DisplayObjectType DisplayType;

    public IDisplayData ObjectData;

    public System.Object Param;
    public System.Action OnClickAction;
}
