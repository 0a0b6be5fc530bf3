using System;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Hands a file to the platform to share; a desktop opens it.
	/// </summary>
	public static class ShareFile
	{
		public static void Share(string path, string title, string body)
		{
			Application.OpenURL(new Uri(path).AbsoluteUri);
		}
	}
}
