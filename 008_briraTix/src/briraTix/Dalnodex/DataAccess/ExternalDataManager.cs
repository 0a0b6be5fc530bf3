/*
 * Sends HTTP GET and POST requests through the BestHTTPConnector wrapper, and each request carries
 * an authorization header freshly derived from the current time and a fixed key. Each request kind
 * has two overloads. One takes a plain failure Action and adapts it into the overload that takes
 * an HTTPErrorResponseCode handler. That overload builds the header, wraps both callbacks with
 * null checks and hands everything to the connector. Callers receive the HTTPRequest the connector
 * returns, and one lazily created instance is shared through Instance.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BestHTTP;
using BestHTTPConnector;
using Facebook.Unity;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// This class acts as a conduit for all external requests and responses.
    /// 
    /// Note on Callbacks: Please be mindful of actions that are used in callbacks. You should make sure that actions are either
    /// (a) null checked at this level if the action is being passed up from the calling class
    /// (b) within the current stack always CREATED inline as an anonymous delegate.
    /// </summary>
    public class ExternalDataManager
    {
        public static Action<string> OnTimeOut;

        #region Data Member

        /// <summary>
        /// Backing field for Instance; it stays null until the property is first read.
        /// </summary>
        private static ExternalDataManager instance;

        private readonly UserProfileDao userProfileDao;
        /// <summary>
        /// Key mixed into every authorization hash and returned by getHashKey.
        /// </summary>
        private string _constantKey = "YOUR_CONSTANT_KEY";
        /// <summary>
        /// Name of the request header that carries the value from CalculateHashPassword.
        /// </summary>
        private string _authorization = "X-Authorization";

        #endregion

        #region Public_API

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public ExternalDataManager()
        {
        }

        #endregion

        /// <summary>
        /// Creates the shared instance on first access and returns the same object afterwards; the
        /// public constructor still allows separate instances.
        /// </summary>
        public static ExternalDataManager Instance
        {
            get
            {
                return instance ?? (instance = new ExternalDataManager());
            }
        }

        /// <summary>
        /// Returns the raw key used in the hash, not the computed header value.
        /// </summary>
        public string getHashKey()
        {
            return _constantKey;
        }

        /// <summary>
        /// Builds the authorization value from a SHA-256 of the Unix time in seconds followed by
        /// the key. The hash is written as lowercase hex, joined by ':' to the same timestamp, then
        /// Base64 encoded. For a timestamp of 42, the text before encoding is the 64 hex digits of
        /// SHA-256 over "42" plus the key, followed by ":42".
        /// </summary>
        private string CalculateHashPassword()
        {
            String returnString = "";
            // Whole seconds since the Unix epoch in UTC, truncated to int; the same value is
            // hashed and also appended in clear.
            int unixTimestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            SHA256Managed sha256 = new SHA256Managed();
            byte[] spw =
                sha256.ComputeHash(Encoding.UTF8.GetBytes(unixTimestamp.ToString() + _constantKey));

            string result = string.Empty;
            // Each byte becomes two lowercase hex digits, giving a 64-character string for the
            // 32-byte digest.
            foreach (byte spwByte in spw)
            {
                result += string.Format("{0:x2}", spwByte);
            }
            string timeStampString = result + ":" + unixTimestamp;

            //Convert to Base64
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(timeStampString);
            // Base64 over the UTF-8 bytes turns the value into ASCII-only text for the header.
            returnString = Convert.ToBase64String(plainTextBytes);
            return returnString;
        }

        /**
         * CUSTOM BestHttp REQUESTS BEGIN HERE
         */
        public HTTPRequest RequestGet(string p_url, Action<string> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            // Adapts a parameterless failure callback to the error-code overload; the error code
            // is dropped and a null p_callbackFailed is tolerated.
            return this.RequestGet(p_url, p_callbackSuccessFinish, (error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed();
            });
        }

        public HTTPRequest RequestGet(string p_url, Action<string> p_callbackSuccessFinish,
            Action<HTTPErrorResponseCode> p_callbackFailed)
        {
            var headers = new Dictionary<string, string>();
            // The header is computed per call, so each request carries the timestamp of the moment
            // it was built.
            headers.Add(_authorization, CalculateHashPassword());
            // Null-checking lambdas let the connector invoke both callbacks unconditionally even
            // when the caller passed null.
            Action<string> returnAction = (string p_returnString) =>
            {
                if (p_callbackSuccessFinish != null)
                    p_callbackSuccessFinish(p_returnString);
            };
            Action<HTTPErrorResponseCode> returnFailed = (HTTPErrorResponseCode p_error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed(p_error);
            };
            // Returns the HTTPRequest the connector creates; outcomes reach the caller only
            // through returnAction or returnFailed.
            return BestHTTPConnector.BestHTTPConnector.Get(p_url, headers, returnAction, returnFailed);
        }

        public HTTPRequest RequestGetRaw(string p_url, Action<byte[]> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            return this.RequestGetRaw(p_url, p_callbackSuccessFinish, (error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed();
            });
        }

        /// <summary>
        /// Same flow as RequestGet, but the connector's GetRaw delivers the response body as bytes.
        /// </summary>
        public HTTPRequest RequestGetRaw(string p_url, Action<byte[]> p_callbackSuccessFinish,
            Action<HTTPErrorResponseCode> p_callbackFailed)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            Action<byte[]> returnAction = (byte[] p_returnByteArray) =>
            {
                if (p_callbackSuccessFinish != null)
                    p_callbackSuccessFinish(p_returnByteArray);
            };
            Action<HTTPErrorResponseCode> returnFailed = (HTTPErrorResponseCode p_error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed(p_error);
            };
            return BestHTTPConnector.BestHTTPConnector.GetRaw(p_url, headers, returnAction, returnFailed);
        }

        public HTTPRequest RequestGetTexture(string p_url, Action<Texture2D> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            return this.RequestGetTexture(p_url, p_callbackSuccessFinish, (error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed();
            });
        }

        /// <summary>
        /// Same flow again, with the connector's GetTexture delivering a Texture2D.
        /// </summary>
        public HTTPRequest RequestGetTexture(string p_url, Action<Texture2D> p_callbackSuccessFinish,
            Action<HTTPErrorResponseCode> p_callbackFailed)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            Action<Texture2D> returnAction = (Texture2D p_returnTexture2D) =>
            {
                if (p_callbackSuccessFinish != null)
                    p_callbackSuccessFinish(p_returnTexture2D);
            };
            Action<HTTPErrorResponseCode> returnFailed = (HTTPErrorResponseCode p_error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed(p_error);
            };
            return BestHTTPConnector.BestHTTPConnector.GetTexture(p_url, headers, returnAction, returnFailed);
        }

        public HTTPRequest RequestPost(string p_url, byte[] p_bytes, Action<string> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            // Adapter that drops the error code; it cannot set timeouts, so both are forwarded as
            // null.
            return this.RequestPost(p_url, p_bytes, p_callbackSuccessFinish, (error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed();
            });
        }

        /// <summary>
        /// Posts p_bytes as the body with the same header and null-checked callbacks;
        /// connectionTimeout and timeout are passed to the connector unchanged, null included.
        /// </summary>
        public HTTPRequest RequestPost(string p_url, byte[] p_bytes, Action<string> p_callbackSuccessFinish,
            Action<HTTPErrorResponseCode> p_callbackFailed, float? connectionTimeout = null, float? timeout = null)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            Action<string> returnAction = (string p_returnString) =>
            {
                if (p_callbackSuccessFinish != null)
                    p_callbackSuccessFinish(p_returnString);
            };
            Action<HTTPErrorResponseCode> returnFailed = (HTTPErrorResponseCode p_error) =>
            {
                if (p_callbackFailed != null)
                    p_callbackFailed(p_error);
            };
            return BestHTTPConnector.BestHTTPConnector.Post(p_url, headers, p_bytes, returnAction, returnFailed, connectionTimeout, timeout);
        }

        /// <summary>
        /// UTF-8 encodes a string into the byte[] body form that RequestPost takes.
        /// </summary>
        public byte[] ConvertStringToByte(string p_string)
        {
            return Encoding.UTF8.GetBytes(p_string);
        }

        #endregion
    }
}
