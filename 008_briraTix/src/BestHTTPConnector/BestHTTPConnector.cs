/*
 * Wraps BestHTTP requests in static helpers that each build an HTTPRequest, apply timeouts,
 * headers and an optional body, send it, and return the request as a handle. The public Get,
 * GetRaw, GetTexture, Post, Put and Delete methods only choose the HTTP method and body and
 * forward to one of four private builders. The builders differ only in how a result is delivered:
 * as text, as bytes, as a Texture2D, or through the older int-and-string failure callback.
 * Failures reported through the HTTPErrorResponseCode callback go through HandleFailedResponse,
 * which turns the request's end state into a code. Results arrive later through the callbacks, not
 * through the return value.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTPConnector
{
public class BestHTTPConnector : WebConnector
{
    /// <summary>
    /// Default seconds allowed for connecting when connectionTimeout is null; for example, Get(url,
    /// null, onText) waits up to 10 s to connect.
    /// </summary>
    private const float ConnectionTimeOut = 10.0f;
    /// <summary>
    /// Default seconds for the whole request when timeout is null; a caller passing 30f overrides
    /// it, while null keeps 15 s.
    /// </summary>
    private const float ResponseTimeOut = 15.0f;

    public BestHTTPConnector()
    {

    }

    /// <summary>
    /// Response with text
    /// </summary>
    /// <param name="p_url">Url request.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed response.</param>
    /// <param name="connectionTimeout">Connection timeout.</param>
    /// <param name="timeout">Timeout.</param>
    public static HTTPRequest Get(string p_url
        , Dictionary<string, string> p_dictHeaders
        , Action<string> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // GET with a null body; the body text reaches p_callbackSuccessFinish, and failures call
        // p_callbackFailed with a code chosen by HandleFailedResponse.
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Response with raw data
    /// </summary>
    /// <param name="p_url">Url request.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed response.</param>
    /// <param name="connectionTimeout">Connection timeout.</param>
    /// <param name="timeout">Timeout.</param>
    public static HTTPRequest GetRaw(string p_url
        , Dictionary<string, string> p_dictHeaders
        , Action<byte[]> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // Same path as Get, but the success callback gets response.Data, the body bytes without
        // text decoding, which suits binary content.
        return HandlerRawRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Response with texture
    /// </summary>
    /// <param name="p_url">Url request.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed response.</param>
    public static HTTPRequest GetTexture(string p_url
        , Dictionary<string, string> p_dictHeaders
        , Action<Texture2D> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // On success the body is decoded into a Texture2D through DataAsTexture2D; the optional
        // timeouts work the same way as in Get.
        return HandlerTextureRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// [WARNING] Obsolete request
    /// </summary>
    /// <param name="p_url">Url.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed.</param>
    /// <param name="p_callbackNoConnection">Callback no connection.</param>
    /// <param name="connectionTimeout">Connection timeout.</param>
    /// <param name="timeout">Timeout.</param>
    public static HTTPRequest Get(string p_url
        , Dictionary<string, string> p_dictHeaders
        , Action<string> p_callbackSuccessFinish
        , Action<int, string> p_callbackFailed
        , Action p_callbackNoConnection = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // Because p_callbackFailed is an Action<int, string>, overload resolution picks the
        // HandlerRequest in the obsolete region, so failures report a status code and body text
        // instead of an HTTPErrorResponseCode.
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }
    
    /// <summary>
    /// Post the specified p_url, p_bytes, p_callbackSuccessFinish and p_callbackFailed.
    /// </summary>
    /// <param name="p_url">URL.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed.</param>
    public static HTTPRequest Post(string p_url
        , Dictionary<string, string> p_dictHeaders
        , byte[] p_bytes
        , Action<string> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // p_bytes becomes RawData, the request body, and null sends a POST with no body; no
        // Content-Type is added here, so any needed one must be in p_dictHeaders.
        return HandlerRequest(p_url, p_dictHeaders, p_bytes, HTTPMethods.Post, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Put the specified p_url, p_bytes, p_callbackSuccessFinish and p_callbackFailed.
    /// </summary>
    /// <param name="p_url">URL.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed.</param>
    public static HTTPRequest Put(string p_url
        , Dictionary<string, string> p_dictHeaders
        , byte[] p_bytes
        , Action<string> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // Same path as Post but with PUT; when the failure callback is null, failures are only
        // logged.
        return HandlerRequest(p_url, p_dictHeaders, p_bytes, HTTPMethods.Put, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }


    /// <summary>
    /// [WARNING] Obsolete
    /// </summary>
    public static HTTPRequest Put(string p_url
        , Dictionary<string, string> p_dictHeaders
        , byte[] p_bytes
        , Action<string> p_callbackSuccessFinish
        , Action<int, string> p_callbackFailed
        , Action p_callbackNoConnection = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // Uses the int-and-string failure handler, so a PUT that got no response reports status 0
        // and an empty string.
        return HandlerRequest(p_url, p_dictHeaders, p_bytes, HTTPMethods.Put, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Delete the specified p_url, p_callbackSuccessFinish and p_callbackFailed.
    /// </summary>
    /// <param name="p_url">URL.</param>
    /// <param name="p_dictHeaders">Headers.</param>
    /// <param name="p_callbackSuccessFinish">Callback success finish.</param>
    /// <param name="p_callbackFailed">Callback failed.</param>
    public static HTTPRequest Delete(string p_url
        , Dictionary<string, string> p_dictHeaders
        , Action<string> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Delete, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// [WARNING] Obsolete
    /// </summary>
    public static HTTPRequest Delete(string p_url
        , Dictionary<string, string> p_dictHeaders
        , Action<string> p_callbackSuccessFinish
        , Action<int, string> p_callbackFailed
        , Action p_callbackNoConnection = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        // Older DELETE form; failures report the status code and body text through the
        // int-and-string callback.
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Delete, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }
    
    /// <summary>
    /// Builds and sends a request whose result is text. The lambda passed to the constructor is the
    /// completion callback, so it runs after this method has already returned the request. new Uri
    /// throws for a null or malformed p_url before anything is sent.
    /// </summary>
    private static HTTPRequest HandlerRequest(string p_url
        , Dictionary<string, string> p_headers
        , byte[] p_rawData
        , HTTPMethods p_methodType
        , Action<string> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(p_url), p_methodType, (__request, response) =>
        {
            // A response counts as success only when it exists and IsSuccess is true; a 404 reply
            // lands in the else branch, as do aborts and timeouts, where response is null.
            if (response != null && response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    // DataAsText decodes the body bytes to a string; if the success callback is
                    // null, the result is dropped without notice.
                    p_callbackSuccessFinish(response.DataAsText);
                }
            }
            else
            {
                // The request is passed as well, because when response is null only request.State
                // and request.Exception tell why it failed.
                HandleFailedResponse(__request, response, p_callbackFailed);
            }
        });

        // Nullable fallback: a caller value of 2.5f gives a 2.5 s connect timeout, and null gives
        // ConnectionTimeOut.
        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout != null ? (float) connectionTimeout : ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout != null ? (float) timeout : ResponseTimeOut);

        // Each dictionary entry becomes one header; a null dictionary adds none.
        if (p_headers != null)
        {
            foreach (KeyValuePair<string, string> t in p_headers)
            {
                request.SetHeader(t.Key, t.Value);
            }
        }

        // A body is attached only when one is given, so GET and DELETE calls, which pass null,
        // send none.
        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }
   
        // Send hands the request to BestHTTP and returns at once; the callback above fires when
        // the request completes.
        request.Send();

        // Returned so callers can keep a handle, for example to call Abort, which ends in the
        // Aborted case of HandleFailedResponse.
        return request;
    }

    /// <summary>
    /// Twin of the text builder whose success path passes the raw bytes; despite its name, p_fields
    /// holds headers, since each entry is applied with SetHeader.
    /// </summary>
    private static HTTPRequest HandlerRawRequest(string p_url
        , Dictionary<string, string> p_fields
        , byte[] p_rawData
        , HTTPMethods p_methodType
        , Action<byte[]> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(p_url), p_methodType, (__request, response) =>
        {
            if (response != null && response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(response.Data);
                }
            }
            else
            {
                HandleFailedResponse(__request, response, p_callbackFailed);
            }
        });

        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout != null ? (float) connectionTimeout : ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout != null ? (float) timeout : ResponseTimeOut);

        if (p_fields != null)
        {
            foreach (KeyValuePair<string, string> t in p_fields)
            {
                request.SetHeader(t.Key, t.Value);
            }
        }

        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }

        request.Send();

        return request;
    }

    /// <summary>
    /// Twin of the text builder whose success path decodes the body into a Texture2D.
    /// </summary>
    private static HTTPRequest HandlerTextureRequest(string p_url
        , Dictionary<string, string> p_fields
        , byte[] p_rawData
        , HTTPMethods p_methodType
        , Action<Texture2D> p_callbackSuccessFinish
        , Action<HTTPErrorResponseCode> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(p_url), p_methodType, (__request, response) =>
        {
            if (response != null && response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    // The texture is built from the body bytes, and this code treats the call as a
                    // success whatever those bytes contain.
                    p_callbackSuccessFinish(response.DataAsTexture2D);
                }
            }
            else
            {
                HandleFailedResponse(__request, response, p_callbackFailed);
            }
        });

        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout != null ? (float) connectionTimeout : ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout != null ? (float) timeout : ResponseTimeOut);

        if (p_fields != null)
        {
            foreach (KeyValuePair<string, string> t in p_fields)
            {
                request.SetHeader(t.Key, t.Value);
            }
        }

        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }

        request.Send();

        return request;
    }

    #region obsolete mehtod request

    /// <summary>
    /// Older failure contract: p_callbackFailed gets the HTTP status code and the body text instead
    /// of an HTTPErrorResponseCode, and nothing is logged.
    /// </summary>
    private static HTTPRequest HandlerRequest(string p_url
        , Dictionary<string, string> p_fields
        , byte[] p_rawData
        , HTTPMethods p_methodType
        , Action<string> p_callbackSuccessFinish
        , Action<int, string> p_callbackFailed = null
        , float? connectionTimeout = null
        , float? timeout = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(p_url), p_methodType, (__request, response) =>
        {
            if (response != null && response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(response.DataAsText);
                }
            }
            else
            {
                if (p_callbackFailed != null)
                {
                    // With no response (abort, error or timeout) the callback gets 0 and an empty
                    // string; a server 500 reply instead reports 500 and its body.
                    p_callbackFailed(response != null ? response.StatusCode : 0, response != null ? response.DataAsText : string.Empty);
                }
            }
        });

        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout != null ? (float)connectionTimeout : ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout != null ? (float)timeout : ResponseTimeOut);

        if (p_fields != null)
        {
            foreach (KeyValuePair<string, string> t in p_fields)
            {
                request.SetHeader(t.Key, t.Value);
            }
        }

        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }

        request.Send();

        return request;
    }

    #endregion

    /// <summary>
    /// Turns a failed request into an HTTPErrorResponseCode, logs the URI and the cause, then
    /// invokes the callback if one was given. A response that exists but is not successful always
    /// maps to None, so callers cannot tell a 404 from a 500 through this path.
    /// </summary>
    private static void HandleFailedResponse(HTTPRequest __request, HTTPResponse p_response, Action<HTTPErrorResponseCode> p_callBackFailed)
    {
        if (p_response != null)
        {
            // The server replied, so its body is logged as the failure detail.
            Debug.Log("Failed WebRequest: " + __request.Uri + " " + p_response.DataAsText);
            if (p_callBackFailed != null)
            {
                p_callBackFailed.Invoke(HTTPErrorResponseCode.None);
            }
        }
        else
        {
            // With no response, the request's end state decides the code; the exception message,
            // or N/A when none was recorded, goes into the log lines.
            string exceptionMessage = __request.Exception != null ? __request.Exception.Message : "N/A";

            switch (__request.State)
            {
                // An aborted request, for example after a caller invokes Abort on the returned
                // handle, reports Abort.
                case HTTPRequestStates.Aborted:
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request Abort");
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed.Invoke(HTTPErrorResponseCode.Abort);
                    }
                    break;

                case HTTPRequestStates.Error:
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request Error: " + exceptionMessage);
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed.Invoke(HTTPErrorResponseCode.Error);
                    }
                    break;

                // Connect timeouts and overall timeouts both become TimeOut, so callers cannot
                // tell which limit was reached.
                case HTTPRequestStates.ConnectionTimedOut:
                case HTTPRequestStates.TimedOut:
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request TimeOut");
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed.Invoke(HTTPErrorResponseCode.TimeOut);
                    }
                    break;

                // Any other state falls back to None, the same code used for a reply that was not
                // successful.
                default:
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request Fail: " + exceptionMessage);
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed.Invoke(HTTPErrorResponseCode.None);
                    }
                    break;
            }
        }
    }

}

    #region public enum

    /// <summary>
    /// The HTTP error response code.
    /// </summary>
    public enum HTTPErrorResponseCode
    {
        /// <summary>
        /// None also covers server error replies, because HandleFailedResponse passes it whenever a
        /// response exists but is not successful.
        /// </summary>
        None = 0,
        Error = 1,
        Abort = 2,
        TimeOut = 3
    }

    #endregion
}
