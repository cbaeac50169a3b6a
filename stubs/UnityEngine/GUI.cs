// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIStyle); nothing is drawn.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		internal GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			if (other != null)
				normal.textColor = other.normal.textColor;
		}

		public GUIStyleState normal { get; } = new GUIStyleState();
	}

	public sealed class GUISkin
	{
		public GUIStyle label { get; } = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
	}

	public class GUILayout
	{
		public static bool Button(Texture image, params GUILayoutOption[] options)
		{
			// Always false, so no click is ever reported, unlike Unity, which returns true when
			// the button is clicked.
			return false;
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}
	}
}
