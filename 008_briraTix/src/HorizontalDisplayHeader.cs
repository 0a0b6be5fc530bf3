using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

/// <summary>
/// Header that hosts its own nested horizontal scroller and keeps its scroll position across
/// recycling.
/// </summary>
public abstract class HorizontalDisplayHeader : DisplayHeader
{
    [SerializeField]
    protected GameObject seeAllButton;

    [SerializeField]
    protected Text seeAllText;

    [SerializeField]
    protected DalnodexViewScrollerController dalnodexViewScrollerController;

    [SerializeField]
    protected ScrollRect scrollRect;

    [SerializeField]
    protected float scrollSensitivityOnMacOS = 7f;

    [SerializeField]
    protected float scrollSensitivityOnWin = 35f;

    protected override void Initialize()
    {
        base.Initialize();

        HeaderDisplayGroup headerGroup = (HeaderDisplayGroup)Data.ObjectData;
        
		SetHeaderName = headerGroup.HeaderTittle;
        IsSeeAllButtonVisible = headerGroup.IsSeeAllButtonVisible;
        dalnodexViewScrollerController.SetCurrentListOfData(headerGroup.ListOfObjectDatasInDisplayHeader, DalnodexViewScrollerController.UpdateMode.LOAD, true);
        seeAllText.text = headerGroup.ButtonText;

        if (scrollRect)
        {
            // Always uses the Windows sensitivity; the macOS value is never applied.
            scrollRect.scrollSensitivity = scrollSensitivityOnWin;
        }

		// Restores the saved offset after loading data, since loading would otherwise overwrite
		// it.
		dalnodexViewScrollerController.SetPosition(headerGroup.CurrentScrollPosition);
    }

    protected bool IsSeeAllButtonVisible
    {
        set
        {
            if (seeAllButton != null)
            {
                seeAllButton.SetActive(value);
            }
        }
    }

    public override void ClearData()
    {
        // Have to set the position before the data on the scroller is deleted and the recycle
        // is performed on the current elements of the scroller.
        ((HeaderDisplayGroup)Data.ObjectData).CurrentScrollPosition = dalnodexViewScrollerController.GetPosition();
        
		// change to child group instead of center to allow box hilight
		Data.ParentGroup = (HeaderDisplayGroup)Data.ObjectData;
        // Base clearing runs last because it still needs the data read above.
        base.ClearData();
	}
}
