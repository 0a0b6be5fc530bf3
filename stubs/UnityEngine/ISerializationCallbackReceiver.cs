// Stand-in for Unity's UnityEngine.ISerializationCallbackReceiver.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
