// Stand-in for the Unity engine: UnityEngine.Object (fake null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		internal int m_instanceId = s_nextId++;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool ax = Alive(x), ay = Alive(y);
			if (!ax || !ay) return ax == ay;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => Alive(exists);
		public override bool Equals(object other) => other is Object o ? this == o : (other == null && !Alive(this));
		public override int GetHashCode() => m_instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// ---- Destroy ----
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child is not refused: its root is marked instead. Unity applies this only to root
			// objects and warns for a child.
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.gameObjects.ToArray())
			{
				if (!Alive(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_components)
					if (Alive(c) && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		// ---- Instantiate ----
		public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, false, new Pose(position, rotation));
		public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

		internal Object CloneRaw()
		{
			Object o = (Object)MemberwiseClone();
			o.m_instanceId = s_nextId++;
			o.m_destroyed = false;
			return o;
		}
	}

	internal class Pose
	{
		public Vector3 position;
		public Quaternion rotation;
		public Pose(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	internal static partial class Engine
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Pose pose)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// A plain object is copied field by field and shares what its fields reference;
				// Unity copies its serialized fields into new values.
				Object copy = original.CloneRaw();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneHierarchy(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Value is Component comp) RemapFields(comp, map);
			if (parent != null) root.transform.SetParent(parent, worldStays);
			if (pose != null)
			{
				root.transform.position = pose.position;
				root.transform.rotation = pose.rotation;
			}
			ActivateTree(root, true);
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = (GameObject)src.CloneRaw();
			go.m_components = new List<Component>();
			go.m_dontDestroy = false;
			go.m_transform = null;
			gameObjects.Add(go);
			map[src] = go;
			foreach (Component c in src.m_components)
			{
				if (!Object.Alive(c)) continue;
				Component cc = (Component)c.CloneRaw();
				cc.m_gameObject = go;
				cc.ResetEngineState();
				go.m_components.Add(cc);
				if (cc is MonoBehaviour mb) behaviours.Add(mb);
				if (cc is Transform t) go.m_transform = t;
				map[c] = cc;
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cg = CloneHierarchy(child.gameObject, map);
				cg.m_transform.m_parent = go.m_transform;
				go.m_transform.m_children.Add(cg.m_transform);
			}
			return go;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				// Every instance field is copied, private and non-serialized ones included; Unity
				// copies only serialized fields and leaves the rest at their initial values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !f.FieldType.IsClass) continue;
					object v = f.GetValue(c);
					object nv = CloneValue(v, map, 0);
					if (!ReferenceEquals(v, nv)) f.SetValue(c, nv);
				}
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || depth > 8) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (v is Array arr)
			{
				if (arr.Rank != 1) return v;
				Array na = (Array)arr.Clone();
				if (!t.GetElementType().IsPrimitive)
					for (int i = 0; i < na.Length; i++) na.SetValue(CloneValue(na.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CloneValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CloneValue(f.GetValue(copy), map, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
