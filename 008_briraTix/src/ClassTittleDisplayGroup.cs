/*
 * Builds the header group for a class. Its download action asks DataManager for the producer's
 * other classes and passes the result to the supplied callback.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Enum.CreationOptionsMasked;

public class ClassTittleDisplayGroup : DisplayGroup, IDisplayData
{
    private ClassInfo currentClassInfo;

    public void Initialize(string parentList, ClassInfo classInfo, Action<bool, string, ProducerInfo, List<ClassInfo>> donwloadAction)
    {
        MyOrderInDisplay = -1;
        ParentIDs = new List<string> { parentList };
        ObjectRepresentationType = DisplayGroupRepresentationInParentType.BUTTON;
        currentClassInfo = classInfo;
        // The Header suffix keeps this ID apart from the ClassDisplayGroup ID, which is built from
        // the same title and server ID.
        ID = currentClassInfo.title + classInfo.serverID + "Header";

        HeaderTittle = currentClassInfo.title;
        MyOrderInDisplay = currentClassInfo.orderSequence;
        // Results reach the caller through donwloadAction rather than through finishCalbback, and
        // the request is tagged with this group's ID.
        OnDownloadData = (Action<bool> finishCalbback) =>
        {
            DataManager.Instance.GetProducerClasses(GuiManager.Instance.UserProfile, ID, currentClassInfo.classProducer, donwloadAction);
        };

    }

    public ClassInfo GetClassInfo()
    {
        return currentClassInfo;
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.CLASS_TITLE;
    }
}
