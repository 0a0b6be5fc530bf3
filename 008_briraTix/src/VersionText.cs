/*
 * Writes the bundle version string into a UI text once, when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    [SerializeField]
    Text versionText;

    void Start()
    {
        versionText.text = CurrentBundleVersion.version;
    }
}
