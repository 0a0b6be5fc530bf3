/*
 * Carries one Unity Texture2D, UserImage, null until a sender assigns it.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnUserImageDownloaded
	{
		public Texture2D UserImage;
	}
}
