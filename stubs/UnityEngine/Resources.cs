// Stand-in for the Unity engine: Resources (data files from the Resources folder beside the assemblies) and TextAsset.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes = new byte[0];
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public static class Resources
	{
		static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name);
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || systemTypeInstance == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			if (systemTypeInstance == typeof(Object) || typeof(Component).IsAssignableFrom(systemTypeInstance)
				|| systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(TextAsset) || systemTypeInstance.IsAbstract)
				return null;
			// With no matching file, any other type still gets a new blank instance here, while
			// Unity returns null for an asset it cannot find.
			Object blank = (Object)Activator.CreateInstance(systemTypeInstance, true);
			blank.name = Path.GetFileName(path);
			return blank;
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
