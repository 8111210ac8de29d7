// Stand-in for the Unity engine: yield instructions, Coroutine and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_wait;          // what the routine yielded last
		internal int m_waitFrame;        // frame in which it yielded
		internal float m_waitUntil;      // for WaitForSeconds
		internal bool m_done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public AsyncOperation() { }
		public bool isDone => true;
	}
}
