// Stand-in for Unity's Input, fed by the host's tap and key commands.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseDown, mouseUp, mouseHeld;

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		/// <summary>
		/// Only button 0 is tracked, so any other button always reads false here, unlike Unity,
		/// which also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// A touch that begins this frame and ends the next (the host runs both frames).
		internal static void Press(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			touchList.Clear();
			touchList.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
			mouseDown = mouseHeld = true;
		}
		// The held touch moves to the point this frame.
		internal static void Move(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			touchList.Clear();
			touchList.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Moved });
		}
		internal static void Release()
		{
			touchList.Clear();
			touchList.Add(new Touch { position = mousePosition, phase = TouchPhase.Ended });
			mouseHeld = false;
			mouseUp = true;
		}
		internal static void Key(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame()
		{
			if (mouseUp) touchList.Clear();
			mouseDown = mouseUp = false;
			keysDown.Clear();
		}
		internal static void Reset() { touchList.Clear(); keysDown.Clear(); mouseDown = mouseUp = mouseHeld = false; mousePosition = Vector3.zero; }
	}
}
