// Stand-ins for Unity's UnityEngine.Networking upload handlers: the body to send and its content type.
namespace UnityEngine.Networking
{
	public abstract class UploadHandler
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; contentType = "application/octet-stream"; }
	}
}
