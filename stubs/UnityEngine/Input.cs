// Plain stand-in for Unity's Input (not Unity's code): keys and touches are set by the host through
// the stand-in-only SetKey and SetTouches, and read by the scripts as Unity's Input would give them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { A, D, H, J, K, L, S, W, Space }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		/// <summary>True only in the frame in which the key went down.</summary>
		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return downFrame.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		/// <summary>Stand-in only: the host puts a key down (for the next frame) or lets it go.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (!down) held.Remove(key);
			else if (held.Add(key)) downFrame[key] = Time.frameCount;
		}

		/// <summary>Stand-in only: the touches the next frames see.</summary>
		public static void SetTouches(params Touch[] current) { touches = current; }

		internal static void Reset()
		{
			held.Clear();
			downFrame.Clear();
			touches = new Touch[0];
		}
	}
}
