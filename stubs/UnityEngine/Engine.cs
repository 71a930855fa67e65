// A plain stand-in for the Unity engine's player loop. Not Unity's API: the host (the start and the
// tests) puts its scene in, sets the input and runs frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> s_scene = new List<GameObject>();
		internal static List<Object> s_destroys = new List<Object>();
		static SphereCollider s_pressed;
		static SphereCollider s_hover;
		static Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

		public static List<GuiControl> Controls = new List<GuiControl>();
		public static bool QuitRequested { get; internal set; }

		// an empty scene at time 0, with no input
		public static void Reset()
		{
			s_scene.Clear();
			s_destroys.Clear();
			s_pressed = null;
			s_hover = null;
			Controls.Clear();
			QuitRequested = false;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Input.Reset();
		}

		// puts the object and its children in the scene, then wakes their behaviours
		public static void AddToScene(GameObject gameObject)
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			AddTree(gameObject.transform, behaviours);
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Send(behaviour, "Awake");
			}
		}

		static void AddTree(Transform node, List<MonoBehaviour> behaviours)
		{
			s_scene.Add(node.gameObject);
			foreach (Component component in node.gameObject.m_components)
			{
				if (component is MonoBehaviour)
				{
					behaviours.Add((MonoBehaviour)component);
				}
			}
			foreach (Transform child in node.m_children)
			{
				AddTree(child, behaviours);
			}
		}

		public static void RunFrame(float step)
		{
			Time.deltaTime = step;
			Time.time += step;
			MonoBehaviour[] behaviours = (MonoBehaviour[])Object.FindObjectsOfType(typeof(MonoBehaviour));

			// mouse messages
			SphereCollider hover = ColliderUnderMouse();
			// The collider under the mouse when the left button goes down receives OnMouseUp
			// wherever the button is released, as in Unity. This stub never sends OnMouseDown,
			// unlike Unity.
			if (Input.LeftPressed())
			{
				s_pressed = hover;
			}
			if (Input.LeftReleased() && s_pressed)
			{
				SendToObject(s_pressed.gameObject, "OnMouseUp");
				s_pressed = null;
			}
			if (hover != s_hover)
			{
				if (s_hover)
				{
					SendToObject(s_hover.gameObject, "OnMouseExit");
				}
				if (hover)
				{
					SendToObject(hover.gameObject, "OnMouseEnter");
				}
				s_hover = hover;
			}
			if (hover)
			{
				SendToObject(hover.gameObject, "OnMouseOver");
			}

			// Start once before the first Update, then Update, then OnGUI
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour && behaviour.enabled && !behaviour.m_started)
				{
					behaviour.m_started = true;
					Send(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour && behaviour.enabled)
				{
					Send(behaviour, "Update");
				}
			}
			Controls.Clear();
			GUI.BeginFrame();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour && behaviour.enabled)
				{
					Send(behaviour, "OnGUI");
				}
			}

			// the frame's destroys
			foreach (Object obj in s_destroys)
			{
				if (obj is GameObject)
				{
					((GameObject)obj).transform.parent = null;
					DestroyTree(((GameObject)obj).transform);
				}
				else
				{
					obj.m_destroyed = true;
				}
			}
			s_destroys.Clear();
			Input.EndFrame();
		}

		static void DestroyTree(Transform node)
		{
			node.gameObject.m_destroyed = true;
			s_scene.Remove(node.gameObject);
			foreach (Transform child in node.m_children)
			{
				DestroyTree(child);
			}
		}

		static SphereCollider ColliderUnderMouse()
		{
			Camera camera = (Camera)Object.FindObjectOfType(typeof(Camera));
			if (!camera)
			{
				return null;
			}
			Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
			SphereCollider best = null;
			float bestDistance = float.MaxValue;
			foreach (SphereCollider collider in Object.FindObjectsOfType(typeof(SphereCollider)))
			{
				Vector3 centre = collider.transform.position;
				// A collider is picked by the x-y distance from the mouse's world point to its
				// centre, and the nearest centre wins while z is ignored. Unity instead casts a
				// ray from the camera and takes the first collider hit.
				float distance = Vector3.Distance(new Vector3(point.x, point.y, 0f), new Vector3(centre.x, centre.y, 0f));
				if (distance <= collider.WorldRadius() && distance < bestDistance)
				{
					best = collider;
					bestDistance = distance;
				}
			}
			return best;
		}

		static void SendToObject(GameObject gameObject, string message)
		{
			foreach (Component component in gameObject.m_components.ToArray())
			{
				if (component is MonoBehaviour && component)
				{
					Send((MonoBehaviour)component, message);
				}
			}
		}

		// the most derived class's method of that name, private ones too; a script's exception is
		// logged and the frame goes on, as in Unity
		static void Send(MonoBehaviour behaviour, string message)
		{
			(Type, string) key = (behaviour.GetType(), message);
			MethodInfo method;
			if (!s_messages.TryGetValue(key, out method))
			{
				for (Type type = behaviour.GetType(); type != null && method == null; type = type.BaseType)
				{
					method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				}
				s_messages[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}
}
