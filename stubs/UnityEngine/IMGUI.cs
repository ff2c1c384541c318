// Stand-in for Unity's immediate-mode GUI, which only ProgrammingUIOld uses and the start never mounts:
// it draws nothing, buttons are never pressed and text fields return the text they are given.
namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }

		public void SetPixels(Color[] colors) { }
		public void Apply() { }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; } = new GUIStyleState();
		public GUIStyleState focused { get; } = new GUIStyleState();

		/// <summary>
		/// Always 0 in this stub; Unity gives the height the content needs at that width.
		/// </summary>
		public float CalcHeight(GUIContent content, float width) { return 0; }
	}

	public class GUISkin : Object
	{
		public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
	}

	public class GUIContent
	{
		public GUIContent(string text) { }
	}

	public sealed class GUILayoutOption { }

	public class Event
	{
		/// <summary>
		/// One fixed event whose isKey is always false; in Unity, current is the event being
		/// processed.
		/// </summary>
		public static Event current { get; } = new Event();

		public bool isKey { get; }
		public KeyCode keyCode { get; }
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; }
		public static bool enabled { get; set; } = true;

		public static string TextField(Rect position, string text, int maxLength) { return text; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
		public static void EndScrollView() { }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, GUIStyle style) { return false; }
		public static void Label(string text, GUIStyle style) { }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
	}
}
