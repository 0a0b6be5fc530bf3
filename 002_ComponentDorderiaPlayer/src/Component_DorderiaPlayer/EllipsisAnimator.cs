/*
 * Cycles a label through a base text followed by zero to three dots, one step every delay seconds,
 * while the component is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
  public class EllipsisAnimator : MonoBehaviour
  {
    int index;

    [SerializeField]
    Text label = null;

    [SerializeField]
    float delay = 0.25f;

    string[] values = { "", ".", "..", "..." };

    public string Text {
      set {
        values = new[] { value, value + ".", value + "..", value + "..." };
        index = values.Length - 1;
        label.text = values[index];
      }
    }

    IEnumerator Animation()
    {
      // Starting at the last entry shows three dots first; the modulo then wraps index 3 back to
      // 0.
      index = values.Length - 1;
      while (true) {
        label.text = values[index];
        index = (index + 1) % values.Length;
        yield return new WaitForSeconds(delay);
      }
    }

    void OnEnable()
    {
      StartCoroutine(Animation());
    }
  }
}
