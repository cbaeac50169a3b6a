/*
 * Extension methods that reparent, build and query objects in the Unity hierarchy. Most of them
 * return early or return null when the receiver or an argument is null. Reparenting goes through
 * AppendTo, which AddChild and AddNewChild both reuse, so new children keep their own local pose
 * under the new parent instead of their world pose. Bulk work over children (ForEachChild,
 * ClearChilds) first copies the direct children into a list with GetChilds, so callbacks or
 * destroy calls that detach children do not change the set being walked.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Renmeto.UnityEngine.NGUI.Extensions;

namespace Renmeto.UnityEngine.Extensions
{
    /// <summary>
    /// Component、Transform、BoxCollider 的擴充方法
    /// </summary>
    public static class ComponentExtension
    {
        /// <summary>
        /// 子孫（含自己）中第一個 TComponent
        /// </summary>
        /// <param name="includeInactive">是否包含未啟用的物件</param>
        public static TComponent GetComponentInChildren<TComponent>(this Component component, bool includeInactive)
            where TComponent : Component
        {
            // A destroyed component also compares equal to null through Unity's overloaded
            // equality, so null is returned here before gameObject is touched.
            if (component == null)
            {
                return null;
            }
            return GameObjectExtension.GetComponentInChildren<TComponent>(component.gameObject, includeInactive);
        }

        /// <summary>
        /// 銷毀元件所在的遊戲物體
        /// </summary>
        public static void Destroy(this Component component)
        {
            if (component != null)
            {
                // This is the GameObject extension, so the whole object is removed, not only this
                // component.
                component.gameObject.Destroy();
            }
        }

        /// <summary>
        /// 碰撞框的大小設為 width x height（厚度為 0）
        /// </summary>
        public static void Resized(this BoxCollider boxCollider, float width, float height)
        {
            if (boxCollider != null)
            {
                // The two-argument Vector3 constructor leaves z at 0, so the collider has no
                // depth; width 200 and height 80 give size (200, 80, 0).
                boxCollider.size = new Vector3(width, height);
            }
        }

        /// <summary>
        /// 掛到 target 下，保留原本的區域位置、旋轉與縮放
        /// </summary>
        public static void AppendTo(this Transform trans, Transform target)
        {
            // Nothing happens when trans or target is null, or when target is already the parent,
            // so the current local pose is left untouched.
            if (trans != null && target != null && trans.parent != target)
            {
                Vector3 pos = trans.localPosition;
                Quaternion rot = trans.localRotation;
                Vector3 scale = trans.localScale;
                // Assigning parent keeps the world pose, so the local values are put back to keep
                // the same offsets under the new parent.
                trans.parent = target;
                trans.localPosition = pos;
                trans.localRotation = rot;
                trans.localScale = scale;
            }
        }

        /// <summary>
        /// 區域位置歸零、旋轉歸零、縮放為 1
        /// </summary>
        public static void Reset(this Transform trans)
        {
            // There is no null guard here, so callers must pass a live Transform.
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }

        /// <summary>
        /// 以同一比例設定縮放（z 不變）
        /// </summary>
        public static void Zoom(this Transform trans, float scale)
        {
            // Zoom(2) sets the x and y scale to 2 and keeps the current z scale.
            trans.Zoom(scale, scale);
        }

        /// <summary>
        /// 設定 x、y 的縮放（z 不變）
        /// </summary>
        public static void Zoom(this Transform trans, float x, float y)
        {
            trans.localScale = new Vector3(x, y, trans.localScale.z);
        }

        /// <summary>
        /// 設定縮放，使大小為 reference 的物件顯示為 scaled 的大小
        /// </summary>
        public static void SpecifyPixelScaled(this Transform trans, Vector3 reference, Vector3 scaled)
        {
            // Each axis is scaled divided by reference: reference (100, 50, 1) and scaled (200,
            // 25, 1) give a scale of (2, 0.5, 1). Reference components must be non-zero, because
            // float division by zero yields infinity or NaN rather than an exception.
            trans.localScale = new Vector3(scaled.x / reference.x, scaled.y / reference.y, scaled.z / reference.z);
        }

        /// <summary>
        /// 載入資源 resource 實例化後掛到 trans 下，物件以資源名稱命名；資源不存在時傳回 null
        /// </summary>
        public static Transform AddChild(this Transform trans, string resource)
        {
            if (trans == null || string.IsNullOrEmpty(resource))
            {
                return null;
            }
            // Resources.Load returns null when there is no GameObject asset at that path, and that
            // null becomes the result.
            GameObject prefab = Resources.Load<GameObject>(resource);
            return prefab != null ? trans.AddChild(prefab.transform) : null;
        }

        /// <summary>
        /// 實例化 prefab 後掛到 trans 下，物件以 prefab 名稱命名；prefab 為 null 時傳回 null
        /// </summary>
        public static Transform AddChild(this Transform trans, Transform prefab)
        {
            if (trans == null || prefab == null)
            {
                return null;
            }
            // Instantiate clones the whole prefab hierarchy; the clone would otherwise carry
            // Unity's "(Clone)" name suffix, so it is renamed to the prefab's name.
            GameObject go = (GameObject)global::UnityEngine.Object.Instantiate(prefab.gameObject);
            go.name = prefab.name;
            // The clone starts with no parent, so AppendTo always reparents it and keeps the
            // prefab's own local position, rotation and scale under trans.
            go.transform.AppendTo(trans);
            return go.transform;
        }

        /// <summary>
        /// 取得名稱（或 A/B/C 路徑）為 name 的子物體，不存在時建立；可順便加上 BoxCollider
        /// </summary>
        /// <param name="name">子物體名稱或路徑</param>
        /// <param name="addCollider">是否加上 BoxCollider</param>
        /// <param name="worldPositionStays">新建的子物體是否保留世界座標（否則區域座標歸零）</param>
        public static Transform AddNewChild(this Transform trans, string name, bool addCollider = false, bool worldPositionStays = false)
        {
            if (trans == null)
            {
                return null;
            }
            Transform child = trans;
            // Each segment from splitting name on UnityDefined.SEPARATORS is one level of the
            // path; empty segments are dropped, so a null or empty name yields no steps.
            foreach (string childName in (name ?? string.Empty).Split(UnityDefined.SEPARATORS, StringSplitOptions.RemoveEmptyEntries))
            {
                // Existing children at each level are reused, so only the missing levels are
                // created.
                Transform found = child.Find(childName);
                if (found == null)
                {
                    found = new GameObject(childName).transform;
                    // The new child takes its parent's layer, so layer masks treat it like its
                    // parent.
                    found.gameObject.layer = child.gameObject.layer;
                    if (worldPositionStays)
                    {
                        // Assigning parent directly keeps the world pose; the new object was
                        // created at the world origin, so its local values become the inverse of
                        // the parent's transform.
                        found.parent = child;
                    }
                    else
                    {
                        // AppendTo restores the new object's zero local position, identity
                        // rotation and unit scale after parenting, so it sits exactly at the
                        // parent's origin.
                        found.AppendTo(child);
                    }
                }
                child = found;
            }
            // No segment was walked, as with a null or empty name, so null is returned instead of
            // trans itself.
            if (child == trans)
            {
                return null;
            }
            if (addCollider)
            {
                // The collider goes on the final child of the path only, not on intermediate
                // levels created along the way.
                child.gameObject.AddMissingComponent<BoxCollider>();
            }
            return child;
        }

        /// <summary>
        /// 同 AddNewChild，並傳回子物體上的 TComponent（不存在時加上）
        /// </summary>
        public static TComponent AddNewChild<TComponent>(this Transform trans, string name, bool addCollider = false, bool worldPositionStays = false)
            where TComponent : Component
        {
            Transform child = trans.AddNewChild(name, addCollider, worldPositionStays);
            // Yields null whenever AddNewChild does, including for a null trans or an empty name.
            return child != null ? child.gameObject.AddMissingComponent<TComponent>() : null;
        }

        /// <summary>
        /// 依 Find 的名稱或路徑取得子物體上的 TComponent，找不到時傳回 null
        /// </summary>
        public static TComponent FindChildComponent<TComponent>(this Transform trans, string name)
        {
            if (trans != null && !string.IsNullOrEmpty(name))
            {
                // Unlike AddNewChild, the whole name goes to Find, and nothing is created when no
                // child matches.
                Transform child = trans.Find(name);
                if (child != null)
                {
                    return child.GetComponent<TComponent>();
                }
            }
            // TComponent has no Component constraint here, so the fallback is default(TComponent),
            // which is null for reference types.
            return default(TComponent);
        }

        /// <summary>
        /// 在所有子孫中（深度優先）找名為 name 的物體，找不到時傳回 null
        /// </summary>
        public static Transform SearchChild(this Transform trans, string name)
        {
            if (trans == null)
            {
                return null;
            }
            return CardDefense.Utils.FindChildR(trans, name);
        }

        /// <summary>
        /// 第一個子物體，沒有時傳回 null
        /// </summary>
        public static Transform FirstOrDefault(this Transform trans)
        {
            // GetChild(0) is the first child in sibling order, not in any layout order.
            return trans != null && trans.childCount > 0 ? trans.GetChild(0) : null;
        }

        /// <summary>
        /// 對每個直接子物體執行 action；先取下子物體清單，action 內可以移動或銷毀子物體
        /// </summary>
        public static void ForEachChild(this Transform trans, Action<Transform> action)
        {
            if (trans == null || action == null)
            {
                return;
            }
            // The children are copied before the loop starts, so an action that reparents or
            // destroys a child does not shift the indices of those still to be visited.
            foreach (Transform child in GetChilds(trans))
            {
                action(child);
            }
        }

        /// <summary>
        /// child 是否為 trans 的直接子物體
        /// </summary>
        public static bool ContainChild(this Transform trans, Transform child)
        {
            // Only the direct parent is compared, so a grandchild gives false.
            return trans != null && child != null && child.parent == trans;
        }

        /// <summary>
        /// 將直接子物體 child 移出（移到場景根），child 不是直接子物體時傳回 false
        /// </summary>
        public static bool Remove(this Transform trans, Transform child)
        {
            if (trans.ContainChild(child))
            {
                // Setting parent to null moves child to the scene root and keeps its world pose.
                child.parent = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 銷毀所有直接子物體，傳回銷毀的數量
        /// </summary>
        /// <param name="isImmediately">是否立即銷毀（否則於這一幀結束時銷毀，子物體暫時仍掛在原處）</param>
        public static int ClearChilds(this Transform trans, bool isImmediately = false)
        {
            if (trans == null)
            {
                return 0;
            }
            // The list is taken first because DestroyImmediate detaches children at once, which
            // would shift indices during a walk over childCount.
            List<Transform> childs = GetChilds(trans);
            foreach (Transform child in childs)
            {
                if (isImmediately)
                {
                    global::UnityEngine.Object.DestroyImmediate(child.gameObject);
                }
                else
                {
                    global::UnityEngine.Object.Destroy(child.gameObject);
                }
            }
            // The count is taken from the snapshot, so three children give 3 in either destroy
            // mode.
            return childs.Count;
        }

        /// <summary>
        /// 移除物體上所有 TComponent
        /// </summary>
        public static void ClearComponent<TComponent>(this Transform trans, bool isImmediately = false)
            where TComponent : Component
        {
            if (trans != null)
            {
                trans.gameObject.ClearComponent<TComponent>(isImmediately);
            }
        }

        /// <summary>
        /// 直接子物體的清單（只含啟用中的物體，依 UIGrid / UITable 的排列順序）
        /// </summary>
        public static BetterList<Transform> GetChildBetterList(this Transform trans)
        {
            return trans.GetChildBetterList(false);
        }

        /// <summary>
        /// child 在排列（GetChildBetterList）中的位置：-1 為第一個、1 為最後一個、0 為中間；
        /// child 不在清單中或清單少於兩個時傳回 null
        /// </summary>
        public static int? GetChildShiftPoint(this Transform trans, Transform child)
        {
            if (trans == null || child == null)
            {
                return null;
            }
            BetterList<Transform> childs = trans.GetChildBetterList();
            // Fewer than two entries cannot have separate first and last positions, so null is
            // returned.
            if (childs == null || childs.size < 2)
            {
                return null;
            }
            for (int i = 0; i < childs.size; i++)
            {
                if (childs[i] == child)
                {
                    // With the list A, B, C: A gives -1, C gives 1 and B gives 0.
                    if (i == 0)
                    {
                        return -1;
                    }
                    if (i == childs.size - 1)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            // Reached when child is not in the list.
            return null;
        }

        /// <summary>
        /// Builds a snapshot of the direct children in sibling order; later hierarchy changes do
        /// not alter the returned list.
        /// </summary>
        private static List<Transform> GetChilds(Transform trans)
        {
            List<Transform> childs = new List<Transform>();
            for (int i = 0; i < trans.childCount; i++)
            {
                childs.Add(trans.GetChild(i));
            }
            return childs;
        }
    }
}
