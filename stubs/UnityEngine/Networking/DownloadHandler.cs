// Stand-ins for Unity's UnityEngine.Networking download handlers: the received body.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler : IDisposable
	{
		byte[] m_Data;

		internal virtual void Receive(byte[] data) { m_Data = data; isDone = true; }
		public bool isDone { get; private set; }
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }
		protected virtual byte[] GetData() { return m_Data; }
		protected virtual string GetText() { var d = GetData(); return d == null ? "" : Encoding.UTF8.GetString(d); }
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler?.text; }
	}
}
