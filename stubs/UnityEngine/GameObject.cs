// Stand-in for the Unity engine: GameObject (components, active state, tags, Find, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0 }

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_dontDestroy;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Engine.gameObjects.Add(this);
			AddComponent(typeof(Transform));
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted here, whereas Unity throws when the tag is not defined in the tag
		/// manager.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public int layer { get; set; }
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform == null || m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
		public bool CompareTag(string tag) => m_tag == tag;

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			if (before != activeInHierarchy) Engine.ActivateTree(this, value);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType) && m_transform != null)
			{
				if (componentType.IsInstanceOfType(m_transform)) return m_transform;
				return Engine.ReplaceTransform(this, componentType);
			}
			foreach (RequireComponentAttribute req in componentType.GetCustomAttributes(typeof(RequireComponentAttribute), true))
			{
				// Only the first required type is added; Unity also adds the second and third
				// types the attribute names.
				Type rt = req.m_Type0;
				if (rt != null && !rt.IsAbstract && !rt.IsAssignableFrom(componentType) && GetComponent(rt) == null) AddComponent(rt);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is Transform t) m_transform = t;
			if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (Alive(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive) => Engine.InChildren(this, type, includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- static find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.gameObjects.ToArray())
			{
				if (!Alive(go) || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == parts[i]) { t = t.m_parent; i--; }
				if (i < 0 && (!rooted || t == null)) return go;
			}
			return null;
		}
	}
}
