/*
 * Empty component type that adds no behaviour beyond MonoBehaviour.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	public class OnboardingPage : MonoBehaviour
	{
	}
}
