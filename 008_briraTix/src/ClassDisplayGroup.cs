/*
 * Wraps one ClassInfo as a display group that is shown as a button in its parent.
 * ClassLessonButton gets the ClassInfo back through GetClassInfo to draw the cell.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;

using briraTix.Dalnodex.Enum.CreationOptionsMasked;



public class ClassDisplayGroup : DisplayGroup, IDisplayData
{
    /// <summary>
    /// For example, a class with orderSequence 3 ends up with MyOrderInDisplay 13.
    /// </summary>
    private const int orderSequenceOffset = 10;
    private ClassInfo currentClassInfo;

    public void Initialize(string parentList, ClassInfo classInfo)
    {
        ParentIDs = new List<string> { parentList };
        ObjectRepresentationType = DisplayGroupRepresentationInParentType.BUTTON;
        currentClassInfo = classInfo;
        // The ID joins the title and the server ID, so classes that share a title are told apart
        // by their server ID.
        ID = currentClassInfo.title + classInfo.serverID;
        HeaderTittle = currentClassInfo.title;

        //NOTE: Adding 10 to order sequence so we can place it anywhere we want
        MyOrderInDisplay = orderSequenceOffset + currentClassInfo.orderSequence;
    }

    public ClassInfo GetClassInfo()
    {
        return currentClassInfo;
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.CLASS_INFO;
    }

}
