/*
 * Shows the header cell above a producer's classes. Its see-more button, labelled with the
 * producer's full name, appears only while GuiManager reports the internet as up. Every frame it
 * computes its height from its children and writes it into its LayoutElement, so the layout
 * follows content changes.
 */
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class ClassTittleDisplay : DisplayObject
{
    [SerializeField]
    Button seeMoreButton;
    [SerializeField]
    Text seeMoreText;

    ClassTittleDisplayGroup classTittleGroup;

    LayoutElement layoutElement;

    protected override void Initialize()
    {
        base.Initialize();
        classTittleGroup = (ClassTittleDisplayGroup)Data.ObjectData;
        layoutElement = GetComponent<LayoutElement>();

        if (GuiManager.Instance.IsInternetUp)
        {
            seeMoreButton.gameObject.SetActive(true);
            seeMoreText.text = "More classes from " + classTittleGroup.GetClassInfo().classProducer.GetFullName();
    }
        else
        {
            seeMoreButton.gameObject.SetActive(false);
        }
    }

    public override void ClearData()
    {
        base.ClearData();
        classTittleGroup = null;
    }

    public override void Recycle()
    {
        ClearData();
        PoolManager.instance.Recycle(PoolManager.PoolType.CLASS_TITLE, gameObject);
    }

    public void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            layoutElement.minHeight = GetHeight();
            layoutElement.preferredHeight = GetHeight();
        }

    }

    /// <summary>
    /// Adds up each child's sizeDelta height, puts 30 between consecutive children and adds a fixed
    /// 80. For example, children of 100 and 50 give 100 + 30 + 50 + 80 = 260. With no children the
    /// result is 80.
    /// </summary>
    public override float GetHeight()
    {
        float displayHeight = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            displayHeight += transform.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
            if (i != transform.childCount - 1)
            {
                displayHeight += 30;
            }
        }

        return 80f + displayHeight;
    }
}
