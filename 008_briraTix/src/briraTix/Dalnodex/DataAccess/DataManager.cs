/*
 * Keeps one shared gateway between the app, its local database and the backend web service. On
 * first access the singleton opens the local database, replaces the database file when its stored
 * version differs from the expected one, and hands the same connection to six DAO objects. Remote
 * calls build a URL or a UTF-8 JSON body, send it through ExternalDataManager, and parse the reply
 * with SimpleJSON into model objects that reach the caller through success or failure callbacks.
 * Several replies carry a server time that updates a stored clock offset. Some writes go to the
 * local database first and are posted to the server only when a DNS-based connectivity check
 * passes.
 */
using BestHTTP;
using BestHTTPConnector;
using Newtonsoft.Json;
using SimpleJSON;
using SimpleJSONExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Models.Search;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
	public class DataManager
	{
		/// <summary>
		/// The six DAO fields are assigned once, in the constructor. Each receives the object
		/// returned by LocalConnector.Instance.GetConnection(), so all of them work on the same
		/// local database connection.
		/// </summary>
		public readonly UserProfileDao userProfileDao;
		public readonly TabDataDao tabDataDao;
		public readonly UserSongDao userSongDao;
		public readonly LessonDao lessonDao;
		public readonly UtilityDao utilityDao;
		public readonly SubscriptionsDao subscriptionsDao;

		/// <summary>
		/// These longer limits are passed only by SendRecordingForAnalysis and SaveRecording, whose
		/// bodies carry a whole audio file as Base64. The first value goes to RequestPost as the
		/// connection timeout and the second as the overall request timeout.
		/// </summary>
		private const float RecordingUploadConnectionTimeout = 40f;
		private const float RecordingUploadTimeout = 120f;

		/// <summary>
		/// The order matters here. The connector is initialised and opened before any DAO exists,
		/// because utilityDao needs a live connection to read the stored database version. The
		/// other five DAOs are created only after the version check, so they receive the connection
		/// as it stands after any file replacement.
		/// </summary>
		public DataManager()
		{
			LocalConnector.Instance.Initialize();
			LocalConnector.Instance.GetConnection().Open();
			utilityDao = new UtilityDao();
			utilityDao.SetDBConnection(LocalConnector.Instance.GetConnection());
			string currentDb = this.utilityDao.getDBVersion();
			// When the stored version differs from EnvironmentVariables.DbVersion, the connection
			// is closed, the file is replaced through UpdateDataBaseFile, and the connection is
			// opened again. Equal versions skip this block and keep the file as it is.
			if (currentDb != EnvironmentVariables.DbVersion)
			{
				LocalConnector.Instance.GetConnection().Close();
				LocalConnector.Instance.UpdateDataBaseFile();
				LocalConnector.Instance.GetConnection().Open();
				// utilityDao was bound before the reopen, so it is given the connection again.
				// This keeps it on the same connection object that the remaining DAOs receive
				// below.
				utilityDao.SetDBConnection(LocalConnector.Instance.GetConnection());
			}
			userProfileDao = new UserProfileDao();
			userProfileDao.SetDBConnection(LocalConnector.Instance.GetConnection());
			tabDataDao = new TabDataDao();
			tabDataDao.SetDBConnection(LocalConnector.Instance.GetConnection());
			userSongDao = new UserSongDao();
			userSongDao.SetDBConnection(LocalConnector.Instance.GetConnection());
			lessonDao = new LessonDao();
			lessonDao.SetDBConnection(LocalConnector.Instance.GetConnection());
			subscriptionsDao = new SubscriptionsDao();
			subscriptionsDao.SetDBConnection(LocalConnector.Instance.GetConnection());
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="briraTix.Dalnodex.DataAccess.DataManager"/>
		/// has synchronization already in progress.
		/// </summary>
		/// <value><c>true</c> if my sync in progress; otherwise, <c>false</c>.</value>
		public bool syncInProgress { get; set; }

		/// <summary>
		/// singleton instance of the data manager
		/// </summary>
		private static DataManager instance;

		/// <summary>
		/// singletion instance for the data manager
		/// </summary>
		public static DataManager Instance
		{
			get
			{
				// The instance is created lazily on the first read. That first read therefore also
				// does the constructor's database open and version check, which can include
				// replacing the database file.
				return instance ?? (instance = new DataManager());
			}
		}

		// this is updated whenever a transaction is taking place and stores the server's
		// current time--unless it cannot find the server current time in which case uses the local time.
		private void processServerTime(string currentServerTime)
		{
			// The offset starts as TimeSpan.Zero. A null server time keeps it at zero, so the
			// stored offset is reset rather than left at its previous value.
			TimeSpan ts = new TimeSpan();
            
			if (currentServerTime != null)
			{
				// A non-null string must be in a form DateTime.Parse accepts under the current
				// culture.
				System.DateTime stime = DateTime.Parse (currentServerTime);
				// The offset is local time minus server time. With a local clock reading 10:00:05
				// and a server time of 10:00:00, the stored offset is +5 seconds; a local clock
				// running behind the server gives a negative offset.
				ts = DateTime.Now.Subtract (stime);
			}
			// Every reply in this class that carries a dateTime field passes through here. The
			// stored value is simply overwritten by whichever of those replies is processed last.
			PlayerPreferencesManager.ServerOffset = ts;
		}

        /// <summary>
        /// Reports the region string read from response.data.region. A failed request reports false
        /// together with the fixed fallback "IN". The success handler calls onFinishedCallback
        /// without a null check, so the callback must be supplied.
        /// </summary>
        public void GetUserRegion(Action<bool, string> onFinishedCallback)
        {
            Action<string> callBackSuccess = (p_value) =>
            {
                // Replies are parsed as an envelope whose payload sits under response and then
                // data. Most methods below read the same shape, differing only in what lies under
                // data.
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];

                var jsonObject = jsonNode["data"];
                var userCountry = (string)jsonObject["region"];

                onFinishedCallback(true, userCountry);
            };

            Action CallBackFailed = () =>
            {
                if (onFinishedCallback != null)
                {
                    onFinishedCallback(false, "IN");
                }
            };

            ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.UserLocation,
                                                                callBackSuccess, CallBackFailed);
        }

		/// <summary>
		/// Fetches the minimum version from a URL ending in an underscore followed by the platform
		/// name, then compares it with p_appVersion. A failed request reports true, so an
		/// unreachable check is treated as passing.
		/// </summary>
		public void IsAboveMinimumRunningVersion(string p_appVersion, Action<bool> onFinishedCallback)
		{
			Action<string> callBackSuccess = (p_value) =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                var minimum_version = (string)jsonObject[0]["value"];
                // Both strings must have two to four dot-separated numeric parts, as
                // System.Version requires. A lone "2" or text with letters throws inside the
                // success handler.
                System.Version minVers = new System.Version(minimum_version);
				System.Version platformVers = new System.Version(p_appVersion);
				// An equal version counts as above the minimum. Components are compared
				// numerically, so 1.10.0 is above 1.9.5. A missing component counts lower than
				// zero, so 2.3 compares below 2.3.0 and would be reported as not meeting that
				// minimum.
				bool isAboveMinimum = (platformVers.CompareTo(minVers) >= 0);
				onFinishedCallback(isAboveMinimum);
			};

			Action CallBackFailed = () =>
			{
				Debug.Log("DM: Is Above Minimum Version callBackFailed");
				if (onFinishedCallback != null)
				{
					onFinishedCallback(true);
				}
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.MinimumRunningVersion + "_" + briraTix.Dalnodex.Utilities.Utilities.GetPlatform(),
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Returns the terms text together with the version number truncated to an int. The failure
		/// path reports false, null and -1. The success path reports true even when the version
		/// failed to parse, in which case the int is -1.
		/// </summary>
		public void GetLatestLegal(Action<bool, string, int> onFinishedRetrievingTextCallback)
		{
			Action<string> callBackSuccess = (p_value) =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                 var responseText = (string)jsonObject["termsText"];
                // This replaces the two-character escape made of a backslash and an n, not a real
                // newline, with the platform's newline sequence.
                responseText = responseText.Replace("\\n", 
                         System.Environment.NewLine);
                var legalVersion = (string)jsonObject["version"];
				int legalVersionInt = -1;
				try
				{
					// The value is parsed as a float and then truncated toward zero, so "3.7"
					// becomes 3 and "4" becomes 4. Any parse failure is logged and leaves -1.
					legalVersionInt = (int)float.Parse(legalVersion);
				}
				catch
				{
					Debug.LogError("Legal Version number failed to parse");
				}

				if (onFinishedRetrievingTextCallback != null)
				{
					onFinishedRetrievingTextCallback(true, responseText, legalVersionInt);
				}
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("Get Terms failed ");
				if (onFinishedRetrievingTextCallback != null)
				{
					onFinishedRetrievingTextCallback(false, null, -1);
				}
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.LatestLegalTerms, callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// test method to test if internet is on
		/// </summary>
		/// <returns></returns>
		public bool HasInternetConnection()
		{
			try
			{
				Dns.GetHostEntry(EnvironmentVariables.ConnectivityHost);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="DataManager"/> is internet
		/// connected.
		/// </summary>
		/// <value><c>true</c> if is internet connected; otherwise, <c>false</c>.</value>
		public bool IsInternetConnected { get { return HasInternetConnection(); } }

		/// <summary>
		/// internal variable that stores if internet is alive or no
		/// </summary>
		private bool _isInternetConnected;

		/// <summary>
		/// variable to declare if we are on offline mode
		/// </summary>
		public bool OfflineMode;

		/// <summary>
		/// checks if the data manager has internet connectivity.
		/// </summary>
		/// <returns><c>true</c>, if internet connection was verified, <c>false</c> otherwise.</returns>
		public bool VerifyInternetConnection()
		{
			// Captures the result from before this check. Comparing it with the new result is what
			// limits the events to changes.
			var first = _isInternetConnected;
			try
			{
				Dns.GetHostEntry(EnvironmentVariables.ConnectivityHost);
				_isInternetConnected = true;
				OfflineMode = false;

				// On the first call the captured value is just the field's initial false. Forcing
				// it to true here stops a successful first check from looking like a recovery and
				// firing OnFindInternetUp.
				if (_firsTimeCheckingInternet)
				{
					first = true;
					_firsTimeCheckingInternet = false;
				}
			}
			catch
			{
				_isInternetConnected = false;
				OfflineMode = true;

				// Forcing false on a failed first check stops OnFindInternetDown from firing at
				// startup, since there was no earlier online state to lose.
				if (_firsTimeCheckingInternet)
				{
					first = false;
					_firsTimeCheckingInternet = false;
				}

				if (first && OnFindInternetDown != null)
				{
					OnFindInternetDown();
				}
			}

			// This sits after the try/catch so it is evaluated on both paths. It can only fire
			// after a success, because it requires _isInternetConnected to be true.
			if (!first && _isInternetConnected && OnFindInternetUp != null)
			{
				OnFindInternetUp();
			}

			return _isInternetConnected;
		}

		/// <summary>
		/// event that is called when the internet is found to be down.
		/// </summary>
		public event Action OnFindInternetDown;

		/// <summary>
		/// event that is called when the internet is found to be up again.
		/// </summary>
		public event Action OnFindInternetUp;

		/// <summary>
		/// boolean value to determine if we already retrieved the value for asking if internet was down
		/// or up at boot time.
		/// </summary>
		private bool _firsTimeCheckingInternet = true;

		/// <summary>
		/// this method will check if the email is a test user
		/// </summary>
		/// <param name="email"></param>
		public void IsTestUser(string email, Action<bool, bool> callBack)
		{
			Action<string> successCallBack = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var isTestUserString = (string)jsonNode["data"];

				if (callBack != null)
				{
					callBack(true, isTestUserString == "1");
				}
			};

			Action failedCallback = () =>
			{
				if (callBack != null)
				{
					callBack(false, false);
				}
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.IsTestUser + email,
													successCallBack, failedCallback);
		}

		public int GetCountOfAllLocalUserProfilesOnDevice()
		{
			return userProfileDao.UserProfilesCountOnDevice();
		}
		/// <summary>
		/// A profile not found locally returns null and skips the subscription lookup. A found
		/// profile has its subscription list replaced with the rows currently stored locally for
		/// it.
		/// </summary>
		public UserProfile GetLocallyRegisteredUserProfile(string email)
		{
			UserProfile profile = userProfileDao.OpenProfileByEmail(email);
			if (profile != null)
				profile.ListUserSubscription = GetLocalUserSubscriptions(profile);
			return profile;
		}

		/// <summary>
		/// Sends a reset email password to the provided email.
		/// </summary>
		/// <param name="email">the email to which the reset email password will be sent</param>
		public void SendResetEmailPassword(string email)
		{
			Action<string> callBackSuccess = responseValue =>
			{
				Debug.Log("Send Reset Email Pwd Success " + responseValue);
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("Send Reset Email Pwd failed ");
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.SendPasswordReset + email,
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Resends the authorization email so the user can activate its account.
		/// </summary>
		/// <param name="email">the email to which the auhtorization email will be sent</param>
		public void ResendAuthEmail(string email)
		{
			Action<string> callBackSuccess = p_value =>
			{ };

			Action CallBackFailed = () =>
			{
				Debug.LogError("Send Resend Auth failed ");
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.ResendAuthorizationEmail + email,
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Requests the login for a user identified by email.
		/// </summary>
		/// <param name="email">the email that identifies the user</param>
		/// <param name="password">the password</param>
		/// <param name="onFinishedLoginCallback">On finished login callback. Provides a parameter o type UserProfile which
		/// is a reference to the user profile of the user that logged in, and a boolean reference determining if the
		/// login was a success or not.</param>
		public void LoginEmail(string email, string password, Action<bool, UserProfile> onFinishedLoginCallback)
		{
			LoginData loginData = new LoginData
												{
													email = email,
													password = password,
													version = briraTix.Dalnodex.Utilities.Utilities.GetVersionNumber()
												};
			// JsonUtility writes the public fields of the struct under their own names. The field
			// names of LoginData are therefore the exact JSON keys the server receives.
			string loginJson = JsonUtility.ToJson(loginData);
			byte[] loginRaw = Encoding.UTF8.GetBytes(loginJson);

			Action<string> callBackSuccess = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];		
				onFinishedLoginCallback(true, GetUserProfile(jsonObject));
            };

			Action CallBackFailed = () =>
			{
				Debug.LogError("User email login failed ");
				onFinishedLoginCallback(false, null);
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.LoginEmail, loginRaw,
													 callBackSuccess, CallBackFailed);
		}

        /// <summary>
        /// Renaming any field here changes the key sent in the login body.
        /// </summary>
        struct LoginData
        {
            public string email;
            public string password;
            public string version;
        }

		/// <summary>
		/// Requests the login for a user identified by profileGUID.
		/// </summary>
		/// <param name="profileGUID">the GUID that identifies the user</param>
		/// <param name="onFinishedLoginCallback">On finished login callback. Provides a parameter o type UserProfile which
		/// is a reference to the user profile of the user that logged in, and a boolean reference determining if the
		/// login was a success or not.</param>
		public void LoginSocial(string profileGUID, Action<bool, UserProfile> onFinishedLoginCallback) 
		{
			SocialData socialData = new SocialData 
			{
				userID = profileGUID, 
				type = "facebook",
				version = briraTix.Dalnodex.Utilities.Utilities.GetVersionNumber()
			};
			string loginJson = JsonUtility.ToJson(socialData);
			byte[] loginRaw = Encoding.UTF8.GetBytes(loginJson);

			Action<string> callBackSuccess = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                onFinishedLoginCallback(true, GetUserProfile(jsonObject));
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("user social login failed ");
				onFinishedLoginCallback(false, null);
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.LoginSocial, loginRaw,
													 callBackSuccess, CallBackFailed);
		}

        struct SocialData
        {
            public string userID;
            public string type;
            public string version;
        }

		/// <summary>
		/// The email is appended to the URL path. A successful reply goes through GetUserProfile,
		/// so fetching details also rewrites the subscriptions stored locally for that user.
		/// </summary>
		public void GetUserDetails(string email, Action<bool, UserProfile> onCallback)
		{
			Action<string> callBackSuccess = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                onCallback(true, GetUserProfile(jsonObject));
            };

			Action CallBackFailed = () =>
			{
				Debug.LogError("User does not exists");
				onCallback(false, null);
			};

			ExternalDataManager.Instance.RequestGet(Environment.DataTransferURL.GetUserDetails + email, callBackSuccess,
													CallBackFailed);
		}
		
		/// <summary>
		/// The profile's subscription list is always replaced with a new list, even when the
		/// subscriptions node is absent, so a reply without subscriptions leaves an empty list. The
		/// resulting list is then handed to subscriptionsDao.UpdateUserSubscriptions, even when it
		/// is empty.
		/// </summary>
		private void FillUserProfileSubscriptions(ref UserProfile userProfile, JSONNode subscriptionsNode)
		{
            userProfile.ListUserSubscription = new List<UserSubscription>();
            if (subscriptionsNode != null)
            {
                for (int i = 0; i < subscriptionsNode.Count; i++)
                {
                    if (subscriptionsNode[i] != "null")
                    {
                        userProfile.ListUserSubscription.Add(GetUserSubscriptionsFromNode(userProfile, subscriptionsNode[i]));
                    }
                }
            }
            subscriptionsDao.UpdateUserSubscriptions(userProfile.ListUserSubscription);
		}

		/// <summary>
		/// Links the subscription to the profile through ProfileGuid. Missing, empty, "0" or
		/// "0000-00-00" dates become default(DateTime) through SafeDateTimeParse. SimpleJSON's
		/// AsInt gives 0 for absent or non-numeric id and status values.
		/// </summary>
		UserSubscription GetUserSubscriptionsFromNode(UserProfile userProfile, JSONNode jsonNode)
		{
			return new UserSubscription
			{
                id_subscription = jsonNode["id_subscription"].AsInt,
				store = (string)jsonNode["store"],
				userProfileGUID = userProfile.ProfileGuid,
				effective_date = SafeDateTimeParse((string)jsonNode["effective_date"]),
				expiration_date = SafeDateTimeParse((string)jsonNode["expiration_date"]),
				reference = (string)jsonNode["reference"],
                status = jsonNode["status"].AsInt
			};
		}

		/// <summary>
		/// Gets the local user subscriptions.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		public List<UserSubscription> GetLocalUserSubscriptions(UserProfile userProfile)
		{
			return subscriptionsDao.GetUserSubscriptions(userProfile);
		}

		/// <summary>
		/// Gets the store subscriptions.
		/// </summary>
		/// <param name="finishCallback">Finish callback.</param>
		public void GetStoreSubscriptions(Action<List<Models.SubscriptionProductInfo>> finishCallback)
		{
			Action<string> callBackSuccess = responseValue =>
			{
                var jsonArray = JSON.Parse(responseValue);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                List<SubscriptionProductInfo> subscriptions = new List<SubscriptionProductInfo>();
                if (jsonObject.Count > 0)
                {
                    for (int i = 0; i < jsonObject.Count; i++)
                    {
                        subscriptions.Add(new SubscriptionProductInfo
                        {
                            id = (string)jsonObject[i]["id"],
                            productID = (string)jsonObject[i]["productName"],
                            appleID = (string)jsonObject[i]["apple_id"],
                            googleID = (string)jsonObject[i]["google_id"],
                            macID = (string)jsonObject[i]["mac_id"], 
                            period = jsonObject[i]["period"].AsInt,
							type = (string)jsonObject[i]["type"],
							reference = (string)jsonObject[i]["reference"],
							active = jsonObject[i]["active"] == "0" ? false : true,
							name = (string)jsonObject[i]["productName"]
                        });
                    }
                }

                finishCallback(subscriptions);
            };

			Action CallBackFailed = () =>
			{
				// null is passed before the error is logged, so the log line appears only after
				// the callback returns.
				finishCallback(null);
				Debug.LogError("Error donwload subscription info for store");
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.GetAvailableSubscriptions,
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Validates the subscription in the server.
		/// </summary>
		/// <param name="profile">Profile.</param>
		/// <param name="subscriptionId">Subscription identifier.</param>
		/// <param name="store">Store.</param>
		/// <param name="receipt">Receipt.</param>
		/// <param name="callback">Callback.</param>
		public void ValidateSubscription(UserProfile profile, string subscriptionId, string store, string receipt, Action<bool, UserSubscription, string> callback)
		{
			SubscribeUserData data = new SubscribeUserData
			{
				id_subscription = subscriptionId,
				id_user = profile.ProfileGuid,
				store = store,
				receipt = receipt
			};
			byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

			Action<string> callBackSuccess = responseValue =>
			{
                var jsonArray = JSON.Parse(responseValue);
                var jsonNode = jsonArray["response"];

                // The subscription fields are read directly from the response node, not from
                // response.data as in most other replies.
                UserSubscription subs = GetUserSubscriptionsFromNode(profile, jsonNode);
				if (callback != null)
				{
					callback(true, subs, string.Empty);
				}
			};

			Action CallBackFailed = () =>
			{
				if (callback != null)
				{
					callback(false, null, string.Empty);
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.SubscribeUser, raw,
													 callBackSuccess, CallBackFailed);
		}

        struct SubscribeUserData
        {
            public string id_user;
            public string id_subscription;
            public string store;
            public string receipt;
        }

		/// <summary>
		/// Gets the user profile out of the back server message.
		/// </summary>
		/// <returns>The user profile.</returns>
		/// <param name="profileData">Profile data.</param>
		private UserProfile GetUserProfile(JSONNode profileData)
		{
			UserProfile resultUserProfile = new UserProfile
			{
				Email = (string)profileData["email"],
                FirstName = (string)profileData["firstName"],
                LastName = (string)profileData["lastName"],
				activeFlag = profileData["active"].AsInt,
				ProfileGuid = (string)profileData["id"],
				Location = (string)profileData["location"],
				PhotoUrl = (string)profileData["photoURI"],
				PreferredLanguage = (string)profileData["preferredLanguage"],
				UserName = (string)profileData["userName"],
				TestUserFlag = profileData["testUser"].AsInt,
				ShouldUpdateVersion = profileData["update_version"].AsInt == 1,
                FraudFlag = profileData["flg_fraud"].AsInt == 0 ? false : true,
			    NewestVersion = (string)profileData["newest_version"],
				LastNewestVersion = (string)profileData["last_newest_version"],
				EnrolledInPrivateClasses = profileData["hasAccessToLessons"].AsInt == 0 ? false : true,
			};

			// ref is passed, but the method only changes a member of the object. The same instance
			// built above is returned.
			FillUserProfileSubscriptions(ref resultUserProfile, profileData["subscriptions"]);

			return resultUserProfile;
		}

		/// <summary>
		/// Sends a GET with the email as the last path segment. Success is ignored and failure is
		/// only logged.
		/// </summary>
		public void OnNotificateSeenNewRequests(string email)
		{
			Action<string> callback = response => {};

			Action CallBackFailed = () =>
			{
				Debug.Log("Not Notificated!");
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.SeenFulfilledSongsNotification + email, 
													callback, CallBackFailed);
		}

		/// <summary>
		/// Posts email, app version and platform. Success passes a VersionUpdateAvailableInfo built
		/// from the update, current_version and text fields of response.data. Failure passes null
		/// instead of an object, so callers must check for null.
		/// </summary>
		public void CheckIfVersionIsUpdated(string email, Action<VersionUpdateAvailableInfo> callback)
		{
			VersionData data = new VersionData
			{
				email = email,
				version = briraTix.Dalnodex.Utilities.Utilities.GetVersionNumber(),
				platform = briraTix.Dalnodex.Utilities.Utilities.GetPlatform()
			};
			byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

			Action<string> callBackSuccess = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                if (callback != null)
				{
					callback(new VersionUpdateAvailableInfo
					{
						shouldShowMessage = jsonObject["update"].AsBool,
                        version = (string)jsonObject["current_version"],
                        updateText = (string)jsonObject["text"]
					});
				}
			};

			Action CallBackFailed = () =>
			{
				if (callback != null)
				{
					callback(null);
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.CheckVersion, raw,
														callBackSuccess, CallBackFailed);
		}

        struct VersionData
        {
            public string email;
            public string version;
            public string platform;
        }

		/// <summary>
		/// The registration type depends on ProfileGuid. Any non-null GUID, even an empty string,
		/// sends the social type with that GUID as socialID; a null GUID sends "email" with
		/// socialID null. The reply body is not read, so any successful response counts as a
		/// completed registration.
		/// </summary>
		public void RegisterUser(UserProfile userProfile, Action<bool> onFinishedSavingCallback)
		{
			UserData userData = new UserData
			{
				email = userProfile.Email,
				firstName = userProfile.FirstName,
				lastName = userProfile.LastName,
				location = userProfile.Location,
				password = userProfile.Password,
				preferredLanguage = userProfile.PreferredLanguage,
				version = briraTix.Dalnodex.Utilities.Utilities.GetVersionNumber(),
				type = userProfile.ProfileGuid != null ? "facebook" : "email",
				socialID = userProfile.ProfileGuid != null ? userProfile.ProfileGuid : null
			};
			string registerJson = JsonUtility.ToJson(userData);
			byte[] registerRaw = Encoding.UTF8.GetBytes(registerJson);

			Action<string> callBackSuccess = p_value =>
			{
				if (onFinishedSavingCallback != null)
				{
					onFinishedSavingCallback(true);
				}
			};

			Action CallBackFailed = () =>
			{
				Debug.Log("Save User To server failed ");
				if (onFinishedSavingCallback != null)
				{
					onFinishedSavingCallback(false);
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.RegisterUser, registerRaw,
													 callBackSuccess, CallBackFailed);
		}

        struct UserData
        {
            public string firstName;
            public string lastName;
            public string location;
            public string email;
            public string preferredLanguage;
            public string password;
            public string type;
            public string version;
            public string socialID;
        }

		/// <summary>
		/// Identical passwords are rejected locally with NewPasswordSameAsOldPassword, and no
		/// request is made. The static string.Equals is ordinal and case-sensitive, so passwords
		/// differing only in case are still sent, and two null values are rejected as equal.
		/// </summary>
		public void ChangePassword(UserProfile user, string currentPassword, string newPassword,
								   Action<Enum.DisplayableMessage> onPasswordChangeComplete)
		{
			if (string.Equals(currentPassword, newPassword))
			{
				onPasswordChangeComplete(Enum.DisplayableMessage.NewPasswordSameAsOldPassword);
				return;
			}
			PasswordData passwordData = new PasswordData
			{
				email = user.Email, currentPassword = currentPassword, newPassword = newPassword
			};
			string passwordRequestJson = JsonUtility.ToJson(passwordData);
			byte[] passwordRequestRaw = Encoding.UTF8.GetBytes(passwordRequestJson); 

			Action<string> callBackSuccess = p_value =>
			{
				// The stored auto-login password is updated only after the server accepts the
				// change, so a failed change leaves the earlier stored password in place.
				AutoLoginData.SetPassword(newPassword);
				onPasswordChangeComplete(Enum.DisplayableMessage.PasswordChanged);
			};

			Action<HTTPErrorResponseCode> CallBackFailed = error =>
			{
				Debug.Log("Chg Pwd Server failed with error: " + error);
				// Error and None (a non-2xx reply) are shown as a wrong current password. Every other code is
				// shown as a general failure.
				if (error == HTTPErrorResponseCode.Error || error == HTTPErrorResponseCode.None)
				{
					onPasswordChangeComplete(Enum.DisplayableMessage.ChangePasswordMissmatch);
				}
				else
				{
					onPasswordChangeComplete(Enum.DisplayableMessage.ChangePasswordFailure);
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.ChangePassword, passwordRequestRaw,
													 callBackSuccess, CallBackFailed);
		}

        struct PasswordData
        {
            public string email;
            public string currentPassword;
            public string newPassword;
        }

		/// <summary>
		/// Submits the notification I.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="notificationID">Notification I.</param>
		/// <param name="onTransmitCompleteCallback">On transmit complete callback.</param>
		public void SubmitNotificationID(UserProfile userProfile, string notificationID, Action onTransmitCompleteCallback)
		{
			NotificationData data = new NotificationData
			{
				email = userProfile.Email,
				playerID = notificationID,
			};

			byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

			Action<string> callBackSuccess = p_value =>
			{
				if (onTransmitCompleteCallback != null)
					onTransmitCompleteCallback();
			};

			Action CallBackFailed = () =>
			{
				Debug.Log("Submit Notification To Server failed ");
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.RegisterForNotifications, raw,
													 callBackSuccess, CallBackFailed);
		}

        struct NotificationData
        {
            public string playerID;
            public string email;
        }

		/// <summary>
		/// Saves the engagement data.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="sessionTime">Sesion time.</param>
		/// <param name="onTransmitCompleteCallback">On transmit complete callback.</param>
		public void SaveEngagementData(string email, double sessionTime, string deviceModel, Action onTransmitCompleteCallback)
		{
			EngagementData date = new EngagementData
			{
				email = email,
				session_time = sessionTime.ToString(),
				device = deviceModel
			};

			byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(date));

			Action<string> callbackSuccess = p_value =>
			{
				if (onTransmitCompleteCallback != null)
				{
					onTransmitCompleteCallback();
				}
			};

			Action callbackFailed = () =>
			{
				Debug.Log("Save Engagement Data To Server failed ");
				if (onTransmitCompleteCallback != null)
				{
					onTransmitCompleteCallback();
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.SaveEngagementData, raw, callbackSuccess, callbackFailed);
		}
        
        struct EngagementData
        {
            public string email;
            public string device;
            public string session_time;
        }

		/// <summary>
		/// The whole file at path is read into memory and embedded as Base64 in the JSON body, so a
		/// 3,000,000-byte recording becomes 4,000,000 Base64 characters plus the other fields. The
		/// read happens synchronously before the request is sent, so path must name an existing
		/// readable file. The longer recording timeouts are used for this upload.
		/// </summary>
		public void SendRecordingForAnalysis(string userProfileGuid, int lessonServerGUID, string serverGUID, int latestRecordingDuration,
											 string latestRecordingReverb, string path, Action<bool, SongPerformanceData> callback)
		{
            RecordingData recordData = new RecordingData
            {
                id_student = userProfileGuid,
                id_lesson = lessonServerGUID,
                id_song = serverGUID,
                duration = latestRecordingDuration,
                reverb = latestRecordingReverb,
                file = Convert.ToBase64String(File.ReadAllBytes(path))
            };

            byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(recordData));

			Action<string> callBackSuccess = responseValue =>
			{
                var jsonArray = JSON.Parse(responseValue);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                SongPerformanceData result = new SongPerformanceData
				{
					message = (string)jsonObject["message"],
					barsData = new BarPerformance[jsonObject["chartData"].Count],
					additionalData = new Dictionary<string, string>()
				};

                var tempValue = jsonObject["chartData"];
                for (int i = 0; i < tempValue.Count; i++)
				{
					result.barsData[i] = new BarPerformance
					{
						pitchValue = tempValue[i]["pitchValue"].AsFloat,
						tempoValue = tempValue[i]["tempoValue"].AsFloat,
						pitchColor = (string)tempValue[i]["pitchColor"],
						tempoColor = (string)tempValue[i]["tempoColor"]
					};
				}
                
                // Every key/value pair under the "aditionalData" key is copied as a string. The
                // cast requires that node to be a JSON object, and object keys are unique, so Add
                // sees no duplicate keys.
                foreach(KeyValuePair<string, JSONNode> keyValue in (SimpleJSON.JSONObject)jsonObject["aditionalData"])
				{
					result.additionalData.Add(keyValue.Key, (string)keyValue.Value);
				}

				if (callback != null)
				{
					callback(true, result);
				}
			};

			Action<HTTPErrorResponseCode> CallBackFailed = errorCode =>
			{
				Debug.Log("Analysis failed: " + errorCode);
				if (callback != null)
				{
					// Failure passes a new, empty SongPerformanceData rather than null, so callers
					// must look at the flag rather than test the result for null.
					callback(false, new SongPerformanceData());
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.AnalyseRecording, raw,
													  callBackSuccess, CallBackFailed, RecordingUploadConnectionTimeout,
													  RecordingUploadTimeout);
		}

		/// <summary>
		/// upload the recording to server and gets back the status.
		/// </summary>
		public void SaveRecording(string p_userID, int p_lessonID, string p_songId, int p_duration, 
								  string p_reverb, string p_filePath, Action<bool> p_callback)
		{
			RecordingData recordData = new RecordingData
			{
				id_student = p_userID,
				id_lesson = p_lessonID,
				id_song = p_songId,
				duration = p_duration,
				reverb = p_reverb,
				file = Convert.ToBase64String(File.ReadAllBytes(p_filePath))
			};

			byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(recordData));

			Action<string> callBackSuccess = responseValue =>
			{
				if (p_callback != null)
				{
					p_callback(true);
				}
				Debug.Log("Save Recording to Server Success: " + responseValue);
			};

			Action<HTTPErrorResponseCode> CallBackFailed = errorCode =>
			{
				if (p_callback != null)
				{
					p_callback(false);
				}
				Debug.Log("Save Recording To server failed " + errorCode);
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.SaveRecording, raw,
													 callBackSuccess, CallBackFailed, RecordingUploadConnectionTimeout,
													 RecordingUploadTimeout);
		}

        /// <summary>
        /// Used as the body by both recording uploads. id_lesson is an int while the student and
        /// song ids are strings, and file holds the Base64 text of the entire recording.
        /// </summary>
        struct RecordingData
        {
            public string id_student;
            public int id_lesson;
            public string id_song;
            public int duration;
            public string reverb;
            public string file;
        }

		/// <summary>
		/// My local songs.
		/// </summary>
		/// <returns>The local songs.</returns>
		public List<UserSong> MyLocalSongs(UserProfile userProfile)
		{
			if (userProfile != null)
				return userSongDao.GetUserLocalPurchasedSongs(userProfile);
			return new List<UserSong>();
		}

		/// <summary>
		/// Gets the free subscription end data.
		/// </summary>
		/// <param name="finishCallback">Finish callback.</param>
		public void GetFreeSubscriptionEndData(Action<bool, DateTime> finishCallback)
		{
			Action callbackFailed = () =>
			{
				Debug.LogError("FAIL");
				finishCallback(false, DateTime.MinValue);
			};

			Action<string> succesCallback = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                finishCallback(true, SafeDateTimeParse((string)jsonObject[0]["value"]));
            };

			ExternalDataManager.Instance.RequestGet(Environment.DataTransferURL.GetSubscriptionFreeLimitDate, succesCallback, callbackFailed);
		}

		/// <summary>
		/// the fastest implementaiton of ontain ONLY the max number of stored songs.
		/// </summary>
		/// <param name="finishCallback">f.</param>
		public void GetMaxStoredSongs(Action<bool, int> finishCallback)
		{
			Action callbackFailed = () =>
			{
				Debug.LogError("FAIL");
				finishCallback(false, 50);
			};

			Action<string> succesCallback = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

				finishCallback(true, (int)jsonObject[0]["value"]);
			};

			ExternalDataManager.Instance.RequestGet(Environment.DataTransferURL.GetMaxStoredSongs, succesCallback, 
													callbackFailed);
		}

		/// <summary>
		/// Gets the song details.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="songGUID">Song GUI.</param>
		/// <param name="onGetSongCallback">On get song callback.</param>
		public void GetSongDetails(UserProfile userProfile, string songGUID, Action<bool, UserSong> onGetSongCallback)
		{
			Action onSearchFailCallback = () => onGetSongCallback(false, null);

			Action<string> callBackSuccess = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];
                var serverCurrentTime = (string)jsonNode["dateTime"];

                processServerTime(serverCurrentTime);

                if (jsonObject.Count > 0)
				{
					onGetSongCallback(true, GetUserSong(userProfile, jsonObject));
                    
				}
                else
                {
                    if (onSearchFailCallback != null)
                        onSearchFailCallback();
                }
			};

			ExternalDataManager.Instance.RequestGet(Environment.DataTransferURL.Song + "/" + userProfile.Email + "/" + songGUID,
													callBackSuccess, onSearchFailCallback);
		}

        /// <summary>
        /// Maps one song node to a SongInfo. Each flg_ field is true only when it equals exactly 1.
        /// When albumArtURI is empty but a thumbnail URI exists, the full-size URL is derived by
        /// removing every "_thumb" from the thumbnail URI, so ".../cover_thumb.jpg" becomes
        /// ".../cover.jpg".
        /// </summary>
        private SongInfo GetSongInfo(JSONNode songData)
		{
			SongInfo newSongInfo = new SongInfo
			{
				ServerGUID = (string)songData["songId"],
				Artist = (string)songData["artist"],
				Language = (string)songData["language"],
				Lyricist = (string)songData["lyricist"],
				MovieName = (string)songData["movieName"],
				MusicDirector = (string)songData["musicDirector"],
				SongName = (string)songData["songName"],
				AlbumArtUrl = (string)songData["albumArtURI"],
				AlbumArtThumbnailURI = (string)songData["albumArtThumbnailURI"],
				Version = (string)songData["version"],
				IsLessonFlag = songData["flg_lesson"].AsInt == 1,
				IsInAlbum = songData["flg_album"].AsInt == 1,
				IsPremium = songData["flg_premium"].AsInt == 1
			};

			if (string.IsNullOrEmpty(newSongInfo.AlbumArtUrl) && !string.IsNullOrEmpty(newSongInfo.AlbumArtThumbnailURI))
			{
				newSongInfo.AlbumArtUrl = (newSongInfo.AlbumArtThumbnailURI).Replace("_thumb", string.Empty);
			}

            string tempYear = (string)songData["year"];

            // The year is taken from the first four characters, so "1998-05-01" gives 1998. A null
            // value or the text "null" is skipped. Any other value must have at least four
            // characters forming a number, or Substring or int.Parse throws.
            if (tempYear != null && tempYear != "null")
                newSongInfo.Year = int.Parse(tempYear.Substring(0, 4));
			newSongInfo.TabCreator = (string)songData["producerName"];
            newSongInfo.MidiAvailable = songData["midiAvailable"].AsInt == 0 ? false : true;

            var tagArrayNode = songData["tags"];

			newSongInfo.TagList = new List<SongInfo.TagName>();
			// Each non-empty tag must match a SongInfo.TagName member exactly, since Enum.Parse
			// here is case-sensitive. An unknown tag throws and stops the conversion of the whole
			// song.
			for(int i = 0; i < tagArrayNode.Count; i++)
			{
				if (!string.IsNullOrEmpty((string)tagArrayNode[i]))
				{
					newSongInfo.TagList.Add((SongInfo.TagName)System.Enum.Parse(typeof(SongInfo.TagName), (string)tagArrayNode[i]));
				}
			}

			return newSongInfo;
		}

        /// <summary>
        /// Adds the per-user fields to the parsed SongInfo and then asks userSongDao for the local
        /// file path. Every conversion through this method therefore also calls into the DAO.
        /// </summary>
        private UserSong GetUserSong(UserProfile userProfile, JSONNode songData)
		{
			UserSong newSong = new UserSong
			{
				SongInfo = GetSongInfo(songData),
				UserProfileGuid = userProfile.ProfileGuid,
				TransactionDate = SafeDateTimeParse((string)songData["transactionDate"]),
				FavoriteFlag = songData["favoriteFlag"].AsInt == 0 ? false : true
			};
			newSong.LocalFilePath = GetUserSongFilePath(newSong);
			return newSong;
		}

		/// <summary>
		/// Gets the user song file path.
		/// </summary>
		/// <returns>The user song local file path.</returns>
		/// <param name="userSong">The user song.</param>
		public string GetUserSongFilePath(UserSong userSong)
		{
			return userSongDao.GetFilePath(userSong);
		}

		/// <summary>
		/// Searches the song requests.
		/// </summary>
		/// <param name="searchString">Search string.</param>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchFinishedCallback">On search finished callback.</param>
		/// <param name="maxNumberOfList">Max number of list.</param>
		public void SearchRequests(string searchString, UserProfile userProfile,
								   Action<bool, List<SongRequest>> onSearchFinishedCallback, int maxNumberOfList = 0)
		{
			List<SongRequest> returnListOfSongRequests = new List<SongRequest>();

			Action<string> callBackSuccess = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];
                var serverCurrentTime = (string)jsonNode["dateTime"];
                processServerTime(serverCurrentTime);
                if (jsonObject.Count > 0)
				{
					for (int i = 0; i < jsonObject.Count; i++)
					{
						SongRequest tempSongRequest = new SongRequest();
                        tempSongRequest.DateFullfilled = SafeDateTimeParse((string)jsonObject[i]["dat_fulfilled"]);
						//Songs filled by the instructor should not be displayed
						if (tempSongRequest.DateFullfilled != DateTime.MinValue)
						{
							continue;
						}

                        tempSongRequest.SongRequestID = (string)jsonObject[i]["id"];
                        tempSongRequest.ServerGUID = (string)jsonObject[i]["songId"];
						tempSongRequest.CurrentUserRequested = jsonObject[i]["requested"].AsInt == 1;
                        tempSongRequest.DateRequested = SafeDateTimeParse((string)jsonObject[i]["date_requested"]);
						tempSongRequest.Album = (string)jsonObject[i]["album"];
                        tempSongRequest.SongArtist = (string)jsonObject[i]["songArtist"];
						tempSongRequest.AlbumArtUrl = (string)jsonObject[i]["albumArtURI"];
						tempSongRequest.MusicDirector = (string)jsonObject[i]["musicDirector"];
						tempSongRequest.SongName = (string)jsonObject[i]["songName"];
						tempSongRequest.RequestCount = jsonObject[i]["numberOfRequests"].AsInt;
                        tempSongRequest.IsFastTrack = jsonObject[i]["fastTrack"].AsInt == 1;
						tempSongRequest.ProducerEmail = (string)jsonObject[i]["email"];
						tempSongRequest.MovieName = (string)jsonObject[i]["movieName"];


						if (tempSongRequest.ProducerEmail == "null")
						{
							tempSongRequest.ProducerEmail = null;
						}

						returnListOfSongRequests.Add(tempSongRequest);
					}
				}
				if (onSearchFinishedCallback != null)
				{
					onSearchFinishedCallback(true, returnListOfSongRequests);
				}
			};

			Action CallBackFailed = () =>
			{
				if (onSearchFinishedCallback != null)
				{
					onSearchFinishedCallback(false, null);
				}
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.RequestedSongs + userProfile.Email + "/" + searchString + "/" + maxNumberOfList, callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Searchs the songs.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="searchString">Search string.</param>
		/// <param name="onSerachFinishCallback">On serach finish callback.</param>
		public void SearchSongs(UserProfile userProfile, string searchString,
								Action<bool, Dictionary<Enum.Search.WorldSearchSubCategories, List<UserSong>>,
								List<AlbumInfo>> onSearchFinishCallback)
		{
			Dictionary<Enum.Search.WorldSearchSubCategories, List<UserSong>> dictSongsByCategories =
				new Dictionary<Enum.Search.WorldSearchSubCategories, List<UserSong>>();

			Action<string> callBackSuccess = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];
                var serverCurrentTime = (string)jsonNode["dateTime"];
                processServerTime(serverCurrentTime);

                string[] arrCategories = new string[]{ "songName", "movieName", "musicDirector", "artist", "albums" };

				if (jsonObject.Count > 0)
				{
					List<AlbumInfo> albumInfos = new List<AlbumInfo>();

					for (int i = 0; i < arrCategories.Length; i++)
					{
						JSONNode tempValue = jsonObject[arrCategories[i]];
                        if (arrCategories[i] != "albums")
						{
							List<UserSong> songsForCategory = new List<UserSong>();
							for (int j = 0; j < tempValue.Count; j++)
                            {
								songsForCategory.Add(GetUserSong(userProfile, tempValue[j]));
							}
							// The dictionary key is the loop index cast to the enum: songName is
							// 0, movieName 1, musicDirector 2 and artist 3. Reordering
							// arrCategories changes which key each list lands under.
							dictSongsByCategories.Add((Enum.Search.WorldSearchSubCategories)i, songsForCategory);
						}
						else
						{
							for (int j = 0; j < tempValue.Count; j++)
							{
								albumInfos.Add(ParseAlbum(tempValue[j]));
							}
						}
					}

					onSearchFinishCallback(true, dictSongsByCategories, albumInfos);
				}
				else
				{
					onSearchFinishCallback(false, null, null);
				}

			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("search failed ");
				onSearchFinishCallback(false, null, null);
			};

			// Here the search string comes before the email in the path, the reverse order from
			// SearchRequests.
			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.CategorizedSongSearch + searchString + "/" + userProfile.Email, callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Requests the addition to song.
		/// </summary>
		/// <param name="p_songRequest">Song request.</param>
		/// <param name="p_userProfile">User profile.</param>
		/// <param name="p_success">Success.</param>
		public void RequestAdditionToSong(SongRequest p_songRequest, UserProfile p_userProfile, Action<bool> p_success)
		{
			Debug.Log(" RequestAdditionToSong " + p_songRequest.SongName + " artist " + p_songRequest.SongArtist +
					  " movie  " + p_songRequest.MovieName);
			RequestSong(p_userProfile, p_songRequest.SongName, p_songRequest.MusicDirector, p_songRequest.SongArtist, p_songRequest.Album,
						p_songRequest.Lyricist, p_songRequest.MovieName, null, p_success);
		}

        struct RequestSongData
        {
            public string email;
            public string songName;
            public string musicDirector;
            public string album;
            public string requestDate;
            public string movieName;
            public string songArtist;
            public string lyricist;
            public string year;
        }

		/// <summary>
		/// Requests the song.
		/// </summary>
		/// <param name="p_userProfile">User profile.</param>
		/// <param name="SongName">Song name.</param>
		/// <param name="musicDirector">Music director.</param>
		/// <param name="SongArtist">Song artist.</param>
		/// <param name="SongAlbum">Song album.</param>
		/// <param name="Lyricist">Lyricist.</param>
		/// <param name="movieName">Movie name.</param>
		/// <param name="year">Year.</param>
		/// <param name="onFinishCallback">On finish callback.</param>
		public void RequestSong(UserProfile p_userProfile, string SongName, string musicDirector, 
								string SongArtist, string SongAlbum, string Lyricist, string movieName, string year,
								Action<bool> onFinishCallback)
		{
            RequestSongData data = new RequestSongData
            {
                songName = SongName,
                musicDirector = musicDirector,
                album = SongAlbum,
                email = p_userProfile.Email,
                movieName = movieName,
                songArtist = SongArtist,
                lyricist = Lyricist,
                year = year,
                requestDate = DateTime.Now.ToString("yyyy-MM-dd h:mm tt")
            };

            byte[] raw = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

			Action<string> callBackSuccess = p_value =>
			{
				if (onFinishCallback != null)
				{
					onFinishCallback(true);
				}
			};

			Action<HTTPErrorResponseCode> CallBackFailed = code =>
			{
				Debug.LogError("Add song request To server failed ");
				if (onFinishCallback != null)
				{
					onFinishCallback(false);
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.AddSongRequest, raw,
													 callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// downloads an image from webaddress, and returns it as a byte array.
		/// </summary>
		/// <returns>onImageDownloadComplete is called after the download is complete and passes
		/// the byte[] for the downloaded file
		/// </returns>
		/// <param name="webAddress">the url for the file to download</param>
		/// <param name="onImageDownloadComplete">when downloaded this method is called</param>
		public void GetImageFromWeb(string webAddress, Action<bool, string, Texture2D> onImageDownloadComplete)
		{
			Action<Texture2D> okCallBackHandler = p_value =>
			{
				if (onImageDownloadComplete != null)
				{
					onImageDownloadComplete(true, webAddress, p_value);
				}
			};

			Action failCallBackHandler = () =>
			{
				Debug.Log(string.Format("Image download failed <{0}>", webAddress));
				if (onImageDownloadComplete != null)
				{
					onImageDownloadComplete(false, null, null);
				}
			};

			ExternalDataManager.Instance.RequestGetTexture(webAddress, okCallBackHandler, failCallBackHandler);
		}
		
		/// <summary>
		/// Same shape as GetImageFromWeb, but the raw bytes are returned instead of a texture.
		/// Failure passes null for both the address and the data.
		/// </summary>
		public void GetRawDataFromWeb(string webAddress, Action<bool, string, byte[]> onDataDownloadComplete)
		{
			Action<byte[]> okCallBackHandler = p_value =>
			{
				if (onDataDownloadComplete != null)
				{
					onDataDownloadComplete(true, webAddress, p_value);
				}
			};

			Action failCallBackHandler = () =>
			{
				Debug.Log(string.Format("Data download failed <{0}>", webAddress));
				if (onDataDownloadComplete != null)
				{
					onDataDownloadComplete(false, null, null);
				}
			};

			ExternalDataManager.Instance.RequestGetRaw(webAddress, okCallBackHandler, failCallBackHandler);
		}
		
        /// <summary>
        /// Saves the song list into the local database.
        /// </summary>
        /// <param name="songList">Song list.</param>
        public void SaveSongList(List<UserSong> songList)
		{
			userSongDao.SaveSongList(songList);
			//Update tab data to local so it can be used offline later.
			tabDataDao.SaveSongList(songList);
		}

		/// <summary>
		/// adds a song in the lesson into the database.
		/// </summary>
		/// <param name="song">Song.</param>
		public void SaveSong(UserSong song)
		{
			// Saves the per-user song row through userSongDao and the song's SongInfo through
			// tabDataDao, in that order.
			userSongDao.SaveSong(song);
			tabDataDao.SaveSong(song.SongInfo);
		}

		/// <summary>
		/// Saves the file path.
		/// </summary>
		/// <param name="userSong">User Song.</param>
		public void SaveFilePath(UserSong userSong)
		{
			userSongDao.SaveFilePath(userSong);
		}

		/// <summary>
		/// Tries to synch the song, download the track from the cloud and saves it into the database
		/// returns a filled up usersong.
		/// If midi is unavailable, returns null.
		/// </summary>
		/// <returns>The mnl.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="userSong">User song.</param>
		/// <param name="callback">Callback.</param>
		public void SyncDorderia(UserProfile profile, UserSong userSong, Action<UserSong> callback)
		{
			if (string.IsNullOrEmpty(userSong.LocalFilePath) || !File.Exists(userSong.LocalFilePath))
			{
				// The message code and transaction time from GetMidiURL are ignored. Only an empty
				// or null URL is treated as failure.
				GetMidiURL(profile, userSong,
						   (Error, URL, transactionTime) =>
				           {
							   if (!string.IsNullOrEmpty(URL))
							   {
								   DownloadDorderiaFile(URL,
										   (downloadMIDIsuccess, MIDI_Path_Encrypted, MIDI_Path_Decrypted) =>
								           {
									           if (downloadMIDIsuccess == DisplayableMessage.None)
									           {
										           // The caller's UserSong object is changed in place
										           // before it is persisted, so it already carries the
										           // new encrypted path when the callback receives it.
										           userSong.LocalFilePath = MIDI_Path_Encrypted;

										           SaveFilePath(userSong);

										           if (callback != null)
											           callback(userSong);
									           }
									           else
									           {
										           if (callback != null)
											           callback(null);
									           }
								           }, null);
							   }
							   else
							   {
							       if (callback != null)
								       callback(null);
							   }
				           });
			}
			else if (callback != null)
			{
				callback(null);
			}
		}

		/// <summary>
		/// Saves the favorite data, assumes you are OnLine.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="userSong">User Song.</param>
		public void SaveFavorite(UserProfile userProfile, UserSong userSong)
		{
			userSongDao.SaveFavorite(userSong);
			if (VerifyInternetConnection())
			{
				SaveFavToServer(userProfile, userSong);	
			}
		}

		/// <summary>
		/// saves the data to server or local database, if we are online or offline
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="userSong">User Song.</param>
		public void SaveCompleted(UserProfile userProfile, UserSong userSong)
		{
			userSongDao.SaveCompleted(userSong);
			if (VerifyInternetConnection())
			{
				SaveCompletedToServer(userProfile, userSong);
			}
		}

		/// <summary>
		/// Gets a user song from the local songs databse.
		/// </summary>
		/// <returns>The local user song.</returns>
		/// <param name="userProfile">User profile.</param>
		/// <param name="songInfo">Song info.</param>
		public UserSong GetLocalUserSong(UserProfile userProfile, SongInfo songInfo)
		{
			return userSongDao.GetUserSong(userProfile, songInfo);
		}

		public SongInfo GetLocalSongInfo(string serverGUID)
		{
			return userSongDao.GetUserSongInfo(serverGUID);
		}

		/// <summary>
		/// Gets the user library.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetUserLibrary(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback)
		{
			GetSongList(DataTransferURL.UserLibrary + userProfile.Email,
						userProfile,
						onSearchResultsCallback);
		}

		/// <summary>
		/// A failed request passes false with an empty list rather than null. An empty data array
		/// passes true with an empty list.
		/// </summary>
		public void GetUserLibraryAlbums(UserProfile userProfile, Action<bool, List<AlbumInfo>> callback)
		{
			Action<string> callBackSuccess = (string value) =>
			{
				List<AlbumInfo> returnList = new List<AlbumInfo>();
				var resultData = JSON.Parse(value);
                var jsonObject = resultData["response"]["data"];
				if (jsonObject.Count > 0)
				{
					for (int i = 0; i < jsonObject.Count; i++)
					{
                        returnList.Add(ParseAlbum(jsonObject[i]));
					}
				}
				if (callback != null)
					callback(true, returnList);
			};
			  
			Action CallBackFailed = () =>
			{
				if (callback != null)
					callback(false, new List<AlbumInfo>());
				Debug.LogError("Get Album from song failed ");
			};
			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetAllUserAlbums + userProfile.Email, callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Parses albums the same way as GetUserLibraryAlbums, but the request is keyed by the song
		/// id appended to the URL.
		/// </summary>
		private void GetAlbumsFromSong(string songID, Action<bool, List<AlbumInfo>> callback)
		{
			Action<string> callBackSuccess = (string value) =>
			{
				List<AlbumInfo> returnList = new List<AlbumInfo>();
				var resultData = JSON.Parse(value);
				var jsonObject = resultData["response"]["data"];
				if (jsonObject.Count > 0)
				{
					for (int i = 0; i < jsonObject.Count; i++)
					{
                        returnList.Add(ParseAlbum(jsonObject[i]));
					}
				}
				if (callback != null)
					callback(true, returnList);
			};

			Action CallBackFailed = () =>
			{
				if (callback != null)
					callback(false, new List<AlbumInfo>());
				Debug.LogError("Get Album from song failed ");
			};
			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetAlbumsFromSong + songID, callBackSuccess, CallBackFailed);
		}
        
		/// <summary>
		/// Gets the user song infos ordered by the date the songs were purchased using a descending order
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetRecentlyAddedSongInfos(UserProfile userProfile, Action<bool, List<SongInfo>> onSearchResultsCallback)
		{
			GetSongInfoList(DataTransferURL.RecentlyAdded + userProfile.Email + "/12",
							userProfile,
							onSearchResultsCallback);
		}

		/// <summary>
		/// Gets the user fulfilment songs.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetUserFulfilmentUserSongs(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback)
		{
			GetSongList(DataTransferURL.AllUserFulfilledSongs + userProfile.Email,
			            userProfile,
						delegate(bool sucess, List<UserSong> finishDownloadingSontListCallback)
			            {
							if (sucess)
							{
								if (onSearchResultsCallback != null)
								{
                                    if (onSearchResultsCallback != null)
                                        onSearchResultsCallback(true, finishDownloadingSontListCallback);
								}
                                else if (onSearchResultsCallback != null)
                                {
                                    onSearchResultsCallback(false, null);
                                }
							}
							else if (onSearchResultsCallback != null)
							{
								onSearchResultsCallback(false, null);
							}
			            }
			           );
		}

		/// <summary>
		/// Gets the user fulfilment song infos.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetUserFulfilmentSongInfos(UserProfile userProfile, Action<bool, List<SongInfo>> onSearchResultsCallback)
		{
			// Returns plain SongInfo objects read from response.data.results, without the per-user
			// fields a UserSong would carry.
			GetSongInfoList(DataTransferURL.UserFulfilledRecently + userProfile.Email,
							userProfile,
							onSearchResultsCallback);
		}
        
		/// <summary>
		/// Gets the popular song infos.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetPopularSongInfos(UserProfile userProfile, Action<bool, List<SongInfo>> onSearchResultsCallback)
		{
            // Uses the same Popular base URL as GetPopularUserSongs, with a different trailing
            // segment, and returns SongInfo objects rather than UserSongs.
            GetSongInfoList(DataTransferURL.Popular + userProfile.Email + "/30",
							userProfile,
							onSearchResultsCallback);
		}

		/// <summary>
		/// Gets the popular user songs.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetPopularUserSongs(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback)
		{
			// Popular is not one of the three URLs GetSongList reads from data directly, so this
			// list is read from response.data.results and then deduplicated.
			GetSongList(DataTransferURL.Popular + userProfile.Email + "/50",
						userProfile,
						onSearchResultsCallback);
		}

		/// <summary>
		/// gets the GUI songs that has become available to the current user. i.e get's the userSongs
		/// that are new but didn't belonged to the current user at app startup.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetRecentlyAddedUserSongs(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback)
		{
			// Uses the same RecentlyAdded base URL as GetRecentlyAddedSongInfos, with a different
			// trailing segment, and returns deduplicated UserSongs.
			GetSongList(DataTransferURL.RecentlyAdded + userProfile.Email + "/50",
						userProfile,
						onSearchResultsCallback);
		}

		/// <summary>
		/// Get user play history.
		/// </summary>
		/// <param name="userProfile">User Profile.</param>
		/// <param name="onSearchResultsCallback">Callback.</param>
		public void GetUserPlayHistory(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback)
		{
			// GetPlayHistory is one of the URLs that GetSongList reads from response.data
			// directly.
			GetSongList(DataTransferURL.GetPlayHistory + userProfile.Email + "/25",
			            userProfile,
			            onSearchResultsCallback);
		}

		/// <summary>
		/// Forces the update songs as lessons.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="lessonSong">Lesson song.</param>
		/// <param name="callback">Callback.</param>
		public void ForceUpdateSongsAsLessons (UserProfile userProfile, List<UserSong>lessonSong, Action callback)
		{
			lessonDao.ForceSetSongsAsLessons (userProfile, lessonSong, callback);
		}
        
        /// <summary>
		/// Gets the Songs that have the specified tags
		/// </summary>
		/// <param name="userProfile">User profile.</param>
        /// <param name = "tagsList"> A list of SongInfo TagNames </param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetSongsForTags(UserProfile userProfile, List<SongInfo.TagName> tagsList, Action<bool, List<UserSong>> onSearchResultsCallback)
		{
            TagSearch searchTags = new TagSearch
            {
                email = userProfile.Email,
                search = new string[tagsList.Count]
            };
            for(int i = 0; i < tagsList.Count; i++)
            {
                searchTags.search[i] = tagsList[i].ToString();
            }

            string json = JsonUtility.ToJson(searchTags);
            byte[] jsonRaw = Encoding.UTF8.GetBytes(json);

            PostSongInfoList(DataTransferURL.TagSearch, jsonRaw, userProfile, onSearchResultsCallback);
		}

        struct TagSearch
        {
            public string email;
            public string[] search;
        }
        
		/// <summary>
		/// Gets the list of songs that the user has requested.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="searchResultsCallback">Search results callback.</param>
		public void GetUserSongRequests(UserProfile userProfile, Action<bool, List<SongRequest>> searchResultsCallback)
		{
			GetRequestInfoList(DataTransferURL.MySongRequests + userProfile.Email,
							   searchResultsCallback);
		}
        
		/// <summary>
		/// Gets the list of the most requested songs.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="searchResultsCallback">Search results callback.</param>
		public void GetTrendingSongRequests(UserProfile userProfile, Action<bool, List<SongRequest>> searchResultsCallback)
		{
			// Same processing as GetUserSongRequests, with "/30" appended after the email.
			GetRequestInfoList(DataTransferURL.TrendingSongRequests + userProfile.Email + "/30",
							   searchResultsCallback);
		}

		/// <summary>
		/// Gets the list of favorites the for the current user.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="searchResultsCallback">Search results callback.</param>
		public void GetFavorites(UserProfile userProfile, Action<bool, List<UserSong>> searchResultsCallback)
		{
			// UserFavorites is not one of GetSongList's three data-level URLs, so the list is read
			// from response.data.results and deduplicated by ServerGUID.
			GetSongList(DataTransferURL.UserFavorites + userProfile.Email,
						userProfile,
						searchResultsCallback);
		}
        
		/// <summary>
		/// make request to server for the chords of a song.
		/// </summary>
		/// <param name="songInfo">The SongInfo object that holds the server ID of the song.</param>
		/// <param name="onFinishCallback">On finish callback.</param>
		public void GetChordsFromServer(SongInfo songInfo, Action<DisplayableMessage, string> onFinishCallback)
		{
			Action<string> callBackSuccess = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
				var jsonNode = jsonArray["response"];
				var jsonObject = (string)jsonNode["data"];
				if (onFinishCallback != null)
					onFinishCallback(DisplayableMessage.None, jsonObject);
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("Get Chords failed ");
				if (onFinishCallback != null)
					onFinishCallback(DisplayableMessage.GetChordsFailure, null);
			};

			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.SongChords + 
													songInfo.ServerGUID,
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// null is passed as the success handler, so onFinishedCallback is called here only from
		/// the failure path, with false.
		/// </summary>
		public void AddToPlayHistory(UserProfile userProfile, UserSong userSong, Action<bool> onFinishedCallback)
		{
			PlayHistory playHistory = new PlayHistory
			{
				email = userProfile.Email,
				songId = userSong.SongInfo.ServerGUID
			};
			string jsonString = JsonUtility.ToJson(playHistory);
			byte[] jsonRaw = Encoding.UTF8.GetBytes(jsonString);

			Action CallBackFailed = () =>
			{
				Debug.Log("Add to Play History server failed");
				if (onFinishedCallback != null)
				{
					onFinishedCallback(false);
				}
			};

			ExternalDataManager.Instance.RequestPost(DataTransferURL.AddToHistory, jsonRaw,
														null, CallBackFailed);
        }

        struct PlayHistory
        {
            public string email;
            public string songId;
        }

		/// <summary>
		/// downloads a dorderia file as a raw section of bytes and stores it encrypted in the songs directory.
		/// </summary>
		/// <returns>The dorderia file.</returns>
		/// <param name="webAddress">the url for the file to download</param>
		/// <param name="onDownloadCompleteCallback">callback for when the file is downloaded from the internet
		/// and saved; passes the path of the saved file</param>
		/// <param name="onHandleProgressCallback">callback to handle changes in download speed/progress</param>
		// This method saves the encrypted midi to disk. When reading the file it decrypts it and returns a readable midi.
		public void DownloadDorderiaFile(string webAddress, Action<DisplayableMessage, string, string> onDownloadCompleteCallback, 
									Action<float> onHandleProgressCallback)
		{
			Action<byte[]> okCallBackHandler = p_value =>
			{
				// makes the file into a midi file in the midi directory
				string fileName = webAddress.Substring(webAddress.Length - 32, 32) + ".dorderia";

                string directoryDownladSongPath = Path.Combine(Application.persistentDataPath, "Songs");

				if (!Directory.Exists(directoryDownladSongPath))
				{
					Directory.CreateDirectory(directoryDownladSongPath);
				}

				string songPath = Path.Combine(directoryDownladSongPath, fileName);
				var encryptedMidiFile = InMemorySecureFile.EncryptFile(p_value);
				File.WriteAllBytes(songPath, encryptedMidiFile);

				if (onDownloadCompleteCallback != null)
				{
					// The third argument is always null. SyncDorderia uses only the encrypted path.
					onDownloadCompleteCallback(DisplayableMessage.None, songPath, null);
				}
			};

			Action failCallbackHandler = () =>
			{
				Debug.Log("DownloadDorderia failed: " + webAddress);
				if (onDownloadCompleteCallback != null)
				{
					onDownloadCompleteCallback(DisplayableMessage.DownloadMidiFailure, null, null);
				}
			};

			var request = ExternalDataManager.Instance.RequestGetRaw(webAddress, okCallBackHandler, failCallbackHandler);

			if (onHandleProgressCallback != null)
			{
				// maxT keeps reported progress from going backwards. Reports of 0.4 and then 0.3
				// both deliver 0.4. A zero length with zero bytes downloaded gives NaN, which
				// never exceeds maxT, so the last value is repeated.
				float maxT = 0f;
				request.OnProgress +=
					((originalRequest, downloaded, length) =>
					 {
						 var newProgress = (float)downloaded / (float)length;
						 if (newProgress > maxT)
							 maxT = newProgress;
						 onHandleProgressCallback(maxT);
					 });
			}
		}

		/// <summary>
		/// Sends the server the info of song that has been marked as completed.
		/// </summary>
		/// <param name="userProfile">User Profile.</param>
		/// <param name="userSong">User song.</param>
		public void SaveCompletedToServer(UserProfile userProfile, UserSong userSong)
		{
			CompletedData completedData = new CompletedData
			{
				id = userSong.SongInfo.LessonServerGUID.ToString(),
				email = userProfile.Email
			};
			byte[] completeFormData = Encoding.UTF8.GetBytes(JsonUtility.ToJson(completedData));

			Action<string> callBackSuccess = responseValue =>
			{
				Debug.Log("Saved completed to Server Success: " + responseValue);
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("Save completed To server failed");
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.SetLessonComplete,
													 completeFormData, callBackSuccess, CallBackFailed);
		}

        struct CompletedData
        {
            public string id;
            public string email;
        }

        /// <summary>
        /// Saves the fav to server.
        /// </summary>
        /// <param name="userProfile">User profile.</param>
        /// <param name="userSong">User song.</param>
        public void SaveFavToServer(UserProfile userProfile, UserSong userSong)
        {
            FavData favData = new FavData
            {
                email = userProfile.Email,
                songId = userSong.SongInfo.ServerGUID
            };

            byte[] favFormData = Encoding.UTF8.GetBytes(JsonUtility.ToJson(favData));

            Action<string> callBackSuccess = responseValue =>
            {
                Debug.Log("Sav Favorite to Server Success: " + responseValue);
            };

            Action CallBackFailed = () =>
            {
                Debug.LogError("Save Favorite To server failed");
            };

            ExternalDataManager.Instance.RequestPost(userSong.FavoriteFlag ?
                                                        DataTransferURL.AddFavorite : DataTransferURL.RemoveFavorite,
													     favFormData, callBackSuccess, CallBackFailed);
        }

        struct FavData
        {
            public string email;
            public string songId;
        }
        
		/// <summary>
		/// gets the download url for the dorderia file.
		/// </summary>
		/// <param name="userProfile">UserProfile.</param>
		/// <param name="userSong">User song.</param>
		/// <param name="onDownloadCompleteCallback">On download complete callback.</param>
		public void GetMidiURL(UserProfile userProfile,UserSong userSong, 
							   Action<DisplayableMessage, string, DateTime> onDownloadCompleteCallback)
		{
			UserSong responseUserSong = userSong;
			Action<string> callBackSuccess = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
				var jsonNode = jsonArray["response"];
				var jsonObject = (string)jsonNode["data"];

				string transactionTimeAString = (string)jsonNode["dateTime"];
				// Convert.ToDateTime returns DateTime.MinValue for a null string, while a
				// malformed string throws inside the success handler.
				DateTime transactionTimeA = Convert.ToDateTime(transactionTimeAString);

				string midiURL = jsonObject;

				processServerTime(transactionTimeAString);
				// The SongInfo is written to the tab data store before the callback runs, so it is
				// stored before SyncDorderia begins downloading the file.
				tabDataDao.SaveSong(responseUserSong.SongInfo);
				onDownloadCompleteCallback(DisplayableMessage.None, midiURL, transactionTimeA);
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("get download link failed ");
				onDownloadCompleteCallback(DisplayableMessage.GetDownloadLinkFailure, null, default(DateTime));
			};

			ExternalDataManager.Instance.RequestGet(DataTransferURL.RequestMidiUrl + userProfile.Email + "/" +
													responseUserSong.SongInfo.ServerGUID + "/preview",
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// The URL decides where the list sits: AllUserFulfilledSongs, UserLibrary and
		/// GetPlayHistory read response.data, and any other URL reads response.data.results. Only
		/// AllUserFulfilledSongs also copies each entry's notified flag. A failed request passes
		/// false with null.
		/// </summary>
		private void GetSongList(string url, UserProfile userProfile, Action<bool, List<UserSong>> searchResults)
		{
			Action<string> callBackSuccess = p_value =>
			{
				string responseType;

                // Contains is matched against the full URL, so the check still holds after the
                // email and other segments have been appended to the base address.
                if (url.Contains(DataTransferURL.AllUserFulfilledSongs) ||
				    url.Contains(DataTransferURL.UserLibrary) ||
                    url.Contains(DataTransferURL.GetPlayHistory))
				{
					responseType = "data";
				}
				else
				{
					responseType = "results";
				}

				bool gettingRequestedData = url.Contains(DataTransferURL.AllUserFulfilledSongs);
				List<UserSong> resultSongList = GetUserSongListFromJson(userProfile, p_value, responseType, gettingRequestedData);

				if (searchResults != null)
				{
					// Duplicates are removed by SongInfo.ServerGUID, keeping the first occurrence,
					// so [A, B, A'] becomes [A, B]. GroupBy yields groups in order of each key's
					// first appearance, so the server's ordering is kept.
					searchResults(true, resultSongList.GroupBy (x => new 
					{ 
						x.SongInfo.ServerGUID 
					}).Select (x => x.First ()).ToList ());
				}
			};

			Action CallBackFailed = () =>
			{
				if (searchResults != null)
				{
					searchResults(false, null);
				}
			};
			ExternalDataManager.Instance.RequestGet(url, callBackSuccess, CallBackFailed);
		}

        /// <summary>
        /// POST counterpart of GetSongList, used by the tag search. It always reads response.data,
        /// never copies the notified flag and keeps duplicate songs.
        /// </summary>
        private void PostSongInfoList(string url, byte[] raw, UserProfile userProfile, Action<bool, List<UserSong>> searchResultsCallback)
        {
            string responseType = "data";

            Action<string> callBackSuccess = responseValue =>
            {
                 List<UserSong> listSongInfo = GetUserSongListFromJson(userProfile, responseValue, 
				                                                       responseType, false);
				 if (searchResultsCallback != null)
				 {
					 searchResultsCallback(true, listSongInfo);
				 }
			};

			Action CallBackFailed = () =>
			{
				Debug.LogError("Get Songs Failed");
                if (searchResultsCallback != null)
                {
                    searchResultsCallback(false, null);
                }
			};
			ExternalDataManager.Instance.RequestPost(url,
													 raw,
													 callBackSuccess, CallBackFailed);
		}

        /// <summary>
		/// Gets the song info list. Used when we don't need
		/// advance info of the songs.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="userProfile">User profile.</param>
		/// <param name="searchResultsCallback">Search results callback.</param>
		private void GetSongInfoList(string url, UserProfile userProfile, Action<bool, List<SongInfo>> searchResultsCallback)
		{
			Action<string> callBackSuccess = (p_value) =>
			{
				List<SongInfo> listSongInfo = GetSongsInfoListFromJson(p_value);

				if (searchResultsCallback != null)
				{
					searchResultsCallback(true, listSongInfo);
				}
			};

			Action CallBackFailed = () =>
			{
				if (searchResultsCallback != null)
				{
					searchResultsCallback(false, null);
				}
			};
			ExternalDataManager.Instance.RequestGet(url,
													callBackSuccess, CallBackFailed);
		}

        /// <summary>
		/// Gets the song infos from list.
		/// </summary>
		/// <returns>The song infos list.</returns>
		/// <param name="jsonString">Json string.</param>
		private List<SongInfo> GetSongsInfoListFromJson(string jsonString)
		{
			List<SongInfo> returnSongInfoList = new List<SongInfo>();

            var jsonArray = JSON.Parse(jsonString);

            var jsonNode = jsonArray["response"];
            var jsonObject = jsonNode["data"]["results"];

            var serverCurrentTime = (string)jsonNode["dateTime"];

            processServerTime(serverCurrentTime);

            if (jsonObject.Count > 0)
			{
				for (int i = 0; i < jsonObject.Count; i++)
				{
					returnSongInfoList.Add(GetSongInfo(jsonObject[i]));            
				}
			}

			return returnSongInfoList;
		}

		/// <summary>
		/// to be used to get the song requests of the user.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="searchResultsCallback"></param>
		private void GetRequestInfoList(string url, Action<bool, List<SongRequest>> searchResultsCallback)
		{
			List<SongRequest> listSongRequests = new List<SongRequest>();
			SongRequest currentSongRequest;
			List<SongRequest> sortedListSongRequests;

			Action<string> callBackSuccess = p_value =>
			{
                var jsonArray = JSON.Parse(p_value);
                var jsonNode = jsonArray["response"];
                var jsonObject = jsonNode["data"];

                var serverCurrentTime = (string)jsonNode["dateTime"];

                processServerTime(serverCurrentTime);

                if (jsonObject.Count > 0)
				{
					for (int i = 0; i < jsonObject.Count; i++)
					{                        
                        currentSongRequest = new SongRequest();
                        string tempDate = (string)jsonObject[i]["dat_fulfilled"];
                        DateTime tempDateTime;

                        // Any value that TryParse rejects, such as "0000-00-00" or an empty
                        // string, becomes MinValue and marks the request as unfulfilled.
                        if (!DateTime.TryParse(tempDate, out tempDateTime))
                        {
                            tempDateTime = DateTime.MinValue;
                        }

						currentSongRequest.DateFullfilled = tempDateTime;
                        if (currentSongRequest.DateFullfilled == DateTime.MinValue)
						{
							currentSongRequest.SongName = (string)jsonObject[i]["songName"];
							currentSongRequest.MusicDirector = (string)jsonObject[i]["musicDirector"];
							currentSongRequest.Album = (string)jsonObject[i]["album"];
                            tempDate = (string)jsonObject[i]["dat_added"];
                            // dat_added must match yyyy-MM-dd HH:mm:ss exactly, with a 24-hour
                            // clock. A time of 14:05:09 parses; a value without seconds or with a
                            // T separator throws and aborts the whole list.
                            currentSongRequest.DateRequested = DateTime.ParseExact(tempDate,
                                                                                          "yyyy-MM-dd HH:mm:ss",
                                                                                          CultureInfo.InvariantCulture);
                            currentSongRequest.RequestCount = jsonObject[i]["requestsCounter"].AsInt;
                            currentSongRequest.CurrentUserRequested = jsonObject[i]["requested"].AsInt == 1 ? true : false;
                            currentSongRequest.IsFastTrack = jsonObject[i]["fastTrack"].AsInt == 1 ? true : false;

							currentSongRequest.ProducerEmail = (string)jsonObject[i]["email"];
							if (currentSongRequest.ProducerEmail == "null")
							{
								currentSongRequest.ProducerEmail = null;
							}

							listSongRequests.Add(currentSongRequest);
						}
					}
				}

				// OrderByDescending is a stable sort, so requests with the same DateRequested keep
				// their server order.
				sortedListSongRequests = listSongRequests.OrderByDescending(x => x.DateRequested).ToList();

				if (searchResultsCallback != null)
				{
					searchResultsCallback(true, sortedListSongRequests);
				}
			};

			Action<HTTPErrorResponseCode> CallBackFailed = error =>
			{
				Debug.LogError("search failed : " + error);
				if (searchResultsCallback != null)
				{
					searchResultsCallback(false, null);
				}
			};
			ExternalDataManager.Instance.RequestGet(url,
													callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// gets the song for a particular JSON of songs
		/// </summary>
		/// <param name="jsonString"></param>
		/// <returns></returns>
		private List<UserSong> GetUserSongListFromJson(UserProfile userProfile, string jsonString, string responseType,
		                                               bool isGettingRequestedData)
		{
			List<UserSong> returnSongList = new List<UserSong>();

            var jsonArray = JSON.Parse(jsonString);

            var jsonNode = jsonArray["response"];
            var jsonObject = jsonNode["data"];
            if (responseType == "data")
            {
                jsonObject = jsonNode["data"];
            }
            else
            {
                jsonObject = jsonNode["data"]["results"];
            }
            var serverCurrentTime = (string)jsonNode["dateTime"];

            processServerTime(serverCurrentTime);

            if (jsonObject.Count > 0)
			{
				for (int i = 0; i < jsonObject.Count; i++)
				{
					UserSong tempUserSong = GetUserSong(userProfile, jsonObject[i]);
					if (isGettingRequestedData)
					{
						tempUserSong.hasBeenNotifiedIfRequested = jsonObject[i]["notified"].AsInt == 1 ? true : false;
					}
					returnSongList.Add(tempUserSong);
				}
			}

			return returnSongList;
		}

        /// <summary>
        /// Safely parses date strings sent straight from the DB; these dates can be stored
        /// as empty, "0" or 0000-00-00.
        /// </summary>
        static DateTime SafeDateTimeParse(string dateString)
        {
            if (string.IsNullOrEmpty(dateString) || dateString == "0" || dateString == "0000-00-00")
                return default(DateTime);

            DateTime tempDate;
            // Any other string is tried with DateTime.TryParse under the current culture, and
            // failure also yields default(DateTime). That default equals DateTime.MinValue, the
            // value several callers compare against to mean no date.
            return DateTime.TryParse(dateString, out tempDate) ? tempDate : default(DateTime);
        }

		/// <summary>
		/// groupID is not used in the request. It is echoed back to the callback on both paths.
		/// Entries for which ParseTrack returns null are left out of the list. Failure passes an
		/// empty list rather than null.
		/// </summary>
		public void GetTracksForAlbum(string groupID, int albumID, UserProfile profile, Action<string, bool, List<TrackSong>> finishCallback)
		{
			Action<string> onSearchSuccess = response =>
			{
				List<TrackSong> returnList = new List<TrackSong>();
                var resultData = JSON.Parse(response);
                var jsonObject = resultData["response"]["data"];
                if (jsonObject.Count > 0)
				{
					for (int i = 0; i < jsonObject.Count; i++)
					{
						var currentTrack = ParseTrack(profile, (jsonObject[i]));
                        if (currentTrack != null)
                        {
                            returnList.Add(currentTrack);
                        }
					}
				}

				if (finishCallback != null)
				{
					finishCallback(groupID, true, returnList);
				}
			};

			Action onSearchFailed = () =>
			{
				if (finishCallback != null)
				{
					finishCallback(groupID, false, new List<TrackSong>());
				}
			};
			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetTracksAlbums + albumID + "/" + profile.Email,
													onSearchSuccess, onSearchFailed);
		}

		/// <summary>
		/// A maxQuantity above 0 is appended as an extra path segment; 0 or a negative value
		/// requests GetAllAlbums without that segment. groupID is echoed back on both paths, and
		/// failure passes an empty list.
		/// </summary>
		public void GetAlbums (string groupID, int maxQuantity , Action<string, bool, List<AlbumInfo>> finishCallback)
		{
			Action<string> onSearchSuccess = response =>
			{
				List<AlbumInfo> returnList = new List<AlbumInfo>();
				var resultData = JSON.Parse(response);
                var jsonObject = resultData["response"]["data"];
				if (jsonObject.Count > 0)
				{
					for (int i = 0; i < jsonObject.Count; i++)
					{
						returnList.Add(ParseAlbum(jsonObject[i]));
					}
				}

				if (finishCallback != null)
				{
					finishCallback(groupID, true, returnList);
				}
			};

			Action onSearchFailed = () =>
			{
				if (finishCallback != null)
				{
					finishCallback(groupID, false, new List<AlbumInfo>());
				}
			};
			string request = DataTransferURL.GetAllAlbums;
			if (maxQuantity > 0)
			{
				request += "/" + maxQuantity;
			}
			ExternalDataManager.Instance.RequestGet(request,
													onSearchSuccess, onSearchFailed);
		}

		private AlbumInfo ParseAlbum(JSONNode node)
		{
			AlbumInfo result = new AlbumInfo()
			{
				Id = node.GetElementValueAsInt("id"),
				Artist = node.GetElementValueAsString("artist"),
				AlbumName = node.GetElementValueAsString("albumName"),
				AlbumYear = node.GetElementValueAsString("year"),
				DateCreated = node.GetElementValueAsString("datAdded"),
				AlbumCoverURL = node.GetElementValueAsString("coverURI"),
				AlbumGenre = node.GetElementValueAsString("genre"),
                AlbumPrice = node.GetElementValueAsFloat("price"),
				Language = node.GetElementValueAsString("language"),
				CountryOfOrigin = node.GetElementValueAsString("country"),
                OriginalCopyright = node.GetElementValueAsBoolean("copyright")
			};

			return result;
		}

		/// <summary>
		/// Returns null when the entry has no songInfo node. Otherwise positionOrder becomes the
		/// track number and the song goes through GetUserSong, so each track also gets the per-user
		/// fields and the local path.
		/// </summary>
		private TrackSong ParseTrack(UserProfile profile, JSONNode node)
		{
		    var songNode = node["songInfo"];
            if(songNode == null || songNode == false)
            {
                return null;
            }
			TrackSong response = new TrackSong()
			{
				TrackNumber = node.GetElementValueAsInt("positionOrder"),
                Song = GetUserSong(profile, songNode)
			};
			return response;
		}
        
		/// <summary>
		/// Loads the class hierarchy stored locally, then swaps in the user's purchased songs where
		/// ServerGUIDs match. A null profile returns an empty list without touching the DAOs.
		/// </summary>
		public List<ClassInfo> GetLocalClassesAndLessons(UserProfile userProfile)
		{
            if(userProfile != null)
            {
                var result = lessonDao.GetUserLocalLessonsClass(userProfile);
                LoadUserSongOfClasses(ref result, userProfile);
                return result;
            }
            return new List<ClassInfo>();
		}

        /// <summary>
        /// Walks every lesson under each class, module and topic, and replaces the lesson's song
        /// with the purchased UserSong of the same ServerGUID, keeping the existing song when none
        /// matches. Each lesson's song must already have a non-null SongInfo for the comparison.
        /// Each lesson scans the whole purchased list, so the work grows with lessons times songs.
        /// </summary>
        private void LoadUserSongOfClasses(ref List<ClassInfo> classList, UserProfile userProfile)
        {
            var allSongsToAdd = userSongDao.GetUserLocalPurchasedSongs(userProfile);

            foreach (var classInfo in classList)
            {
                foreach (var module in classInfo.moduleList)
                {
                    foreach (var topic in module.ListTopicInfo)
                    {
                        foreach (var lesson in topic.LessonList)
                        {
                            var userLesson = allSongsToAdd.FirstOrDefault(song => song.SongInfo.ServerGUID == lesson.userLessonSong.SongInfo.ServerGUID);
                            if (userLesson != null)
                            {
                                lesson.userLessonSong = userLesson;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Fetches classes by producer.stageId and assigns the given producer to each parsed class.
        /// Nothing here saves the classes through lessonDao. Failure passes false with the
        /// still-empty list rather than null, and downloadedGroup is echoed back on both paths.
        /// </summary>
        public void GetProducerClasses(UserProfile userProfile, string downloadedGroup, ProducerInfo producer, Action<bool, string, ProducerInfo, List<ClassInfo>> callBack)
		{
            List<ClassInfo> listClassInfo = new List<ClassInfo>();

			Action<string> classSuccess = p_classValue =>
			{
                var resultData = JSON.Parse(p_classValue);
                var jsonObject = resultData["response"]["data"];
			
                if (jsonObject.Count > 0)
                {
					for (int i = 0; i < jsonObject.Count; i++)
                    {
                        var classInfo = GetUserClassData(jsonObject[i], userProfile);
                        classInfo.classProducer = producer;
                        listClassInfo.Add(classInfo);
					}
                }
                if(callBack != null)
                {
                    callBack(true, downloadedGroup, producer, listClassInfo);
                }
			};

			Action failure = () =>
			{
                if (callBack != null)
                {
                    callBack(false, downloadedGroup, producer, listClassInfo);
                }
			};

			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetProducerClasses + producer.stageId, classSuccess, failure);
		}

        /// <summary>
        /// Missing or zero dates become DateTime.MinValue through SafeDateTimeParse. The node's id
        /// is stored as studioId, and stageId is left for the caller to set.
        /// </summary>
        private ProducerInfo GetProducerInfo(JSONNode node)
        {
            var result = new ProducerInfo()
            {
                email = node.GetElementValueAsString("email"),
                honorific = node.GetElementValueAsString("honorific"),
                firstName = node.GetElementValueAsString("firstName"),
                lastName = node.GetElementValueAsString("lastName"),
                phoneNumber = node.GetElementValueAsString("phoneNumber"),
                city = node.GetElementValueAsString("city"),
                state = node.GetElementValueAsString("state"),
                countryCode = node.GetElementValueAsString("countryCode"),
                photoURI = node.GetElementValueAsString("photoURI"),
                background = node.GetElementValueAsString("background"),
                work = node.GetElementValueAsString("work"),
                active = node.GetElementValueAsBoolean("active"),
                activationDate = SafeDateTimeParse(node.GetElementValueAsString("activationDate")),
                creationDate = SafeDateTimeParse(node.GetElementValueAsString("creationDate")),
                exclusionDate = SafeDateTimeParse(node.GetElementValueAsString("exclusionDate")),
                externalLink = node.GetElementValueAsString("externalLink"),
                studioId = node.GetElementValueAsInt("id")
            };

            return result;
        }


		/// <summary>
		/// Works in two stages. First the class list is fetched by email; then one producer-info
		/// request is sent per class. When every producer request has finished, successful or not,
		/// the whole list is saved through lessonDao and the callback receives true. With no
		/// classes, the empty list is saved directly.
		/// </summary>
		public void GetClassesFromJson(UserProfile userProfile, Action<bool, List<ClassInfo>> callBack) {
			List<ClassInfo> listClassInfo = new List<ClassInfo> ();
			Action<string> classSuccess = p_value =>
			{
				var jsonArray = JSON.Parse(p_value);
				var jsonObject = jsonArray["response"]["data"]["classes"];
				if (jsonObject.Count > 0)
				{
					var currentLogin = jsonArray["response"]["data"];
					for (int i = 0; i < jsonObject.Count; i++)
					{
						// The element is taken by position from data's first child, while the loop
						// bound comes from data's classes node. Both refer to the same array only
						// when classes is the first member of data.
						var tempClassNode = currentLogin[0][i];
						var classInfo = GetUserClassData(tempClassNode, userProfile);
						listClassInfo.Add (classInfo);
					}

					// Counts finished producer requests, failures included. With three classes and
					// one failed lookup the count still reaches 3, so the save and the callback
					// with true happen once; the class whose lookup failed keeps no producer.
					int classesFinished = 0;
                    for (int i = 0; i < listClassInfo.Count; i++)
                    {
                        // A copy of i is captured so that each response writes to its own class.
                        // Capturing i directly would make every callback see the value it has
                        // after the loop ends.
                        int index = i;
						ExternalDataManager.Instance.RequestGet(DataTransferURL.GetProducerInformation + listClassInfo[index].producerId, 
                                                                (string p_response) =>
                        {
                             var jsonProducer = JSON.Parse(p_response);
                             listClassInfo[index].classProducer = GetProducerInfo(jsonProducer["response"]["data"]);
                             listClassInfo[index].classProducer.stageId = listClassInfo[index].producerId;
                             classesFinished++;
                             // When callBack is null, the save through lessonDao is skipped too,
                             // because it is only reached inside this condition.
                             if (classesFinished == listClassInfo.Count && callBack != null)
                             {
                                 lessonDao.SaveUpdateClassesForCurrentUser(userProfile, listClassInfo, () =>
                                {
                                    callBack(true, listClassInfo);
                                });
                             }
                        }, () => {
                            classesFinished++;
                            if (classesFinished == listClassInfo.Count && callBack != null)
                            {
                                lessonDao.SaveUpdateClassesForCurrentUser(userProfile, listClassInfo, () =>
                                {
                                    callBack(true, listClassInfo);
                                });
                            }
                        });
                    }
				}
				else if (callBack != null)
				{
					lessonDao.SaveUpdateClassesForCurrentUser(userProfile, listClassInfo, () =>
					{
						callBack(true, listClassInfo);
					});
				}
			};

			Action failure = () =>
			{
				if (callBack != null)
				{
					callBack(false, null);
				}
			};

			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetUserClasses + userProfile.Email, classSuccess, failure);
		}

		/// <summary>
		/// Builds a class with its modules, topics and lessons. An empty description is replaced
		/// with a fixed placeholder text. GetUserLessonsData appends to returnInfo.lessonsList, so
		/// that list must already exist when a ClassInfo is constructed.
		/// </summary>
		private ClassInfo GetUserClassData(JSONNode classNode, UserProfile userProfile) {
			var jsonObject = classNode;
			ClassInfo returnInfo = new ClassInfo() {
				serverID = jsonObject.GetElementValueAsInt("id"),
                producerId = jsonObject.GetElementValueAsInt("producer_id"),
				title = jsonObject.GetElementValueAsString("title"),
				description = jsonObject.GetElementValueAsString("description"),
				classArtUri = jsonObject.GetElementValueAsString("cover_img"),
				isActive = jsonObject.GetElementValueAsIntToBoolean("flg_active"),
				isCompleted = jsonObject.GetElementValueAsIntToBoolean("isCompleted"),
				orderSequence = jsonObject.GetElementValueAsInt("num_order"),
				completion = jsonObject.GetElementValueAsFloat("completion"),
				videoURL = jsonObject.GetElementValueAsString("videoURL"),
				videoType = jsonObject.GetElementValueAsString("video_type"),
			};

			if (string.IsNullOrEmpty(returnInfo.description))
			{
				returnInfo.description = " I make Music! ";
			}

			// The modules are parsed after the class fields are set, because lesson parsing reads
			// the class's serverID and appends to its lessonsList.
			returnInfo.moduleList = GetUserModuleData(jsonObject, returnInfo, userProfile);

			return returnInfo;
		}

		/// <summary>
		/// Creates one ModuleInfo per entry in modules, in server order, and parses each module's
		/// topics immediately.
		/// </summary>
		private List<ModuleInfo> GetUserModuleData(JSONNode jsonNode, ClassInfo currentClassInfo, UserProfile userProfile) {  
			List<ModuleInfo> returnInfo = new List<ModuleInfo> ();
			var tempValue = jsonNode["modules"];
			for (int i = 0; i < tempValue.Count; i++) {
			    var tempNode = tempValue[i];

				ModuleInfo tempModuleInfo = new ModuleInfo () {
                    ID = tempNode.GetElementValueAsInt("id"),
                    Title = tempNode.GetElementValueAsString("title"),
                    Description = tempNode.GetElementValueAsString("description"),
                    Difficulty = tempNode.GetElementValueAsInt("difficulty"),
                    OrderSequence = tempNode.GetElementValueAsInt("num_order"),
                    PreRequiredModuleID = tempNode.GetElementValueAsInt("pre_required_module_id"),
                    Enabled = tempNode.GetElementValueAsIntToBoolean("flg_active"), 
                    Completion = tempNode.GetElementValueAsFloat("completion"),
                    videoURL = tempNode.GetElementValueAsString("videoURL"),
                    videoType = tempNode.GetElementValueAsString("video_type"),
				};

				tempModuleInfo.ListTopicInfo = GetUserTopicsData(i, tempNode, tempModuleInfo, currentClassInfo, userProfile);
				returnInfo.Add (tempModuleInfo);
			}

			return returnInfo;
		}

		/// <summary>
		/// Creates one LessonTopicInfo per entry in topics, in server order, and parses that
		/// topic's lessons immediately.
		/// </summary>
		private List<LessonTopicInfo> GetUserTopicsData(int index, JSONNode moduleNode, ModuleInfo currentModule, ClassInfo classInfo, UserProfile userProfile) {
			List<LessonTopicInfo> returnInfo = new List<LessonTopicInfo> ();
			var tempValue = moduleNode["topics"];
			for (int i = 0; i < tempValue.Count; i++) {
			    var tempNode = tempValue[i];

				LessonTopicInfo tempInfo = new LessonTopicInfo (){
                    Title = tempNode.GetElementValueAsString("title"),
				    ID = tempNode.GetElementValueAsInt("id"),
				    Grade = tempNode.GetElementValueAsString("grade"),
				    OrderSequence = tempNode.GetElementValueAsInt("num_order"),
				    Description = tempNode.GetElementValueAsString("description"),
				    Difficulty = tempNode.GetElementValueAsInt("difficulty"),
				    PreRequiredTopicID = tempNode.GetElementValueAsInt("pre_required_module_id"),
				    Enabled = tempNode.GetElementValueAsIntToBoolean("flg_active"),
				    Completion = tempNode.GetElementValueAsFloat("completion"),
				    videoURL = tempNode.GetElementValueAsString("videoURL"),
				    videoType = tempNode.GetElementValueAsString("video_type")
				};

				tempInfo.LessonList = GetUserLessonsData(i, tempNode, classInfo, userProfile);

				returnInfo.Add (tempInfo);
			}

			return returnInfo;
		}

		/// <summary>
		/// Lessons whose song_id reads as 0 are dropped from both lists. Each kept lesson gets a
		/// placeholder UserSong whose SongInfo holds only the ServerGUID as text, so song_id 42
		/// becomes "42".
		/// </summary>
		private List<LessonInfo> GetUserLessonsData(int index, JSONNode topicNode, ClassInfo classInfo, UserProfile userProfile) {
			List<LessonInfo> returnInfo = new List<LessonInfo> ();
			var tempValue = topicNode["lessons"];
            for (int i = 0; i < tempValue.Count; i++)
            {
                var tempNode = tempValue[i];

                int songId = tempNode.GetElementValueAsInt("song_id");
				LessonInfo tempInfo = new LessonInfo () {
					classInfoServerID = classInfo.serverID,
                    serverLessonInfoID = tempNode.GetElementValueAsInt("id"),
                    title = tempNode.GetElementValueAsString("title"),
                    description = tempNode.GetElementValueAsString("description"),
                    instructorName = tempNode.GetElementValueAsString("instructor"),
                    prereqLessonInfoID = tempNode.GetElementValueAsInt("pre_req_lesson_id"),
                    orderSequence = tempNode.GetElementValueAsInt("num_order"),
                    isTest = tempNode.GetElementValueAsIntToBoolean("is_test"),
                    enabled = tempNode.GetElementValueAsIntToBoolean("flg_active"),
                    completion = tempNode.GetElementValueAsFloat("completion"),
                    userLessonSong = new UserSong()
                };
                if (songId != 0)
                {
                    tempInfo.userLessonSong.SongInfo = new SongInfo()
                    {
                        ServerGUID = songId.ToString()
                    };
    				returnInfo.Add(tempInfo);
                }
			}
            // Kept lessons go both into this topic's list and into the class-wide lessonsList, so
            // the class gathers lessons from all of its topics.
            classInfo.lessonsList.AddRange(returnInfo);
			return returnInfo;
		}

		/// <summary>
		/// sends a session's analytical data to the server.
		/// </summary>
		/// <param name="sessionData">Session data.</param>
		/// <param name="success">If set to <c>true</c> success.</param>
		public void SendSongSession(PlayAnalytics sessionData, Action<bool> callback)
		{
            SessionAnalyticsData sessionAnaData = new SessionAnalyticsData
            {
                email = sessionData.userEmail,
                song_id = sessionData.songID,
                lesson_id = sessionData.lessonID,
                date_hour = sessionData.formatedDateOfPratice,
                songAnalytics = new SongAnalytics
                {
                    session_time = sessionData.totalPracticeTime,
                    timeOnPlayScreen = sessionData.playAlongTime,
                    loopedSection = sessionData.loopedSection,
                    numberOfShares = sessionData.numberOfShares,
                    playedFullSong = sessionData.playedFullSong,
                    recordingCreated = sessionData.recordingCreated,
                    sectionLoops = sessionData.sectionLoops,
                    speed = sessionData.speed,
                    tempo = sessionData.tempo,
                    usedMetronome = sessionData.usedMetronome
                }
            };

            string jsonString = JsonUtility.ToJson(sessionAnaData);
			byte[] jsonRaw = Encoding.UTF8.GetBytes(jsonString);

			Action<string> callBackSuccess = p_value =>
			{
				if (callback != null)
				{
					callback(true);
				}
			};

			Action<HTTPErrorResponseCode> callBackFailed = error =>
			{
				Debug.LogError("FAILED: " + error);
				if (callback != null)
				{
					callback(false);
				}
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.SetSession, jsonRaw,
												callBackSuccess, callBackFailed);
		}

        [Serializable]
        struct SessionAnalyticsData
        {
            public string email;
            public string date_hour;
            public string song_id;
            public int lesson_id;
            public SongAnalytics songAnalytics;
        }

        /// <summary>
        /// This struct is nested inside SessionAnalyticsData. JsonUtility serialises a nested type
        /// only when it is marked Serializable, so removing the attribute drops songAnalytics from
        /// the body.
        /// </summary>
        [Serializable]
        struct SongAnalytics
		{
            public int session_time;
            public int timeOnPlayScreen;
            public bool usedMetronome;
            public float speed;
            public float tempo;
            public bool loopedSection;
            public List<Section> sectionLoops;
            public bool recordingCreated;
            public int numberOfShares;
            public bool playedFullSong;
		}

		/// <summary>
		/// Builds one WeekStatusData per element of data.week. previous_best is read from data
		/// itself, so every week gets the same PreviousBestTime. An empty data node returns true
		/// with an empty list. ListOfTopicsData is only appended to here, so WeekStatusData must
		/// create it itself.
		/// </summary>
		public void GetUserSongsStatistics(UserProfile userProfile, int numberOfWeeks, Action<bool, List<WeekStatusData>> callback)
		{
            List<WeekStatusData> callbackList = new List<WeekStatusData>();

            Action<string> callBackSuccess = value =>
            {
                var resultData = JSON.Parse(value);
                var jsonObject = resultData["response"]["data"];
                if (jsonObject.Count > 0)
                {
                    for (int i = 0; i < jsonObject["week"].Count; i++)
                    {
                        var responseNode = jsonObject["week"][i];
                        WeekStatusData currentWeekData = new WeekStatusData()
                        {
                            PreviousBestTime = jsonObject.GetElementValueAsInt("previous_best"),
                            TotalTime = 0,
                            WeekID = i,
                            WeekStartDate = responseNode.GetElementValueAsDateTime("dat_start"),
                            WeekEndDate = responseNode.GetElementValueAsDateTime("dat_end"),
                            Badge = responseNode.GetElementValueAsIntToBoolean("badge"),
                            ListOfWeekDaysData = new List<DayInformation>()
                        };

                        var daysNode = responseNode.GetElementAsArrayList("days");
                        for (int j = 0; j < daysNode.Length; j++)
                        {
                            var dayNode = daysNode[j];

                            DayInformation currentDay = new DayInformation
                            {
                                Day = (WeekDays)(daysNode.Length - 1 - j),
                                ListOfDaySessionsDuration = new List<int>()
                            };
                            
                            var sessionNodes = dayNode["sessions"];
                            for(int z = 0; z < sessionNodes.Count; z++)
                            {
                                var sessionNode = sessionNodes[z];
                                int tempValue = sessionNode.GetElementValueAsInt("duration");
                                currentDay.ListOfDaySessionsDuration.Add(tempValue);
                                currentDay.TotalTimeForTheDay += tempValue;
                                // The week total and each day total sum session durations. Two
                                // days with sessions of 10 and 20, then 5, give day totals of 30
                                // and 5 and a week total of 35.
                                currentWeekData.TotalTime += tempValue;
                            }

                            currentWeekData.ListOfWeekDaysData.Add(currentDay);
                        }

                        //************************************
                        //Save topic data
                        //************************************
                        var responseTopicsNode = responseNode["topics"];
                        for (int j = 0; j < responseTopicsNode.Count; j++)
                        {
                            var dayNode = responseTopicsNode[j];

                            TopicInformation currentTopicInformation = new TopicInformation
                            {
                                TopicID = dayNode.GetElementValueAsInt("topic_id"),
                                TopicName = dayNode.GetElementValueAsString("topic_name"),
                                TotalTimeInMinutes = dayNode.GetElementValueAsInt("topic_time"),
                            };

                            currentWeekData.ListOfTopicsData.Add(currentTopicInformation);
                        }

                        callbackList.Add(currentWeekData);
                    }
                }
              
                if (callback != null)
                {
					callback(true, callbackList);
                }
            };

            Action CallBackFailed = () =>
            {
                if (callback != null)
                { 
					callback(false, null);
                }
            };
            ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.GetUserWeekStatusData + userProfile.Email + "/" + numberOfWeeks, callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Writes the downloaded bytes to a UserStats folder under persistentDataPath, named from
		/// the local time. The pattern has no seconds, so two downloads in the same minute write
		/// the same path and the later one replaces the earlier.
		/// </summary>
		public void GetUserStatsCSV(UserProfile userProfile, Action<bool, string> callback)
		{
			Action<byte[]> callBackSuccess = (p_value) =>
			{
				string directory = Path.Combine(Application.persistentDataPath, "UserStats");

				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				string fileName = DateTime.Now.ToString("yyyy-MM-dd h_mm tt");
				var path = Path.Combine(directory, fileName + ".CSV");
				File.WriteAllBytes(path, p_value);

				if (callback != null)
				{
					callback(true, path);
				}
			};
			Action CallBackFailed = () =>
			{
				Debug.LogError("DownloadDorderia failed ");
				if (callback != null)
				{
					callback(false, null);
				}
			};

			ExternalDataManager.Instance.RequestGetRaw(DataTransferURL.GetUserStatsCSV + userProfile.Email,
													   callBackSuccess, CallBackFailed);
		}

		/// <summary>
		/// Posts the platform and the instrument ids, then reads the entries from data[0]. fileSize
		/// goes through int.Parse, so every entry needs a numeric size string. Failure passes null,
		/// and the callback is called without a null check.
		/// </summary>
		public void GetInstrumentsDownloadData(string platform, string[] instrumentIds, Action<InstrumentDownloadData> callback)
		{            
            InstrumentsData data = new InstrumentsData
            {
                platform = platform,
				programs = instrumentIds
            };

			byte[] raw = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

			Action<string> successCallBack = (p_value) =>
			{
				var jsonArray = JSON.Parse(p_value);
				var jsonNode = jsonArray["response"];
				var jsonObject = jsonNode["data"];

                var tempNode = jsonObject[0];

 				InstrumentDownloadData result = new InstrumentDownloadData();
                for (int i = 0; i < tempNode.Count; i++)
                {
					result.Entries.Add(new InstrumentDownloadData.Entry
					{
						fileName = tempNode[i]["fileName"],
						fileSize = int.Parse(tempNode[i]["fileSize"]),
						program = tempNode[i]["program"],
						url = tempNode[i]["url"]
					});
                }

				callback(result);
			};

			Action failedCallback = () =>
			{
				callback(null);
			};

			ExternalDataManager.Instance.RequestPost(briraTix.Dalnodex.Environment.DataTransferURL.GetInstruments, raw, successCallBack, failedCallback);
		}

        struct InstrumentsData
        {
            public string platform;
            public string[] programs;
        }

		/// <summary>
		/// Parses response.data with the notified-flag option on, then writes genreName into every
		/// song's SongInfo.Genre, since GetSongInfo leaves that field unset. Failure passes false
		/// with the initial empty list.
		/// </summary>
		public void GetListOfSongsForGenre(UserProfile userProfile, string genreName, Action<bool, List<UserSong>> callback)
		{
            List<UserSong> genreListSongs = new List<UserSong>();

            Action<string> callBackSuccess = (string value) =>
            {
                genreListSongs = GetUserSongListFromJson(userProfile, value, "data", true);
                genreListSongs.ForEach((song) =>
                                  {
                                      song.SongInfo.Genre = genreName;
                                  });

                if (callback != null)
                {
					callback(true, genreListSongs);
                }
            };

            Action CallBackFailed = () =>
            {
                if (callback != null)
                {
					callback(false, genreListSongs);
                }
            };

            ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.GetGenresSongList + 
													userProfile.Email + "/" + genreName,
                                                    callBackSuccess, CallBackFailed);
		}
        
		/// <summary>
		/// Builds one GenreDisplayData per entry. Failure passes false with a new empty list
		/// instead of null.
		/// </summary>
		public void GetGenresTypes(UserProfile userProfile, Action<bool, List<GenreDisplayData>> callback)
		{
			Action<string> callBackSuccess = (string value) =>
			{
                List<GenreDisplayData> newGenreList = new List<GenreDisplayData>();

                var resultData = JSON.Parse(value);
                var jsonObject = resultData["response"]["data"];
				if (jsonObject.Count > 0)
                {
					for (int i = 0; i < jsonObject.Count; i++)
					{
						var tempNode = jsonObject[i];
						newGenreList.Add(new GenreDisplayData()
                                                        {
																ID = tempNode.GetElementValueAsInt("id"),
																GenreName = tempNode.GetElementValueAsString("genre"),
																CoverImgUrl = tempNode.GetElementValueAsString("cover_img")
                        });
					}
				}
                
                if (callback != null)
				{
					callback(true, newGenreList);
				}
			};

			Action CallBackFailed = () =>
			{
				if (callback != null)
				{
					callback(false, new List<GenreDisplayData>());
				}
			};
			ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.GetGenres,
													callBackSuccess, CallBackFailed);
		}

        /// <summary>
        /// Languages are ordered by numeric id, so ids 3, 1 and 2 with names C, A and B give [A, B,
        /// C]. A repeated id makes Dictionary.Add throw. The callback gets the list on both
        /// outcomes, empty after a failure, with no success flag.
        /// </summary>
        public void GetLanguages(Action<List<string>> callback)
		{
            List<string> listOfLanguages = new List<string>();

			Action<string> successCallback = (string value) =>
			{
				var resultData = JSON.Parse(value);
				var jsonObject = resultData["response"]["data"];
                if (jsonObject.Count > 0)
                {
                    var dictionaryCategories = new Dictionary<int, string>();
					  for (int i = 0; i < jsonObject.Count; i++)
					   {
						  var tempNode = jsonObject[i];

                          dictionaryCategories.Add(tempNode.GetElementValueAsInt("id"),
						                           tempNode.GetElementValueAsString("language"));

					   }

					// make list of keys order by key
                    listOfLanguages.AddRange(dictionaryCategories.OrderBy(s => s.Key)
					                         .Select(s => s.Value));
                }

				if (callback != null)
                    callback(listOfLanguages);
			};

			Action failedCallback = () =>
			{
                if (callback != null)
                    callback(listOfLanguages);
			};

            ExternalDataManager.Instance.RequestGet(briraTix.Dalnodex.Environment.DataTransferURL.GetLanguages, successCallback, failedCallback);
		}
	}
}
