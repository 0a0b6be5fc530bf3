/*
 * Execute divides the canvas reference resolution by 0.85, so 1080 becomes about 1270.6; repeated
 * calls compound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeSmallerOnTablet : MonoBehaviour
{
    [SerializeField]
    private CanvasScaler canvasScaler;

    public void Execute()
    {
        canvasScaler.referenceResolution = canvasScaler.referenceResolution/0.85f;
    }
}
