// Stand-ins for Unity's asynchronous operations (scene and asset loads finish at once).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get { return true; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleRequest : ResourceRequest
	{
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
