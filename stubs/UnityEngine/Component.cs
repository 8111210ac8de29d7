// Stand-in for the Unity engine: Component and Behaviour.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public Component() { }

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.m_transform;
		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
		}
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

		internal virtual void ResetEngineState() { }

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (!(this is MonoBehaviour mb) || !Alive(this) || m_gameObject == null || !m_gameObject.activeInHierarchy || !mb.m_awoken) return;
				if (value == mb.m_onEnableCalled) return;
				mb.m_onEnableCalled = value;
				Engine.CallMessage(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
