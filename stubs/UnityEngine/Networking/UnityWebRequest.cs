// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: sent for real through HttpClient on a worker thread
// (timeout 60 s); the coroutine that yields SendWebRequest() goes on when the answer is in.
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
		internal static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		volatile bool m_Done;
		bool m_Sent, m_NetworkError;

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE", null, null); }
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			var data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
			return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
		}

		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get { return m_Done; } }
		public bool isNetworkError { get { return m_Done && m_NetworkError; } }
		public bool isHttpError { get { return m_Done && responseCode >= 400; } }
		public string error { get; private set; }
		public long responseCode { get; private set; }

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
			m_Sent = true;
			PlayerLoop.TrackIO(Task.Run(SendAsync));
			return new UnityWebRequestAsyncOperation(this);
		}

		async Task SendAsync()
		{
			try
			{
				using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(60)))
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
					// Every HttpRequestException, including an unknown host name, reads "Cannot
					// connect to destination host" here; Unity reports an unknown host as "Cannot
					// resolve destination host".
					try
					{
						using (var resp = await s_Client.SendAsync(msg, cancel.Token).ConfigureAwait(false))
						{
							var body = await resp.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
							responseCode = (long)resp.StatusCode;
							downloadHandler?.Receive(body);
							if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
						}
					}
					catch (OperationCanceledException) { m_NetworkError = true; error = "Request timeout"; }
					catch (HttpRequestException) { m_NetworkError = true; error = "Cannot connect to destination host"; }
				}
			}
			catch (Exception e) when (e is UriFormatException || e is InvalidOperationException || e is ArgumentException) { m_NetworkError = true; error = "Cannot resolve destination host"; }
			finally { m_Done = true; }
		}

		/// <summary>
		/// Does nothing here; Unity's Dispose releases the request's resources, while here a
		/// request already sent keeps running and still sets its result.
		/// </summary>
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
		public UnityWebRequest webRequest { get; }
		public override bool isDone { get { return webRequest.isDone; } }
	}
}
