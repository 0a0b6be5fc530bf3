/*
 * Holds an overlay canvas and a minimum resolution set in the Inspector, defaulting to 1024 by
 * 768.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class MinResolutionLimiter : MonoBehaviour
    {
        [SerializeField]
        private Canvas overlayCanvas;
    
        [SerializeField]
        private Vector2Int minResolution = new Vector2Int(1024, 768);
    }
}
