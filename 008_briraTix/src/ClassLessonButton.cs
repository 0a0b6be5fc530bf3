/*
 * Draws one class entry in a scrolling list: its title, a progress fill, the class art, and a
 * dimmed state that blocks clicks when the class is inactive. Its data must be a
 * ClassDisplayGroup. Loading of the art is retried every frame and on refresh until it succeeds,
 * and the cell goes back to the class-info pool when recycled.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

public class ClassLessonButton : DisplayObject
{
    [SerializeField] private Text tittleText;
    [SerializeField] private Image progressImage;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private ImageDisplayComponent imageDisplay;
    private ClassInfo classInfo;

    protected override void Initialize()
    {
        base.Initialize();
        classInfo = ((ClassDisplayGroup)Data.ObjectData).GetClassInfo();
        tittleText.text = classInfo.title;
        // completion is read as a percentage, so 75 gives a fill of 0.75.
        progressImage.fillAmount = classInfo.completion / 100f;
        imageDisplay.Initialize(classInfo?.classArtUri);
        canvasGroup.blocksRaycasts = classInfo.isActive ? true : false;
        canvasGroup.alpha = classInfo.isActive ? 1 : 0.5f;
    }

    public override void ClearData()
    {
        base.ClearData();
        classInfo = null;
        // Restores the active look so that a pooled cell starts from the normal state.
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1;
    }

    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.CLASS_INFO_DISPLAY, gameObject);

    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        CheckImage();
    }

    void Update()
    {
        CheckImage();
    }

    private void CheckImage()
    {
        string imageURL = classInfo?.classArtUri;
        imageDisplay.LoadThumbnailIfStillNotLoaded(imageURL);
    }
}
