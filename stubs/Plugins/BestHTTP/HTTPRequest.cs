// Stand-in for the BestHTTP plug-in: a request sent through HttpClient on a worker thread, with the
// connect and overall timeouts set; progress and the finished callback run on the main thread
// through the engine stand-in's player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPRequest
	{
		private static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();

		private readonly HTTPMethods methodType;
		private readonly OnRequestFinishedDelegate callback;
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public OnDownloadProgressDelegate OnProgress;

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			this.methodType = methodType;
			this.callback = callback;
		}

		public Uri Uri { get; private set; }

		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

		public byte[] RawData { get; set; }

		public HTTPRequestStates State { get; private set; }

		public Exception Exception { get; private set; }

		public void SetHeader(string name, string value)
		{
			headers[name] = value;
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			PlayerLoop.TrackIO(Task.Run(Run));
			return this;
		}

		private static HttpClient Client(TimeSpan connectTimeout)
		{
			lock (clients)
			{
				if (!clients.TryGetValue(connectTimeout, out HttpClient client))
				{
					client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = connectTimeout }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
					clients[connectTimeout] = client;
				}
				return client;
			}
		}

		private async Task Run()
		{
			HTTPResponse response = null;
			using (var cancel = new CancellationTokenSource(Timeout))
			{
				try
				{
					var message = new HttpRequestMessage(new HttpMethod(methodType.ToString().ToUpperInvariant()), Uri);
					if (RawData != null)
						message.Content = new ByteArrayContent(RawData);
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
							message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
					using (HttpResponseMessage reply = await Client(ConnectTimeout).SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
					using (Stream body = await reply.Content.ReadAsStreamAsync(cancel.Token))
					{
						long length = reply.Content.Headers.ContentLength ?? -1;
						var data = new MemoryStream();
						var buffer = new byte[81920];
						int read;
						while ((read = await body.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
						{
							data.Write(buffer, 0, read);
							long downloaded = data.Length;
							PlayerLoop.Post(() => OnProgress?.Invoke(this, downloaded, length));
						}
						response = new HTTPResponse((int)reply.StatusCode, data.ToArray());
					}
					State = HTTPRequestStates.Finished;
				}
				catch (OperationCanceledException e) when (cancel.IsCancellationRequested)
				{
					Exception = e;
					State = HTTPRequestStates.TimedOut;
				}
				catch (Exception e)
				{
					Exception = e;
					State = e is OperationCanceledException || e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
				}
			}
			PlayerLoop.Post(() => callback?.Invoke(this, response));
		}
	}
}
