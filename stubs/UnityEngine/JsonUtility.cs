// Stand-in for Unity's UnityEngine.JsonUtility over Newtonsoft.Json, with Unity's rules: fields only (public, or non-public with
// [SerializeField]), nested [Serializable] types, arrays and List<T>; no nulls written; ISerializationCallbackReceiver honoured.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Ignore,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MaxDepth = 64,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var serializer = JsonSerializer.Create(s_Settings);
			using (var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
			using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
			{
				serializer.Serialize(w, obj);
				return sw.ToString();
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// A top-level array or bare value deserializes here; Unity's FromJson throws an
			// ArgumentException unless the JSON is an object.
			try { return JsonConvert.DeserializeObject(json, type, s_Settings) ?? UnityContractResolver.Create(type); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			try { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		sealed class UnityContractResolver : DefaultContractResolver
		{
			internal static object Create(Type type)
			{
				if (type.IsValueType) return Activator.CreateInstance(type);
				var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.OrderBy(c => c.GetParameters().Length).FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
				return ctor != null ? ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray()) : RuntimeHelpers.GetUninitializedObject(type);
			}

			static bool IsSerializableType(Type t)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
				// Fields that reference a UnityEngine.Object are dropped here; Unity's ToJson
				// writes them as an object holding the instance ID.
				if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
				if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
				if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(IDictionary).IsAssignableFrom(t)) return false;
				return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
			}
			static bool IsElementType(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t); }

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<MemberInfo>();
				var chain = new List<Type>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
				foreach (var t in chain)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType) && !fields.Any(m => m.Name == f.Name))
							fields.Add(f);
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				var f = (FieldInfo)member;
				p.Readable = p.Writable = true;
				p.ValueProvider = new DefaultingProvider(f);
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				c.MemberSerialization = MemberSerialization.Fields;
				c.OverrideCreator = null;
				c.CreatorParameters.Clear();
				c.DefaultCreator = () => Create(objectType);
				c.DefaultCreatorNonPublic = false;
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}
		}

		sealed class DefaultingProvider : IValueProvider
		{
			readonly FieldInfo m_Field;
			public DefaultingProvider(FieldInfo field) { m_Field = field; }
			public void SetValue(object target, object value) { if (value != null || !m_Field.FieldType.IsValueType) m_Field.SetValue(target, value); }
			public object GetValue(object target)
			{
				var v = m_Field.GetValue(target);
				if (v != null) return v;
				var t = m_Field.FieldType;
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				return UnityContractResolver.Create(t);
			}
		}
	}
}
