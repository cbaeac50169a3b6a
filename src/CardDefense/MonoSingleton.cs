using UnityEngine;

namespace CardDefense
{
/// <generic>MonoSingleton</generic>
/// <description>
/// Inherit from this base class to create a singleton.
/// e.g. public class MyClassName : MonoSingleton<MyClassName> {}
/// </description>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T mInstance;

	/// <summary>
	/// Access singleton instance through this propriety.
	/// </summary>
    public static T Instance
	{
        get
        {
				// ReferenceEquals skips Unity's overloaded null check, so a destroyed instance is
				// still returned rather than looked up again.
				if (object.ReferenceEquals(mInstance, null))
				{
					// Falls back to a scene search only on first use; the result stays null if no
					// object of type T is active.
					mInstance = FindObjectOfType(typeof(T)) as T;
                }

            return mInstance;
        }
    }

	protected MonoSingleton()
	{
	}
	
	static MonoSingleton()
	{
	}

	//should not be override anywhere.
	public void Init()
	{	
		if (mInstance == null)
		{
			mInstance = FindObjectOfType(typeof(T)) as T;
		}
	}
	
	/// <summary>
	/// The first registered instance wins; later calls are logged as duplicates and ignored.
	/// </summary>
	public void Init(T newInstance)
	{
		if (mInstance != null)
		{
			Debug.LogError(string.Format("{0} duplicated.", this));
			return;
		}
		
		mInstance = newInstance;
	}

    /// <summary>
    /// Is there any instance yet for the singleton?
    /// </summary>
    /// <returns><c>true</c>, if the singleton still does not have an instance, <c>false</c> otherwise.</returns>
	public static bool IsNull()
	{
		return mInstance == null;
	}

    /// <summary>
    /// Called by Unity when the game is shutting down. Clears the stored instance.
    /// </summary>
	protected virtual void OnApplicationQuit()
	{
        // Cleared so the static reference does not outlive the scene when play stops.
        mInstance = null;
	}
}
}
