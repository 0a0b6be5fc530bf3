/*
 * Layout controller that sets its own RectTransform's width to a target's width plus padding,
 * capped at maxSize, and leaves the height alone. It marks itself for rebuild when enabled or
 * resized. CustomContentSizeFitterTarget calls ForceDirty on it when the target changes.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class CustomContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public float maxSize;

        public float padding;

        [SerializeField]
        RectTransform target;

        [System.NonSerialized]
        private RectTransform m_Rect;

        private DrivenRectTransformTracker m_Tracker;

        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                {
                    m_Rect = GetComponent<RectTransform>();
                }
                return m_Rect;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            // Marks the layout for rebuild so it is recalculated without this component driving
            // it.
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }

        public void ForceDirty()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        public void SetLayoutHorizontal()
        {
            if (target == null)
            {
                return;
            }

            // Clearing before adding registers SizeDelta as driven again on each pass, and the
            // registration is released in OnDisable.
            m_Tracker.Clear();
            m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDelta);
            // For example, a target width of 200 with padding 20 and maxSize 180 gives 180, while
            // maxSize 300 gives 220. A maxSize of 0 gives a width of 0.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(maxSize, target.rect.width + padding));
        }

        public void SetLayoutVertical()
        {
        }

        private void SetDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
        }
    }
}
