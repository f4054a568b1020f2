// Stand-in for UnityEngine's GameObject: components, activation (Awake/OnEnable/OnDisable), scene, tag, layer and component searches.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// A template (a prefab loaded from Resources) is in no scene and never runs.
		internal bool isTemplate;
		internal SceneData sceneData;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			bool rect = false;
			foreach (var type in components)
			{
				if (type == typeof(RectTransform))
				{
					rect = true;
				}
			}
			Init(name, rect, false);
			foreach (var type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		// Builds an empty object for the stand-in itself (prefab reading, Instantiate): no scene when a template.
		internal GameObject(string name, bool rectTransform, bool template)
		{
			Init(name, rectTransform, template);
		}

		void Init(string name, bool rectTransform, bool template)
		{
			this.name = name;
			isTemplate = template;
			var t = rectTransform ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Transform = t;
			components.Add(t);
			if (!template)
			{
				sceneData = SceneManager.SceneForNewObject();
				sceneData.roots.Add(this);
			}
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// This stub takes any int, whereas Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// This stub accepts any string and CompareTag just compares it, whereas Unity rejects tags
		/// that are not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				var go = this;
				while (true)
				{
					if (!go.m_ActiveSelf || go.destroyed)
					{
						return false;
					}
					var parent = go.m_Transform.m_Parent;
					if (parent == null)
					{
						return !go.isTemplate;
					}
					go = parent.m_GameObject;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after)
			{
				if (after)
				{
					EngineLoop.Activate(this);
				}
				else
				{
					EngineLoop.Deactivate(this);
				}
			}
		}

		public Scene scene
		{
			get
			{
				var root = m_Transform.root.m_GameObject;
				return new Scene(root.sceneData);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component that can be added.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform))
				{
					return EnsureRectTransform();
				}
				return m_Transform;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added.");
				return null;
			}
			AddRequiredComponents(componentType);
			var component = (Component)Serializer.CreateObject(componentType);
			Attach(component);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null && activeInHierarchy)
			{
				EngineLoop.ActivateBehaviour(behaviour);
			}
			return component;
		}

		internal void Attach(Component component)
		{
			component.m_GameObject = this;
			components.Add(component);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				EngineLoop.Register(behaviour);
			}
		}

		internal void AddRequiredComponents(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required == null)
					{
						continue;
					}
					if (required == typeof(RectTransform))
					{
						EnsureRectTransform();
					}
					else if (GetComponent(required) == null && !required.IsAbstract)
					{
						AddComponent(required);
					}
				}
			}
		}

		// Unity swaps the Transform for a RectTransform when a UI component needs one.
		internal RectTransform EnsureRectTransform()
		{
			var rect = m_Transform as RectTransform;
			if (rect != null)
			{
				return rect;
			}
			var old = m_Transform;
			rect = new RectTransform();
			rect.m_GameObject = this;
			rect.m_LocalPosition = old.m_LocalPosition;
			rect.m_LocalRotation = old.m_LocalRotation;
			rect.m_LocalScale = old.m_LocalScale;
			rect.m_Parent = old.m_Parent;
			rect.children.AddRange(old.children);
			foreach (var child in rect.children)
			{
				child.m_Parent = rect;
			}
			if (old.m_Parent != null)
			{
				int index = old.m_Parent.children.IndexOf(old);
				old.m_Parent.children[index] = rect;
			}
			components[components.IndexOf(old)] = rect;
			m_Transform = rect;
			old.destroyed = true;
			return rect;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var component in components)
			{
				if (type.IsInstanceOfType(component) && !component.destroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			CollectComponents(typeof(T), list);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			CollectComponents(type, list);
			return list.ToArray();
		}

		internal void CollectComponents<T>(Type type, List<T> list)
		{
			foreach (var component in components)
			{
				if (type.IsInstanceOfType(component) && !component.destroyed)
				{
					list.Add((T)(object)component);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return null;
			}
			var found = GetComponent(type);
			if (found != null)
			{
				return found;
			}
			foreach (var child in m_Transform.children)
			{
				var go = child.m_GameObject;
				if (!includeInactive && !go.m_ActiveSelf)
				{
					continue;
				}
				found = go.GetComponentInChildren(type, includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectInChildren(typeof(T), includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			CollectComponents(type, list);
			foreach (var child in m_Transform.children)
			{
				child.m_GameObject.CollectInChildren(type, includeInactive, list);
			}
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				var found = t.m_GameObject.GetComponent(type);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (includeInactive || t.m_GameObject.activeInHierarchy)
				{
					t.m_GameObject.CollectComponents(typeof(T), list);
				}
			}
			return list.ToArray();
		}
	}
}
