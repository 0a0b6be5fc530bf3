/*
 * Contract for one laid-out measure in the music view: its Unity object, position, size and extra
 * width, mapping a displacement inside the measure to an X position, and control of highlight and
 * visibility.
 */
using UnityEngine;

namespace Component_MusicView.Viewer
{
    public interface IMusicViewMeasure
    {
        #region Properties

        float ExtraWidth { get; }

        GameObject GameObject { get; }

        float Height { get; }

        float Width { get; }

        float X { get; }

        float Y { get; }

        #endregion

        #region Methods

        float CalculatePositionX(float offset);

        void ChangeHighlight(float displacement);

        float GetDisplacementInMeasure(float innerOffset);
        
        void SetVisible(bool visible);

        #endregion
    }
}
