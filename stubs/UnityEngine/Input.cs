// Stand-in for the Unity engine: Input, Touch, TouchPhase, KeyCode; fed by StandInPlayer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		internal static Vector3 s_mousePosition;
		internal static bool[] s_nextMouse = new bool[3];
		static bool[] s_mouse = new bool[3], s_prevMouse = new bool[3];
		internal static HashSet<KeyCode> s_nextKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_prevKeys = new HashSet<KeyCode>();
		internal static Touch[] s_manualTouches;
		static Touch[] s_touches = new Touch[0];

		internal class FingerState { public Vector2 position, last; public TouchPhase? pending; public bool ended; }
		internal static SortedDictionary<int, FingerState> s_fingers = new SortedDictionary<int, FingerState>();

		internal static void Finger(int id, Vector2? position, TouchPhase phase)
		{
			s_manualTouches = null;
			if (!s_fingers.TryGetValue(id, out FingerState f))
			{
				if (phase != TouchPhase.Began) return;
				s_fingers[id] = f = new FingerState { position = position.Value, last = position.Value };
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
			if (s_manualTouches != null) { s_touches = s_manualTouches; return; }
			foreach (int id in s_fingers.Where(p => p.Value.ended).Select(p => p.Key).ToList()) s_fingers.Remove(id);
			var list = new List<Touch>();
			foreach (var p in s_fingers)
			{
				FingerState f = p.Value;
				TouchPhase ph = f.pending ?? TouchPhase.Stationary;
				if (ph == TouchPhase.Ended) f.ended = true;
				list.Add(new Touch { fingerId = p.Key, position = f.position, deltaPosition = f.position - f.last, deltaTime = Time.deltaTime, tapCount = 1, phase = ph });
				f.last = f.position;
				f.pending = null;
			}
			s_touches = list.ToArray();
		}

		internal static void ResetAll()
		{
			s_mousePosition = Vector3.zero;
			s_nextMouse = new bool[3]; s_mouse = new bool[3]; s_prevMouse = new bool[3];
			s_nextKeys = new HashSet<KeyCode>(); s_keys = new HashSet<KeyCode>(); s_prevKeys = new HashSet<KeyCode>();
			s_manualTouches = null;
			s_touches = new Touch[0];
			s_fingers.Clear();
		}

		public static Vector3 mousePosition => s_mousePosition;
		public static bool GetMouseButton(int button) => s_mouse[button];
		public static bool GetMouseButtonDown(int button) => s_mouse[button] && !s_prevMouse[button];
		public static bool GetMouseButtonUp(int button) => !s_mouse[button] && s_prevMouse[button];
		public static bool GetKey(KeyCode key) => s_keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key) && !s_prevKeys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !s_keys.Contains(key) && s_prevKeys.Contains(key);
		public static bool anyKey => s_keys.Count > 0 || s_mouse.Any(b => b);
		public static bool anyKeyDown => s_keys.Except(s_prevKeys).Any() || Enumerable.Range(0, 3).Any(GetMouseButtonDown);
		public static int touchCount => s_touches.Length;
		public static Touch[] touches => (Touch[])s_touches.Clone();
		public static Touch GetTouch(int index) => s_touches[index];
		public static bool multiTouchEnabled { get; set; } = true;
	}
}
