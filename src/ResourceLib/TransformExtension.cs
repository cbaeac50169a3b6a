using UnityEngine;

namespace ResourceLib
{
    public static class TransformExtension
    {
        /// <summary>
        /// The first descendant with the name, depth first (as CardDefense.Utils.FindChildR); null when
        /// there is none.
        /// </summary>
        public static Transform FindChildR(this Transform parent, string name)
        {
            return CardDefense.Utils.FindChildR(parent, name);
        }

        /// <summary>
        /// Puts the object under the parent at the parent's origin, unrotated and at scale one.
        /// </summary>
        public static void AddChild(this Transform parent, GameObject child)
        {
            Transform t = child.transform;
            t.parent = parent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }
}
