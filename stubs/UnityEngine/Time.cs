// Stand-in for the Unity engine (UnityEngine): Time, advanced by a fixed step on every frame the stand-in runs.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's real clock, these advance only per frame run here, from a fixed 1/30 s step.
	/// </summary>
	public static class Time
	{
		internal const float s_Step = 1f / 30f;
		static float s_Time;
		static float s_Real;
		static float s_Delta;
		static float s_Scale = 1f;

		public static float time
		{
			get { return s_Time; }
		}

		public static float deltaTime
		{
			get { return s_Delta; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_Step; }
		}

		public static float fixedDeltaTime
		{
			get { return s_Step; }
		}

		public static float fixedTime
		{
			get { return s_Time; }
		}

		public static float realtimeSinceStartup
		{
			get { return s_Real; }
		}

		public static float timeScale
		{
			get { return s_Scale; }
			set { s_Scale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			s_Real += s_Step;
			s_Delta = s_Step * s_Scale;
			s_Time += s_Delta;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_Real = 0f;
			s_Delta = 0f;
			s_Scale = 1f;
		}
	}
}
