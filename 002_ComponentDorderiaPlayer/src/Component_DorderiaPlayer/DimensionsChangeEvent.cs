/*
 * Raises DimensionsChanged whenever Unity reports that this object's RectTransform size changed,
 * and does nothing when no handler is attached.
 */
using System;
using UnityEngine;

namespace Component_DorderiaPlayer
{
    public class DimensionsChangeEvent: MonoBehaviour
    {
        public Action DimensionsChanged;

        private void OnRectTransformDimensionsChange()
            => this.DimensionsChanged?.Invoke();
    }
}
