/*
 * Moves a login page in and out through an Animator. Open activates the object, plays "Open",
 * snaps the text layer to nearly closed, and marks the page open only after 0.225 seconds. Close
 * clears the open flag at once, plays both close states and can run a callback once the slide has
 * had time to finish. OnKeyboardChanged plays "TextOpen" or "TextClose" 0.25 seconds after a
 * keyboard change, and it keeps only one pending delay, so only the last change in a burst takes
 * effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginSlidingPage : MonoBehaviour
{
  [SerializeField] private Animator animator;
  [SerializeField] private KeyboardHelper keyboardHelper;
  private bool isOpen;
  private bool isTextOpen;
  private Coroutine textDelay;

  public bool IsOpen
  {
    get { return isOpen; }
  }

  public void Close()
  {
    // Skipped while closed; the overload that takes a callback replays the close animation even
    // when the page is already closed.
    if (isOpen)
    {
      Close(null);
    }
  }

  public virtual void Close(Action callback)
  {
    isOpen = false;

    // Activated first so the Animator can play and a coroutine can start on this object.
    gameObject.SetActive(true);
    animator.Play("Close");

    isTextOpen = false;
    animator.Play("TextClose");

    if (callback != null)
    {
      // The object can still be inactive here if a parent is off; StartCoroutine needs an active
      // object, so the callback then runs at once.
      if (gameObject.activeInHierarchy)
      {
        StartCoroutine(RunDelayed(callback, 0.75f));
      }
      else
      {
        callback();
      }
    }
  }

  /// <summary>
  /// Function for escape that just closes the panel
  /// </summary>
  public void Escape()
  {
    Debug.Log(gameObject.name);
    Close(null);
  }

  public virtual void Open()
  {
    gameObject.SetActive(true);
    animator.Play("Open");

    isTextOpen = false;
    // Starts TextClose on layer 1 at 90% of its length, so the text sits almost closed instead of
    // animating from open.
    animator.Play("TextClose", 1, .9f);

    // Until this fires, isOpen is false, so the no-argument Close and keyboard changes are ignored
    // during the first 0.225 s.
    StartCoroutine(RunDelayed((() => isOpen = true), 0.225f));
  }

  protected IEnumerator SmallDelay(Action callback)
  {
    yield return new WaitForSeconds(0.2f);
    callback();
  }

  void OnKeyboardChanged(bool value)
  {
    if (!isOpen)
    {
      return;
    }

    // Cancelling the pending delay means a quick show-then-hide of the keyboard plays only the
    // final state.
    if (textDelay != null) StopCoroutine(textDelay);

    if (value)
    {
      if (!isTextOpen)
      {
        textDelay = StartCoroutine(RunDelayed((() =>
        {
          isTextOpen = true;
          animator.Play("TextOpen");
        }), 0.25f));
      }
    }
    else
    {
      if (isTextOpen)
      {
        textDelay = StartCoroutine(RunDelayed((() =>
        {
          isTextOpen = false;
          animator.Play("TextClose");
        }), 0.25f));
      }
    }
  }

  IEnumerator RunDelayed(Action callback, float delay)
  {
    yield return new WaitForSeconds(delay);
    callback();
  }
}
