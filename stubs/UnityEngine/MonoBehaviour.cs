// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke) driven by StandInPlayer.
using System.Collections;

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

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (c.m_owner == this && c.m_routine == routine) Engine.StopCoroutine(c);
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this) Engine.StopCoroutine(routine);
		}
		// Stops only coroutines started by name, and the code starts none by name.
		public void StopCoroutine(string methodName) { }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (c.m_owner == this) Engine.StopCoroutine(c);
		}

		// ---- Invoke ----
		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, due = Time.time + time, repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
	}
}
