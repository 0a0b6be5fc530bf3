/*
 * Singleton overlay that covers screen changes. FadeOut blocks input, shows a waiting text, plays
 * the "FadeOut" animation and calls the callback after a fixed delay. FadeIn frees input and plays
 * "FadeIn" unless the animator is already idle or fading in.
 */
using System;
using System.Collections;
using UnityEngine;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;

public class ScreenTransition : MonoBehaviourSingleton<ScreenTransition>
{
    public const string InitializeMessage = "Please wait";
    public const string SongMessage = "Please wait";
    public const string BackMessage = "Please wait";

    [SerializeField]
    CanvasGroup canvasGroup;

    [SerializeField]
    private EllipsisAnimator label;



    public void FadeOut(Action callback, string text = "")
    {
        // Input is blocked from the start, so taps during the 0.1 s wait and the fade cannot reach
        // the screen underneath.
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        label.Text = text;

        StartCoroutine(FadeOutCoroutine(callback));
    }

    private IEnumerator FadeOutCoroutine(Action callback)
    {
        yield return new WaitForSeconds(0.1f);
        // Need to wait before calling fadeout for all properly update.
        Animator anim = gameObject.GetComponent<Animator>();
        anim.Play("FadeOut");
        // The callback waits a fixed 1.5 s and does not follow the clip length, so a longer clip
        // is still running when the callback fires.
        yield return new WaitForSeconds(1.5f);
        callback();
    }

    public void FadeIn()
    {
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;

        Animator anim = gameObject.GetComponent<Animator>();
        AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);

        // Returning here keeps a second FadeIn call from restarting an animation that is already
        // playing or has already finished.
        if (state.IsName("Empty") || state.IsName("FadeIn"))
        {
            return;
        }
        StartCoroutine(FadeInCoroutine());
    }

    private IEnumerator FadeInCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        // Need to wait before calling fadein for all properly update.
        Animator anim = gameObject.GetComponent<Animator>();
        anim.Play("FadeIn");
        float length = anim.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(length);
    }
}
