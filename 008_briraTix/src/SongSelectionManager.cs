/*
 * Takes a user's song choice, fetches the song, checks it, and opens it for playback.
 * SelectSongRequest only posts an event that carries the request and its callback. SelectUserSong
 * and SelectSongInfo show the loading blocker, fetch the user's song record through UserSongFC,
 * and pass it to TryOpeningSong only when MIDI is available; otherwise ClickSongError undoes the
 * loading state and posts a message. TryOpeningSong asks ValidateSongVersion for a yes or no,
 * which may first show upgrade or premium panels. On yes, the screen fades out and OpenSong posts
 * playback events, switches to the playback panel and asks for the tablature.
 */
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using System;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using System.IO;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.Analytics.Models;
using briraTix.Dalnodex.Analytics;
using briraTix.Dalnodex.Utilities.NetworkRequestSystem;
using briraTix.Dalnodex.Utilities.NetworkRequestSystem.Models;

public class SongSelectionManager
{
    /* ---------- (How to use: SongSelectionManager.Instance) --------- */
    private static SongSelectionManager instance;
    public static SongSelectionManager Instance
    {
        get
        {
            if (instance == null)
                instance = new SongSelectionManager();
            return instance;
        }
    }

    public void SelectSongRequest(SongRequest p_theRequest, Action<bool> finishCallback = null)
    {
        // A null request throws here instead of posting an event with an empty payload.
        if(p_theRequest == null)
        {
            throw new System.Exception("Attempted to call 'SelectSongRequest' on an object that was not a SongRequest");
        }

        // The callback goes out inside the event, so whichever handler takes the event is the one
        // that reports completion; this class never invokes it.
        OnSendSongRequestAddToList theEvent = new OnSendSongRequestAddToList {
            AddToSongRequest = p_theRequest,
            FinishCallback = finishCallback
        };
        EventBus.Instance.PostEvent<OnSendSongRequestAddToList>(theEvent);
    }

    public void SelectUserSong(UserSong p_theSong)
    {
        // Refreshes the connection state before IsInternetConnected is read just below.
        DataManager.Instance.VerifyInternetConnection();
        // Any non-empty path counts as local here; whether the file exists is not checked at this
        // point.
        bool songIsLocal = !string.IsNullOrEmpty(p_theSong.LocalFilePath);

        // When offline with no local path, the method returns without showing the blocker or any
        // error.
        if (DataManager.Instance.IsInternetConnected || songIsLocal)
        {
            Blocker.Instance.Show("Loading");
            Action<UserSong> successRequestSongCallBack = newSong =>
            {
                // Even a successfully fetched song is refused unless its info reports MIDI
                // available, and the refusal goes through the same error path as a failed fetch.
                if (newSong.SongInfo.MidiAvailable == true)
                {
                    TryOpeningSong(newSong);
                }
                else
                {
                    //Invalid Song
                    ClickSongError("ListDisplayPanel.SelectUserSong UserSongFC.Instance.Get !newSong.SongInfo.midiAvailable");
                }
            };

            Action<bool> failedRequestSongCallBack = success =>
            {
                ClickSongError("ListDisplayPanel.SelectUserSong UserSongFC.Instance.Get Failed");
            };

            UserSongFC.Instance.Get(
                GuiManager.Instance.UserProfile,
                p_theSong.SongInfo,
                successRequestSongCallBack,
                failedRequestSongCallBack
            );
        }
    }

    public void SelectSongInfo(object p_theObject)
    {
        // Accepts any object; anything that is not a SongInfo becomes null and is reported as an
        // error instead of throwing.
        SongInfo theSongInfo = p_theObject as SongInfo;

        if (theSongInfo == null)
        {
            ClickSongError("ListDisplayPanel.SelectSongInfo TheSongInfo == null");
            return;
        }

        Blocker.Instance.Show("Loading");

        UserSongFC.Instance.Get(
            GuiManager.Instance.UserProfile,
            theSongInfo,
            foundUserSong =>
            {
                UserSong tempUserSong = foundUserSong;

                // The fetched record is checked for null before its SongInfo is read, since the
                // success callback can deliver null here.
                if (tempUserSong != null && tempUserSong.SongInfo.MidiAvailable == true)
                {
                    TryOpeningSong(tempUserSong);
                }
                else
                {
                    //Invalid Song
                    ClickSongError("ListDisplayPanel.SelectSongInfo UserSongFC.Instance.Get !(tempUserSong != null && tempUserSong.SongInfo.midiAvailable)");
                }
            },
            success =>
            {
                ClickSongError("ListDisplayPanel.SelectSongInfo UserSongFC.Instance.Get Failed");
            }
        );
    }

    void TryOpeningSong(UserSong userSong)
    {
        // The callback can arrive later, after the user answers a modal; on false nothing more
        // happens here, because the validation paths have already hidden the blocker.
        ValidateSongVersion(
            userSong,
            valid =>
            {
                if (valid)
                {
                    AudioManager.PlaySFX(Sounds.GenericTap);
                    // The blocker comes down before the fade, so the fade and the playback panel
                    // are not covered by it.
                    Blocker.Instance.Hide();
                    // OpenSong runs only as the completion action of the fade-out; both branches
                    // of the conditional pass the same text.
                    ScreenTransition.Instance.FadeOut(() => OpenSong(userSong), PlaybackController.Instance.IsInitialized ? "Please wait" : "Please wait");
                }
            }
        );
    }

    private void OpenSong(UserSong userSong)
    {
        if (string.IsNullOrEmpty(userSong.LocalFilePath) && !File.Exists(userSong.LocalFilePath))
        {
            DataManager.Instance.SaveSong(userSong);
        }

        //Notify that we're starting playback with another song
        OnSendPlaybackStarted theEvent = new OnSendPlaybackStarted
        {
            Song = userSong
        };
        // The playback-started event is posted before the playback panel is activated and before
        // any tablature request.
        EventBus.Instance.PostEvent(theEvent);

        // We open the song
        GuiManager.Instance.ActivateExclusivePanel(PanelType.Playback);

        // the tablature for song
        if (!string.IsNullOrEmpty(userSong.LocalFilePath) && File.Exists(userSong.LocalFilePath))
        {
            // When the local file exists, the tablature is opened from disk; otherwise, as below,
            // it is requested from the server.
            OnRequestOpenTab theTabEvent = new OnRequestOpenTab
            {
                Song = userSong
            };
            EventBus.Instance.PostEvent(theTabEvent);
        }
        else
        {
            OnRequestTabFromServer theTabEvent = new OnRequestTabFromServer
            {
                Song = userSong
            };
            EventBus.Instance.PostEvent(theTabEvent);
        }
    }


    private void ValidateSongVersion(UserSong userSong, Action<bool> validationCallback)
    {
        // Both strings are parsed by System.Version after conversion; for example, app 2.3.0
        // against song 2.4.0 makes appVersion smaller and leads to the upgrade prompt, and an
        // unparsable string makes the constructor throw.
        Version appVersion = new Version(Utilities.GetSimplifiedVersionNumber(Application.version));
        Version songVersion = new Version(Utilities.ChangeToThreeNumberedVersion(userSong.SongInfo.Version));

        if (appVersion < songVersion)
        {
            Blocker.Instance.Hide();

            // Online, the user can choose Update to open the store link; offline, the panel only
            // takes an acknowledgement.
            if (GuiManager.Instance.IsInternetUp)
            {
                ModalYesNoPanel.Show("Song Requires Upgrade", "Your version of Manoké does not support this song, please upgrade to the latest version to be able to play it", "Update", "Cancel",
                    yes =>
                    {
                        if(yes)
                        {
                            Application.OpenURL(Utilities.GetStoreLink());
                        }
                        // The result is false whatever the user chose, so the song never opens
                        // after an upgrade prompt.
                        validationCallback?.Invoke(false);
                    }
                );
            }
            else
            {
                ModalPanel.Show("Song Requires Upgrade", "Your version of Manoké does not support this song, please upgrade to the latest version to be able to play it",
                    () =>
                    {
                        validationCallback?.Invoke(false);
                    }
                );
            }
        }
        else if (userSong.SongInfo.IsPremium && !GuiManager.Instance.UserProfile.HasAcessToPremiumSongs(GuiManager.Instance.IsInternetUp))
        {
            // Reached only for a premium song whose profile lacks access, where the check also
            // depends on the current connectivity.
            Blocker.Instance.Hide();

            if (!GuiManager.Instance.IsInternetUp)
            {
                // Offline, a profile that still has a premium subscription record is told it has
                // expired; one with no record is told to subscribe.
                if (GuiManager.Instance.UserProfile.GetLatestActiveSubscription("premium") != null)
                {
                    ModalPanel.Show("Premium Offline Limit", "Thank you for using Dalnodex! Your subscription has expired.\nPlease renew and continue to enjoy access to all your premium content offline.",
                        () =>
                        {
                            validationCallback?.Invoke(false);
                        }
                    );
                }
                else
                {
                    ModalPanel.Show("Premium Song", "You need to have a premium subscription to play this song. Please connect to the internet and become a premium user to play it.",
                        () =>
                        {
                            validationCallback?.Invoke(false);
                        }
                    );
                }
            }
            else
            {
                // Online, the purchase panel's success flag alone decides whether the song goes on
                // to open.
                SubscriptionPurchasePanel.Show((sucess, purchasedSubscription) =>
                {
                    validationCallback?.Invoke(sucess);
                });
            }
        }
        else
        {
            // Neither the version check nor the premium check stopped the song, so it is valid.
            validationCallback?.Invoke(true);
        }
    }

    private static void ClickSongError(string errorMessage)
    {
        Debug.LogError(errorMessage);

        Blocker.Instance.Hide();
        AudioManager.PlaySFX(Sounds.Error);
        // Fades the screen back in, which reverses a fade-out that may have started.
        ScreenTransition.Instance.FadeIn();

        // The message is posted only when the event bus instance exists; the logging, blocker,
        // sound and fade above happen either way.
        if (EventBus.Instance != null)
        {
            // The empty callback means closing the message does nothing further.
            OnSendDisplayableMessage theEvent = new OnSendDisplayableMessage
            {
                TheMessage = DisplayableMessage.ClickSongError,
                CallBack = () => { }
            };
            EventBus.Instance.PostEvent(theEvent);
        }
    }

}
