// Stand-in for Unity's UnityEngine.WWW: file:// read from disk, http(s) through HttpClient, both on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			PlayerLoop.TrackIO(Task.Run(() => Load(postData, headers)));
		}

		async Task Load(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				using (var msg = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(60)))
				{
					if (postData != null) { msg.Content = new ByteArrayContent(postData); msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded"); }
					if (headers != null) foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (var resp = await UnityWebRequest.s_Client.SendAsync(msg, cts.Token).ConfigureAwait(false))
					{
						m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e) { error = e.Message; }
			finally { m_Done = true; }
		}

		public string url { get; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get; private set; }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public override bool keepWaiting { get { return !m_Done; } }
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}
}
