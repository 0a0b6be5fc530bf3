// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: sent for real through HttpClient on a worker thread;
// the coroutine that yields SendWebRequest() goes on when the answer is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
		internal static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Dictionary<string, string> m_ResponseHeaders;
		volatile bool m_Done;
		CancellationTokenSource m_Cancel;
		bool m_NetworkError;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			var data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
		}

		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value.AbsoluteUri; } }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool chunkedTransfer { get; set; }
		public bool isDone { get { return m_Done; } }
		public bool isNetworkError { get { return m_Done && m_NetworkError; } }
		public bool isHttpError { get { return m_Done && !m_NetworkError && responseCode >= 400; } }
		public Result result { get { return !m_Done ? Result.InProgress : m_NetworkError ? Result.ConnectionError : responseCode >= 400 ? Result.ProtocolError : Result.Success; } }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public float downloadProgress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public ulong downloadedBytes { get; private set; }

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
		public string GetRequestHeader(string name) { return m_Headers.TryGetValue(name, out var v) ? v : null; }
		public string GetResponseHeader(string name)
		{
			if (m_ResponseHeaders == null) return null;
			foreach (var h in m_ResponseHeaders) if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
			return null;
		}
		public Dictionary<string, string> GetResponseHeaders() { return m_ResponseHeaders; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation(this);
			if (m_Cancel != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
			m_Cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 60));
			PlayerLoop.TrackIO(Task.Run(() => SendAsync(m_Cancel.Token)));
			return op;
		}

		async Task SendAsync(CancellationToken token)
		{
			try
			{
				using (var msg = new HttpRequestMessage(new HttpMethod(method), url))
				{
					string contentType = null;
					foreach (var h in m_Headers)
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
						else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
					if (uploadHandler?.data != null)
					{
						msg.Content = new ByteArrayContent(uploadHandler.data);
						msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? uploadHandler.contentType ?? "application/octet-stream");
					}
					using (var resp = await s_Client.SendAsync(msg, token).ConfigureAwait(false))
					{
						var body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						var headers = new Dictionary<string, string>();
						foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
						foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
						m_ResponseHeaders = headers;
						responseCode = (long)resp.StatusCode;
						downloadedBytes = (ulong)body.Length;
						downloadHandler?.Receive(body);
						if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException) { m_NetworkError = true; error = m_Aborted ? "Request aborted" : "Request timeout"; }
			catch (HttpRequestException e) { m_NetworkError = true; error = "Cannot connect to destination host"; Debug.LogWarning(url + ": " + e.Message); }
			catch (Exception e) when (e is UriFormatException || e is InvalidOperationException || e is ArgumentException) { m_NetworkError = true; error = "Cannot resolve destination host"; }
			finally { m_Done = true; }
		}

		bool m_Aborted;
		public void Abort() { m_Aborted = true; m_Cancel?.Cancel(); }
		public void Dispose()
		{
			m_Cancel?.Dispose();
			if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; m_IsDone = false; }
		public UnityWebRequest webRequest { get; }
		public override bool isDone { get { return webRequest.isDone; } }
	}
}
