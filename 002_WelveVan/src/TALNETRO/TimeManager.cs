using System;
using System.Collections;
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Runs timers (coroutines) for objects that are not behaviours themselves, waits on animators,
	/// and checks the connection. Lives on its own object that survives scene loads.
	/// </summary>
	public class TimeManager : MonoBehaviour
	{
		private static TimeManager _instance;

		public static TimeManager Instance
		{
			get
			{
				// Reuses an instance already in the scene before creating one.
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(TimeManager)) as TimeManager;

					if (_instance == null)
					{
						var timeManager = new GameObject("TimeManager");
						_instance = timeManager.AddComponent<TimeManager>();
						DontDestroyOnLoad(timeManager);
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Runs the timer as a coroutine of this object.
		/// </summary>
		public void AddTimer(IEnumerator timer)
		{
			StartCoroutine(timer);
		}

		/// <summary>
		/// Stops the timer if it is the enumerator that AddTimer started; another instance of the same
		/// method stops nothing, as with StopCoroutine.
		/// </summary>
		public void StopTimer(IEnumerator timer)
		{
			StopCoroutine(timer);
		}

		/// <summary>
		/// Calls callback once the animator has reached the state stateName on its base layer; with
		/// waitForEnd, once that state has also played to its end. The wait also ends when the
		/// animator rests at the end of another state with no transition under way, since nothing
		/// will then carry it to stateName, and when the animator is destroyed.
		/// </summary>
		public void AnimatorDelayed(Animator animator, string stateName, Action callback, bool waitForEnd = false)
		{
			StartCoroutine(WaitForAnimator(animator, stateName, callback, waitForEnd));
		}

		/// <summary>
		/// Answers callback with whether the network can be reached, within timeout seconds. The
		/// address is only logged: the device's reachability is the answer, so no outside address is
		/// contacted.
		/// </summary>
		public void StartPing(Action<bool> callback, float timeout, string address)
		{
			StartCoroutine(Ping(callback, timeout, address));
		}

		private IEnumerator WaitForAnimator(Animator animator, string stateName, Action callback, bool waitForEnd)
		{
			// One frame first, so a state played or a parameter set just before the call has taken
			// effect.
			yield return null;
			while (animator != null)
			{
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				bool atEnd = info.normalizedTime >= 1f && !animator.IsInTransition(0);
				if (info.IsName(stateName))
				{
					if (!waitForEnd || atEnd)
					{
						break;
					}
				}
				else if (atEnd)
				{
					break;
				}
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		private IEnumerator Ping(Action<bool> callback, float timeout, string address)
		{
			PlatformDebugConsole.Print("TimeManager.StartPing " + address + " timeout " + timeout);
			yield return null;
			bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
			if (callback != null)
			{
				callback(reachable);
			}
		}
	}
}
