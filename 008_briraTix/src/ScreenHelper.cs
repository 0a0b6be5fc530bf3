/*
 * Static helpers for the device screen. They switch screen sleep between the system setting and
 * never sleeping, lock the orientation, and treat a mobile device as a tablet when its diagonal is
 * over 6.5 inches.
 */
using System.Collections;
using UnityEngine;

public static class ScreenHelper
{
    /// <param name="canSleep">Indicate whether the phone can sleep or not when latest user input is not detected</param>
    public static void ChangeSleep(bool canSleep)
    {
        Screen.sleepTimeout = (canSleep) ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
    }

    public static void ForceLandscape()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    public static void ForcePortrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    public static void ForceAutoRotation()
    {
    }

    public static bool IsTablet()
    {
        return Application.isMobilePlatform && DeviceDiagonalSizeInInches() > 6.5f;
    }

    static float DeviceDiagonalSizeInInches()
    {
        float dpi = Screen.dpi;
        // Screen.dpi is 0 when Unity cannot read it, so the size is reported as 0 and IsTablet
        // returns false.
        if (Mathf.Approximately(dpi, 0f))
        {
            return 0f;
        }

        float screenWidth = Screen.width / dpi;
        float screenHeight = Screen.height / dpi;
        // Example: 1080×1920 pixels at 400 dpi gives 2.7 and 4.8 inches, so the diagonal is about
        // 5.5 inches and the device is not a tablet.
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        return diagonalInches;
    }

    private static IEnumerator WaitAndReEnableAutoRotate()
    {
        yield return new WaitForSeconds(.75f); //Wait for screen to rotate

        Screen.orientation = ScreenOrientation.Portrait;
    }
}
