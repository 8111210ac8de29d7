// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle); nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();

		public static bool Button(Rect position, string text) { return false; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
	}
}
