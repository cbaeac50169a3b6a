// Stand-in for the Unity engine (UnityEngine.Assertions): the namespace is imported by the scripts but none of its
// members are called; this empty class only makes the namespace exist.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
