/*
 * Colours the image at the clamped index with onColor and all others with offColor, so -1 lights
 * the first dot and an index past the end lights the last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
  public class DotWidget : MonoBehaviour
  {
    [SerializeField] private Color onColor;
    [SerializeField] private Color offColor;
    [SerializeField] private Image[] images;

    public void Set(int index)
    {
      if (index < 0)
      {
        index = 0;
      }

      if (index > images.Length - 1)
      {
        index = images.Length - 1;
      }

      for (var i = 0; i < images.Length; i++)
      {
        images[i].color = i == index ? onColor : offColor;
      }
    }
  }
}
