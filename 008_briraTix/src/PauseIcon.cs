/*
 * On every physics step, shows the play image while the player's pauseCalled is set, and shows the
 * pause image otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseIcon : MonoBehaviour
{

  public YoutubePlayer p;
  public Image playImage;
  public Image pauseImage;

  private void FixedUpdate()
  {

    if (p.pauseCalled)
    {
      playImage.gameObject.SetActive(true);
      pauseImage.gameObject.SetActive(false);
    }
    else
    {
      pauseImage.gameObject.SetActive(true);
      playImage.gameObject.SetActive(false);
    }
  }
}
