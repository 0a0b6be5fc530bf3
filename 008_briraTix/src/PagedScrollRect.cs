/*
 * Snaps a horizontal ScrollRect to whole pages. While a drag runs, the ScrollRect moves freely. On
 * release, a swipe of at most 0.5 s and at least 50 units moves one page from the current target,
 * and any other drag settles on the nearest page. A click with no drag in progress, once motion
 * has nearly stopped, advances one page. Update eases horizontalNormalizedPosition toward the
 * target with SmoothDamp, and SetBasedOnRegion shows one of two page sets by region code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PagedScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IInitializePotentialDragHandler
{
  [SerializeField] float smoothTime = 0.15f;
  [SerializeField] briraTix.Dalnodex.Ui.OnboardingPage onboarding;
  [SerializeField] int pageCount;

  ScrollRect scrollRect;
  float target;
  bool isDragging;
  Vector2 dragStartPosition;
  float dragStartTime;
  float currentVelocity;

  [SerializeField] GameObject[] globalPages;
  [SerializeField] GameObject[] indiaPages;

  static readonly float maxSwipeTime = 0.5f;
  static readonly float minSwipeDist = 50f;

  public int CurrentIndex { get { return CalculateIndex(scrollRect.horizontalNormalizedPosition); } }
  public int TargetIndex { get { return CalculateIndex(target); } }

  public void SetBasedOnRegion(string p_region)
  {
    for (int i = 0; i < indiaPages.Length; i++)
    {
      indiaPages[i].SetActive(p_region == "IN");
    }

    for (int i = 0; i < globalPages.Length; i++)
    {
      globalPages[i].SetActive(p_region != "IN");
    }
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    if (eventData.button != PointerEventData.InputButton.Left)
    {
      return;
    }

    isDragging = true;
    dragStartTime = Time.time;
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    if (eventData.button != PointerEventData.InputButton.Left)
    {
      return;
    }

    isDragging = false;

    var passedSwipeTime = (Time.time - dragStartTime) <= maxSwipeTime;
    var passedSwipeDist = Mathf.Abs(eventData.position.x - dragStartPosition.x) >= minSwipeDist;

    if (passedSwipeTime && passedSwipeDist)
    {
      var isSwipingRight = eventData.position.x - dragStartPosition.x > 0;
      // Counting from the target rather than the current position lets quick repeated swipes chain
      // across pages before the scroll catches up.
      if (isSwipingRight)
        MoveToPage(TargetIndex - 1);
      else
        MoveToPage(TargetIndex + 1);
    }
    else
    {
      // A slow or short drag snaps back or forward to the page nearest the spot where it was let
      // go.
      MoveToPage(CurrentIndex);
    }
  }

  public void OnInitializePotentialDrag(PointerEventData eventData)
  {
    if (eventData.button != PointerEventData.InputButton.Left)
    {
      return;
    }

    // Recorded when the press starts, before the drag threshold, so the swipe distance includes
    // the movement that started the drag.
    dragStartPosition = eventData.position;
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    if (!isDragging && !IsTransitioning())
    {
      // IsTransitioning treats a SmoothDamp velocity above 2 as still moving, which blocks clicks
      // that would skip pages mid-slide.
      MoveToPage(TargetIndex + 1);
    }
  }

  void Awake()
  {
    scrollRect = GetComponent<ScrollRect>();
  }

  int CalculateIndex(float value)
  {
    // Position is clamped to 0..1 and rounded to a page; with pageCount 4, 0.4 gives 0.4 * 3 =
    // 1.2, so page 1.
    return Mathf.RoundToInt(Mathf.Clamp(value, 0f, 1f) * (pageCount - 1));
  }

  bool IsTransitioning()
  {
    return Mathf.Abs(currentVelocity) > 2;
  }

  void MoveToPage(int index)
  {
    index = Mathf.Clamp(index, 0, pageCount - 1);
    // Pages are evenly spaced in 0..1; with pageCount 4, index 2 gives a target of 2 / 3, about
    // 0.667.
    target = (float)index / (pageCount - 1);
  }

  void Update()
  {
    // Left alone during a drag so the ScrollRect follows the pointer; currentVelocity carries over
    // into the next ease.
    if (!isDragging)
      scrollRect.horizontalNormalizedPosition = Mathf.SmoothDamp(scrollRect.horizontalNormalizedPosition, target, ref currentVelocity, smoothTime);
  }
}
