/*
 * Shows a producer's name and background, and a see more button only when the producer has an
 * external link. While active, it sets its LayoutElement's minimum height every frame from
 * GetHeight, so the list leaves room for however tall the children have grown.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;
using JetBrains.Annotations;

public class ProducerInfoDisplay : DisplayObject
{
    [SerializeField]
    private Text producerTittle;

    [SerializeField]
    private Text description;

    [SerializeField]
    private Button seeMoreButton;

    [SerializeField]
    private Text seeMoreText;

    private ProducerInfo producerInfo;
    private LayoutElement layoutElement;

    protected override void Initialize()
	{
		base.Initialize();
        producerInfo = (ProducerInfo)Data.ObjectData;
        producerTittle.text = producerInfo.GetFullName();
        description.text = producerInfo.background;

        // Update uses this reference, so Initialize must run before the object is active.
        layoutElement = GetComponent<LayoutElement>();

        // An empty or null link hides the button, so OnClickProducerExternalLink only opens a link
        // that is set.
        if (string.IsNullOrEmpty(producerInfo.externalLink))
        {
            seeMoreButton.gameObject.SetActive(false);
        }
        else
        {
            seeMoreButton.gameObject.SetActive(true);
            // The label reuses the name just written to the title.
            seeMoreText.text = "Enroll in more from " + producerTittle.text;
        }
	}

	[UsedImplicitly]
	public void OnClickProducerExternalLink()
    {
        Application.OpenURL(producerInfo.externalLink); 
	}

    public override void ClearData()
    {
        base.ClearData();
        this.producerInfo = null; 
    }

	public override void Recycle()
    {
        ClearData();   
		PoolManager.instance.Recycle(PoolManager.PoolType.PRODUCER_INFO, gameObject); 
	}

    public void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            // Skipped while inactive in the hierarchy, so pooled copies do not update their
            // layout.
            layoutElement.minHeight = GetHeight();
        }
    }

    /// <summary>
    /// Adds up the child rect heights, 20 between each pair of neighbours and 80 of padding. Three
    /// children of 100, 50 and 30 give 180 + 40 + 80 = 300. No children gives 80.
    /// </summary>
    public override float GetHeight()
    {
        float containerHeight = 0f;
        for (int i = 0; i < this.transform.childCount; i++)
        {
            containerHeight += this.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
            if (i != this.transform.childCount - 1)
            {
                containerHeight += 20f;  ///space between components
            }
        }

        return 80.0f + containerHeight ; //80.0f = top and bottom padding 
    }
}
