/*
 * Provides the HTTP layer that FacebookConnector builds on: a MonoBehaviour base class whose
 * protected Get, Post, Put and Delete methods first check connectivity with a DNS lookup, then run
 * the request in a coroutine and pass the outcome to a callback as an HttpRequestResult. When the
 * lookup fails, no request is sent and the callback receives a shared error result at once.
 * HttpRequestResult is a read-only holder for the error flag, error text, response body and status
 * code.
 */
using UnityEngine; 
using System; 
using System.Net;
using System.Collections; 
using System.Text; 
using System.Collections.Generic;  
using UnityEngine.Networking;  
using LitJson;
using briraTix.Dalnodex.DataAccess;

public class HttpRequestResult {
    private bool _isError;
    private string _error;
    private string _rawResult;
    private long _responseCode;

    /// <summary>
    /// The status code is 200 when callers leave it out.
    /// </summary>
    public HttpRequestResult(bool p_isError, string p_error, string p_rawResult, long p_responseCode = 200) {
        _isError = p_isError;
        _error = p_error;
        _rawResult = p_rawResult;
        _responseCode = p_responseCode;
    }

    public bool isError {
        get {
            return _isError;
        }
    }

    public string error {
        get {
            return _error;
        }
    }

    public string rawResult {
        get {
            return _rawResult;
        }
    }

    public long responseCode {
        get {
            return _responseCode;
        }
    }
}

public class HttpConnector : MonoBehaviour {

    /// <summary>
    /// This one shared instance goes to every offline callback: error flag set, empty body and
    /// status 0, which no real HTTP reply uses.
    /// </summary>
    private static readonly HttpRequestResult OfflineResult = new HttpRequestResult(true, "No internet connection available", string.Empty, 0);

    /// <summary>
    /// Runs a synchronous DNS lookup of the configured host on the calling thread; any exception,
    /// not only a failed lookup, counts as offline.
    /// </summary>
    public bool CheckInternetConnection() {
        try {
            System.Net.Dns.GetHostEntry(briraTix.Dalnodex.Environment.EnvironmentVariables.ConnectivityHost);
            return true;
        } catch (Exception e1) {
            Debug.Log("Error! There is no internet connection available. " + e1);
            return false;
        }
    }		

    public static HttpRequestResult UnityWebRequestToHttpRequest(UnityWebRequest p_unityWebRequest  ) {
        // The response code is passed through. isError reflects network errors and HTTP 4xx or 5xx
        // statuses.
        return new HttpRequestResult(p_unityWebRequest.isNetworkError || p_unityWebRequest.isHttpError, p_unityWebRequest.error, p_unityWebRequest.downloadHandler.text, p_unityWebRequest.responseCode);
    }

	protected void Get(string p_url, System.Action<HttpRequestResult> p_callbackFinish) {
		// While offline, no coroutine starts and the callback is called at once with an error
		// result.
		if (CheckInternetConnection ()) {
			StartCoroutine (HandlerGet (p_url, p_callbackFinish));
		} else {
			Debug.Log ("Error: No internet connection available!");
			if (p_callbackFinish != null) p_callbackFinish(OfflineResult);
		}
	}		

    /// <summary>
    /// Same offline rule as Get; p_postData is the JSON text sent as the request body.
    /// </summary>
    protected void Post(string p_url, string p_postData, System.Action<HttpRequestResult> p_callbackFinish) {
        if (CheckInternetConnection()) {
            StartCoroutine(HandlerPost(p_url, p_postData, p_callbackFinish));
        } else {
            Debug.Log("Error: No internet connection available!");
            if (p_callbackFinish != null) p_callbackFinish(OfflineResult);
        }
    }


    /// <summary>
    /// The body bytes go to UnityWebRequest.Put unchanged, with the same offline rule as Get.
    /// </summary>
    protected void Put(string p_url, byte[] p_bodyData, System.Action<HttpRequestResult> p_callbackFinish) {
        if (CheckInternetConnection()) {
            StartCoroutine(HandlePut(p_url, p_bodyData, p_callbackFinish));
        } else {
            Debug.Log("Error: No internet connection available!");
            if (p_callbackFinish != null) p_callbackFinish(OfflineResult);
        }
    }
    protected void Delete(string p_url, System.Action<HttpRequestResult> p_callbackFinish) {
        if (CheckInternetConnection()) {
            StartCoroutine(HandleDelete(p_url, p_callbackFinish));
        } else {
            Debug.Log("Error: No internet connection available!");
            if (p_callbackFinish != null) p_callbackFinish(OfflineResult);
        }
    }	

    /// <summary>
    /// Only network errors are logged, but the callback runs for every finished request, HTTP
    /// errors included, with isError computed by UnityWebRequestToHttpRequest.
    /// </summary>
    private IEnumerator HandlerGet(string p_url, System.Action<HttpRequestResult> p_callbackFinish) {
        var __webRequest = UnityWebRequest.Get(p_url);
        yield return __webRequest.SendWebRequest();
        Debug.Log(__webRequest.responseCode);
        if (__webRequest.isNetworkError) {
            Debug.Log(__webRequest.error);
        }
        if (p_callbackFinish != null) {
            p_callbackFinish(UnityWebRequestToHttpRequest(__webRequest));
        }
    }

    private IEnumerator HandlerPost(string p_url, string p_postData, System.Action<HttpRequestResult> p_callbackFinish) {
        // The JSON text is encoded as UTF-8; a null payload gives a null byte array.
        byte[] __rawJSONData = (p_postData == null ? null : System.Text.Encoding.UTF8.GetBytes(p_postData));
        // The body that UnityWebRequest.Post builds is replaced below by a raw upload handler, so
        // the server receives the JSON bytes with an application/json content type.
        var __webRequest = UnityWebRequest.Post(p_url, p_postData);
        UploadHandler uploadHandler = new UploadHandlerRaw(__rawJSONData);

        __webRequest.SetRequestHeader("Content-Type", "application/json");
        uploadHandler.contentType = "application/json";

        // Assigning the handler before SendWebRequest is required, as the request body cannot be
        // changed once sending starts.
        __webRequest.uploadHandler = uploadHandler;
        yield return __webRequest.SendWebRequest();
        Debug.Log(__webRequest.responseCode);
        if (__webRequest.isNetworkError) {
            Debug.Log(__webRequest.error);
        }
        if (p_callbackFinish != null) {
            p_callbackFinish(UnityWebRequestToHttpRequest(__webRequest));
        }
    }

    private IEnumerator HandlePut(string p_url, byte[] p_bodyData, System.Action<HttpRequestResult> p_callbackFinish) {
        var __webRequest = UnityWebRequest.Put(p_url, p_bodyData);
        yield return __webRequest.SendWebRequest();
        Debug.Log(__webRequest.responseCode);
        if (__webRequest.isNetworkError) {
            Debug.Log(__webRequest.error);
        }
        if (p_callbackFinish != null) {
            p_callbackFinish(UnityWebRequestToHttpRequest(__webRequest));
        }
    }

    private IEnumerator HandleDelete(string p_url, System.Action<HttpRequestResult> p_callbackFinish) {
        var __webRequest = UnityWebRequest.Delete(p_url);
        yield return __webRequest.SendWebRequest();
        Debug.Log(__webRequest.responseCode);
        if (__webRequest.isNetworkError) {
            Debug.Log(__webRequest.error);
        }
        if (p_callbackFinish != null) {
            p_callbackFinish(UnityWebRequestToHttpRequest(__webRequest));
        }
    }	   

}
