// Stand-in for Unity's UnityEngine.EventSystems.AbstractEventData.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		public virtual bool used { get; private set; }

		public virtual void Use()
		{
			used = true;
		}
	}
}
