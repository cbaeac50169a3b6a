using UnityEngine;

public static class TransformUtils
{
    /// <summary>
    /// The child at the path (e.g. "PanelBack/Background") or, failing that, the first descendant
    /// with that name, depth first; null when there is none.
    /// </summary>
    public static Transform FindTransform(this Transform parent, string name)
    {
        if (parent == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        Transform found = parent.Find(name);
        if (found != null)
        {
            return found;
        }
        return CardDefense.Utils.FindChildR(parent, name);
    }

    /// <summary>
    /// The T on the descendant found as FindTransform finds it, else null.
    /// </summary>
    public static T FindComponent<T>(GameObject go, string name) where T : Component
    {
        Transform found = (go != null) ? FindTransform(go.transform, name) : null;
        return (found != null) ? found.GetComponent<T>() : null;
    }

    /// <summary>
    /// Puts the object under the parent, keeping its local position, rotation and scale.
    /// </summary>
    public static void SetParent(GameObject go, Transform parent)
    {
        if (go != null)
        {
            go.transform.SetParent(parent, false);
        }
    }
}
