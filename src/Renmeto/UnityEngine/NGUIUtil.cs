/*
 * Static helpers for NGUI widgets and panels in a Unity scene: sizing a widget through its
 * transform scale, reading and changing depth on a UIWidget or UIPanel, finding or creating the
 * UIRoot and UICamera, sizing colliders to the screen as the root measures it, filling in a
 * missing atlas or font, keeping shader-swapped atlas copies under one scene object, raising a
 * panel above all others, assembling button, texture and sprite components, and adding or removing
 * event-trigger delegates. Several methods reach the UIRoot through GetUIRoot, which can add a
 * UIRoot when none exists, so calling them may change the scene. Event helpers funnel their
 * overloads down to the UIEventTrigger overloads, which ensure a trigger BoxCollider before
 * touching the delegate lists.
 */
namespace Renmeto.UnityEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Renmeto.UnityEngine;
    using Renmeto.UnityEngine.Extensions;
    using Renmeto.UnityEngine.NGUI.Extensions;
    using global::UnityEngine;
    using Vector2 = global::UnityEngine.Vector2;
    using Vector3 = global::UnityEngine.Vector3;

    /// <summary>
    /// Holds no per-instance state; the only mutable static is the cached UICamera, and everything
    /// else is looked up from the scene on each call.
    /// </summary>
    public class NGUIUtil
    {
        #region 常數
        /// <summary>
        /// CreateAtlasShader finds its holder object by this exact name through GameObject.Find, so
        /// an object renamed away from it is no longer reused and a new holder is created.
        /// </summary>
        public const string ATLAS_SHADER_COLLECTION_NAME = "_AtlasShaders";
        #endregion

        #region 動態設定原件寬高的實現
        public static void PixelScaling(GameObject go, Vector2 pixelSize) {
            PixelScaling(go, pixelSize.x, pixelSize.y);
        }

        /// <summary>
        /// A null GameObject returns at once; one without a UIWidget passes null on, which the
        /// widget overload ignores.
        /// </summary>
        public static void PixelScaling(GameObject go, float pixelX, float pixelY) {
            if (go == null) return;
            var w = go.GetComponent<UIWidget>();
            PixelScaling(w, pixelX, pixelY);
        }

        public static void PixelScaling(UIWidget w, Vector2 pixelSize) {
            PixelScaling(w, pixelSize.x, pixelSize.y);
        }

        /// <summary>
        /// Scale is chosen so that the widget's own width and height times the scale give the
        /// requested pixel size, rounded to three decimals, with z kept. Example: width 200 and
        /// pixelX 300 give x scale 1.5; width 300 and pixelX 100 give 0.333. A zero width or height
        /// gives a non-finite scale.
        /// </summary>
        public static void PixelScaling(UIWidget w, float pixelX, float pixelY) {
            if (w == null) return;
            w.transform.localScale = new Vector3((float)Math.Round(pixelX / w.width, 3), (float)Math.Round(pixelY / w.height, 3), w.transform.localScale.z);
        }

        #endregion

        #region 取得原件的深度 (內部大部分都會用 Widget, Panel 也支援)
        /// <summary>
        /// A UIWidget wins over a UIPanel when both are present; null means a null GameObject or
        /// neither component.
        /// </summary>
        public static int? ComponentDepth(GameObject go) {
            if (go == null) { return null; }

            var widget = go.GetComponent<UIWidget>();
            if (widget != null) { return widget.depth; }

            var panel = go.GetComponent<UIPanel>();
            if (panel != null) { return panel.depth; }

            return null;
        }

        /// <summary>
        /// Same priority as the getter: only the first component found is changed, and a GameObject
        /// with neither is left alone without notice.
        /// </summary>
        public static void ComponentDepth(GameObject go, int depth) {
            if (go == null) { return; }

            var widget = go.GetComponent<UIWidget>();
            if (widget != null) { widget.depth = depth; return; }

            var panel = go.GetComponent<UIPanel>();
            if (panel != null) { panel.depth = depth; return; }
        }
        #endregion

        #region 調整原件深度(常用於介面跳躍的地方，例如右下選單掉到下層)
        /// <summary>
        /// 調整原件深度(常用於介面跳躍的地方，例如右下選單掉到下層)
        /// </summary>
        /// <returns>True if was changed.</returns>
        public static bool AdjustDepth(GameObject go, int depth) {
            // The GameObject itself is not null-checked. Both branches pass the signed gap (target
            // minus current) as a shift: current 10 and target 4 give -6, and current 4 and target
            // 10 give 6.
            var w = go.GetComponent<UIWidget>();
            int ret = 0;
            var isChanged = false;
            if (w != null) {
                if (w.depth > depth) {
                    ret = NGUITools.AdjustDepth(go, -(w.depth - depth));
                } else {
                    var i = depth - w.depth;
                    ret = NGUITools.AdjustDepth(go, i);
                }
                isChanged = true;
            } else {
                var p = go.GetComponent<UIPanel>();
                if (p != null) {
                    if (p.depth > depth) {
                        ret = NGUITools.AdjustDepth(go, -(p.depth - depth));
                    } else {
                        ret = NGUITools.AdjustDepth(go, depth - p.depth);
                    }
                    isChanged = true;
                }
            }
            // With neither component found, the raw depth is passed as a shift rather than a
            // target and its result is discarded, so the method returns false on this path.
            if (!isChanged) {
                Debug.LogWarning(string.Format("NGUIUtil::AdjustDepth - not found widget on '{0}'", go));
                NGUITools.AdjustDepth(go, depth);
            }
            // True only when NGUITools.AdjustDepth reported a nonzero result for the widget or
            // panel shift.
            return ret != 0;
        }
        #endregion

        #region UIRoot 的實現
        /// <summary>
        /// 取的根 UIRoot (可能存在 2D Toolkit)
        /// </summary>
        /// <returns></returns>
        public static UIRoot GetUIRoot() {
            // The first UIRoot FindObjectOfType returns is used. Without one, a UIRoot is added at
            // the top of the main camera's hierarchy, and a new "Root" object is used only if that
            // add yields null.
            var root = GameObject.FindObjectOfType(typeof(UIRoot)) as UIRoot;
            if (root == null) {
                root = NGUITools.AddMissingComponent<UIRoot>(Camera.main.transform.root.gameObject);
                if (root == null) {
                    root = NGUITools.AddMissingComponent<UIRoot>(new GameObject("Root"));
                }
            }
            return root;
        }
        #endregion

        #region 取得當前活著的 UICamera (複數 UICamera 可能會衝突事件, 通常只會有一個當正在使用)
        /// <summary>
        /// Lookup is lazy and is repeated whenever the cached reference compares null. With several
        /// UICameras, whichever one FindObjectOfType returns is kept until it is destroyed.
        /// </summary>
        private static UICamera _CurrentUICamera; // Rebuild 時就無實體會 Null..因此重新查詢
        public static UICamera CurrentUICamera {
            get {
                if (_CurrentUICamera == null) {
                    _CurrentUICamera = GameObject.FindObjectOfType(typeof(UICamera)) as UICamera;
                }
                return _CurrentUICamera;
            }
        }
        #endregion

        #region 找不到版本的 AppendTo, 直接串進根 (append 串在後方)
        /// <summary>
        /// 把 Transform 串在根上(大部分情況下適用.不知為何已經連結的 Transform .parent != null變不是對的)
        /// </summary>
        public static void AppendToRoot(Transform t) {
            // Null transforms are ignored; otherwise t goes to the AppendTo extension with the
            // transform of the root found or created by GetUIRoot.
            if (t != null) {
                var root = NGUIUtil.GetUIRoot();
                if (root != null) {
                    t.AppendTo(root.transform);
                }
            }
        }

        /// <summary>
        /// 把 GameObject 串在根上
        /// </summary>
        public static void AppendToRoot(GameObject go) {
            if (go != null) {
                AppendToRoot(go.transform);
            }
        }
        #endregion

        #region 取得線上的螢幕大小(透過 Root 找 active height 但為顯示實際的) AND 判斷是否與螢幕同樣大小 - 主要是給 BoxCollider Size 用(貌似挺好用的)
        /// <summary>
        /// Converts the screen size into the root's virtual units by scaling with activeHeight /
        /// Screen.height. Example: activeHeight 540 on a 1920×1080 screen gives scale 0.5 and (960,
        /// 540); a 1001-pixel width gives 500.5, which Ceil raises to 501. Returns zero only when
        /// no root could be obtained.
        /// </summary>
        public static Vector2 GetPrettyScreenVector2() {
            var root = NGUIUtil.GetUIRoot();
            if (root != null) {
                var scale = (float)root.activeHeight / Screen.height;
                return new Vector2(Mathf.Ceil(Screen.width * scale), Mathf.Ceil(Screen.height * scale)); // 2014/6/26 美術須求: Vector2 pretty maybe float error, cance (UnityEngine.Mathf.Ceil)
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Same computation as the Vector2 version; the two-argument Vector3 constructor leaves z
        /// at 0.
        /// </summary>
        public static Vector3 GetPrettyScreenVector3() {
            var root = NGUIUtil.GetUIRoot();
            if (root != null) {
                var scale = (float)root.activeHeight / Screen.height;
                return new Vector3(Mathf.Ceil(Screen.width * scale), Mathf.Ceil(Screen.height * scale)); // 2014/6/26 美術須求: Vector2 pretty maybe float error, cance (UnityEngine.Mathf.Ceil)
            }
            // Vector2.zero converts implicitly to a Vector3 with all components zero.
            return Vector2.zero;
        }

        /// <summary>
        /// 讓 Collider 直接變為最大大小(通常配合 UIDragPanel 使用)
        /// </summary>
        public static void MakePrettyColliderSize(GameObject go) {
            // A 3D collider takes precedence. If one exists but is not a BoxCollider, nothing
            // changes and no 2D collider is checked. A BoxCollider gets z size 0 from the
            // two-argument Vector3. A BoxCollider2D is sized only when there is no 3D collider at
            // all.
            if (go != null) {
                var pretty = GetPrettyScreenVector2();

                Collider c = go.collider;
                if (c != null) {
                    if (c is BoxCollider) {
                        (c as BoxCollider).size = new Vector3(pretty.x, pretty.y);
                    }
                } else {
                    var c2d = go.collider2D;
                    if (c2d != null && c2d is BoxCollider2D) {
                        (c2d as BoxCollider2D).size = pretty;
                    }
                }
            }
        }
        #endregion

        #region Set Default (if is missing)
        /// <summary>
        /// Each SetIfMissing method assigns only into an empty slot and returns true only when it
        /// did assign, so calling it again is harmless.
        /// </summary>
        public static bool SetIfMissingAtlas(UISprite uiSprite, UIAtlas atlas) {
            if (uiSprite != null && uiSprite.atlas == null && atlas != null) {
                uiSprite.atlas = atlas;
                return true;
            }
            return false;
        }

        public static bool SetIfMissingFont(UILabel label, Font font) {
            // A label counts as having a font when either the true-type or the bitmap slot is set,
            // so a label with a bitmap font never also gets a true-type font, and the reverse
            // holds as well.
            if (label != null && font != null && label.trueTypeFont == null && label.bitmapFont == null) {
                label.trueTypeFont = font;
                return true;
            }
            return false;
        }

        public static bool SetIfMissingFont(UILabel label, UIFont font) {
            if (label != null && font != null && label.trueTypeFont == null && label.bitmapFont == null) {
                label.bitmapFont = font;
                return true;
            }
            return false;
        }
        #endregion

        #region Create UIAtlas Shader
        /// <summary>
        /// Loads the atlas by Resources path and hands it to the shader-name overload, which
        /// returns null for an empty shader name; the core overload also returns null when the load
        /// or Shader.Find yields null.
        /// </summary>
        public static UIAtlas CreateAtlasShader(string atlasName, string shaderName) {
            if (!string.IsNullOrEmpty(atlasName)) {
                UIAtlas target = Resources.Load<UIAtlas>(atlasName);
                return CreateAtlasShader(target, shaderName);
            }
            return null;
        }

        public static UIAtlas CreateAtlasShader(UIAtlas target, string shaderName) {
            if (!string.IsNullOrEmpty(shaderName)) {
                Shader s = Shader.Find(shaderName);
                return CreateAtlasShader(target, s);
            }
            return null;
        }

        /// <summary>
        /// Returns one cached copy per atlas and shader pair, held as children of the collection
        /// object. Key example: atlas "UI/Main" with shader "Unlit/Transparent Colored" gives
        /// "UI_Main Unlit_Transparent Colored". A child under the atlas's own unmodified name is
        /// checked first and returned if present, before the derived key is tried.
        /// </summary>
        public static UIAtlas CreateAtlasShader(UIAtlas target, Shader s) {
            if (target != null && s != null) {
                // Collection
                var collection = GameObject.Find(ATLAS_SHADER_COLLECTION_NAME);
                if (collection == null) { collection = new GameObject(ATLAS_SHADER_COLLECTION_NAME); }

                // Unique name
                var findName = target.name.Replace("/", "_") + " " + s.name.Replace("/", "_");

                // Check
                var output = collection.transform.FindChildComponent<UIAtlas>(target.name);
                if (output == null) {
                    output = collection.transform.FindChildComponent<UIAtlas>(findName);
                    // Create or Update
                    if (output == null) {
                        // Only on a cache miss are the atlas and its material cloned; an existing
                        // copy is returned without checking its shader.
                        output = (UIAtlas)GameObject.Instantiate(target);
                        // The material is cloned before the shader is set, so the source atlas's
                        // material keeps its own shader.
                        output.spriteMaterial = (Material)GameObject.Instantiate(target.spriteMaterial);
                        output.spriteMaterial.shader = s;
                        output.name = findName;
                        output.transform.AppendTo(collection.transform);
                    }
                }
                return output;
            }
            return null;
        }
        #endregion

        #region Get max topest UIpanel depth
        public static int FindTopUIPanelDepth() {
            // An empty UIPanel.list leaves int.MinValue, which ForceUIOnTop never treats as higher
            // than any panel depth.
            int ret = int.MinValue;
            var list = UIPanel.list;
            for (int i = 0; i < list.size; i++) {
                var panel = list[i];
                if (ret < panel.depth) {
                    ret = panel.depth;
                }
            }
            return ret;
        }
        #endregion

        #region Force UI On Top
        /// <summary>
        /// Adds a UIPanel if missing, then lifts it only when another depth is strictly higher.
        /// Example: panels at 0, 5 and 3 with this one at 2 move it to 6; a tie at 5 stays a tie.
        /// </summary>
        public static void ForceUIOnTop(GameObject obj) {
            var panel = NGUITools.AddMissingComponent<UIPanel>(obj);
            var topDepth = FindTopUIPanelDepth();
            if (topDepth > panel.depth) {
                panel.depth = topDepth + 1;
            }
        }
        #endregion

        #region Append to fullcollider to transform
        public static UIButton AppendPerfectNGUIButton(Transform trans) {
            return AppendPerfectNGUIButton(trans != null ? trans.gameObject : null);
        }

        /// <summary>
        /// Adds whatever is missing among sound, collider, color tween, sprite and button, keeping
        /// existing components. The sprite resizes the BoxCollider, and the button tints itself and
        /// snaps pixels. The button's state is set to Normal last, after its colors, and null input
        /// returns null.
        /// </summary>
        public static UIButton AppendPerfectNGUIButton(GameObject go) {
            if (go != null) {
                go.AddMissingComponent<UIPlaySound>();
                go.AddMissingComponent<BoxCollider>();
                go.AddMissingComponent<TweenColor>();
                var sp = go.AddMissingComponent<UISprite>(); sp.autoResizeBoxCollider = true;
                var ret = go.AddMissingComponent<UIButton>();
                ret.tweenTarget = go;
                ret.pixelSnap = true;
                ret.DefaultStatusWhiteColor();
                ret.disabledColor = Color.grey;
                ret.state = UIButtonColor.State.Normal;
                return ret;
            }
            return null;
        }

        /// <summary>
        /// An existing UITexture is reused, and NGUITools.AddWidget creates one only when absent.
        /// Null input returns null, and the two-argument overload uses that result directly, so it
        /// needs a non-null GameObject.
        /// </summary>
        public static UITexture AppendPerfectUITexture(GameObject go) {
            UITexture ret = null;
            if (go != null) {
                go.AddMissingComponent<BoxCollider>();
                go.AddMissingComponent<UIPlaySound>();
                go.AddMissingComponent<UIEventListener>();
                ret = go.GetComponent<UITexture>();
                if (ret == null) {
                    ret = NGUITools.AddWidget<UITexture>(go);
                }
                ret.autoResizeBoxCollider = true;
            }
            return ret;
        }

        public static UITexture AppendPerfectUITexture(GameObject go, Texture t) {
            var ut = AppendPerfectUITexture(go);
            ut.mainTexture = t;
            // Pixel-perfect sizing runs only with a texture and no anchors, so anchored layouts
            // keep their anchor-driven size.
            if (ut.mainTexture != null && !ut.isAnchored) { ut.MakePixelPerfect(); }
            return ut;
        }

        /// <summary>
        /// Mirrors AppendPerfectUITexture for UISprite: existing sprite reused, collider
        /// auto-resize enabled, and null in gives null out.
        /// </summary>
        public static UISprite AppendPerfectUISprite(GameObject go) {
            UISprite ret = null;
            if (go != null) {
                go.AddMissingComponent<BoxCollider>();
                go.AddMissingComponent<UIPlaySound>();
                go.AddMissingComponent<UIEventListener>();
                ret = go.GetComponent<UISprite>();
                if (ret == null) {
                    ret = NGUITools.AddWidget<UISprite>(go);
                }
                ret.autoResizeBoxCollider = true;
            }
            return ret;
        }

        public static UISprite AppendPerfectUISprite(GameObject go, UIAtlas atlas, string spriteName) {
            var uiSp = AppendPerfectUISprite(go);
            uiSp.atlas = atlas;
            // The atlas is always assigned, but the sprite name, and with it pixel-perfect sizing,
            // is applied only when the atlas lists that name; otherwise the previous sprite name
            // stays.
            if (uiSp.atlas != null && !string.IsNullOrEmpty(spriteName) && uiSp.atlas.GetListOfSprites().Contains(spriteName)) {
                uiSp.spriteName = spriteName;
                if (!uiSp.isAnchored) { uiSp.MakePixelPerfect(); }
            }
            return uiSp;
        }
        #endregion

        // Event
        #region Add
        public static bool AddEventTrigger(GameObject go, EventTriggerBehavior behavior, EventDelegate.Callback e) {
            if (go == null) { return false; }
            return AddEventTrigger(go, behavior, new EventDelegate(e));
        }
        public static bool AddEventTrigger(GameObject go, EventTriggerBehavior behavior, EventDelegate e) {
            // Unlike the Remove counterpart, this overload creates a UIEventTrigger when the
            // GameObject lacks one.
            if (go == null) { return false; }
            return AddEventTrigger(NGUITools.AddMissingComponent<UIEventTrigger>(go), behavior, e);
        }
        public static bool AddEventTrigger(UIEventTrigger eventTrigger, EventTriggerBehavior behavior, EventDelegate.Callback e) {
            if (eventTrigger == null) { return false; }
            return AddEventTrigger(eventTrigger, behavior, new EventDelegate(e));
        }
        /// <summary>
        /// Enables the trigger and makes sure a trigger BoxCollider exists even when e is null.
        /// Adding returns true only for a new entry; a delegate the list already Contains gives
        /// false, as does any behavior not in the switch.
        /// </summary>
        public static bool AddEventTrigger(UIEventTrigger eventTrigger, EventTriggerBehavior behavior, EventDelegate e) {
            var ret = false;
            if (eventTrigger == null) { return ret; }

            var collider = NGUITools.AddMissingComponent<BoxCollider>(eventTrigger.gameObject);

            eventTrigger.enabled = true;
            collider.isTrigger = true;

            if (e != null) {
                switch (behavior) {
                    case EventTriggerBehavior.Click: if (!eventTrigger.onClick.Contains(e)) { eventTrigger.onClick.Add(e); ret = true; } break;
                    case EventTriggerBehavior.Deselect: if (!eventTrigger.onDeselect.Contains(e)) { eventTrigger.onDeselect.Add(e); ret = true; } break;
                    case EventTriggerBehavior.DoubleClick: if (!eventTrigger.onDoubleClick.Contains(e)) { eventTrigger.onDoubleClick.Add(e); ret = true; } break;
                    case EventTriggerBehavior.HoverOut: if (!eventTrigger.onHoverOut.Contains(e)) { eventTrigger.onHoverOut.Add(e); ret = true; } break;
                    case EventTriggerBehavior.HoverOver: if (!eventTrigger.onHoverOver.Contains(e)) { eventTrigger.onHoverOver.Add(e); ret = true; } break;
                    case EventTriggerBehavior.DragOut: if (!eventTrigger.onDragOut.Contains(e)) { eventTrigger.onDragOut.Add(e); ret = true; } break;
                    case EventTriggerBehavior.DragOver: if (!eventTrigger.onDragOver.Contains(e)) { eventTrigger.onDragOver.Add(e); ret = true; } break;
                    case EventTriggerBehavior.Press: if (!eventTrigger.onPress.Contains(e)) { eventTrigger.onPress.Add(e); ret = true; } break;
                    case EventTriggerBehavior.Release: if (!eventTrigger.onRelease.Contains(e)) { eventTrigger.onRelease.Add(e); ret = true; } break;
                    case EventTriggerBehavior.Select: if (!eventTrigger.onSelect.Contains(e)) { eventTrigger.onSelect.Add(e); ret = true; } break;
                }
            }
            return ret;
        } // AddEventTrigger
        #endregion
        #region Remove
        /// <summary>
        /// The Callback overloads wrap the method in a new EventDelegate, so removal relies on the
        /// list's Contains and Remove matching an equal delegate rather than the same instance.
        /// </summary>
        public static bool RemoveEventTrigger(GameObject go, EventTriggerBehavior behavior, EventDelegate.Callback e) {
            if (go == null) { return false; }
            return RemoveEventTrigger(go, behavior, new EventDelegate(e));
        }

        /// <summary>
        /// Returns false without creating anything when the GameObject has no UIEventTrigger.
        /// </summary>
        public static bool RemoveEventTrigger(GameObject go, EventTriggerBehavior behavior, EventDelegate e) {
            if (go == null) { return false; }
            var eventTrigger = go.GetComponent<UIEventTrigger>();
            if (eventTrigger != null) {
                return RemoveEventTrigger(eventTrigger, behavior, e);
            }
            return false;
        }

        public static bool RemoveEventTrigger(UIEventTrigger eventTrigger, EventTriggerBehavior behavior, EventDelegate.Callback e) {
            return RemoveEventTrigger(eventTrigger, behavior, new EventDelegate(e));
        }
        public static bool RemoveEventTrigger(UIEventTrigger eventTrigger, EventTriggerBehavior behavior, EventDelegate e) {
            var ret = false;
            if (eventTrigger == null) { return ret; }

            // Like the add path, removal still adds a missing collider and enables the trigger; it
            // never disables or strips them.
            var collider = NGUITools.AddMissingComponent<BoxCollider>(eventTrigger.gameObject);

            eventTrigger.enabled = true;
            collider.isTrigger = true;

            if (e != null) {
                switch (behavior) {
                    // The result is Remove's own report, so true means the list actually dropped
                    // the entry.
                    case EventTriggerBehavior.Click: if (eventTrigger.onClick.Contains(e)) { ret = eventTrigger.onClick.Remove(e); } break;
                    case EventTriggerBehavior.Deselect: if (eventTrigger.onDeselect.Contains(e)) { ret = eventTrigger.onDeselect.Remove(e); } break;
                    case EventTriggerBehavior.DoubleClick: if (eventTrigger.onDoubleClick.Contains(e)) { ret = eventTrigger.onDoubleClick.Remove(e); } break;
                    case EventTriggerBehavior.HoverOut: if (eventTrigger.onHoverOut.Contains(e)) { ret = eventTrigger.onHoverOut.Remove(e); } break;
                    case EventTriggerBehavior.HoverOver: if (eventTrigger.onHoverOver.Contains(e)) { ret = eventTrigger.onHoverOver.Remove(e); } break;
                    case EventTriggerBehavior.DragOut: if (eventTrigger.onDragOut.Contains(e)) { ret = eventTrigger.onDragOut.Remove(e); } break;
                    case EventTriggerBehavior.DragOver: if (eventTrigger.onDragOver.Contains(e)) { ret = eventTrigger.onDragOver.Remove(e); } break;
                    case EventTriggerBehavior.Press: if (eventTrigger.onPress.Contains(e)) { ret = eventTrigger.onPress.Remove(e); } break;
                    case EventTriggerBehavior.Release: if (eventTrigger.onRelease.Contains(e)) { ret = eventTrigger.onRelease.Remove(e); } break;
                    case EventTriggerBehavior.Select: if (eventTrigger.onSelect.Contains(e)) { ret = eventTrigger.onSelect.Remove(e); } break;
                }
            }
            return ret;
        } // RemoveEventTrigger

        public static void RemoveAllEventTrigger(GameObject go) {
            if (go == null) { return; }
            RemoveAllEventTrigger(go.GetComponent<UIEventTrigger>());
        }

        /// <summary>
        /// Clears lists by reflection, pairing each EventTriggerBehavior name with a public field
        /// named "on" plus that name, for example Click with onClick. Names with no such field or a
        /// null value are skipped, and each found value's parameterless Clear is invoked. Unlike
        /// the Remove methods, it leaves the collider and enabled flag untouched.
        /// </summary>
        public static void RemoveAllEventTrigger(UIEventTrigger eventTrigger) {
            if (eventTrigger == null) { return; }

            var type = eventTrigger.GetType();
            var names = Enum.GetNames(typeof(EventTriggerBehavior));
            if (names != null) {
                for (int i = 0; i < names.Length; i++) {
                    var fieldName = "on" + names[i];
                    FieldInfo fieldInfo = type.GetField(fieldName);
                    if (fieldInfo != null) {
                        var value = fieldInfo.GetValue(eventTrigger);
                        if (value != null) {
                            var valueType = value.GetType();
                            var methodInfo = valueType.GetMethod("Clear");
                            if (methodInfo != null) { methodInfo.Invoke(value, null); }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
