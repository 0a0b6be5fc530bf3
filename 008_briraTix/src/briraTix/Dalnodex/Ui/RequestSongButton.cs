/*
 * Plays the "OpenButton" animation once, on the first frame its RectTransform's screen height
 * falls inside a visible band. ResetAnimation hides the button and text and re-arms the check, so
 * a reused element animates again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class RequestSongButton : MonoBehaviour
    {
        [SerializeField]
        private Animation AnimationComp;

        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private GameObject ButtonGO;

        [SerializeField]
        private GameObject TextGO;

        private bool OpenAnimPlayed;
        private float screenHeight;

        public void ResetAnimation()
        {
            ButtonGO.SetActive(false);
            TextGO.SetActive(false);
            OpenAnimPlayed = false;
        }

        private void Awake()
        {
            // Screen height is read once here, so the band keeps the size the screen had on Awake.
            screenHeight = Screen.height;
        }

        private void Update()
        {
            if(!OpenAnimPlayed && IsThisElementVisible())
            {
                OpenAnimPlayed = true;
                AnimationComp.Play("OpenButton");
            }
        }

        private bool IsThisElementVisible()
        {
            // With no camera, the world position is taken as already in screen space, so only its
            // y coordinate is used.
            float screenpos = RectTransformUtility.WorldToScreenPoint(default(Camera), rectTransform.position).y;

            // Visible means y from 110 up to the screen height plus 80; on a 1920 pixel high
            // screen that is 110 to 2000.
            return screenpos >= 48f+62f && screenpos <= screenHeight + (30f+50f);
        }
    }
}
