// Stand-in for Unity's time, input, application, screen, immediate-mode GUI and log. The host sets
// what the engine would read from the machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float frameDelta, scaledTime, realTime;
		internal static bool inFixedStep;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>Scaled by timeScale; inside FixedUpdate it is the fixed step, as in Unity.</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
		public static float time { get { return scaledTime; } }
		public static float realtimeSinceStartup { get { return realTime; } }
	}

	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
		public static Vector3 mousePosition;
		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return held.Contains(buttonName) && !heldBefore.Contains(buttonName); }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Host.pendingLevel = name;
			return Host.pendingLoad = new AsyncOperation();
		}
		public static void Quit() { Host.quit = true; }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public enum EventType { MouseUp, Repaint, Layout }

	/// <summary>The GUI event that the current OnGUI call handles.</summary>
	public class Event
	{
		public static Event current = new Event();
		public EventType type;
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		internal static Vector2 offset;
		static Stack<Vector2> groups = new Stack<Vector2>();

		static Rect Screen(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		/// <summary>
		/// scaleMode is ignored here and the given position is recorded as is, while Unity
		/// stretches, crops or fits the image to the rect by the mode.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (Event.current.type == EventType.Repaint)
				Host.drawn.Add(new Host.Drawing { rect = Screen(position), texture = image, color = color });
		}

		/// <summary>True in the mouse-up event of a click that falls in the rect; GUI y runs down from the top.</summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			var r = Screen(position);
			if (Event.current.type == EventType.Repaint)
				Host.buttons.Add(new Host.Drawing { rect = r, style = style });
			return Event.current.type == EventType.MouseUp && r.Contains(new Vector2(Host.click.Value.x, UnityEngine.Screen.height - Host.click.Value.y));
		}

		public static void BeginGroup(Rect position)
		{
			groups.Push(offset);
			offset = new Vector2(offset.x + position.x, offset.y + position.y);
		}
		public static void EndGroup() { offset = groups.Pop(); }

		internal static void Reset()
		{
			groups.Clear();
			offset = Vector2.zero;
			color = Color.white;
			depth = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.log.Add(message + ""); }
		/// <summary>
		/// This stub drops the context; Unity uses it to link the console entry to that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message) { Host.log.Add("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}
}
