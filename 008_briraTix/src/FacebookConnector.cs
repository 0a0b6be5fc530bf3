/*
 * Signs a user in to Facebook through the game's own web service, and wraps a few Facebook Graph
 * API calls on top of the HttpConnector request helpers. One instance lives on a persistent
 * GameObject created on first access, and that object runs the coroutines that do the network
 * work. The main login path posts a fresh GUID token to the auth endpoint, opens the site's login
 * page for that token in the browser, then polls the auth endpoint until it returns the user
 * record or the wait times out. GetUserCode separately asks Facebook's device login endpoint for a
 * code and parses the reply. Graph API queries need an access token stored first by
 * StandaloneLogin or the userData setter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using Newtonsoft.Json;
using LitJson;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Data.Entities;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Utilities;

public class FacebookConnector : HttpConnector {
    /// <summary>
    /// Filled from the device-code reply by JsonToUserCodeRequestResult, one field per key of that
    /// JSON object.
    /// </summary>
    public class UserCodeRequestResult {
        public string code;
        public string userCode;
        public string verificationURI;
        public int expiresIn;
        public int interval;
    }
    public class FacebookUserData {
        public string accessToken;
        public long expiresIn;
    }
    /// <summary>
    /// Upper bound on the summed wait time of PoolForAuthorizationCoroutine; polling gives up once
    /// the total passes this value.
    /// </summary>
    private const float WAIT_FOR_LOGIN_TIMEOUT = 360;   // about 6 minutes
    /// <summary>
    /// The login token is posted to this base address, and the polled address is this same URL with
    /// the token appended.
    /// </summary>
    private readonly string FACEBOOK_AUTH_URL = EnvironmentVariables.URLBase + "/facebookAuth/";
    /// <summary>
    /// &lt;USER_REQUEST_CODE&gt; is replaced by the GUID token before the page is opened in the
    /// browser.
    /// </summary>
    private readonly string FACEBOOK_DORDERIA_LOGIN_URL = EnvironmentVariables.URLbaseSite + "/facebook/login/<USER_REQUEST_CODE>";
    private bool _isLoggedIn;
    private FacebookUserData _userData = null;
    private bool _isInitialized;
    private UserCodeRequestResult _userCodeRequestResult;
    private string _accessToken;
    private string _userId;
    private Coroutine _poolForAuthorizationCoroutine;

    private const string APP_ID = "YOUR_FACEBOOK_APP_ID";
    /* We use this REST call to get the UserCode and some other things. The UserCode is showed to the User when log in. */
    private const string URL_GET_USER_CODE = "https://graph.facebook.com/oauth/device?type=device_code&client_id=<YOUR_APP_ID>&scope=<COMMA_SEPARATED_PERMISSION_NAMES>";
    private const string URL_POOL_AUTHORIZATION = "https://graph.facebook.com/oauth/device?type=device_token&client_id=<YOUR_APP_ID>&code=<USER_REQUEST_CODE>";
    private const string URL_GET_USER_PROFILE_DATA = "https://graph.facebook.com/me?fields=id,name,email,picture&access_token=<USER_ACCESS_TOKEN>";
    /// <summary>
    /// StandaloneAPI fills &lt;QUERY&gt; with text such as me?fields=id,name, whose own question
    /// mark lets the access token follow as a second parameter after the ampersand.
    /// </summary>
    private const string URL_GRAPH_API  = "https://graph.facebook.com/<QUERY>&access_token=<USER_ACCESS_TOKEN>";

    private static FacebookConnector _instance;

    public FacebookUserData userData {
        get {
            return _userData;
        }

        set {
            _userData = value;
        }
    }

    public bool isInitialized {
        get {
            return _isInitialized;
        }
    }

    public bool isLoggedIn {
        get {
            return _isLoggedIn;
        }
    }

    public string userId {
        get {
            return _userId;
        }
    }

    public string appId {
        get {
            return FB.AppId;
        }
    }

    public static FacebookConnector instance {
        get {
            // Creates a GameObject carrying this component on first access and marks it
            // DontDestroyOnLoad, so the same instance and its running coroutines survive scene
            // loads.
            if (_instance == null ) {
                GameObject __facebookConnectorGO = new GameObject("FacebookConnector", 
                                                    typeof(FacebookConnector));
                DontDestroyOnLoad(__facebookConnectorGO);
                _instance = __facebookConnectorGO.GetComponent<FacebookConnector>();
            }
            return _instance;
        }       
    }

    public Dictionary<string, object> DeserealizeJSon(string p_json) {
        // The MiniJSON result is cast to a dictionary, so a top-level JSON array makes the cast
        // throw.
        return (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(p_json);
    }

    #region public functions
    /// <summary>
    /// Logout the current account from Facebook.
    /// </summary>
    public void Logout() {
        StandaloneLogout ();
    }

    /// <summary>
    /// Gets the data of the logged in user.
    /// </summary>
    /// <param name="p_dataTypeFlags">P data type flags.</param>
    /// <param name="p_calllbackFinish">P calllback finish.</param>
    public void GetUserData(FacebookDataType p_dataTypeFlags, System.Action<HttpRequestResult> p_calllbackFinish) {
        // The id and name fields are always requested; with EMAIL and PICTURE both set the query
        // becomes me?fields=id,name,email,picture.
        string __query = "me?fields=id,name";
        if (p_dataTypeFlags != FacebookDataType.NONE) {
            List<string> __additionalFieldsList = new List<string>();
            __query += ",";
            if ((p_dataTypeFlags & FacebookDataType.EMAIL) == FacebookDataType.EMAIL) {
                __additionalFieldsList.Add("email");
            }
            if ((p_dataTypeFlags & FacebookDataType.PICTURE) == FacebookDataType.PICTURE) {
                __additionalFieldsList.Add("picture");
            }
            // Joins the collected field names with commas, adding none after the last one.
            for (int i=0; i<__additionalFieldsList.Count; i++) {
                __query += __additionalFieldsList[i];
                if (i < __additionalFieldsList.Count-1) {
                   __query += ",";
                }  
            }
        }
        // StandaloneAPI reads _userData.accessToken, so a user must be logged in through
        // StandaloneLogin or the userData setter before this call.
        StandaloneAPI(__query, HttpMethod.GET, p_calllbackFinish, null);
    }
    /// <summary>
    /// Initialise the standalone version of the Facebook SDK.
    /// </summary>
    /// <param name="p_onInitComplete">P on init complete.</param>
    public void StandaloneAInitialize(System.Action p_onInitComplete) {
        // Only sets the flag and runs the callback at once; nothing is loaded or fetched.
        _isInitialized = true;
        if (p_onInitComplete != null) {
            p_onInitComplete();
        }
    }
    /// <summary>
    /// Standaloness the login.
    /// </summary>
    /// <param name="p_userData">P user data.</param>
    public void StandaloneLogin(FacebookUserData p_userData) {
        // Records the supplied token data as the session; no request is made and the token is not
        // checked.
        _isLoggedIn = true;
        _userData = p_userData;
    }
    /// <summary>
    /// Gets the user code.
    /// </summary>
    /// <param name="p_permissions">P permissions.</param>
    /// <param name="p_getUserCodeResultCallback">P get user code result callback.</param>
    public void GetUserCode(List<string> p_permissions, System.Action<UserCodeRequestResult> p_getUserCodeResultCallback) {
        string __url = URL_GET_USER_CODE;
        __url = __url.Replace("<YOUR_APP_ID>", APP_ID);
        // The permissions are joined into one comma-separated value for the scope parameter.
        __url = __url.Replace("<COMMA_SEPARATED_PERMISSION_NAMES>", Utilities.ToCommaSeparateList(p_permissions));
        Get(__url, delegate(HttpRequestResult p_getResult) {
            Debug.Log (p_getResult.rawResult);
            UserCodeRequestResult __userCodeRequestResult = null;
            // On an error result the parser is skipped and the callback receives null.
            if (!p_getResult.isError) {                
                __userCodeRequestResult = JsonToUserCodeRequestResult(p_getResult.rawResult);   
            }
            // While offline, Get starts no request and reports an error, so this callback gets null.
            if (p_getUserCodeResultCallback != null) {
                p_getUserCodeResultCallback(__userCodeRequestResult);
            }   
        });
    }
    /// <summary>
    /// Start the pool process. This process will try to get a valid Authorization. At each
    /// pool interval the process will check for the validity of the User Code. If the user
    /// have confirmed the operation the request will return the Access Token for the current user 
    /// logged in.
    /// 
    /// The pool process must to be stopped by user with the defined method CancelPoolForAuthorizationProccess().
    /// </summary>
    /// <param name="p_onPoolingFinishCallback">P on pooling finish callback.</param>
    /// <param name="p_poolingInterval">P pooling interval.</param>
    public void PoolForAuthorization(System.Action<FacebookUser> p_onPoolingFinishCallback, float p_poolingInterval = 5) {
        // Only the latest coroutine handle is kept, so CancelPoolForAuthorizationProccess stops
        // the most recently started polling run.
        _poolForAuthorizationCoroutine = StartCoroutine(PoolForAuthorizationCoroutine(p_onPoolingFinishCallback, p_poolingInterval));
    }

    public void CancelPoolForAuthorizationProccess() {
        if (_poolForAuthorizationCoroutine != null) {
            // Stopping the coroutine ends polling without calling the finish callback.
            StopCoroutine(_poolForAuthorizationCoroutine);
            _poolForAuthorizationCoroutine = null;
        }
    }
    #endregion

    #region private functions
    private IEnumerator PoolForAuthorizationCoroutine(System.Action<FacebookUser> p_onPoolingFinishCallback, float p_poolingInterval = 5) {
        float __totalTimeElapsed = 0;
        // A random GUID is the shared key: it is posted to the server, placed in the browser login
        // URL and appended to the polling URL, which links the browser login to this client.
        string __token = System.Guid.NewGuid().ToString();
        // Create a token and POST it to the server
        bool __onPostTokenRequestFinished = false;
        bool __postRequestSuccess = false;
        string tokenRequest = JsonUtility.ToJson(new FacebookTokenRequest() { token = __token});
        // Both callbacks only set flags captured by the coroutine, which resumes once
        // __onPostTokenRequestFinished is true; the response body is not read.
        System.Action<string> __callbackSuccess = (response) =>
        {
            __postRequestSuccess = true;
            __onPostTokenRequestFinished = true;
        };

        System.Action __callbackFailed = () =>
        {
            __onPostTokenRequestFinished = true;
            __postRequestSuccess = false;
            // After a failed post the finish callback gets null and, since __postRequestSuccess
            // stays false, no browser page opens and no polling starts.
            p_onPoolingFinishCallback(null);
        };

        ExternalDataManager.Instance.RequestPost(FACEBOOK_AUTH_URL, System.Text.Encoding.UTF8.GetBytes(tokenRequest), __callbackSuccess, __callbackFailed);

        yield return new WaitUntil(() => __onPostTokenRequestFinished);
       
        if(__postRequestSuccess){ 
            // Open Browser to users login page for getting user information
            string __loginPage = FACEBOOK_DORDERIA_LOGIN_URL.Replace("<USER_REQUEST_CODE>", __token);            

            string __userDataUrl = FACEBOOK_AUTH_URL + __token;            

            bool __continuePooling = true;
            // The browser opens once, before the first poll.
            Application.OpenURL(__loginPage);
            while (__continuePooling)
            {
                // Each pass sends one GET without waiting for its reply, so a reply can arrive
                // during the following wait; a success clears __continuePooling and the loop ends
                // at its next check. Failed requests are ignored and polling goes on.
                ExternalDataManager.Instance.RequestGet(__userDataUrl, 
                    (p_postPoolRequestResult) => {
                        // The reply must hold a response object whose type is success and whose
                        // data holds the user record.
                        JsonData __postPoolRequestResult = JsonMapper.ToObject(p_postPoolRequestResult);
                        __postPoolRequestResult = __postPoolRequestResult["response"];
                        if ((string)__postPoolRequestResult["type"] == "success")
                        {
                            JsonData facebookUser = __postPoolRequestResult["data"];
                            try
                            {
                                // Reading facebook_id checks that the user record is present; if
                                // that read or the conversion throws, the catch logs a waiting
                                // message and polling continues.
                                string __Facebook_id = (string)facebookUser["facebook_id"];
                                if (p_onPoolingFinishCallback != null)
                                {
                                    // The LitJson data is turned back into text and parsed by
                                    // JsonUtility into FacebookUser; polling stops here only when
                                    // a callback was given.
                                    p_onPoolingFinishCallback(JsonUtility.FromJson<FacebookUser>(facebookUser.ToJson()));
                                    __continuePooling = false;
                                }
                            }
                            catch
                            {
                                Debug.Log("Waiting user login into the website on his Facebook account!");
                            }
                        }
                    },
                    () => {                        
                    });
                yield return new WaitForSeconds(p_poolingInterval);
                // Elapsed time is summed from the requested interval rather than measured, so
                // request latency is not counted.
                __totalTimeElapsed += p_poolingInterval;
                // With the default 5-second interval the total reaches 365 after the 73rd wait,
                // passes 360, and the callback receives null.
                if (__totalTimeElapsed > WAIT_FOR_LOGIN_TIMEOUT)
                {
                    __continuePooling = false;
                    if (p_onPoolingFinishCallback != null)
                    {
                        p_onPoolingFinishCallback(null);
                    }
                }
            }            
        }
    }

    [System.Serializable]
    public class FacebookTokenRequest
    {
        /// <summary>
        /// Serialized by JsonUtility as the body of the token POST, giving an object with a single
        /// token key.
        /// </summary>
        public string token;
    }

    /// <summary>
    /// Field names must match the keys of the data object in the polling reply, since JsonUtility
    /// maps fields by exact name.
    /// </summary>
    [System.Serializable]
    public class FacebookUser
    {
        public string id;
        public string user_id;        
        public string name;
        public string email;
        public string facebook_id;
        public string token;
        public string dat_created;
        public bool flg_authenticated;
        public bool flg_registered;
    }

    private void StandaloneLogout() {
        _isLoggedIn = false;
        // Clears only the session state; a polling coroutine that is running keeps going.
        _userCodeRequestResult = null;
        _userData = null;
    }

    private void StandaloneAPI(string p_query, HttpMethod p_httpMethod, System.Action<HttpRequestResult> p_callback, IDictionary<string, string> p_formData) {
        string __url = URL_GRAPH_API;
        // The query and token are inserted without URL encoding, so the query text must already be
        // valid inside a URL.
        __url = __url.Replace("<QUERY>", p_query);
        __url = __url.Replace("<USER_ACCESS_TOKEN>", _userData.accessToken);
        switch (p_httpMethod) {
        case HttpMethod.GET:
            Get(__url, delegate(HttpRequestResult p_result) {
                if (p_callback != null) {
                    p_callback(p_result);
                }
            });
            break;
        case HttpMethod.POST:
            // The POST body is null, so its parameters travel only in the URL.
            Post (__url, null, delegate(HttpRequestResult p_result) {
                if (p_callback != null) {
                    p_callback(p_result);
                }
            });
            break;
        case HttpMethod.DELETE:
            Delete (__url, delegate(HttpRequestResult p_result) {
                if (p_callback != null) {
                    p_callback(p_result);
                }
            });
            break;
        // Any other method sends no request and never calls the callback.
        default:
            break;
        }
    }   

	private UserCodeRequestResult JsonToUserCodeRequestResult(string p_jsonString) {
		UserCodeRequestResult __result = new UserCodeRequestResult();
		// Every key read below must be present, or the dictionary indexer throws
		// KeyNotFoundException; Convert.ToInt16 throws OverflowException for values above 32767.
		var __data = (Dictionary<string, object>)Json.Deserialize(p_jsonString);
		__result.code = (string)__data["code"];
		__result.userCode = (string)__data["user_code"];
		__result.verificationURI = (string)__data["verification_uri"];
		__result.expiresIn = System.Convert.ToInt16(__data["expires_in"]);
		__result.interval = System.Convert.ToInt16(__data["interval"]);
		return __result;
	}
#endregion
}
