/*
 * Helpers that log a message as a warning and return a failure value, false or the type's default,
 * for callers to return directly.
 */
using UnityEngine;

/// <summary>
/// 共通ユーティリティをメソッド
/// </summary>
public class CommonUtil {
    public CommonUtil()
    {
    }

    /// <summary>
    /// Debug.LogWarningの出力後、falseを戻ります。
    /// </summary>
    public static bool ErrorLogBool(string errorLog)
    {
        Debug.LogWarning(errorLog);
        return false;
    }

    /// <summary>
    /// Debug.LogWarningの出力後、既定値を戻します。
    /// </summary>
    public static T ErrorLogObject<T>(string errorLog)
    {
        ErrorLogBool(errorLog);
        return default(T);
    }
}
