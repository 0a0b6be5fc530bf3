/*
 * Show more or less button whose label follows its parent group's ShowAllObjects state, refreshed
 * on every Initialize so a reused button never keeps a stale label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayShowMoreOrLessButton : DisplayObject
{
    [SerializeField]
	private Text DisplayText;
    
    /// <summary>
    /// True, meaning the group already shows everything, gives "Show Less"; false gives "Show
    /// More".
    /// </summary>
    public void ChangeDisplayText(bool IsShowingMore)
    {
        if (IsShowingMore)
        {
            DisplayText.text = "Show Less";
        }
        else
        {
            DisplayText.text = "Show More";
        }
    }

    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON, gameObject);
    }

    protected override void Initialize()
    {
        base.Initialize();
        ChangeDisplayText(Data.ParentGroup.ShowAllObjects);
    }
}
