/*
 * Wraps common GameObject operations so that most of them accept a null object and then do nothing
 * or return null or 0. Creating and looking up children are forwarded to Transform extensions of
 * the same names, and Fetch is the lookup that TryActiveChild relies on. The NGUI depth helpers
 * forward to NGUIUtil, except MaxDepth, which scans UIWidget components itself and uses IsUnder to
 * leave out one subtree. No state is kept between calls.
 */
using System;

using UnityEngine;

namespace Renmeto.UnityEngine.Extensions
{
    /// <summary>
    /// GameObject 的擴充方法
    /// </summary>
    public static class GameObjectExtension
    {
        /// <summary>
        /// 子孫（含自己）中第一個 TComponent
        /// </summary>
        /// <param name="includeInactive">是否包含未啟用的物件</param>
        public static TComponent GetComponentInChildren<TComponent>(this GameObject go, bool includeInactive)
            where TComponent : Component
        {
            // Unity's overloaded == also treats a destroyed object as null, so destroyed objects
            // stop here as well.
            if (go == null)
            {
                return null;
            }
            // Collects every match, including go itself, in Unity's search order, and keeps the
            // first one. An empty array gives null.
            TComponent[] components = go.GetComponentsInChildren<TComponent>(includeInactive);
            return components != null && components.Length > 0 ? components[0] : null;
        }

        /// <summary>
        /// 顯示（啟用物體）
        /// </summary>
        public static void Show(this GameObject go)
        {
            if (go != null)
            {
                // SetActive changes only activeSelf, so the object stays hidden in the scene while
                // any parent is inactive.
                go.SetActive(true);
            }
        }

        /// <summary>
        /// 隱藏（停用物體）
        /// </summary>
        public static void Hide(this GameObject go)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        /// <summary>
        /// 銷毀物體（於這一幀結束時）
        /// </summary>
        public static void Destroy(this GameObject go)
        {
            if (go != null)
            {
                // The global:: prefix is needed because inside this namespace a bare UnityEngine
                // would resolve to Renmeto.UnityEngine. Destroy is deferred, so the object is
                // still found by lookups for the rest of this frame.
                global::UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>
        /// 載入資源 resource 實例化後掛到 go 下，物件以資源名稱命名；資源不存在時傳回 null
        /// </summary>
        public static GameObject AddChild(this GameObject go, string resource)
        {
            // A null go gives a null child, and that becomes a null return.
            Transform child = go != null ? go.transform.AddChild(resource) : null;
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// 同 AddChild，並傳回新物體上的 TComponent（不存在時加上）
        /// </summary>
        public static TComponent AddChild<TComponent>(this GameObject go, string resource)
            where TComponent : Component
        {
            // No null guard is needed here because AddChild already returns null for a null go or
            // a missing resource.
            GameObject child = go.AddChild(resource);
            return child != null ? child.AddMissingComponent<TComponent>() : null;
        }

        /// <summary>
        /// 取得名稱（或 A/B/C 路徑）為 name 的子物體，不存在時建立；可順便加上 BoxCollider
        /// </summary>
        public static GameObject AddNewChild(this GameObject go, string name, bool addCollider = false, bool worldPositionStays = false)
        {
            Transform child = go != null ? go.transform.AddNewChild(name, addCollider, worldPositionStays) : null;
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// 同 AddNewChild，並傳回子物體上的 TComponent（不存在時加上）
        /// </summary>
        public static TComponent AddNewChild<TComponent>(this GameObject go, string name, bool addCollider = false, bool worldPositionStays = false)
            where TComponent : Component
        {
            // The Transform overload does the work and returns the component directly.
            return go != null ? go.transform.AddNewChild<TComponent>(name, addCollider, worldPositionStays) : null;
        }

        /// <summary>
        /// 依 Find 的名稱或路徑取得子物體，找不到時傳回 null
        /// </summary>
        public static GameObject Fetch(this GameObject go, string name)
        {
            if (go != null && !string.IsNullOrEmpty(name))
            {
                // Transform.Find checks direct children, or follows a slash-separated path step by
                // step, and it also finds inactive children.
                Transform child = go.transform.Find(name);
                if (child != null)
                {
                    return child.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// 子物體存在時設定其啟用狀態，不存在時不做任何事
        /// </summary>
        public static void TryActiveChild(this GameObject go, string name, bool active = true)
        {
            // Fetch handles a null go or an empty name, so this only has to check the result.
            GameObject child = go.Fetch(name);
            if (child != null)
            {
                NGUITools.SetActive(child, active);
            }
        }

        /// <summary>
        /// 直接子物體的數量
        /// </summary>
        public static int ChildCount(this GameObject go)
        {
            // Counts direct children only. A null object gives 0.
            return go != null ? go.transform.childCount : 0;
        }

        /// <summary>
        /// 對每個直接子物體執行 action；先取下子物體清單，action 內可以移動或銷毀子物體
        /// </summary>
        public static void ForEachChild(this GameObject go, Action<GameObject> action)
        {
            if (go != null && action != null)
            {
                // The adapter converts each child Transform into its GameObject before calling
                // action.
                go.transform.ForEachChild(child => action(child.gameObject));
            }
        }

        /// <summary>
        /// 移除物體上所有 TComponent
        /// </summary>
        /// <param name="isImmediately">是否立即移除（否則於這一幀結束時移除）</param>
        public static void ClearComponent<TComponent>(this GameObject go, bool isImmediately = false)
            where TComponent : Component
        {
            if (go == null)
            {
                return;
            }
            // GetComponents returns an array, so destroying components inside the loop does not
            // disturb the iteration.
            foreach (TComponent component in go.GetComponents<TComponent>())
            {
                if (isImmediately)
                {
                    global::UnityEngine.Object.DestroyImmediate(component);
                }
                else
                {
                    // Deferred destruction leaves the components findable by GetComponent until
                    // the frame ends.
                    global::UnityEngine.Object.Destroy(component);
                }
            }
        }

        /// <summary>
        /// 物體上 UIWidget 或 UIPanel 的深度，都沒有時傳回 null
        /// </summary>
        public static int? ComponentDepth(this GameObject go)
        {
            // There is no null guard here; go is passed to NGUIUtil as it is.
            return NGUIUtil.ComponentDepth(go);
        }

        /// <summary>
        /// 調整物體（連同子物體）的深度，使物體本身的深度為 depth
        /// </summary>
        /// <returns>是否有改變</returns>
        public static bool AdjustDepth(this GameObject go, int depth)
        {
            return NGUIUtil.AdjustDepth(go, depth);
        }

        /// <summary>
        /// 物體及子孫（含未啟用）中最大的 UIWidget 深度，except 之下的不計；沒有 UIWidget 時傳回 0
        /// </summary>
        public static int MaxDepth(this GameObject go, GameObject except)
        {
            int max = 0;
            // found lets the first widget set max even when its depth is negative. For depths -5
            // and -2 the result is -2. With max starting at 0 alone, a single widget at -5 would
            // give 0.
            bool found = false;
            if (go != null)
            {
                // true includes inactive widgets in the scan.
                foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
                {
                    // A widget sitting on except itself is also skipped, because IsUnder starts
                    // its walk at the widget's own transform.
                    if (IsUnder(widget.transform, except))
                    {
                        continue;
                    }
                    if (!found || widget.depth > max)
                    {
                        max = widget.depth;
                        found = true;
                    }
                }
            }
            // When no widget is counted, 0 is returned, the same value as a real depth of 0.
            return max;
        }

        /// <summary>
        /// Walks from trans up through its parents, trans included. A null ancestor gives false, so
        /// nothing is excluded.
        /// </summary>
        private static bool IsUnder(Transform trans, GameObject ancestor)
        {
            if (ancestor != null)
            {
                for (Transform t = trans; t != null; t = t.parent)
                {
                    if (t == ancestor.transform)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
