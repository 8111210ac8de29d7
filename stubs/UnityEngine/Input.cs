// Stand-in for the Unity engine: Input, Touch, TouchPhase, KeyCode; fed by StandInPlayer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Stationary = 2, Ended = 3 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27,
		A = 97, C = 99, D, E, F, G, H, J = 106, K, S = 115, V = 118, W, X, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304
	}

	public static class Input
	{
		internal static Vector3 s_mousePosition;
		internal static bool[] s_nextMouse = new bool[3];
		static bool[] s_mouse = new bool[3], s_prevMouse = new bool[3];
		internal static HashSet<KeyCode> s_nextKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_prevKeys = new HashSet<KeyCode>();
		static Touch[] s_touches = new Touch[0];

		internal class FingerState { public Vector2 position; public TouchPhase? pending; public bool ended; }
		internal static SortedDictionary<int, FingerState> s_fingers = new SortedDictionary<int, FingerState>();

		internal static void Finger(int id, Vector2? position, TouchPhase phase)
		{
			if (!s_fingers.TryGetValue(id, out FingerState f) || f.ended)
			{
				if (phase != TouchPhase.Began) return;
				s_fingers[id] = f = new FingerState { position = position.Value };
			}
			if (position.HasValue) f.position = position.Value;
			f.pending = phase;
		}

		/// <summary>Makes the state fed since the last frame the current one; Down/Up hold for this frame only.</summary>
		internal static void NextFrame()
		{
			for (int i = 0; i < 3; i++) { s_prevMouse[i] = s_mouse[i]; s_mouse[i] = s_nextMouse[i]; }
			s_prevKeys = s_keys;
			s_keys = new HashSet<KeyCode>(s_nextKeys);
			foreach (int id in s_fingers.Where(p => p.Value.ended).Select(p => p.Key).ToList()) s_fingers.Remove(id);
			var list = new List<Touch>();
			foreach (var p in s_fingers)
			{
				FingerState f = p.Value;
				// A finger with no fed phase reports Stationary even when its position changed;
				// Unity reports Moved, which this enum lacks.
				TouchPhase ph = f.pending ?? TouchPhase.Stationary;
				if (ph == TouchPhase.Ended) f.ended = true;
				list.Add(new Touch { position = f.position, phase = ph });
				f.pending = null;
			}
			s_touches = list.ToArray();
		}

		internal static void ResetAll()
		{
			s_mousePosition = Vector3.zero;
			s_nextMouse = new bool[3]; s_mouse = new bool[3]; s_prevMouse = new bool[3];
			s_nextKeys = new HashSet<KeyCode>(); s_keys = new HashSet<KeyCode>(); s_prevKeys = new HashSet<KeyCode>();
			s_touches = new Touch[0];
			s_fingers.Clear();
		}

		public static Vector3 mousePosition => s_mousePosition;
		public static bool GetMouseButton(int button) => s_mouse[button];
		public static bool GetMouseButtonDown(int button) => s_mouse[button] && !s_prevMouse[button];
		public static bool GetMouseButtonUp(int button) => !s_mouse[button] && s_prevMouse[button];
		public static bool GetKey(KeyCode key) => s_keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key) && !s_prevKeys.Contains(key);
		public static int touchCount => s_touches.Length;
		public static Touch[] touches => (Touch[])s_touches.Clone();
		public static Touch GetTouch(int index) => s_touches[index];
	}
}
