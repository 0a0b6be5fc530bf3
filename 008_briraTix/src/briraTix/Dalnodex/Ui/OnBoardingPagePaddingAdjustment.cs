/*
 * Every frame, adds left padding to the three message rows so their left spacers end at the same
 * place. Each row gets the widest spacer width minus its own, cut to an int. Widths 40, 55 and 30
 * give paddings 15, 0 and 25. The other three padding sides are reset to zero each frame.
 * SmallDelay waits two seconds and then runs its callback when started as a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
  public class OnBoardingPagePaddingAdjustment : MonoBehaviour
  {
    [SerializeField] private HorizontalLayoutGroup message1Layout;
    [SerializeField] private HorizontalLayoutGroup message2Layout;
    [SerializeField] private HorizontalLayoutGroup message3Layout;
    [SerializeField] private RectTransform message1LeftSpace;
    [SerializeField] private RectTransform message2LeftSpace;
    [SerializeField] private RectTransform message3LeftSpace;

    private void Update()
    {
      var m1Width = message1LeftSpace.rect.width;
      var m2Width = message2LeftSpace.rect.width;
      var m3Width = message3LeftSpace.rect.width;

      var maxWidth = Mathf.Max(m1Width, m2Width, m3Width);

      message1Layout.padding = new RectOffset((int)(maxWidth - m1Width), 0, 0, 0);
      message2Layout.padding = new RectOffset((int)(maxWidth - m2Width), 0, 0, 0);
      message3Layout.padding = new RectOffset((int)(maxWidth - m3Width), 0, 0, 0);
    }

    protected IEnumerator SmallDelay(Action callback)
    {
      yield return new WaitForSeconds(2.0f);
      callback();
    }


  }
}
