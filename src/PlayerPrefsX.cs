using UnityEngine;

/// <summary>
/// PlayerPrefs for values PlayerPrefs has no slot for: a long is kept as its decimal text.
/// </summary>
public static class PlayerPrefsX
{
    public static long GetLong(string key, long defaultValue)
    {
        long value;
        string text = PlayerPrefs.GetString(key, null);
        if (text != null && long.TryParse(text, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }
}
