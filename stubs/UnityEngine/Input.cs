// Stand-in for the Unity engine (UnityEngine): Input with no keyboard, mouse or touches (a headless run).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		A = 97,
		B = 98,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}
	}
}
