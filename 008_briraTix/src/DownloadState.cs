/// <summary>
/// NOT_STARTED is the zero value, so a new group downloads.
/// </summary>
public enum DownloadState
{
    NOT_STARTED,
    DOWNLOADING,
    COMPLETED
}
