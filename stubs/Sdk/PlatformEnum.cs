// Stand-in for the platform helper that the native-plugin bindings use (PlatformEnum): names the
// device platform. The game is built for Android (see MainThridPartyPlatformEnum), so Current is
// UNITY_ANDROID, the name BaseBindingFactory builds its CreatePlatform_ method names from; IPHONE and
// ANDROID are the names the tracking start-up switches on.
public class PlatformEnum
{
    private PlatformEnum() {}

    public static Type Current
    {
        get
        {
            return Type.UNITY_ANDROID;
        }
    }

    public enum Type
    {
        UNKNOWN,
        IPHONE,
        ANDROID,
        UNITY_IPHONE,
        UNITY_ANDROID
    }
}
