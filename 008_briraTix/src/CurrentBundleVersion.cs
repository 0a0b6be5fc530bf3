/*
 * Holds the bundle version strings; both fields hold the same value.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
    public static readonly string version = "3.3.4";
    public static readonly string simpleVersion = "3.3.4";
}
