// Stand-in for the tracking and crash-report SDKs (MATSDK / MobileAppTracking, InMobi, Partytrack,
// Crittercism): they are not rebuilt; every call does nothing.
namespace MATSDK
{
    public static class MATBinding
    {
        public static void Init(string advertiserId, string conversionKey)
        {
        }

        public static void MeasureSession()
        {
        }
    }
}

public static class InMobiAndroid
{
    public static void init(string appId, object additionalParams)
    {
    }
}

public static class Partytrack
{
    public static void start(int appId, string appKey)
    {
    }
}

public static class CrittercismAndroid
{
    public static void Init(string appId)
    {
    }

    public static void SetUsername(string username)
    {
    }
}

public static class CrittercismIOS
{
    public static void SetUsername(string username)
    {
    }
}
