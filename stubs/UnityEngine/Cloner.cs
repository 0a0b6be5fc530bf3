// Part of the engine stand-in: the copy that Object.Instantiate makes (serialized fields copied, references inside the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object originalObject, Transform parent, bool worldSpace)
		{
			var original = originalObject is Component oc ? oc.gameObject : (GameObject)originalObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var clone = CreateTree(original, map);
			clone.name = original.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src) CopyFields(src, pair.Value, map, 0);
			var pos = original.transform.position;
			clone.transform.SetParent(parent, false);
			// Only the world position is kept here, where Unity keeps the world rotation too.
			if (worldSpace) clone.transform.position = pos;
			clone.RefreshActive();
			return map[originalObject];
		}

		static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true);
			map[src] = go;
			foreach (var c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				var copy = c is RectTransform ? new RectTransform() : c is Transform ? new Transform() : (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				if (copy is Transform t) go.m_Transform = t;
				map[c] = copy;
			}
			if (!src.activeSelf) go.SetActiveSilently(false);
			foreach (var child in src.transform.m_Children)
			{
				if (child.gameObject.m_Destroyed) continue;
				var cgo = CreateTree(child.gameObject, map);
				cgo.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cgo.transform);
			}
			return go;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) return true;
			return f.Name.EndsWith(">k__BackingField") && (f.DeclaringType.Namespace ?? "").StartsWith("UnityEngine");
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || depth > 10) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || v is string) return v;
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			// Types not marked Serializable, and dictionaries, are shared with the original here,
			// where Unity does not serialize them and its copy keeps what its own constructor
			// gave.
			if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(IDictionary).IsAssignableFrom(type)) return v;
			object dst = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
			CopyFields(v, dst, map, depth + 1);
			return dst;
		}
	}
}
