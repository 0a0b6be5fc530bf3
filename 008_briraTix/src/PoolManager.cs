/*
 * Keeps reusable scene objects for each PoolType. Spawn pops a recycled object of that type, or
 * instantiates the type's prefab under this object when there is none. Recycle deactivates an
 * object, reparents it here and pushes it for reuse. The prefab list is set in the inspector and
 * searched linearly by type. The static instance is assigned in Awake and stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of scene objects made from prefabs by PoolType; a recycled object is reused by the next Spawn of its type.
/// </summary>
public class PoolManager : MonoBehaviour
{
	public enum PoolType
	{
		USER_SONG_DISPLAY,
		SONG_INFO_DISPLAY,
		SONG_INFO_DISPLAY_LARGE,
		VIDEO,
		SHOW_MORE_OR_LESS_BUTTON,
		SONG_REQUEST_DISPLAY,
		DISPLAY_OBJECT_BUTTON,
		GENRE_DISPLAY_OBJECT_BUTTON,
		CLASS_INFO_DISPLAY,
		CLASS_PRODUCER_INFO_DISPLAY,
		PRODUCER_INFO,
		TOPIC_DISPLAY_BUTTON,
		GENRE_HORIZONTAL_HEADER_DISPLAY,
		HORIZONTAL_HEADER_DISPLAY,
		HORIZONTAL_HEADER_DISPLAY_LARGE,
		VERTICAL_HEADER_DISPLAY,
		DISPLAY_OBJECT_TEXT,
		ALBUM_INFO_DISPLAY,
		ALBUM_TRACK_DISPLAY,
		ALBUM_BUTTON_DISPLAY,
		ALBUM_HOME_DISPLAY,
		CLASS_TITLE,
		LANGUAGE_BUTTON,
		SUBSCRIPTION_PURCHASE_BUTTON,
		TOPIC_PREFAB,
		TOPIC_COLOR_BLOCK,
		STATS_SLIDER_BLOCK
	}

	[Serializable]
	public class PoolPrefab
	{
		public PoolType type;
		public GameObject prefab;
	}

	public static PoolManager instance;

	[SerializeField]
	private List<PoolPrefab> prefabs = new List<PoolPrefab>();

	private readonly Dictionary<PoolType, Stack<GameObject>> recycled = new Dictionary<PoolType, Stack<GameObject>>();

	private void Awake()
	{
		instance = this;
	}

	public GameObject GetPrefab(PoolType type)
	{
		var entry = prefabs.Find(p => p.type == type);
		return entry != null ? entry.prefab : null;
	}

	public GameObject Spawn(PoolType type)
	{
		GameObject item = null;
		Stack<GameObject> stack;
		if (recycled.TryGetValue(type, out stack))
		{
			// Skips popped entries that are null, since a destroyed Unity object compares equal to
			// null, so a destroyed object is never handed out.
			while (item == null && stack.Count > 0)
			{
				item = stack.Pop();
			}
		}
		if (item == null)
		{
			// New objects are parented under this manager's transform, the same place recycled
			// ones are kept.
			item = Instantiate(GetPrefab(type), transform);
		}
		item.SetActive(true);
		return item;
	}

	public void Recycle(PoolType type, GameObject item)
	{
		Stack<GameObject> stack;
		if (!recycled.TryGetValue(type, out stack))
		{
			recycled[type] = stack = new Stack<GameObject>();
		}
		item.SetActive(false);
		item.transform.SetParent(transform, false);
		// Recycling the same object twice pushes it only once, so two Spawn calls cannot both
		// receive it.
		if (!stack.Contains(item))
		{
			stack.Push(item);
		}
	}
}
