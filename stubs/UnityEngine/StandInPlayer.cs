// Stand-in for the Unity engine: the player loop (StandInPlayer, for the host and tests) and the engine's bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The stand-in's own player loop: advance frames, feed input, reset state. For the host and the tests.</summary>
	public static class StandInPlayer
	{
		/// <summary>Seconds of unscaled time per frame (default 1/60).</summary>
		public static float FrameStep { get; set; } = 1f / 60f;
		/// <summary>Exceptions thrown by engine messages, coroutines and invokes (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Advances one frame: input, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy.</summary>
		public static void Step()
		{
			WWW.WaitForRequestsInFlight();
			// Every frame advances by the same FrameStep here, while Unity measures real elapsed
			// time for each frame.
			Time.Advance(FrameStep);
			Input.NextFrame();
			Engine.RunStarts();
			// FixedUpdate runs exactly once per frame here. Unity runs it as many times as whole
			// fixed timesteps fit in the frame, which can be zero or several.
			Engine.ForEachRunning("FixedUpdate");
			Engine.ResumeCoroutines(Engine.Phase.FixedUpdate);
			Engine.ForEachRunning("Update");
			Engine.ResumeCoroutines(Engine.Phase.Update);
			Engine.RunInvokes();
			Engine.ForEachRunning("LateUpdate");
			Engine.ResumeCoroutines(Engine.Phase.EndOfFrame);
			Engine.ProcessDestroys();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		/// <summary>Steps until cond() is true (checked before each frame); false if maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				Step();
			}
			return cond();
		}

		/// <summary>Runs frames covering the given scaled seconds of game time.</summary>
		public static void RunSeconds(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end - 1e-6f) Step();
		}

		// ---- input ----
		public static void SetMousePosition(Vector3 position) => Input.s_mousePosition = position;
		public static void SetMouseButton(int button, bool down) => Input.s_nextMouse[button] = down;
		public static void SetKey(KeyCode key, bool down) { if (down) Input.s_nextKeys.Add(key); else Input.s_nextKeys.Remove(key); }
		/// <summary>Finger goes down: Began next frame, then Stationary.</summary>
		public static void TouchBegin(int fingerId, Vector2 position) => Input.Finger(fingerId, position, TouchPhase.Began);
		/// <summary>Finger lifts: Ended next frame, then gone.</summary>
		public static void TouchEnd(int fingerId) => Input.Finger(fingerId, null, TouchPhase.Ended);
		/// <summary>Mouse tap: button 0 down at position for one frame, up on the next.</summary>
		public static void Click(Vector3 position)
		{
			SetMousePosition(position);
			SetMouseButton(0, true);
			Step();
			SetMouseButton(0, false);
			Step();
		}

		// ---- application events ----
		public static void Pause(bool paused) => Engine.SendToAll("OnApplicationPause", paused);
		/// <summary>Application quit: OnApplicationQuit to every behaviour, then PlayerPrefs.Save().</summary>
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>Destroys every root GameObject not kept by DontDestroyOnLoad (scene change).</summary>
		public static void UnloadScene()
		{
			foreach (GameObject go in Engine.gameObjects.ToArray())
				if (Object.Alive(go) && go.transform.m_parent == null && !go.m_dontDestroy) Engine.DestroyNow(go);
		}

		/// <summary>Clears all engine state: objects, coroutines, invokes, time, input, PlayerPrefs (memory), Random seed, screen, application flags.</summary>
		public static void Reset()
		{
			// Destroyed as at quit (OnDisable, OnDestroy), so behaviours drop their static event handlers.
			foreach (GameObject go in Engine.gameObjects.ToArray())
				if (Object.Alive(go) && go.transform.m_parent == null) Engine.DestroyNow(go);
			foreach (GameObject go in Engine.gameObjects)
			{
				foreach (Component c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			Engine.gameObjects.Clear();
			Engine.behaviours.Clear();
			Engine.coroutines.Clear();
			Engine.invokes.Clear();
			Engine.pendingDestroy.Clear();
			Errors.Clear();
			FrameStep = 1f / 60f;
			Time.ResetAll();
			Input.ResetAll();
			PlayerPrefs.ResetMemory();
			Random.InitState(0);
			Screen.ResetAll();
			Application.ResetAll();
		}
	}

	internal static partial class Engine
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();

		internal class InvokeTimer
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}

		internal enum Phase { FixedUpdate, Update, EndOfFrame }

		// ---- reflection ----
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Method by name on the type or its bases, any access; argCount -1 = none or one parameter.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (argCount == -1 ? n <= 1 : n == argCount) { found = m; break; }
				}
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		static object[] Args(MethodInfo m, object value) => m.GetParameters().Length == 1 ? new[] { value } : null;

		internal static object Invoke(Object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return null;
			}
		}

		internal static void Report(Exception e)
		{
			StandInPlayer.Errors.Add(e);
			Debug.LogException(e);
		}

		/// <summary>Calls a message with no arguments; a Start/other that returns IEnumerator is started as a coroutine.</summary>
		internal static void CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return;
			object r = Invoke(mb, m, null);
			if (r is IEnumerator e && Object.Alive(mb)) StartCoroutine(mb, e);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !Object.Alive(mb)) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, -1);
				if (m == null) continue;
				any = true;
				object r = Invoke(mb, m, Args(m, value));
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
			return any;
		}

		internal static void SendToAll(string name, object value)
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (Object.Alive(go)) Send(go, name, value);
		}

		// ---- lifecycle ----
		/// <summary>A component arrives on (or its object becomes) active: Awake once, then OnEnable if enabled.</summary>
		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour mb) || !Object.Alive(mb)) return;
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				CallMessage(mb, "Awake");
			}
			if (Object.Alive(mb) && mb.m_enabled && mb.gameObject.activeInHierarchy && !mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
		}

		/// <summary>The active state of go's subtree changed in hierarchy.</summary>
		internal static void ActivateTree(GameObject go, bool active)
		{
			if (active && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !Object.Alive(mb)) continue;
				if (active) Awaken(mb);
				else Deactivate(mb);
			}
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) ActivateTree(child.gameObject, active);
		}

		static void Deactivate(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.m_owner == mb) StopCoroutine(co);
			if (mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
		}

		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.m_started || !Object.Alive(mb) || !mb.m_awoken || !mb.m_enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.m_started = true;
				CallMessage(mb, "Start");
			}
		}

		internal static void ForEachRunning(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.m_started || !Object.Alive(mb) || !mb.m_enabled || !mb.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMethod(mb.GetType(), message, 0);
				if (m != null) Invoke(mb, m, null);
			}
		}

		internal static Component ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_transform;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = go;
			t.m_localPosition = old.m_localPosition;
			t.m_localRotation = old.m_localRotation;
			t.m_localScale = old.m_localScale;
			t.m_parent = old.m_parent;
			t.m_children = old.m_children;
			if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
			foreach (Transform c in t.m_children) c.m_parent = t;
			go.m_components[go.m_components.IndexOf(old)] = t;
			go.m_transform = t;
			old.m_destroyed = true;
			return t;
		}

		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.m_children.ToArray())
				foreach (GameObject g in Tree(c.gameObject)) yield return g;
		}

		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			foreach (Component c in go.m_components.ToArray())
				if (Object.Alive(c) && type.IsInstanceOfType(c)) yield return c;
			foreach (Transform t in go.transform.m_children.ToArray())
				foreach (Component c in InChildren(t.gameObject, type, includeInactive)) yield return c;
		}

		// ---- destroy ----
		internal static void ProcessDestroys()
		{
			float now = Time.time;
			var due = pendingDestroy.Where(p => p.Value <= now + 1e-6f).ToList();
			pendingDestroy.RemoveAll(p => p.Value <= now + 1e-6f);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is GameObject go)
			{
				bool wasActive = go.activeInHierarchy;
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb) DestroyBehaviour(mb, wasActive);
				foreach (Component c in go.m_components) c.m_destroyed = true;
				go.transform.m_parent?.m_children.Remove(go.transform);
				go.m_destroyed = true;
				gameObjects.Remove(go);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (comp is MonoBehaviour mb) DestroyBehaviour(mb, comp.gameObject.activeInHierarchy);
				comp.m_destroyed = true;
				comp.gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void DestroyBehaviour(MonoBehaviour mb, bool wasActive)
		{
			if (wasActive) Deactivate(mb);
			foreach (Coroutine co in coroutines.ToArray())
				if (co.m_owner == mb) StopCoroutine(co);
			invokes.RemoveAll(i => i.owner == mb);
			if (mb.m_awoken) CallMessage(mb, "OnDestroy");
			mb.m_destroyed = true;
			behaviours.Remove(mb);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!Object.Alive(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co.m_done) return;
			Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			coroutines.Remove(co);
			foreach (Coroutine w in coroutines.ToArray())
				if (w.m_wait == co && !w.m_done) Advance(w);
		}

		/// <summary>Runs the routine to its next yield and records what it waits for.</summary>
		static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (co.m_done) return;
			if (!more) { Finish(co); return; }
			object w = co.m_routine.Current;
			if (w is IEnumerator nested)
			{
				Coroutine child = StartCoroutine(co.m_owner, nested);
				w = child;
				if (child == null || child.m_done) { co.m_wait = null; co.m_waitFrame = -1; return; }
			}
			co.m_wait = w;
			co.m_waitFrame = Time.frameCount;
			if (w is WaitForSeconds s) co.m_waitUntil = Time.time + s.m_Seconds;
			if (w is Coroutine c && c.m_done) co.m_waitFrame = -1;
		}

		static PropertyInfo IsDoneProperty(object w)
		{
			PropertyInfo p = w.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
			return p != null && p.PropertyType == typeof(bool) ? p : null;
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.m_wait;
			switch (w)
			{
				case WaitForEndOfFrame _:
					return phase == Phase.EndOfFrame;
				case WaitForFixedUpdate _:
					return phase == Phase.FixedUpdate && co.m_waitFrame < Time.frameCount;
				case WaitForSeconds _:
					return phase == Phase.Update && Time.time >= co.m_waitUntil - 1e-6f;
				case Coroutine c:
					return c.m_done && phase == Phase.Update;
			}
			if (phase != Phase.Update) return false;
			if (w != null)
			{
				PropertyInfo p = IsDoneProperty(w);
				if (p != null) return (bool)p.GetValue(w);
			}
			return co.m_waitFrame < Time.frameCount;
		}

		internal static void ResumeCoroutines(Phase phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.m_done || !Object.Alive(co.m_owner)) continue;
				if (Ready(co, phase)) Advance(co);
			}
		}

		internal static void RunInvokes()
		{
			float now = Time.time;
			foreach (InvokeTimer t in invokes.ToArray())
			{
				if (t.due > now + 1e-6f || !invokes.Contains(t)) continue;
				if (!Object.Alive(t.owner)) { invokes.Remove(t); continue; }
				if (t.repeat > 0) t.due += t.repeat;
				else invokes.Remove(t);
				MethodInfo m = FindMethod(t.owner.GetType(), t.method, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called."); continue; }
				object r = Invoke(t.owner, m, null);
				if (r is IEnumerator e && Object.Alive(t.owner)) StartCoroutine(t.owner, e);
			}
		}
	}
}
