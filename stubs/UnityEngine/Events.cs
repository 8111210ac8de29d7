// Stand-in for the Unity engine: UnityEvent and UnityAction (UnityEngine.Events), with real invocation lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[System.Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<UnityAction> _calls = new List<UnityAction>();

		public void RemoveAllListeners() { _calls.Clear(); }
	}

	[System.Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { _calls.Add(call); }

		// A copy is walked, so a listener may add or remove listeners while the event runs.
		public void Invoke()
		{
			foreach (UnityAction call in _calls.ToArray())
				call();
		}
	}
}
