/*
 * Reports the current platform. Current always returns UNITY_ANDROID, and the private constructor
 * prevents creating instances.
 */
using UnityEngine;

namespace CardDefense{
public class MainThridPartyPlatformEnum
{
    private MainThridPartyPlatformEnum () {}
    
    public static Type Current
    {
        get
        {
            return Type.UNITY_ANDROID;
        }
    }
    
    public enum Type : byte{
            UNITY_EDITOR,   // 0
            UNITY_IPHONE,   // 1
            UNITY_ANDROID,    // 2
        NONE
    }
}
}
