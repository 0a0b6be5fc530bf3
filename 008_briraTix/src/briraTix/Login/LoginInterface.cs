/*
 * Handles user sign-in: email account creation, email, automatic, offline and Facebook logins,
 * logout, and a few account and legal-text requests. Each login path hands credentials to
 * DataManager or UserProfileFC. When it completes, it writes the resulting profile into
 * GuiManager's UserProfile, the shared state that UserLoggedIn reads. Callers get results through
 * a callback carrying a LoginResults value, the profile and the LoginData used. Facebook login
 * first makes sure the connector is initialised, then polls for authorization and builds a
 * provisional profile; if the server lacks that user, it creates one and runs the social login
 * again.
 */
using System;
using briraTix.Dalnodex;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Login
{
	public class LoginInterface
	{
		/// <summary>
		/// Backing field for Instance, created on first access without any locking.
		/// </summary>
		private static LoginInterface instance;
		/// <summary>
		/// Set from FacebookConnector.instance each time SocialNetworkLogin runs; SocialFBLogin
		/// reads it, so it must run after that assignment.
		/// </summary>
		private FacebookConnector _facebookConnector;

		public static LoginInterface Instance
		{
			get
			{
				if( instance == null ) instance = new LoginInterface();

				return instance;
			}
		}

		public LoginInterface()
		{
		}

		/// <summary>
		/// Set by CreateNewUser to whether creation succeeded, set true when a Facebook user is
		/// created, and reset by LogOut.
		/// </summary>
		public bool NewUser { get; private set; }

		/// <summary>
		/// Logged-in state is derived only from whether GuiManager holds a profile; there is no
		/// separate flag.
		/// </summary>
		public bool UserLoggedIn
		{
			get
			{
				return MonoBehaviourSingleton<GuiManager>.Instance.UserProfile != null;
			}
		}

		/// <summary>
		/// Clears saved auto-login data, ends any Facebook session, drops the shared profile so
		/// UserLoggedIn becomes false, and records the logout in player preferences.
		/// </summary>
		public void LogOut()
		{
			AutoLoginData.Clear();

			if( FacebookConnector.instance.isLoggedIn )
			{
			    FacebookConnector.instance.Logout();
			}

			MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = null;
			NewUser = false;
			PlayerPreferencesManager.UserLoggedOut = true;		
		}

		/// <summary>
		/// Creates the account, then logs in with the same email and password, so on success the
		/// callback receives the profile returned by the login rather than the locally built one.
		/// </summary>
		public void CreateNewUser( string p_newEmail, string p_firstName, string p_lastName, string p_password, string p_notificationId, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null )
		{
      		var fullUserProfile = new UserProfile
            {
				FirstName = p_firstName,
				LastName = p_lastName,
				Email = p_newEmail,
				Password = p_password,
            };

            UserProfileFC.Instance.Create(fullUserProfile, (bool success) =>
               {
					// The local profile is published before the follow-up login; EmailLogin then
					// replaces it with the returned profile, or with null if that login fails.
					MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = success ? fullUserProfile : null;
					NewUser = success ? true : false;
					LoginData loginData = new LoginData{Email = p_newEmail, Password = p_password, LoginType = LoginType.EMAIL, SocialNetwork = SocialNetwork.NONE, NotificationId = p_notificationId};
                  
					if( success )
					{
						EmailLogin( loginData, (LoginResults p_results, UserProfile p_profile, LoginData p_loginData ) => 
		            	{
							MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = p_profile;

							if( p_results == LoginResults.Success )
							{
								loginData = p_loginData;
								PlayerPreferencesManager.LastLoginSocialNetwork = SocialNetwork.NONE;
							}
						 
							if( onLoginComplete != null )
								onLoginComplete( p_results, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData );
						});
					}
					else
					{
						// A failed Create is reported as the email being in use, with result
						// Failure; the shared profile was already set to null above, so the
						// callback receives null.
						loginData.EmailInUse = true;
						if( onLoginComplete != null )
							onLoginComplete( LoginResults.Failure, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, loginData );
					}
				});
		}
      
		/// <summary>
		/// Looks up the profile by AutoLoginData.LastEmailUsed, not by the email in p_loginData,
		/// which is only passed through to the callback.
		/// </summary>
		public void OfflineLogin( LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null )
		{
			UserProfileFC.Instance.Get( AutoLoginData.LastEmailUsed, 
				( UserProfile foundProfile ) => 
				{ 
					MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = foundProfile;
					if( onLoginComplete != null )
						onLoginComplete( LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData );
				},
				( bool success ) =>
				{
					if( onLoginComplete != null )
						onLoginComplete( LoginResults.Failure, null, p_loginData );
				});
		}

		public void AutoLogin( LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null )
		{
			Action<bool, UserProfile> onAutoLoginComplete = (p_loginSucess, p_userProfile) =>
			{
				if(p_loginSucess == true)
				{
					MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = p_userProfile;
					if(onLoginComplete != null)
						onLoginComplete(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
				} 
				else 
				{
					Debug.LogError("Email Login OnFailure");
					if(onLoginComplete != null)
						onLoginComplete(LoginResults.Failure, null, p_loginData);
				}
			};

			if(p_loginData.SocialNetwork == SocialNetwork.NONE)
				DataManager.Instance.LoginEmail(p_loginData.Email, p_loginData.Password, onAutoLoginComplete);
			else
			{
				// The stripped value is also written back into p_loginData, so the callback
				// receives the identifier without the suffix.
				p_loginData.Email = p_loginData.Email.Replace("@facebook.com",string.Empty);
				DataManager.Instance.LoginSocial(p_loginData.Email.Replace("@facebook.com",string.Empty), onAutoLoginComplete);
			}
		}

        /// <summary>
        /// Unlike the other login methods, onLoginComplete is invoked without a null check, so a
        /// callback must be supplied.
        /// </summary>
        public void EmailLogin(LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete)
		{
			Action<bool, UserProfile> onEmailLoginComplete = (p_success, p_profile) =>
            {
				if(p_success == true)
				{
					MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = p_profile;
					onLoginComplete(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
				} 
				else 
				{
					Debug.LogError("Email Login OnFailure");
					onLoginComplete(LoginResults.Failure, null, p_loginData);
				}
			};

			DataManager.Instance.LoginEmail(p_loginData.Email, p_loginData.Password, onEmailLoginComplete);
		}

		/// <summary>
		/// finishCallback maps SocialFBLogin's result onto the caller's callback; on Success the
		/// caller's LoginData takes its email from the profile now held by GuiManager.
		/// </summary>
		public void SocialNetworkLogin( LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null )
		{
			Action<LoginResults> finishCallback = (LoginResults loginResult) =>
			{
				switch (loginResult)
				{
					case LoginResults.Success:
						p_loginData.Email = MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.Email;
						if(onLoginComplete != null)
							onLoginComplete(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
						break;
					case LoginResults.UserDoesNotExist:
						// The provisional profile built in SocialFBLogin is still in GuiManager
						// here and is what Create sends; after creation succeeds, the whole social
						// login is run again.
						Action<bool> userCreateCompleteCallback = (onCompletedTorF) =>						
						{
							if(onCompletedTorF == true)
							{
								NewUser = true;
								SocialNetworkLogin(p_loginData, onLoginComplete);
							}
							else
							{
								if(onLoginComplete != null)
									onLoginComplete(LoginResults.Failure, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
							}
						};

						UserProfileFC.Instance.Create( MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, userCreateCompleteCallback );
						break;
					case LoginResults.Cancelled:
						if(onLoginComplete != null)
							onLoginComplete(LoginResults.Cancelled, null, p_loginData);
						break;
					case LoginResults.Failure:
						if(onLoginComplete != null)
							onLoginComplete(LoginResults.Failure, null, p_loginData);
						break;
				}
			};

			// SocialFBLogin runs once initialisation completes, or straight away if the connector
			// is already initialised.
			_facebookConnector = FacebookConnector.instance;

			if( !_facebookConnector.isInitialized )
			{
				_facebookConnector.StandaloneAInitialize( () => SocialFBLogin( finishCallback ));
			}
			else
			{
				SocialFBLogin( finishCallback );
			}
		}

		/// <summary>
		/// Shows a cancel button on the blocker that stops the authorization polling and hides the
		/// blocker, then polls the connector; null user data is reported as Failure.
		/// </summary>
		private void SocialFBLogin( Action<LoginResults> onLoginComplete )
		{
			 MonoBehaviourSingleton<Blocker>.Instance.EnableCancelButton( ()=>
            { 
				_facebookConnector.CancelPoolForAuthorizationProccess();
                MonoBehaviourSingleton<Blocker>.Instance.Hide();
            });
         
			_facebookConnector.PoolForAuthorization((FacebookConnector.FacebookUser userData) =>
			{
				if(userData == null)
				{
					onLoginComplete(LoginResults.Failure);
					return;
				}

				if(userData.flg_authenticated == true)
				{
					string userName       = userData.name;
					string firstName, lastName;
					// User name is the part of the email before '@', e.g. 'name@host' gives
					// 'name'.
					string emailUserName  = userData.email.Split('@')[0];

					// Splits the display name on spaces: 'Ana Lee Ruiz' gives first name 'Ana' and
					// last name 'Lee', while a single word leaves the last name empty.
					string[] nameParts    = userName.Split(' ');
					if(nameParts.Length   > 1){
						firstName		  = nameParts[0];
						lastName		  = nameParts[1];					
			        }
			        else {
						firstName		  = nameParts[0];
						lastName		  = string.Empty;
			        }

			        
					// The provisional profile is published before the server check, so a
					// UserDoesNotExist result can create the account from it; Location and
					// ProviderGuid are fixed values.
					MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = new UserProfile
					{
						ProfileGuid	 = userData.facebook_id,
						FirstName	 = firstName,
						LastName	 = lastName,
						Email		 = userData.email,
						UserName	 = emailUserName,
						Location	 = "IN",
						TestUserFlag = 0,
						UserProvider = new UserProvider {ProviderGuid = 1.ToString(), Guid = userData.facebook_id}
					};

					// On server success the provisional profile is replaced by the server's;
					// otherwise UserDoesNotExist leads SocialNetworkLogin to create the account.
					Action<bool, UserProfile> onLoginDone = (success, userProfileData) =>
		            { 
		                if(success == true)
		                {
		                    MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = userProfileData;
							onLoginComplete(LoginResults.Success);
		                }
		            	else
		            	{
							Debug.LogError("social user does not exist on server!");
		            		onLoginComplete(LoginResults.UserDoesNotExist);
		            	}
		            };

					DataManager.Instance.LoginSocial(userData.facebook_id, onLoginDone);
				}
			}, 5);
		}

		public void ResetEmailPassword( string p_email )
		{
			// Reset Email
			DataManager.Instance.SendResetEmailPassword( p_email );
		}
		public void ResendAuthEmail(string p_email)
		{
			// Send Auth Email
			DataManager.Instance.ResendAuthEmail(p_email);
		}

		/// <summary>
		/// The callback fires only when the request succeeds; on failure the caller is never called
		/// back.
		/// </summary>
		public void LatestLegalText( Action<string, int> gotLatestLegalText )
		{
			DataManager.Instance.GetLatestLegal( (success, legalText, legalID) =>
	        {
				if(success)
				{
					gotLatestLegalText(legalText, legalID);
				}
			});
		}

		/// <summary>
		/// In offline mode nothing is sent and the callback gets false. Otherwise the language sync
		/// starts right after the profile sync without waiting for it, and its outcome does not
		/// affect the callback.
		/// </summary>
		public void SyncData(Action<bool> onCompletetion = null)
		{
			if(!DataManager.Instance.OfflineMode)
			{
				UserProfileFC.Instance.Sync(MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, (success) =>
		        {
					if(onCompletetion != null)
						onCompletetion(success);
				});

				UserProfileFC.Instance.SyncLanguages();
			}	
			else 
			{
				if(onCompletetion != null)
					onCompletetion(false);
			}
		}	
	}
}
