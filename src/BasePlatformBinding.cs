/*
 * Base component that, on Awake, records the name of its GameObject and lets callers run its
 * methods by name through reflection. Awake calls BindCurrentGameObject, which passes
 * gameObject.name to the virtual BindGameObject, so a subclass override already runs during Awake.
 * InvokeVoidMethod and InvokeReturnMethod look the method up on the runtime type; if none matches
 * they log a warning through CommonUtil and return false or null.
 */
using UnityEngine;
using System.Reflection;

/// <summary>
/// プラットフォーム での継承をし、ゲームオブジェクトと共に存在する
/// </summary>
public abstract class BasePlatformBinding : MonoBehaviour
{
    protected BasePlatformBinding()
    {
    }

    protected virtual void Awake()
    {
        // 現在このゲームオブジェクトをバインドする
        BindCurrentGameObject();
    }

    /// <summary>
    /// BindGameObject.
    /// </summary>
    public virtual string BindGameObjectName
    {
        get;
        protected set;
    }

    /// <summary>
    /// ゲームオブジェクトをバインドする
    /// </summary>
    public virtual void BindCurrentGameObject()
    {
        BindGameObject(gameObject.name);
    }

    /// <summary>
    /// BindGameObject.
    /// </summary>
    public virtual void BindGameObject(string gameObjectName)
    {
        Debug.Log("BindGameObject = " + gameObjectName);
        BindGameObjectName = gameObjectName;
    }

    /// <summary>
    /// 戻り値がないメソッド呼び出し
    /// </summary>
    public virtual bool InvokeVoidMethod(string methodName, params object[] parameters)
    {
        // 該当メソッドがない場合
        MethodInfo method = this.GetType().GetMethod(methodName, InvokeBinding);
        // InvokeBinding admits non-public instance methods, so private handlers can be called
        // here.
        if (null == method)
        {
            return CommonUtil.ErrorLogBool("not implement this method = " + methodName);
        }

        // 戻り値がないメソッド呼び出し
        method.Invoke(this, parameters);
        return true;
    }

    /// <summary>
    /// 戻り値があるメソッド呼び出し
    /// </summary>
    public virtual T InvokeReturnMethod<T>(string methodName, params object[] parameters)
    {
        // When the method is missing, the null result casts only to a reference or nullable T.
        return (T)InvokeReturnMethod(methodName, parameters);
    }

    /// <summary>
    /// 戻り値があるメソッド呼び出し
    /// </summary>
    public virtual object InvokeReturnMethod(string methodName, params object[] parameters)
    {
        // 該当メソッドがない場合
        MethodInfo mi = this.GetType().GetMethod(methodName);
        // The lookup above uses default flags, so only public methods are found, unlike
        // InvokeVoidMethod.
        if (null == mi)
        { 
            return CommonUtil.ErrorLogObject<object>("not implement this method = " + methodName);
        }

        // メソッド呼び出し後、結果リターン
        return mi.Invoke(this, parameters);
    }

    /// <summary>
    /// 現在クラスから メソッドを呼び出す設定
    /// </summary>
    protected virtual BindingFlags InvokeBinding
    {
        get
        {
            return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        }
    }
}
