// Stand-in for UnityEngine's immediate-mode GUI and Gizmos (engine not available here): values are kept, nothing is drawn;
// the host presses a control by its text (GUILayout.HostPress) and the next OnGUI pass answers it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter }

	public partial class GUIStyle
	{
		public TextAnchor alignment;
	}

	public partial class GUISkin
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out GUIStyle style))
				styles[styleName] = style = new GUIStyle();
			return style;
		}
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();

		static GUI()
		{
			EngineHost.OnReset += () =>
			{
				matrix = Matrix4x4.identity;
				skin = new GUISkin();
				GUILayout.pressed = null;
			};
		}
	}

	public static class GUILayout
	{
		internal static string pressed;

		// Host side: the control showing this text is pressed in the next OnGUI pass (the first Button of that
		// text, or that entry of a SelectionGrid).
		public static void HostPress(string text)
		{
			pressed = text;
		}

		// The press is taken by the control it hits.
		static bool Hit(string text)
		{
			if (pressed == null || pressed != text)
				return false;
			pressed = null;
			return true;
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(string style, params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void Space(float pixels)
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return Hit(text);
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			int index = System.Array.IndexOf(texts, pressed);
			return index >= 0 && Hit(texts[index]) ? index : selected;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		static Gizmos()
		{
			EngineHost.OnReset += () => color = Color.white;
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
