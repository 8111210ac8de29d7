// Stand-in for the Unity engine: Animator and legacy Animation; no clip runs, the last state played is remembered.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	// The animator is in the state last played (Play or a trigger); no time passes in animation, so
	// that state is at its end and never in a transition.
	public class Animator : Behaviour
	{
		private string _state = "";
		private Dictionary<int, object> _parameters = new Dictionary<int, object>();

		public RuntimeAnimatorController runtimeAnimatorController;

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs, unlike string.GetHashCode.
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name)
					hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public void Play(string stateName) { _state = stateName; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state); }

		public bool IsInTransition(int layerIndex) { return false; }

		public void SetTrigger(string name) { _state = name; }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { _parameters[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object value; return _parameters.TryGetValue(id, out value) && (bool)value; }

		public void SetInteger(string name, int value) { _parameters[StringToHash(name)] = value; }

		internal override void ResetEngineState()
		{
			_parameters = new Dictionary<int, object>(_parameters);
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string _name;

		internal AnimatorStateInfo(string name) { _name = name; }

		public float normalizedTime => 1f;

		public bool IsName(string name) { return name == _name; }
	}

	// Legacy animation: a clip ends as it starts, since no time passes in animation.
	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

		public bool isPlaying => false;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!_states.TryGetValue(name, out state))
					_states[name] = state = new AnimationState();
				return state;
			}
		}

		public bool Play(string animation) { return true; }
		public bool IsPlaying(string name) { return false; }
		public void Stop() { }
		public void Rewind() { }
		public void Rewind(string name) { }
		public void Sample() { }

		internal override void ResetEngineState()
		{
			_states = new Dictionary<string, AnimationState>();
		}
	}

	public class AnimationState
	{
		public float speed = 1f;
	}
}
