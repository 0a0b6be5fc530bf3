/*
 * Freezes the current UI layout in place. After one forced rebuild it destroys every
 * ContentSizeFitter, LayoutGroup and LayoutElement under this object, so the computed sizes and
 * positions stay but no longer update.
 */
using UnityEngine;
using UnityEngine.UI;

public class CleanLayout : MonoBehaviour
{
    public bool RunOnStart;

    private void Clean()
    {
        // Rebuild first so the positions from the layout components are applied before those
        // components are removed.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        foreach (var fitter in GetComponentsInChildren<ContentSizeFitter>())
        {
            Destroy(fitter);
        }
        foreach (var layout in GetComponentsInChildren<LayoutGroup>())
        {
            Destroy(layout);
        }
        foreach (var layout in GetComponentsInChildren<LayoutElement>())
        {
            Destroy(layout);
        }
    }

    void Start()
    {
        if (RunOnStart)
        {
            Clean();
        }
    }
}
