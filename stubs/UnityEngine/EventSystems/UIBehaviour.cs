// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of UI components, lifecycle methods the player loop calls.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }

		protected virtual void OnEnable() { }

		protected virtual void Start() { }

		protected virtual void OnDisable() { }

		protected virtual void OnDestroy() { }

		protected virtual void OnRectTransformDimensionsChange() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
