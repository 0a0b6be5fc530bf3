// Stand-ins for Unity's UnityEngine.Networking download handlers: the received body.
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler
	{
		internal void Receive(byte[] data) { this.data = data; }
		public byte[] data { get; private set; }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
