/*
 * Holds the app's bundle identifier, read-only, and its version string, assignable, as statics.
 */
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using CardDefense;

public class SimpleBundleVersion
{
    public static readonly string bundleIdentifier = "com.tw.rennotra.yokaimames.android";
    public static string version = "1.0.2_15121550";
}
