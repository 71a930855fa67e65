// A plain stand-in for the Unity engine: the camera, light, line, particle and collider components,
// and the physics query that the game makes.
using System;

namespace UnityEngine
{
	// orthographic: orthographicSize is half the world height shown, centred on the camera;
	// screen points are in pixels with the origin bottom-left
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;

		float PixelsPerUnit() { return Screen.height / (2f * orthographicSize); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 offset = position - transform.position;
			return new Vector3(Screen.width / 2f + offset.x * PixelsPerUnit(), Screen.height / 2f + offset.y * PixelsPerUnit(), offset.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 centre = transform.position;
			return new Vector3(centre.x + (position.x - Screen.width / 2f) / PixelsPerUnit(), centre.y + (position.y - Screen.height / 2f) / PixelsPerUnit(), centre.z + position.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public class LineRenderer : Component
	{
		Vector3[] m_positions = new Vector3[0];
		Color m_startColor = Color.white;
		Color m_endColor = Color.white;

		public void SetVertexCount(int count) { Array.Resize(ref m_positions, count); }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		public void SetColors(Color start, Color end) { m_startColor = start; m_endColor = end; }
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation = new Color[5];
	}

	public class SphereCollider : Component
	{
		public float radius = 0.5f;

		internal float WorldRadius()
		{
			Vector3 scale = transform.localScale;
			return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
		}
	}

	public static class Physics
	{
		// true when the sphere overlaps a live collider of the scene
		public static bool CheckSphere(Vector3 position, float radius)
		{
			foreach (SphereCollider collider in Object.FindObjectsOfType(typeof(SphereCollider)))
			{
				if (Vector3.Distance(position, collider.transform.position) < radius + collider.WorldRadius())
				{
					return true;
				}
			}
			return false;
		}
	}
}
