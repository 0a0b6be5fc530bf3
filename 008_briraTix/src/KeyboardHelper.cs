using UnityEngine;

/// <summary>
/// Tells the login pages when the on-screen keyboard shows or hides.
/// </summary>
public class KeyboardHelper : MonoBehaviour
{
	private bool visible;

	private void Update()
	{
		if (TouchScreenKeyboard.visible != visible)
		{
			visible = TouchScreenKeyboard.visible;
			foreach (var page in FindObjectsOfType<LoginSlidingPage>())
			{
				page.gameObject.SendMessage("OnKeyboardChanged", visible);
			}
		}
	}
}
