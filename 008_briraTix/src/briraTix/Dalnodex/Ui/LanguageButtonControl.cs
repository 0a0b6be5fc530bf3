/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
    public class LanguageButtonControl : MonoBehaviour
    {
    }
}
