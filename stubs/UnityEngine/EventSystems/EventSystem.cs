// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the enabled one is `current` and keeps the selected object.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		/// <summary>
		/// Last enabled becomes current, and disabling it gives null; Unity picks the earliest
		/// enabled one instead.
		/// </summary>
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			GameObject previous = currentSelectedGameObject;
			if (selected == previous)
			{
				return;
			}
			currentSelectedGameObject = selected;
			if (previous != null)
			{
				foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
				{
					handler.OnDeselect(new BaseEventData(this));
				}
			}
			if (selected != null)
			{
				foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
				{
					handler.OnSelect(new BaseEventData(this));
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
			base.OnDisable();
		}
	}
}
