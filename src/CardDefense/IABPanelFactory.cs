/*
 * Picks the store panel prefab path for the current platform by reflection. It looks for a public
 * instance method named "CreatePanel_" plus MainThridPartyPlatformEnum.Current; for UNITY_IPHONE
 * it calls CreatePanel_UNITY_IPHONE, which returns the Android path.
 */
using System.Reflection;

namespace CardDefense
{    
    public class IABPanelFactory
    {
        public const string PanelRootPath = "Game/Store/";
        public const string CreateMethodFormat = "CreatePanel_{0}";

        public virtual string CreatePanel()
        {
            string methodName = string.Format(CreateMethodFormat, MainThridPartyPlatformEnum.Current);
            // Using GetType lets a derived factory add or override these per-platform methods.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public);
            if (method == null)
            {
                Utils.ErrorLog("Can't find " + methodName + " method");
                // Logs the error and returns null when no method matches the platform name.
                return null;
            }
            return method.Invoke(this, null) as string;
        }    

        /// <summary>
        /// iOS uses the same prefab as Android.
        /// </summary>
        public virtual string CreatePanel_UNITY_IPHONE()
        {
            return CreatePanel_UNITY_ANDROID();
        }
    
        public virtual string CreatePanel_UNITY_ANDROID()
        {
            return PanelRootPath + "AndroidIOSIAB/AndroidIOSIABPanel";
        }

        public virtual string CreatePanel_UNITY_EDITOR()
        {
            return PanelRootPath + "UnityEditorIAB/UnityEditorIABPanel";
        }
    }
}
