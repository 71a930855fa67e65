// A plain stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		internal virtual bool IsAlive() { return !m_destroyed; }

		// a destroyed object counts as null
		public static implicit operator bool(Object obj) { return !(obj is null) && obj.IsAlive(); }

		public static bool operator ==(Object a, Object b)
		{
			bool aliveA = a, aliveB = b;
			return (!aliveA || !aliveB) ? aliveA == aliveB : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// clones the original's game object with its children and components, and puts it in the scene
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			GameObject clone = Clone(source);
			clone.name = source.name + "(Clone)";
			// The rotation argument is ignored here, unlike Unity, which applies it to the clone.
			clone.transform.position = position;
			Engine.AddToScene(clone);
			if (original is Component)
			{
				return clone.m_components[source.m_components.IndexOf((Component)original)];
			}
			return clone;
		}

		static GameObject Clone(GameObject source)
		{
			GameObject clone = new GameObject(source.name);
			clone.transform.localScale = source.transform.localScale;
			foreach (Component component in source.m_components)
			{
				Component copy = clone.AddComponent(component.GetType());
				// Only public instance fields are copied, with arrays cloned shallowly and other
				// references shared; Unity copies all serialized fields, private ones included,
				// and remaps references within the cloned hierarchy to the clones.
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = field.GetValue(component);
					field.SetValue(copy, value is Array ? ((Array)value).Clone() : value);
				}
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childClone = Clone(child.gameObject);
				childClone.transform.parent = clone.transform;
				childClone.transform.localPosition = child.localPosition;
			}
			return clone;
		}

		// the object and its children leave the scene at the end of the frame
		public static void Destroy(Object obj)
		{
			Engine.s_destroys.Add(obj);
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Find(type, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			// Results come in scene and component order here, while Unity's FindObjectsOfType
			// promises no order.
			List<Object> found = Find(type, false);
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		// the live scene objects of that type or a subtype, or only the first of them
		static List<Object> Find(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in Engine.s_scene)
			{
				foreach (Component component in gameObject.m_components)
				{
					if (type.IsInstanceOfType(component) && component)
					{
						found.Add(component);
						if (firstOnly)
						{
							return found;
						}
					}
				}
			}
			return found;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		Transform m_transform;

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
		}

		public Transform transform { get { return m_transform; } }

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_components)
			{
				if (type.IsInstanceOfType(component) && component)
				{
					return component;
				}
			}
			return null;
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.m_gameObject = this;
			m_components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }

		internal override bool IsAlive() { return !m_destroyed && m_gameObject.IsAlive(); }

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform node, List<T> found) where T : Component
		{
			foreach (Component component in node.gameObject.m_components)
			{
				if (component is T && component)
				{
					found.Add((T)component);
				}
			}
			foreach (Transform child in node.m_children)
			{
				Collect(child, found);
			}
		}
	}

	// position is in world space; a child keeps its offset from its parent
	public class Transform : Component
	{
		internal List<Transform> m_children = new List<Transform>();
		Transform m_parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Parent rotation and scale are ignored here, unlike Unity, whose world position applies
		/// both.
		/// </summary>
		public Vector3 position
		{
			get { return m_parent is null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent is null ? value : value - m_parent.position; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 worldPosition = position;
				if (!(m_parent is null))
				{
					m_parent.m_children.Remove(this);
				}
				m_parent = value;
				if (!(value is null))
				{
					value.m_children.Add(this);
				}
				position = worldPosition;
			}
		}

		/// <summary>
		/// Only direct children with a matching name are found here, while Unity's Find also takes
		/// a slash-separated path.
		/// </summary>
		public Transform Find(string name)
		{
			foreach (Transform child in m_children)
			{
				if (child.name == name)
				{
					return child;
				}
			}
			return null;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;
	}
}
