// A plain stand-in for the Unity engine: input, time, screen, logging, quitting and gizmos.
// The host (the start, the tests) sets the input; Engine.RunFrame advances it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		public static Vector3 mousePosition;

		internal static bool[] s_buttons = new bool[3];
		internal static bool[] s_buttonsBefore = new bool[3];
		static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button) { return s_buttons[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		/// <summary>
		/// An axis never set reads 0 in this stub, whereas Unity throws an ArgumentException for an
		/// axis not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		// set by the host
		public static void SetMouseButton(int button, bool down) { s_buttons[button] = down; }
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
		// down in the next frame only
		public static void PressKey(KeyCode key) { s_keysDown.Add(key); }

		internal static bool LeftPressed() { return s_buttons[0] && !s_buttonsBefore[0]; }
		internal static bool LeftReleased() { return !s_buttons[0] && s_buttonsBefore[0]; }

		internal static void EndFrame()
		{
			Array.Copy(s_buttons, s_buttonsBefore, s_buttons.Length);
			s_keysDown.Clear();
		}

		internal static void Reset()
		{
			mousePosition = Vector3.zero;
			s_buttons = new bool[3];
			s_buttonsBefore = new bool[3];
			s_axes.Clear();
			s_keysDown.Clear();
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is fixed at 800 by 600 pixels here, whereas Unity reports the current window
		/// size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Application
	{
		public static void Quit() { Engine.QuitRequested = true; }
	}

	// drawn only by Unity's editor, never in play
	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
