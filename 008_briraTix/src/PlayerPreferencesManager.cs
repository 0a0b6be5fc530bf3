/*
 * Wraps Unity's PlayerPrefs store in static typed properties and methods, each bound to one key or
 * to a family of keys built from a prefix or format string plus an email, version, song id or axis
 * suffix. Most getters return a default when the key is absent, and several also write that
 * default back and save it, so the first read creates the key. Session analytics live as one JSON
 * string under a single key. UpdateSessionData reads that list, adds or edits a PlayAnalytics
 * entry (filled from the playback analytics singleton when new) and writes the whole list back,
 * while GetSessionListForID and RemoveSessionFromList read and filter the same list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using briraTix.Login;
using UnityEngine;

/// <summary>
/// Manage player preferences, nested classes are manage the analytics sent to the server.
/// </summary>
public static class PlayerPreferencesManager
{
    static readonly string VolumeSettingKey = "VolumeSetting";
    static readonly float VolumeSettingDefault = 1f;

    static readonly string MusicMutedKey = "MusicMuted";
    static readonly bool MusicMutedDefault = false;

    static readonly string UserLoggedOutKey = "UserLoggedOut";
    static readonly int UserLoggedOutDefault = 0;
   
    /// <summary>
    /// Format string where {0} is replaced by the email, so each account gets its own key; for
    /// example an email value of player1 gives the key player1_AcceptedLegal.
    /// </summary>
    static readonly string LoginNameAcceptedLegalPostKey = "{0}_AcceptedLegal";
    /// <summary>
    /// Means that no legal text has been accepted. UserAcceptedLegal rejects negative ids, so any
    /// value it stores is 0 or higher and always compares above this default.
    /// </summary>
    static readonly int LoginNameAcceptedLegalPostDefault = -1;

    static readonly string LoginSocialNetworkKey = "LoginNetwork";
    static readonly SocialNetwork LoginSocialNetworkDefault = SocialNetwork.NONE;

    static readonly string SearchLanguageKey = "DefaultSearchLanguage";
    static readonly string SearchLanguageDefault = "all";
    
    /// <summary>
    /// {0} receives one of the two suffixes below, giving the separate keys PositionFPS_X and
    /// PositionFPS_Y.
    /// </summary>
    static readonly string FPSLastPositionKey = "PositionFPS{0}";
    static readonly string FPSLastPositionKeyExtensionX = "_X";
    static readonly string FPSLastPositionKeyExtensionY = "_Y";
    static readonly Vector2 FPSLastPositionDefault = new Vector2(10f, 10f);

    /// <summary>
    /// Holds the text form of a TimeSpan written by ToString and read back with TimeSpan.Parse;
    /// there is no default field, and a missing key gives a zero-length span.
    /// </summary>
    static readonly string ServerOffsetKey = "ServerOffset";

    /// <summary>
    /// Prefix joined directly to the email with no separator, so each email has its own flag key.
    /// </summary>
    static readonly string EmailRegForNotifcationsPre = "RegisteredForNotifications";
    static readonly int EmailRegForNotifcationsDefault = 0;
    

   static readonly string TotalPlaytimeCountSecondsKey = "PlaytimeCountSeconds";
   static readonly int TotalPlaytimeCountSecondsDefault = 0;

   static readonly string TotalPlaytimeCountUpdateIndexSentKey = "PostedNoticeForPlaytime";
   static readonly int TotalPlaytimeCountUpdateIndexSentDefault = 0;
    
    static readonly string LastLoggedEmailKey = "LastLoggedInEmail";
    static readonly string LastLoggedEmailDefault = string.Empty;
    
    static readonly string LastLoggedDeviceKey = "LastLoggedInDevice";
    static readonly string LastLoggedDeviceDefault = string.Empty;
    
    static readonly string LastLoggedSessionTimeKey = "LastLoggedSessionTime";
    static readonly int LastLoggedSessionTimeDefault = 0;

    static readonly string PlayerRatedAppKey = "PlayerRatedApp";
    static readonly bool PlayerRatedAppDefault = false;
    
    /// <summary>
    /// There is no default field; GetMaxStoredSongs falls back to 50 without storing it.
    /// </summary>
    static readonly string MaxStoredSongsKey = "MaxStoredSongs";

    static readonly string SubscriptionsFreeEndDateKey = "SubscriptionsFreeEndDate"; 
    static readonly string LastRegionKey = "LastRegion";

    public static float VolumeSetting
    {
        get
        {
            // When the key is missing, the getter stores 1 and saves it, so later reads take the
            // first branch and return the stored value.
            if (PlayerPrefs.HasKey(VolumeSettingKey))
            {
                return PlayerPrefs.GetFloat(VolumeSettingKey);
            }
            
            PlayerPrefs.SetFloat(VolumeSettingKey, VolumeSettingDefault);
            PlayerPrefs.Save();
            return VolumeSettingDefault;
        }
        set
        {
            PlayerPrefs.SetFloat(VolumeSettingKey, value);
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// Keys are ShouldCheckVersionUpdate followed directly by the version text, so each version has
    /// its own flag. A missing flag is created as 1 and true is returned, so checking stays on for
    /// a version until SetIfShouldCheckUpdateForVersion stores false for it.
    /// </summary>
    public static bool ShouldCheckUpdateForVersion(string p_version)
    {
        if (PlayerPrefs.HasKey(ShouldCheckVersionUpdateBaseKey + p_version))
        {
            return PlayerPrefs.GetInt(ShouldCheckVersionUpdateBaseKey + p_version) > 0;
        }

        PlayerPrefs.SetInt(ShouldCheckVersionUpdateBaseKey + p_version, 1);
        PlayerPrefs.Save();
        return true;
    }

    public static void SetIfShouldCheckUpdateForVersion(string version, bool shouldUpdate)
    {
        PlayerPrefs.SetInt(ShouldCheckVersionUpdateBaseKey + version, shouldUpdate ? 1 : 0);
        PlayerPrefs.Save();
    }

    const string ShouldCheckVersionUpdateBaseKey = "ShouldCheckVersionUpdate";
    const bool ShouldCheckVersionUpdateDefault = true;
    
    
    const string IsFirstTimeInPlaybackKey = "IsFirstTimeInPlayback";
    const bool IsFirstTimeInPlaybackDefault = true;
    
    public static bool IsFirstTimeInPlayback
    {
        get
        {
            // The first read creates the key with 1 and returns true. Only the setter can turn
            // this flag off, and any stored value above 0 reads as true.
            if (PlayerPrefs.HasKey(IsFirstTimeInPlaybackKey))
            {
                return PlayerPrefs.GetInt(IsFirstTimeInPlaybackKey) > 0;
            }
            
            PlayerPrefs.SetInt(IsFirstTimeInPlaybackKey, 1);
            PlayerPrefs.Save();
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(IsFirstTimeInPlaybackKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool MusicMuted
    {
        get
        {
            if (PlayerPrefs.HasKey(MusicMutedKey))
            {
                return PlayerPrefs.GetInt(MusicMutedKey) > 0;
            }
            
            // Convert.ToInt32(false) is 0, so the stored default reads back as false through the >
            // 0 test.
            PlayerPrefs.SetInt(MusicMutedKey, System.Convert.ToInt32(MusicMutedDefault));
            PlayerPrefs.Save();
            return MusicMutedDefault;
        }
        set
        {
            PlayerPrefs.SetInt(MusicMutedKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Any stored value other than 0 counts as registered. A missing key returns false without
    /// writing anything.
    /// </summary>
    public static bool HasUserRegisteredForNotifications(string email)
    {
        string key = EmailRegForNotifcationsPre + email;
        if (PlayerPrefs.HasKey(key))
        {
            return (PlayerPrefs.GetInt(key) != EmailRegForNotifcationsDefault);
        }
        return false;
    }

    public static void SetUserRegisteredFroNotifications(string email)
    {
        // Writes 1, which HasUserRegisteredForNotifications reads as registered.
        PlayerPrefs.SetInt(EmailRegForNotifcationsPre + email, 1);
        PlayerPrefs.Save();
    }
    
    public static SocialNetwork LastLoginSocialNetwork
    {
        get
        {
            // The enum is stored as its int value and cast back on read; a missing key returns
            // SocialNetwork.NONE without writing it.
            if (PlayerPrefs.HasKey(LoginSocialNetworkKey))
            {
                return (SocialNetwork)PlayerPrefs.GetInt(LoginSocialNetworkKey);
            }

            return LoginSocialNetworkDefault;
        }

        set
        {
            PlayerPrefs.SetInt(LoginSocialNetworkKey, (int) value);
            PlayerPrefs.Save();
        }
    }

    public static bool UserLoggedOut
    {
        
        get
        {
            // The setter stores 1 or 0, and any value other than 0 reads as logged out; a missing
            // key reads as false and is not created.
            if (PlayerPrefs.HasKey(UserLoggedOutKey))
            {
                return (PlayerPrefs.GetInt(UserLoggedOutKey) != UserLoggedOutDefault);
            }
            return false;
        }

        set
        {
            PlayerPrefs.SetInt(UserLoggedOutKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    
    public static System.TimeSpan ServerOffset
    {
        get
        {
            if (PlayerPrefs.HasKey(ServerOffsetKey))
            {
                // TimeSpan.Parse throws if the stored text is not a valid TimeSpan.
                return System.TimeSpan.Parse(PlayerPrefs.GetString(ServerOffsetKey));
            }
            
            return new System.TimeSpan();
        }
        
        set
        {
            PlayerPrefs.SetString(ServerOffsetKey, value.ToString());
            PlayerPrefs.Save();
        }
    }

    public static Vector2 FPSLastPosition
    {
        get
        {
            // Only the X key is checked. GetFloat on an absent Y key returns 0, so an X with no Y
            // gives a position with y equal to 0.
            if (PlayerPrefs.HasKey(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX)))
            {
                var lastFPSPosition = new Vector2()
                {
                    x = PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX)),
                    y = PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY)),
                };

                return lastFPSPosition;
            }

            return FPSLastPositionDefault;
        }
        
        set
        {
            // Both axes are written before a single Save, so the setter always stores both keys
            // together.
            PlayerPrefs.SetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX), value.x);
            PlayerPrefs.SetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY), value.y);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Returns the highest legal-text id recorded for this email. It returns -1 when the email is
    /// null or empty (after logging an error) or when nothing has been recorded.
    /// </summary>
    public static int WhatIdHasUserAccepted(string p_email)
    {
        if (string.IsNullOrEmpty(p_email))
        {
            Debug.LogError("UserAcceptedLegalId email was empty!");
            
            return LoginNameAcceptedLegalPostDefault;
        }
            
        var key = string.Format(LoginNameAcceptedLegalPostKey, p_email);
        
        if (PlayerPrefs.HasKey(key))
        {
            var acceptedLegalTextText = PlayerPrefs.GetInt(key);
            return acceptedLegalTextText;
        }

        return LoginNameAcceptedLegalPostDefault;
    }
    
    /// <summary>
    /// Only ever raises the stored id. Null or empty emails and negative ids are logged and
    /// ignored, and an id not above the current value (which is -1 when absent) changes nothing.
    /// For example, with 3 stored, a call with 2 leaves 3 and a call with 5 stores and saves 5.
    /// </summary>
    public static void UserAcceptedLegal(string p_email, int p_legalTextId)
    {
        if (string.IsNullOrEmpty(p_email))
        {
            Debug.LogError("UserAcceptedLegal email was empty!");
            
            return;
        }
            
        if (p_legalTextId < 0)
        {
            Debug.LogError("p_legalTextId was < 0!");
            
            return;
        }
        
        var key = string.Format(LoginNameAcceptedLegalPostKey, p_email);
        
        var currentValue = LoginNameAcceptedLegalPostDefault;

        if (PlayerPrefs.HasKey(key))
        {
            currentValue = PlayerPrefs.GetInt(key);
        }

        if (p_legalTextId > currentValue)
        {
            PlayerPrefs.SetInt(key, p_legalTextId);
            PlayerPrefs.Save();
        }
        
    }
    

    /// <summary>
    /// Unlike FPSLastPosition, each axis checks its own key and falls back to its own default
    /// component of 10.
    /// </summary>
    public static float FPSLastPositionX
    {
        get
        {
            if (PlayerPrefs.HasKey(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX)))
            {
                return PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX));
            }
            
            return FPSLastPositionDefault.x;
        }
    }
    
    public static float FPSLastPositionY
    {
        get
        {
            if (PlayerPrefs.HasKey(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY)))
            {
                return PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY));
            }
            
            return FPSLastPositionDefault.y;
        }
    }

    /// <summary>
    /// This number is increased each time a song is played. It is unique to a player.
    /// </summary>
    /// <param name="songID"></param>
    /// <returns></returns>
    public static int IncrementSongIDPlayCount(string songID)
    {        
        // Keys are SongID_ plus the id. The first play stores and returns 1, and each later call
        // returns the stored count plus one, so a stored 4 becomes 5.
        var key = "SongID_" + songID;
        
        if (PlayerPrefs.HasKey(key))
        {
            var currentPlayCount = PlayerPrefs.GetInt(key);
            var incremented = currentPlayCount + 1;
            PlayerPrefs.SetInt(key, incremented);
            return incremented;
        }
        
        PlayerPrefs.SetInt(key, 1);
            
        return 1;
    }

    public static void AddTimeListeningToSong(string songId, float addMinutes)
    {
        // Accumulates minutes per song; for example, 2.5 stored plus addMinutes 1.5 stores 4. A
        // missing key starts from addMinutes alone.
        var key = "CompleteTime_" + songId;
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetFloat(key, addMinutes + PlayerPrefs.GetFloat(key));
        }
        else
        {
            PlayerPrefs.SetFloat(key, addMinutes);
        }
        
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the total kept by AddTimeListeningToSong, or 0 when that song has none.
    /// </summary>
    public static float TimeListeningToSong(string songId)
    {
        var key = "CompleteTime_" + songId;
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetFloat(key);
        }

        return 0;
    }
    

    public static int TotalPlaytimeCountUpdateIndexSent
    {
        get
        {
            if (PlayerPrefs.HasKey(TotalPlaytimeCountUpdateIndexSentKey))
            {
                return PlayerPrefs.GetInt(TotalPlaytimeCountUpdateIndexSentKey);
            }

            // Writing the default is wrapped so that a failure is logged and then rethrown, and
            // the caller still receives the exception.
            try
            {
                PlayerPrefs.SetInt(TotalPlaytimeCountUpdateIndexSentKey, TotalPlaytimeCountUpdateIndexSentDefault);
                PlayerPrefs.Save();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception");
                Debug.LogError(e);
                throw;
            }

            return TotalPlaytimeCountUpdateIndexSentDefault;
        }
        set
        {
            PlayerPrefs.SetInt(TotalPlaytimeCountUpdateIndexSentKey, value);
            PlayerPrefs.Save();
        }
    }
    
    public static int TotalPlaytimeCountSeconds
    {
        get
        {
            if (PlayerPrefs.HasKey(TotalPlaytimeCountSecondsKey))
            {
                return PlayerPrefs.GetInt(TotalPlaytimeCountSecondsKey);
            }

            // A missing key returns 0 without creating it, unlike most getters here.
            return TotalPlaytimeCountSecondsDefault;
        }
        set
        {
            PlayerPrefs.SetInt(TotalPlaytimeCountSecondsKey, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Backed by the search language key. The first read stores and saves "all".
    /// </summary>
    public static string DefaultLanguage
    {
        get
        {
            if (PlayerPrefs.HasKey(SearchLanguageKey))
            {
                return PlayerPrefs.GetString(SearchLanguageKey);
            }

            PlayerPrefs.SetString(SearchLanguageKey, SearchLanguageDefault);
            PlayerPrefs.Save();

            return SearchLanguageDefault;
        }
        set
        {
            PlayerPrefs.SetString(SearchLanguageKey, value);
            PlayerPrefs.Save();
        }
    }
    
    public static string LastEmail
    {
        get
        {
            // The first read stores and saves an empty string, so the key exists from then on.
            if (PlayerPrefs.HasKey(LastLoggedEmailKey))
            {
                return PlayerPrefs.GetString(LastLoggedEmailKey);
            }

            PlayerPrefs.SetString(LastLoggedEmailKey, LastLoggedEmailDefault);
            PlayerPrefs.Save();

            return LastLoggedEmailDefault;
        }
        set
        {
            PlayerPrefs.SetString(LastLoggedEmailKey, value);
            PlayerPrefs.Save();
        }
    }
    
    public static string LastDevice
    {
        get
        {
            // Same pattern as LastEmail: an empty string is written back on the first read.
            if (PlayerPrefs.HasKey(LastLoggedDeviceKey))
            {
                return PlayerPrefs.GetString(LastLoggedDeviceKey);
            }

            PlayerPrefs.SetString(LastLoggedDeviceKey, LastLoggedDeviceDefault);
            PlayerPrefs.Save();

            return LastLoggedDeviceDefault;
        }
        set
        {
            PlayerPrefs.SetString(LastLoggedDeviceKey, value);
            PlayerPrefs.Save();
        }
    }
    
    public static int LastSessionTime
    {
        get
        {
            // The first read stores and saves 0.
            if (PlayerPrefs.HasKey(LastLoggedSessionTimeKey))
            {
                return PlayerPrefs.GetInt(LastLoggedSessionTimeKey);
            }

            PlayerPrefs.SetInt(LastLoggedSessionTimeKey, LastLoggedSessionTimeDefault);
            PlayerPrefs.Save();

            return LastLoggedSessionTimeDefault;
        }
        set
        {
            PlayerPrefs.SetInt(LastLoggedSessionTimeKey, value);
            PlayerPrefs.Save();
        }
    }
    public static bool PlayerRatedApp
    {
        get
        {
            // Stored as 1 or 0. The first read writes 0, which is the converted false default.
            if (PlayerPrefs.HasKey(PlayerRatedAppKey))
            {
                return PlayerPrefs.GetInt(PlayerRatedAppKey) > 0;
            }
            
            PlayerPrefs.SetInt(PlayerRatedAppKey, System.Convert.ToInt32(PlayerRatedAppDefault));
            PlayerPrefs.Save();
            return PlayerRatedAppDefault;
        }
        set
        {
            PlayerPrefs.SetInt(PlayerRatedAppKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    
      //*Core Analytics
    
    //Sessions data
    [System.Serializable]
    public class PlayerPrefsSessionsData  
    {   
        /// <summary>
        /// Initialised so that a fresh instance serialises with an empty list; JsonUtility
        /// round-trips this public field of a Serializable class.
        /// </summary>
        public List<PlayAnalytics> ListOfStoredSessions = new List<PlayAnalytics>();
    }

    /// <summary>
    /// A single key holds the sessions of every user; each reader filters by email.
    /// </summary>
    static readonly string StoredSessionToSendKey = "ListOfStoredSessions";
    
    
    /// <summary>
    /// Returns a new list of the stored sessions whose userEmail equals the argument exactly, or an
    /// empty list when no sessions were ever stored.
    /// </summary>
    public static List<PlayAnalytics> GetSessionListForID(string p_userEmail)
    {
        var resultList = new List<PlayAnalytics>();
        if (PlayerPrefs.HasKey(StoredSessionToSendKey))
        {
            var playerPrefsSessionsData  = JsonUtility.FromJson<PlayerPrefsSessionsData>(PlayerPrefs.GetString(StoredSessionToSendKey));
            resultList = playerPrefsSessionsData.ListOfStoredSessions.Where(session => session.userEmail == p_userEmail).ToList();
        }

        return resultList;
    }

    
    /// <summary>
    /// Makes sure the key holds at least an empty list, then finds a session by email and date text
    /// only, so songID and lessonID play no part in the match. If two stored sessions share that
    /// email and date, SingleOrDefault throws. A new session takes its times from the arguments and
    /// its other analytics from SetAnalyticData before it is appended; an existing one has just its
    /// two times overwritten. The whole list is then serialised back under the same key.
    /// </summary>
    public static void UpdateSessionData(string p_userEmail, string p_songID, int p_lessionID, string p_dateTime, int p_sessionTime, int p_playAlongTime)
    {
        if(!PlayerPrefs.HasKey(StoredSessionToSendKey))
        {
            PlayerPrefs.SetString(StoredSessionToSendKey, JsonUtility.ToJson(new PlayerPrefsSessionsData()));
        }

        var playerPrefsSessionsData = JsonUtility.FromJson<PlayerPrefsSessionsData>(PlayerPrefs.GetString(StoredSessionToSendKey));
        var session = playerPrefsSessionsData.ListOfStoredSessions.SingleOrDefault(s => s.userEmail == p_userEmail && s.formatedDateOfPratice == p_dateTime);
        if (session == null)
        {
            session = new PlayAnalytics()
            {
                userEmail = p_userEmail,
                songID = p_songID,
                lessonID = p_lessionID,
                formatedDateOfPratice = p_dateTime
            };
            session.playAlongTime = p_playAlongTime; //This signifies minutes that had a song listening and playing
            // On a new object totalPracticeTime starts at 0, so this equals assigning
            // p_sessionTime.
            session.totalPracticeTime += p_sessionTime;
            
            SetAnalyticData(session);
            
            playerPrefsSessionsData.ListOfStoredSessions.Add(session);
        }
        else
        {
            // The times are replaced rather than added, so the last call for a session decides
            // both values.
            session.playAlongTime = p_playAlongTime;
            session.totalPracticeTime = p_sessionTime;
        }

        PlayerPrefs.SetString(StoredSessionToSendKey, JsonUtility.ToJson(playerPrefsSessionsData));
    }

    /// <summary>
    /// Copies the current values from PlaybackAnalyticsManager.Instance.playAnalytics into the
    /// session. sectionLoops is copied into a new list with ToList, so later changes to the
    /// singleton's list do not alter the stored session.
    /// </summary>
    public static void SetAnalyticData(PlayAnalytics session)
    {
        session.loopedSection = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.loopedSection;
        session.recordingCreated = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.recordingCreated;
        session.usedMetronome = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.usedMetronome;
        session.sectionLoops = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.sectionLoops.ToList();
        session.playedFullSong = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.playedFullSong;
        session.speed = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.speed;
        session.tempo = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.tempo;
        session.numberOfShares = briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.playAnalytics.numberOfShares;
    }

    /// <summary>
    /// Removes every stored session that matches all four fields. This is stricter than the
    /// two-field match in UpdateSessionData, and then the list is re-serialised.
    /// </summary>
    public static void RemoveSessionFromList(string p_userEmail, string p_songID, int p_lessionID, string p_dateTime)
    {
        var playerPrefsSessionsData  = JsonUtility.FromJson<PlayerPrefsSessionsData>(PlayerPrefs.GetString(StoredSessionToSendKey));
        playerPrefsSessionsData.ListOfStoredSessions.RemoveAll(s => 
            s.userEmail == p_userEmail 
            && s.songID == p_songID 
            && s.lessonID == p_lessionID
            && s.formatedDateOfPratice == p_dateTime);

        PlayerPrefs.SetString(StoredSessionToSendKey, JsonUtility.ToJson(playerPrefsSessionsData));
    }

    /// <summary>
    /// Returns the stored limit, or 50 when none has been saved.
    /// </summary>
    public static int GetMaxStoredSongs()
    {
        if (PlayerPrefs.HasKey(MaxStoredSongsKey))
        {
            return PlayerPrefs.GetInt(MaxStoredSongsKey);
        }

        return 50;
    }

    public static void SaveMaxStoredSongs(int maxStoredSongs)
    {
        PlayerPrefs.SetInt(MaxStoredSongsKey, maxStoredSongs);
    }

    /// <summary>
    /// Parses the text written by SaveSubscriptionFreeEndDate with DateTime.ToString; a missing key
    /// returns DateTime.MinValue.
    /// </summary>
    public static System.DateTime GetSubscriptionFreeEndDate()
    {
        if (PlayerPrefs.HasKey(SubscriptionsFreeEndDateKey))
        {
            return System.DateTime.Parse(PlayerPrefs.GetString(SubscriptionsFreeEndDateKey));
        }

        return System.DateTime.MinValue;
    }
    
    public static void SaveSubscriptionFreeEndDate(System.DateTime freeSubscriptionDate)
    {
        PlayerPrefs.SetString(SubscriptionsFreeEndDateKey, freeSubscriptionDate.ToString());
    }

    /// <summary>
    /// Returns the region stored by SetLastUserRegion, or an empty string when none was stored.
    /// </summary>
    public static string GetLastUserRegion()
    {
        if (PlayerPrefs.HasKey(LastRegionKey))
        {
            return PlayerPrefs.GetString(LastRegionKey);
        }
        
        return string.Empty;
    }
    
    public static void SetLastUserRegion(string userRegion)
    {
        PlayerPrefs.SetString(LastRegionKey, userRegion.ToString());
    }
}

/// <summary>
/// One practice session, identified by userEmail and formatedDateOfPratice, and serialised by
/// JsonUtility as an element of the stored session list.
/// </summary>
[System.Serializable]
public class PlayAnalytics
{
    public string userEmail = string.Empty;
    public string songID = string.Empty;
    public int lessonID = 0;
    public string formatedDateOfPratice;
    public int totalPracticeTime = 0;
    public int playAlongTime = 0;
    public bool usedMetronome = false;
    public float speed = 0;
    public float tempo = 0;
    public bool loopedSection;
    public List<Section> sectionLoops;
    public bool recordingCreated;
    public int numberOfShares = 0;
    public bool playedFullSong = false;
    
    /// <summary>
    /// Clears all counters and flags while keeping userEmail, songID, lessonID and
    /// formatedDateOfPratice.
    /// </summary>
    public void ResetCounters()
    {
        totalPracticeTime = 0;
        playAlongTime = 0;
        usedMetronome = false;
        speed = 0;
        tempo = 0;
        loopedSection = false;
        sectionLoops.Clear();
        recordingCreated = false;
        numberOfShares = 0;
        playedFullSong = false;
    }
}

/// <summary>
/// Start and end values of one looped section, kept in PlayAnalytics.sectionLoops.
/// </summary>
[System.Serializable]
public class Section
{
    public int StartSection = 0;
    public int EndSection = 0;
}
