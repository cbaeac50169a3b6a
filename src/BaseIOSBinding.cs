using UnityEngine;

/// <summary>
/// IOS のベースのクラス -Binding
/// </summary>
public class BaseIOSBinding : BasePlatformBinding
{
    /// <summary>
    /// iOS bindings use only the shared base behavior.
    /// </summary>
    public BaseIOSBinding()
    {
    }
}
