/*
 * Sits on the target RectTransform and forces an immediate layout rebuild of the linked
 * CustomContentSizeFitter whenever it is enabled or its dimensions change. This keeps the fitter's
 * width in step with this object's size.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class CustomContentSizeFitterTarget : UIBehaviour
    {
        [SerializeField]
        CustomContentSizeFitter customContentSizeFitter;

        protected override void OnEnable()
        {
            base.OnEnable();

            if (customContentSizeFitter != null)
            {
                customContentSizeFitter.ForceDirty();
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            if (customContentSizeFitter != null)
            {
                customContentSizeFitter.ForceDirty();
            }
        }
    }
}
