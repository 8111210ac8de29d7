// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke) driven by StandInPlayer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_onEnableCalled;

		public MonoBehaviour() { }

		internal override void ResetEngineState()
		{
			m_awoken = false;
			m_started = false;
			m_onEnableCalled = false;
		}

		public static void print(object message) => Debug.Log(message);

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? -1 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (c.m_owner == this && c.m_routine == routine) Engine.StopCoroutine(c);
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this) Engine.StopCoroutine(routine);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (c.m_owner == this && c.m_methodName == methodName) Engine.StopCoroutine(c);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (c.m_owner == this) Engine.StopCoroutine(c);
		}

		// ---- Invoke ----
		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, due = Time.time + time, repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking() => Engine.invokes.Any(i => i.owner == this);
		public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.method == methodName);
	}
}
