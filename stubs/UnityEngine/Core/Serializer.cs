// Stand-in for Unity's serialization: which fields it keeps, object creation, and reading the JSON assets and prefabs of Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		// Runs the parameterless constructor (field initializers) as Unity does; a type without one is left uninitialized.
		internal static object CreateObject(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
		}

		// Unity's rule: public or [SerializeField], and not static, const, readonly or [NonSerialized], of a type it can serialize.
		internal static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsLiteral || field.IsInitOnly || field.IsNotSerialized)
			{
				return false;
			}
			// A private field marked [SerializeReference] fails this test, so it is not kept here,
			// unlike Unity, which serializes it.
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(field.FieldType);
		}

		internal static bool IsSerializableType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			}
			if (IsList(type))
			{
				return IsSerializableElement(type.GetGenericArguments()[0]);
			}
			return IsSerializableElement(type);
		}

		static bool IsSerializableElement(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray || IsList(type) || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			// Any type carrying the Serializable attribute passes, so a Dictionary field counts as
			// serialized here, though Unity's serializer does not keep dictionaries.
			return (type.Attributes & TypeAttributes.Serializable) != 0 || typeof(UnityEventBase).IsAssignableFrom(type);
		}

		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		// The fields an Instantiate copies: the serialized ones, base classes' private ones included. The engine's
		// own plain classes (AnimationCurve, UnityEvent ...) keep all their state, as Unity's native ones do.
		internal static List<FieldInfo> GetCopiedFields(Type type)
		{
			List<FieldInfo> fields;
			if (fieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			fields = new List<FieldInfo>();
			bool engineClass = type.Assembly == typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(type) && !type.IsValueType;
			for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (var field in t.GetFields(InstanceFields))
				{
					if (engineClass ? !field.IsLiteral : IsSerialized(field))
					{
						fields.Add(field);
					}
				}
			}
			fieldCache[type] = fields;
			return fields;
		}

		// A type by its full name ("Namespace.Outer+Inner"), in any loaded assembly.
		internal static Type FindType(string name)
		{
			Type found;
			if (!typeCache.TryGetValue(name, out found))
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					found = found ?? assembly.GetType(name);
				}
				typeCache[name] = found;
			}
			return found;
		}

		// Reading

		// What "#path" references resolve against: the prefab being read (none for an asset).
		sealed class Context
		{
			public GameObject root;
			public string file;
		}

		// X.asset: {"$type": "Full.Type.Name", "field": value, ...}. `created` caches the object before its fields are read, so assets may refer to each other.
		internal static Object ReadAsset(string json, string name, string file, Action<Object> created)
		{
			using (var doc = JsonDocument.Parse(json, options))
			{
				var type = TypeOf(doc.RootElement, file);
				if (type == null || !typeof(Object).IsAssignableFrom(type))
				{
					return null;
				}
				var asset = (Object)CreateObject(type);
				asset.name = name;
				created(asset);
				Fill(asset, doc.RootElement, new Context { file = file });
				return asset;
			}
		}

		// X.prefab: {"name", "active", "components": [{"$type", fields...}], "children": [...]}, kept as a template out of every scene.
		internal static GameObject ReadPrefab(string json, string name, string file, Action<Object> created)
		{
			using (var doc = JsonDocument.Parse(json, options))
			{
				var context = new Context { file = file };
				var fills = new List<KeyValuePair<Component, JsonElement>>();
				context.root = Build(doc.RootElement, null, name, context, fills);
				created(context.root);
				foreach (var fill in fills)
				{
					Fill(fill.Key, fill.Value, context);
				}
				return context.root;
			}
		}

		static GameObject Build(JsonElement json, Transform parent, string name, Context context, List<KeyValuePair<Component, JsonElement>> fills)
		{
			JsonElement value, components, children;
			if (name == null)
			{
				name = json.TryGetProperty("name", out value) ? value.GetString() : "GameObject";
			}
			bool hasComponents = json.TryGetProperty("components", out components);
			bool rect = hasComponents && components.GetRawText().Contains("\"UnityEngine.RectTransform\"");
			var go = new GameObject(name, rect, true);
			if (json.TryGetProperty("active", out value))
			{
				go.m_ActiveSelf = value.GetBoolean();
			}
			if (json.TryGetProperty("tag", out value))
			{
				go.tag = value.GetString();
			}
			if (json.TryGetProperty("layer", out value))
			{
				go.layer = value.GetInt32();
			}
			if (parent != null)
			{
				go.isTemplate = false;
				go.m_Transform.m_Parent = parent;
				parent.children.Add(go.m_Transform);
			}
			var claimed = new List<Component>();
			foreach (var entry in hasComponents ? components.EnumerateArray() : default(JsonElement.ArrayEnumerator))
			{
				var type = TypeOf(entry, context.file);
				if (type == null)
				{
					continue;
				}
				// A component that a RequireComponent already added is the one that the entry describes.
				var component = typeof(Transform).IsAssignableFrom(type) ? go.m_Transform : go.GetComponent(type);
				if (component == null || component.GetType() != type && !(component is Transform) || claimed.Contains(component))
				{
					component = go.AddComponent(type);
				}
				if (component != null)
				{
					claimed.Add(component);
					fills.Add(new KeyValuePair<Component, JsonElement>(component, entry));
				}
			}
			if (json.TryGetProperty("children", out children))
			{
				foreach (var child in children.EnumerateArray())
				{
					Build(child, go.m_Transform, null, context, fills);
				}
			}
			return go;
		}

		static Type TypeOf(JsonElement json, string file)
		{
			JsonElement value;
			if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("$type", out value))
			{
				return null;
			}
			return ResolveType(value.GetString(), file);
		}

		static Type ResolveType(string name, string file)
		{
			var type = FindType(name);
			if (type == null)
			{
				Debug.LogError(file + ": unknown type " + name);
			}
			return type;
		}

		// Sets the fields (or settable properties, or m_ fields) that the JSON object names.
		static void Fill(object target, JsonElement json, Context context)
		{
			var type = target.GetType();
			foreach (var property in json.EnumerateObject())
			{
				if (property.Name == "$type")
				{
					continue;
				}
				var member = FindMember(type, property.Name);
				var field = member as FieldInfo;
				var setter = member as PropertyInfo;
				if (member == null)
				{
					Debug.LogWarning(context.file + ": " + type.FullName + " has no field " + property.Name);
					continue;
				}
				var memberType = field != null ? field.FieldType : setter.PropertyType;
				var current = field != null ? field.GetValue(target) : (setter.CanRead ? setter.GetValue(target) : null);
				try
				{
					var value = Read(property.Value, memberType, current, context);
					if (field != null)
					{
						field.SetValue(target, value);
					}
					else
					{
						setter.SetValue(target, value);
					}
				}
				catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is ArgumentException || e is OverflowException)
				{
					Debug.LogError(context.file + ": " + type.FullName + "." + property.Name + ": " + e.Message);
				}
			}
		}

		static MemberInfo FindMember(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				var field = t.GetField(name, InstanceFields);
				if (field != null && !field.IsLiteral)
				{
					return field;
				}
			}
			foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (property.Name == name && property.CanWrite && property.GetIndexParameters().Length == 0)
				{
					return property;
				}
			}
			return name.StartsWith("m_") ? null : FindMember(type, "m_" + name);
		}

		static object Read(JsonElement json, Type type, object current, Context context)
		{
			if (json.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			}
			if (type == typeof(bool))
			{
				return json.ValueKind == JsonValueKind.String ? bool.Parse(json.GetString()) : json.GetBoolean();
			}
			if (type.IsEnum)
			{
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			}
			if (type.IsPrimitive)
			{
				object number = json.ValueKind == JsonValueKind.String ? (object)json.GetString()
					: type == typeof(float) || type == typeof(double) ? (object)json.GetDouble() : json.GetDecimal();
				return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return ReadReference(json.GetString(), type, context);
			}
			if (type.IsArray || IsList(type))
			{
				var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
				foreach (var element in json.EnumerateArray())
				{
					list.Add(Read(element, elementType, null, context));
				}
				if (!type.IsArray)
				{
					return list;
				}
				var array = Array.CreateInstance(elementType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (typeof(UnityEventBase).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.Object)
			{
				var unityEvent = current ?? CreateObject(type);
				ReadCalls((UnityEventBase)unityEvent, json, context);
				return unityEvent;
			}
			if (json.ValueKind == JsonValueKind.Array)
			{
				return ReadNumbers(json, type);
			}
			var actual = TypeOf(json, context.file) ?? type;
			var created = CreateObject(actual);
			Fill(created, json, context);
			return created;
		}

		// Vectors, colours, quaternions and rects as number arrays: the constructor with as many number parameters.
		static object ReadNumbers(JsonElement json, Type type)
		{
			int count = json.GetArrayLength();
			foreach (var constructor in type.GetConstructors())
			{
				var parameters = constructor.GetParameters();
				if (parameters.Length != count || !Array.TrueForAll(parameters, p => p.ParameterType.IsPrimitive))
				{
					continue;
				}
				var args = new object[count];
				for (int i = 0; i < count; i++)
				{
					args[i] = Convert.ChangeType(json[i].GetDouble(), parameters[i].ParameterType, CultureInfo.InvariantCulture);
				}
				return constructor.Invoke(args);
			}
			throw new FormatException("no constructor of " + type.Name + " takes " + count + " numbers");
		}

		// "@path" is an asset from Resources; "#Child/Grandchild" ("#" the root) an object of the same prefab.
		static object ReadReference(string text, Type type, Context context)
		{
			if (text.StartsWith("@"))
			{
				var asset = Resources.Load(text.Substring(1), type);
				if (asset == null)
				{
					Debug.LogWarning(context.file + ": no " + type.Name + " at Resources path " + text.Substring(1));
				}
				return asset;
			}
			if (text.StartsWith("#") && context.root != null)
			{
				var go = FindInPrefab(context.root, text.Substring(1));
				if (go == null)
				{
					Debug.LogWarning(context.file + ": no object " + text);
					return null;
				}
				if (type.IsInstanceOfType(go))
				{
					return go;
				}
				var component = go.GetComponent(type);
				if (component == null)
				{
					Debug.LogWarning(context.file + ": object " + text + " has no " + type.Name);
				}
				return component;
			}
			throw new FormatException("a reference is \"@path\" or \"#path\", not \"" + text + "\"");
		}

		static GameObject FindInPrefab(GameObject root, string path)
		{
			var current = root.m_Transform;
			foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				current = current.children.Find(child => child.m_GameObject.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current.m_GameObject;
		}

		// {"calls": [{"target": "#path", "type": "T", "method": "M", "arg": value}]} -> UnityEventBase.AddPersistentCall(target, method, arg).
		static void ReadCalls(UnityEventBase unityEvent, JsonElement json, Context context)
		{
			JsonElement calls, value;
			if (!json.TryGetProperty("calls", out calls))
			{
				return;
			}
			foreach (var call in calls.EnumerateArray())
			{
				var targetType = ResolveType(call.GetProperty("type").GetString(), context.file);
				if (targetType == null)
				{
					continue;
				}
				var target = ReadReference(call.GetProperty("target").GetString(), targetType, context) as Object;
				string methodName = call.GetProperty("method").GetString();
				bool hasArg = call.TryGetProperty("arg", out value);
				MethodInfo method = null;
				foreach (var m in targetType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					int count = m.GetParameters().Length;
					if (m.Name == methodName && count <= 1 && (method == null || (count == 1) == hasArg))
					{
						method = m;
					}
				}
				if (target == null || method == null)
				{
					Debug.LogWarning(context.file + ": can't bind " + targetType.Name + "." + methodName);
					continue;
				}
				var parameters = method.GetParameters();
				object arg = hasArg && parameters.Length == 1 ? Read(value, parameters[0].ParameterType, null, context) : null;
				unityEvent.AddPersistentCall(target, method, arg);
			}
		}
	}
}
