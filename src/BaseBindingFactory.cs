using UnityEngine;
using System.Reflection;

/// <summary>
/// Subclasses declare a non-public instance method per platform, such as CreatePlatform_Android,
/// that takes the creator GameObject and returns a T.
/// </summary>
public class BaseBindingFactory<T>
    where T : class
{
    /// <summary>
    /// プラットフォームにより、インスタンスを生成するメソッドの名前を決めます。
    /// 例えば Android の場合「CreatePlatform_Android」の名前で表現します。
    /// </summary>
    public const string CreateMethodFormat = "CreatePlatform_{0}";

    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public virtual T CreateInstance(GameObject creatorObj)
    {
        // プラットフォームのクラスのインスタンスを生成するメソッド名前
        string methodName = string.Format(CreateMethodFormat, PlatformEnum.Current.ToString());

        // 생성자 메소드를 찾는다. 発見しなければエラーログ表示
        MethodInfo method = GetType().GetMethod(methodName
                                                , BindingFlags.Instance | BindingFlags.NonPublic);

        // メソッドがnullの場合は、Debugログでエラー表示後 null 戻ります。
        if (method == null)
        {
            // An unmatched platform logs a warning and returns null instead of throwing.
            return CommonUtil.ErrorLogObject<T>("Can't find " + methodName + " method");
        } // if.

        // 생성자 메소드를 발견했다면, 생성자 메소드를 호출한다.
        T obj = method.Invoke(this, new object[] {creatorObj} ) as T;

        return obj;
    }
}
