// Stand-in for Unity's Instantiate: deep-copies a GameObject tree (references into it re-pointed at the copy) or an asset's serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPosRot, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var source = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (source == null)
			{
				var copy = (Object)Serializer.CreateObject(original.GetType());
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			// The copy is built as a template (in no scene, asleep) and its fields filled before it wakes.
			var behaviours = new List<MonoBehaviour>();
			var root = CopyTree(source, map, behaviours);
			foreach (var pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			root.name = source.name + "(Clone)";
			var from = source.m_Transform;
			var t = root.m_Transform;
			if (hasPosRot)
			{
				t.m_LocalPosition = parent == null ? position : parent.InverseTransformPoint(position);
				t.m_LocalRotation = parent == null ? rotation : Quaternion.Inverse(parent.rotation) * rotation;
			}
			else if (parent == null || worldStays)
			{
				t.m_LocalPosition = parent == null ? from.position : parent.InverseTransformPoint(from.position);
				t.m_LocalRotation = parent == null ? from.rotation : Quaternion.Inverse(parent.rotation) * from.rotation;
				var scale = from.lossyScale;
				t.m_LocalScale = parent == null ? scale : Divide(scale, parent.lossyScale);
			}

			root.isTemplate = false;
			SceneData scene;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.children.Add(t);
				scene = parent.m_GameObject.sceneData;
			}
			else
			{
				scene = SceneManager.SceneForNewObject();
				scene.roots.Add(root);
			}
			SetScene(root, scene);
			foreach (var behaviour in behaviours)
			{
				EngineLoop.Register(behaviour);
			}
			EngineLoop.Activate(root);
			return (Object)map[original];
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		static void SetScene(GameObject go, SceneData scene)
		{
			go.sceneData = scene;
			foreach (var child in go.m_Transform.children)
			{
				SetScene(child.m_GameObject, scene);
			}
		}

		// Objects, transforms and components with their enabled flags; serialized fields come after, once every copy exists.
		static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<MonoBehaviour> behaviours)
		{
			var from = source.m_Transform;
			var go = new GameObject(source.name, from is RectTransform, true);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			var t = go.m_Transform;
			map[from] = t;
			t.m_LocalPosition = from.m_LocalPosition;
			t.m_LocalRotation = from.m_LocalRotation;
			t.m_LocalScale = from.m_LocalScale;
			var rect = from as RectTransform;
			if (rect != null)
			{
				var to = (RectTransform)t;
				to.m_AnchorMin = rect.m_AnchorMin;
				to.m_AnchorMax = rect.m_AnchorMax;
				to.m_SizeDelta = rect.m_SizeDelta;
				to.m_Pivot = rect.m_Pivot;
			}
			foreach (var component in source.components)
			{
				if (component is Transform || component.destroyed)
				{
					continue;
				}
				var copy = (Component)Serializer.CreateObject(component.GetType());
				copy.m_GameObject = go;
				go.components.Add(copy);
				map[component] = copy;
				var behaviour = component as Behaviour;
				if (behaviour != null)
				{
					((Behaviour)copy).enabled = behaviour.enabled;
				}
				if (copy is MonoBehaviour)
				{
					behaviours.Add((MonoBehaviour)copy);
				}
			}
			foreach (var child in from.children)
			{
				if (child.m_GameObject.destroyed)
				{
					continue;
				}
				var copy = CopyTree(child.m_GameObject, map, behaviours);
				copy.isTemplate = false;
				copy.m_Transform.m_Parent = t;
				t.children.Add(copy.m_Transform);
			}
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (var field in Serializer.GetCopiedFields(source.GetType()))
			{
				field.SetValue(target, Copy(field.GetValue(source), map, 0));
			}
		}

		// A copy of a field's value: objects of the copied tree re-pointed, others kept; collections and serializable
		// classes copied (Unity keeps no shared references between them); listeners that code added are not copied.
		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is Delegate || depth > 10)
			{
				return null;
			}
			var obj = value as Object;
			if (obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.Assembly == typeof(Object).Assembly && type.IsValueType)
			{
				return value;
			}
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (Serializer.IsList(type))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var element in (IList)value)
				{
					if (!(element is Delegate))
					{
						copy.Add(Copy(element, map, depth + 1));
					}
				}
				return copy;
			}
			// Here a value of such a class is shared with the original, not copied. In Unity such
			// a value is not serialized, so the clone keeps what its constructor and field
			// initializers give.
			if (!Serializer.IsSerializableType(type) && type.Assembly != typeof(Object).Assembly)
			{
				return value;
			}
			var result = type.IsValueType ? value : Serializer.CreateObject(type);
			foreach (var field in Serializer.GetCopiedFields(type))
			{
				field.SetValue(result, Copy(field.GetValue(value), map, depth + 1));
			}
			return result;
		}
	}
}
