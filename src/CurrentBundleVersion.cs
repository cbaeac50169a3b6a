/*
 * Holds a fixed version string and a numeric version code.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
	public static readonly string version = "0.1";
	public static readonly int versionCode = 15052010;
}
