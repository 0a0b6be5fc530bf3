/*
 * Like toggle for a user song. Initialize binds the song and sets the toggle from its
 * FavoriteFlag. A click flips the flag, plays one of two sounds, updates the toggle and posts
 * OnRequestChangeFavorite with the song on the event bus.
 */
using JetBrains.Annotations;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Network;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	public class FavoriteDisplayComponent : MonoBehaviour
	{
		[SerializeField]
		private ToggleGameObjectButton likeButton;

		private UserSong currentUserSong;
		
		public void Initialize(UserSong userSong)
		{		
			currentUserSong = userSong;
		
			likeButton.SetToggle(currentUserSong.FavoriteFlag);
		}

		/// <summary>
		/// Redraws the toggle from the song's current FavoriteFlag.
		/// </summary>
		public void SetFavorite(bool flag)
		{
			likeButton.SetToggle(currentUserSong.FavoriteFlag);
		}

		[UsedImplicitly]
		public void FavoriteToggleClicked()
		{
			// The flag is flipped before the event is posted, so listeners see the new value on
			// the song. Initialize must have bound a song first.
			currentUserSong.FavoriteFlag = !currentUserSong.FavoriteFlag;
			
			AudioManager.PlaySFX(currentUserSong.FavoriteFlag ? Sounds.Kaboom : Sounds.VampireOut);

			likeButton.SetToggle(currentUserSong.FavoriteFlag);

			var newFavoriteEvent = new OnRequestChangeFavorite() { Song = currentUserSong };

			EventBus.Instance.PostEvent(newFavoriteEvent);
		}
	}
}
