// A plain stand-in for the Unity engine's immediate-mode GUI: each control drawn in a frame is
// recorded in Engine.Controls with its kind, text and screen rect (origin top-left).
using System.Collections.Generic;

namespace UnityEngine
{
	public class GuiControl
	{
		public string kind;
		public string text;
		public Rect rect;
	}

	public static class GUI
	{
		public static Color color = Color.white;

		static Stack<Rect> s_groups = new Stack<Rect>();

		public static void Label(Rect position, string text) { Record("Label", text, position); }
		public static void Box(Rect position, string text) { Record("Box", text, position); }

		// true in the frame in which the left button is released over it
		public static bool Button(Rect position, string text)
		{
			Rect rect = Record("Button", text, position);
			return Input.LeftReleased() && rect.Contains(MouseInGui());
		}

		// takes the value under the mouse's x while the left button is down over it
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Rect rect = Offset(position);
			if (Input.GetMouseButton(0) && rect.Contains(MouseInGui()))
			{
				value = leftValue + (rightValue - leftValue) * Mathf.Clamp((MouseInGui().x - rect.x) / rect.width, 0f, 1f);
			}
			Record("Slider", value.ToString("0.##"), position);
			return value;
		}

		public static void BeginGroup(Rect position, string text)
		{
			s_groups.Push(Offset(position));
		}

		public static void EndGroup()
		{
			s_groups.Pop();
		}

		static Rect Offset(Rect position)
		{
			if (s_groups.Count > 0)
			{
				position.x += s_groups.Peek().x;
				position.y += s_groups.Peek().y;
			}
			return position;
		}

		static Rect Record(string kind, string text, Rect position)
		{
			GuiControl control = new GuiControl();
			control.kind = kind;
			control.text = text;
			control.rect = Offset(position);
			Engine.Controls.Add(control);
			return control.rect;
		}

		static Vector3 MouseInGui()
		{
			return new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f);
		}

		internal static void BeginFrame()
		{
			color = Color.white;
			s_groups.Clear();
		}
	}
}
