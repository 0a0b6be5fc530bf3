// Stand-in for Unity's UnityEngine.WWW: file:// read from disk, http(s) through HttpClient, both on a worker thread.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			PlayerLoop.TrackIO(Task.Run(Load));
		}

		async Task Load()
		{
			try
			{
				// The 60-second limit on HTTP requests is this stub's own; Unity's WWW sets none.
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else
					using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(60)))
					using (var resp = await UnityWebRequest.s_Client.GetAsync(url, cancel.Token).ConfigureAwait(false))
					{
						m_Bytes = await resp.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
						if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
			}
			catch (Exception e) { error = e.Message; }
			finally { m_Done = true; }
		}

		public string url { get; }
		public bool isDone { get { return m_Done; } }
		public string error { get; private set; }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public override bool keepWaiting { get { return !m_Done; } }
	}
}
