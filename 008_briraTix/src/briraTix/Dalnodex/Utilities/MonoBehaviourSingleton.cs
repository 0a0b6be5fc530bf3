/*
 * Gives each component type one static Instance. The first object to wake claims it, and if
 * Instance is read earlier, a scene lookup fills it.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Utilities
{
	public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get { return instance != null ? instance : (instance = FindObjectOfType<T>()); }
		}

		protected virtual void Awake()
		{
			// Later objects of the same type leave the first in place.
			if (instance == null)
			{
				instance = this as T;
			}
		}
	}
}
