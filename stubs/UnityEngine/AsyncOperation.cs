// Stand-ins for Unity's asynchronous operations (scene and asset loads finish at once).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone = true;
		Action<AsyncOperation> m_Completed;

		public virtual bool isDone { get { return m_IsDone; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}
		internal void Complete() { m_IsDone = true; var c = m_Completed; m_Completed = null; c?.Invoke(this); }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleRequest : ResourceRequest
	{
		public new Object asset { get { return m_Asset; } }
		public Object[] allAssets { get { return m_Asset == null ? new Object[0] : new[] { m_Asset }; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
