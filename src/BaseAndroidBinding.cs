using UnityEngine;

/// <summary>
/// Android を継承しているすべてのクラスから使用する
/// メソッドやフィールドを定義します。
/// </summary>
public class BaseAndroidBinding : BasePlatformBinding
{
    /// <summary>
    /// android 端末から返信を受け取るGameObject 名前を決める定数
    /// </summary>
    public const string BindGameObjectMethodNameInAndroid = "BindGameObject";

    /// <summary>
    /// runOnUiThread メソッド名前
    /// </summary>
    public const string RunOnUIThreadMethodName = "runOnUiThread";

    /// <summary>
    ///　Unity ActivayをAndroidでの場合の値をcacheするフィールド
    /// </summary>
    static AndroidJavaObject msUnityActivity = null;

    /// <summary>
    /// Android で主に使用する Java の Activity
    /// </summary>
    protected static AndroidJavaObject UnityActivity
    {   
        // The activity is fetched only on first access and then reused until ResetUnityActivity
        // clears it.
        get
        {   

            // unity activity がnullの場合
            if (msUnityActivity == null)
            {
                // JNI calls from a thread not attached to the Java VM fail, so the thread is
                // attached before the first lookup.
                AndroidJNI.AttachCurrentThread();
                
                AndroidJavaClass unityPlayer = 
                    new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                msUnityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            } // if.

            return msUnityActivity;
        }
    }

    /// <summary>
    /// Unity Activity 値初期化のためのメソッド.
    /// </summary>
    protected static void ResetUnityActivity()
    {
        // After this, the next read of UnityActivity fetches the current activity again.
        msUnityActivity = null;
    }

    /// <summary>
    /// BindGameObjectMethodNameInAndroidの名前で
    /// AndroidからGameObjectに返信を送る名前を決める。
    /// </summary>
    public override void BindGameObject(string gameObjectName)
    {
        // 継承してバインディングするゲームオブジェクトの名前を設定する
        base.BindGameObject(gameObjectName);

        // Android の Activity に返信を受け取るゲームオブジェクトの名前を設定する
        UnityActivity.Call(BindGameObjectMethodNameInAndroid, gameObjectName);
    }

    /// <summary>
    /// Android の UI スレッドでデリゲートを実行する
    /// </summary>
    /// <param name="delegateMethod">Delegate method.</param>
    protected virtual void CallOnUIThreadInUnityActivity(AndroidJavaRunnable delegateMethod)
    {
        // Android runs the runnable on its UI thread rather than on the Unity thread that calls
        // this method.
        UnityActivity.Call(RunOnUIThreadMethodName, delegateMethod);
    }

    /// <summary>
    /// 끝내
    /// </summary>
    /// <param name='serializeResult'>
    /// シリアライズに結果値
    /// </param>
    public virtual void QuitApplication(string serializeResult)
    {
        Application.Quit();
    }
}
