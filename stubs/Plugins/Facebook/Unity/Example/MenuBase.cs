// Stand-in for the Facebook SDK for Unity's example menu base: no GUI is drawn, so no button is ever
// pressed; a result is only logged. (The app's own Facebook.Unity.Example.Pay derives from it.)
using UnityEngine;

namespace Facebook.Unity.Example
{
	public abstract class MenuBase : MonoBehaviour
	{
		protected abstract void GetGui();

		protected bool Button(string label)
		{
			return false;
		}

		protected void LabelAndTextField(string label, ref string text)
		{
		}

		protected void HandleResult(IResult result)
		{
			Debug.Log("Facebook result: " + (result == null ? "none" : result.Cancelled ? "cancelled" : "done"));
		}
	}
}
