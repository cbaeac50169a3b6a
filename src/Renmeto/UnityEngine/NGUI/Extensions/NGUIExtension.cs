/*
 * Static extension methods for NGUI widgets, buttons, event triggers, play-animation and
 * play-tween components, grids, tables and rects. The Display helpers assign a texture or sprite
 * and enable the widget. When the widget is not anchored they can make it pixel perfect, they
 * refit a box collider whose size is still one or zero, and they activate the GameObject on
 * success. The click and finish-event helpers wrap a bare callback in a new EventDelegate and pass
 * it to the EventDelegate overload, which rejects null and duplicates and reports whether anything
 * was added. The depth helpers walk the transform tree recursively, adding a fixed offset at each
 * level.
 */
using System;
using UnityEngine;
using System.Linq;
using System.IO;
using Renmeto.UnityEngine.Extensions;
using System.Collections.Generic;


namespace Renmeto.UnityEngine.NGUI.Extensions {
		
	public static class NGUIExtension {
		
		/// <summary>
		/// 顯示一張 Texture
		/// </summary>
		public static bool Display (this UITexture uiTexture, Texture texture, bool autoMakePixelPerfect=true) {
			// Returns false when the widget is null or the assigned texture is null. In the
			// null-texture case the widget stays enabled with no texture, and its GameObject is
			// not activated.
			if (uiTexture != null) {
				uiTexture.enabled = true;
				uiTexture.mainTexture = texture;
				if (uiTexture.mainTexture != null) {
					bool hasBoxCollider = uiTexture.hasBoxCollider;
					BoxCollider bc = null;
					if (hasBoxCollider) {
						uiTexture.autoResizeBoxCollider = true;
						bc = uiTexture.collider as BoxCollider;
					}
					
					// Anchored widgets are skipped because their anchors drive their dimensions.
					if (autoMakePixelPerfect && !uiTexture.isAnchored) {
						uiTexture.MakePixelPerfect();
					}	
					
					if (hasBoxCollider) {
						// A collider still at unit size or zero is treated as never fitted and is
						// resized to the widget. A collider of any other size keeps the size it
						// was given.
						if (bc.size == Vector3.one || bc.size == Vector3.zero) {
							uiTexture.ResizeCollider();
						}
					}
					
					if (!uiTexture.gameObject.activeSelf) {
						NGUITools.SetActive(uiTexture.gameObject, true);	
					}
					
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Null or empty names return false and change nothing. A UITexture loads the name as a
		/// Resources path, and a UISprite uses it as a sprite name only if its atlas lists it. Any
		/// other widget type reports false, and on any failure the widget is disabled. Unlike the
		/// Texture overload, the collider and pixel-perfect steps run even on failure; only
		/// activation waits for success.
		/// </summary>
		public static bool Display (this UIWidget uiWidget, string textureName, bool autoMakePixelPerfect=true) {
			bool success = false;
			if (uiWidget != null && !string.IsNullOrEmpty(textureName)) {
				uiWidget.enabled = true;
				
				if (uiWidget is UITexture) {
					UITexture uiTexture = (UITexture)uiWidget;
					uiTexture.mainTexture  = Resources.Load<Texture>(textureName);
					if (uiTexture.mainTexture == null) {
						uiWidget.enabled = success = false;	
					} else {
						success = true;	
					}
				} else if (uiWidget is UISprite) {
					UISprite uiSprite = (UISprite)uiWidget;
					// Only the last path part is kept, so "Icons/coin" becomes "coin" and
					// "Icons/coin.png" becomes "coin.png", which must match the atlas name
					// exactly.
					textureName = Path.GetFileName(textureName);
					if (uiSprite.atlas != null && uiSprite.atlas.GetListOfSprites().Contains(textureName)) {
						uiSprite.spriteName = textureName;
						success = true;
					} else {
						uiWidget.enabled = success = false;	
					}
				} else {
					success = false;
				}
				
				bool hasBoxCollider = uiWidget.hasBoxCollider;
				BoxCollider bc = null;
				if (hasBoxCollider) {
					uiWidget.autoResizeBoxCollider = true;
					bc = uiWidget.collider as BoxCollider;
				}
				
				if (autoMakePixelPerfect && !uiWidget.isAnchored) {
					uiWidget.MakePixelPerfect();
				}	
				
				if (hasBoxCollider) {
					if (bc.size == Vector3.one || bc.size == Vector3.zero) {
						uiWidget.ResizeCollider();
					}
				}
				
				if (success && !uiWidget.gameObject.activeSelf) {
					NGUITools.SetActive(uiWidget.gameObject, true);	
				}
				
				return success;
			}
			return success;
		}
		
		
		/// <summary>
		/// Returns the widget's width and height without transform scale; see GetScaleWidth for the
		/// scaled value.
		/// </summary>
		public static Vector2 TexturePixelSize(this UIWidget uiWidget) {
			return new Vector2(uiWidget.width, uiWidget.height);
		}

		public static void TexturePixelSize(this UIWidget uiWidget, Vector2 size) {
			// Vector2.zero on an unanchored widget restores its pixel-perfect size. Other sizes
			// are truncated to int, so (120.7, 48.2) gives 120 x 48. An anchored widget given zero
			// takes the else branch and is assigned 0 x 0.
			if (size == Vector2.zero && !uiWidget.isAnchored) {
				uiWidget.MakePixelPerfect();
			} else {
				uiWidget.width = (int) size.x;
				uiWidget.height = (int) size.y;
			}
		}

		public static void PixelScaling (this UIWidget w, float pixelX, float pixelY) {
			NGUIUtil.PixelScaling(w, pixelX, pixelY);
		}
		public static void PixelScaling (this UIWidget w, Vector2 pixelSize) {
			NGUIUtil.PixelScaling(w, pixelSize);
		}

		public static float GetScaleWidth(this UIWidget uiWidget) {
			// Local scale times width, floored: a scale of 0.5 and a width of 101 give 50.
			return Mathf.Floor(uiWidget.transform.localScale.x * uiWidget.width);	
		}
		public static float GetScaleHeight(this UIWidget uiWidget) {
			return Mathf.Floor(uiWidget.transform.localScale.y * uiWidget.height);	
		}

		public static void AutoAdjustDepthOnAllChilds(this UIWidget uiWidget) {
			// Uses the widget's own depth as the start and steps one depth per level.
			uiWidget.AutoAdjustDepthOnAllChilds(uiWidget.depth, 1);	
		}

		public static void AutoAdjustDepthOnAllChilds(this UIWidget uiWidget, int BeginDepth) {
			uiWidget.AutoAdjustDepthOnAllChilds(BeginDepth, 1);	
		}
		
		public static void AutoAdjustDepthOnAllChilds(this UIWidget uiWidget, int BeginDepth, int OfferPerDepth) {
			// Passes to the Component overload below, found on the same GameObject.
			uiWidget.GetComponent<Component>().AutoAdjustDepthOnAllChilds(BeginDepth, OfferPerDepth);	
		}
		
		public static void Resized(this BoxCollider boxCollider, UIWidget uiWidget) {
			// A null widget leaves the collider unchanged.
			if (uiWidget != null) {
				boxCollider.Resized(uiWidget.width, uiWidget.height);
			}
		}

		public static void Resized(this BoxCollider2D c, UIWidget w) {
			// Sets the 2D collider size straight from the widget's width and height; a null widget
			// does nothing.
			if (w != null) {
				c.size = new Vector3(w.width, w.height);	
			}
		}
		
		// 將目標身上所有的 EventTriggerBehavior 項目移除
		public static void RemoveAll(this UIEventTrigger uiEventTrigger) {
			NGUIUtil.RemoveAllEventTrigger(uiEventTrigger);
		}
		
		// 將某一個 EventTriggerBehavior 項目安插在某個行為上
		public static bool Add(this UIEventTrigger uiEventTrigger, EventTriggerBehavior behavior, EventDelegate e) {
			return NGUIUtil.AddEventTrigger(uiEventTrigger, behavior, e);
		}

		public static bool Add(this UIEventTrigger uiEventTrigger, EventTriggerBehavior behavior, EventDelegate.Callback e) {
			return NGUIUtil.AddEventTrigger(uiEventTrigger, behavior, e);
		}

		public static bool Remove (this UIEventTrigger uiEventTrigger, EventTriggerBehavior behavior, EventDelegate.Callback e) {
			return NGUIUtil.RemoveEventTrigger(uiEventTrigger, behavior, e);
		}

		public static bool Remove (this UIEventTrigger uiEventTrigger, EventTriggerBehavior behavior, EventDelegate e) {
			return NGUIUtil.RemoveEventTrigger(uiEventTrigger, behavior, e);
		}

		public static bool RemoveClickEvent(this UIButton uiButton, EventDelegate.Callback del) {
			// A null callback returns false. Otherwise the callback is wrapped and removed by list
			// equality.
			if (del != null) {
				return uiButton.RemoveClickEvent(new EventDelegate(del));
			}
			return false;
		}

		public static bool RemoveClickEvent(this UIButton uiButton, EventDelegate del) {
			// Returns false for null or a delegate not in the list; otherwise returns the result
			// of List.Remove.
			if (del != null && uiButton.onClick.Contains(del)) {
				return uiButton.onClick.Remove(del);	
			}
			return false;
		}

		/// <summary>
		/// pixel 化按鈕
		/// </summary>
		/// <param name="uiButton">UIButton</param>
		public static void MakePerfectSpriteButton(this UIButton uiButton) {
			NGUIUtil.AppendPerfectNGUIButton(uiButton.gameObject);
		}

		public static void DefaultStatusWhiteColor(this UIButton uiButton) {
			// The chained assignment sets all four state colours to white.
			uiButton.defaultColor = uiButton.hover = uiButton.pressed = uiButton.disabledColor = Color.white;
		}

		public static bool AddClickEvent(this UIButton uiButton, EventDelegate.Callback e, bool oneShot = false) {
			// The wrapper is marked oneShot before it goes through the duplicate-checked overload
			// below.
			if (e != null) {
				EventDelegate s = new EventDelegate(e);
				s.oneShot = oneShot;
				return uiButton.AddClickEvent(s);
			}
			return false;
		}

		public static bool AddClickEvent(this UIButton uiButton, EventDelegate e) {
			// Adds only a non-null delegate that is not already present, and only when onClick
			// exists. Unlike ClearClickEvent, this does not create a missing list, so a null list
			// returns false.
			if (e != null && uiButton.onClick != null && !uiButton.onClick.Contains(e)) {
				uiButton.onClick.Add(e);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 根據狀態來進行調整所對應GameObejct的大小
		/// </summary>
		public static void ResizeCollider (this UIButton uiButton) {
			// Does nothing unless there is a 3D or 2D collider, a tween target and a UIBasicSprite
			// on that target. When the target is the button itself, the sprite resizes its own
			// collider. Otherwise the button's collider is sized to the sprite and centred on the
			// target's local position, so a child sprite at (0, 12) moves the centre there. The 3D
			// box collider is checked before the 2D one.
			if (uiButton.collider              != null || 
			    uiButton.GetComponent<Collider2D>() != null) {
				if (uiButton.tweenTarget != null) {
					UIBasicSprite uiSprite = uiButton.tweenTarget.GetComponent<UIBasicSprite>();
					if (uiSprite != null) {
						if (uiButton.tweenTarget == uiButton.gameObject) {
							uiSprite.autoResizeBoxCollider = true;
							uiSprite.ResizeCollider();
							return;							
						} else if (uiButton.collider != null && uiButton.collider is BoxCollider) {
							BoxCollider c = (BoxCollider)uiButton.collider;
							c.Resized(uiSprite);
							c.center = uiButton.tweenTarget.transform.localPosition;	
							return;
						} else if (uiButton.collider2D != null && uiButton.collider2D is BoxCollider2D) {
							BoxCollider2D c = (BoxCollider2D) uiButton.collider2D;
							c.Resized(uiSprite);
							c.center = uiButton.tweenTarget.transform.localPosition;	
							return;
						}
					}
				}
			}
		}

		public static void ClearClickEvent(this UIButton uiButton) {
			// Always leaves an empty list, creating one when null, so later Add calls have a list
			// to use.
			if (uiButton.onClick != null) {
				uiButton.onClick.Clear();
			} else {
				uiButton.onClick = new List<EventDelegate>();
			}
		}

		public static void Play (this UIPlayAnimation uiPlayAnimation, bool forward=true) {
			// resetOnPlay is set before every play so that each play starts from the beginning.
			uiPlayAnimation.resetOnPlay = true;
			uiPlayAnimation.Play(forward, false);
		}

		public static bool AddEventFinish(this UIPlayAnimation playAnim, EventDelegate e) {
			// Adds a BoxCollider to the GameObject if none exists and creates the list if it is
			// null. It then rejects null and duplicate delegates.
			NGUITools.AddMissingComponent<BoxCollider>(playAnim.gameObject);
			if (playAnim.onFinished == null) {
				playAnim.onFinished = new List<EventDelegate>();	
			}
			if (e != null && !playAnim.onFinished.Contains(e)) {
				playAnim.onFinished.Add(e);	
				return true;
			}
			return false;
		}

		public static bool AddEventFinish(this UIPlayAnimation playAnim, EventDelegate.Callback e, bool oneShot = false) {
			if (e != null) {
				EventDelegate s = new EventDelegate(e);
				s.oneShot = oneShot;
				return playAnim.AddEventFinish(s);	
			}
			return false;
		}

		public static void ClearEventFinish (this UIPlayAnimation playAnim) {
			if (playAnim.onFinished != null) {
				playAnim.onFinished.Clear();
			} else {
				playAnim.onFinished = new List<EventDelegate>();
			}
		}

		// 設定一個1:1對應的錨點
		public static void SetPerfectAnchor (this UIRect uiRect, Transform Target) {
			// A null target does nothing. Top and right are tied to the target's far edges
			// (relative 1) and bottom and left to its near edges (relative 0), all with zero
			// offset, so the rect covers the target's bounds.
			if (Target != null) {
				uiRect.SetAnchor(Target);
				uiRect.topAnchor.Set(1, 0);
				uiRect.bottomAnchor.Set(0, 0);
				uiRect.leftAnchor.Set(0, 0);
				uiRect.rightAnchor.Set(1, 0);
				uiRect.ResetAnchors();
			}
		}

		// 設定一個1:1對應的錨點
		public static void SetPerfectAnchor (this UIRect uiRect, GameObject Target) {
            // A null GameObject throws here, because its transform is read before the Transform
            // overload can check for null.
            uiRect.SetPerfectAnchor(Target.transform);
		}

        // 取消錨點
        public static void CancelAnchor(this UIRect uiRect)
        {
            // The typed null local selects the Transform overload of SetAnchor, which clears the
            // anchors; Update then applies the change at once.
            Transform t = null;
            uiRect.SetAnchor(t);
            uiRect.Update();
        }

		public static void AutoAdjustDepthOnAllChilds(this UIPanel uiPanel) {
			uiPanel.AutoAdjustDepthOnAllChilds(uiPanel.depth, 1);	
		}



		public static void AutoAdjustCellWidth(this UIGrid uiGrid, float cellWidthInterval=0) {
			// The cell width becomes the first textured widget's scaled width plus the interval.
			// If no widget is found, the width stays as it was, but repositionNow is still set.
			uiGrid._SearchAppropriateWidget((UIWidget __found)=>{
				uiGrid.cellWidth = __found.GetScaleWidth()+cellWidthInterval;	
			});
			uiGrid.repositionNow = true;	
		}

		public static void AutoAdjustCellHeight(this UIGrid uiGrid, float cellHeightInterval=0) {
			uiGrid._SearchAppropriateWidget((UIWidget __found)=>{
				uiGrid.cellHeight = __found.GetScaleHeight()+cellHeightInterval;	
			});
			uiGrid.repositionNow = true;	
		}

		public static void AutoAdjustCellAspect(this UIGrid uiGrid, float cellWidthInterval=0, float cellHeightInterval=0) {
			uiGrid._SearchAppropriateWidget((UIWidget __found)=>{
				uiGrid.cellWidth = __found.GetScaleWidth()+cellWidthInterval;	
				uiGrid.cellHeight = __found.GetScaleHeight()+cellHeightInterval;	
			});
			uiGrid.repositionNow = true;	
		}

		/// <summary>
		/// Visits children in order, each together with its descendants, including inactive ones.
		/// It calls the action once for the first widget with a non-null mainTexture and then
		/// stops. A null action returns at once.
		/// </summary>
		private static void _SearchAppropriateWidget(this UIWidgetContainer uiGrid, System.Action<UIWidget> onFirstFound) {
			if (onFirstFound == null) {
				return;	
			}
			for (int i = 0;i < uiGrid.transform.childCount;++i) {
				UIWidget[] listUIWidget =  uiGrid.transform.GetChild(i).gameObject.GetComponentsInChildren<UIWidget>(true);
				for (int j = 0;j < listUIWidget.Length;++j) {
					
					if (listUIWidget[j].mainTexture != null) {
						onFirstFound(listUIWidget[j]);
						return;
					}
				}
			}
		}

		/// <summary>
		/// The widget on this object gets BeginDepth, and each level of recursion adds
		/// OfferPerDepth. With 10 and 2, children get 12 and grandchildren 14, and siblings share a
		/// depth. Nodes without a UIWidget are not assigned a depth, but their children are still
		/// visited.
		/// </summary>
		public static void AutoAdjustDepthOnAllChilds(this Component component, int BeginDepth, int OfferPerDepth = 1) {
			// include first component
			if (component.GetComponent<UIWidget>() != null) {
				component.GetComponent<UIWidget>().depth = BeginDepth;
			}
			//for only children below node
			component.transform.ForEachChild((Transform child)=>{
				AutoAdjustDepthOnAllChilds(child, BeginDepth+OfferPerDepth, OfferPerDepth);					
			});
		}

		public static void AutoAdjustDepthOnAllChilds(this GameObject gameObject, int BeginDepth, int OfferPerDepth = 1) {
			// A GameObject without a UIWidget is skipped entirely, children included, unlike the
			// Component overload above.
			UIWidget uiWidget = gameObject.GetComponent<UIWidget>();
			if (uiWidget != null) {
				AutoAdjustDepthOnAllChilds(uiWidget, BeginDepth, OfferPerDepth);	
			}
		}
		
		public static void SpecifyPixelScaled(this Transform trans, UIWidget ReferenceTarget, Vector2 Scaled) {
			// The reference size is the widget's width and height, with z set to 1 for both
			// vectors.
			trans.SpecifyPixelScaled(new Vector3(ReferenceTarget.width, ReferenceTarget.height, 1), new Vector3(Scaled.x, Scaled.y, 1));
		}

		public static void SetAlpha(this GameObject obj, float alpha) {
			// Sets alpha on the object's own UIRect and then on every UIRect found with inactive
			// children included.
			UIRect uiRect = obj.GetComponent<UIRect>();
			if (uiRect != null) {
				uiRect.alpha = alpha;	
			}
			UIRect[] rect = obj.GetComponentsInChildren<UIRect>(true);
			for (int i = 0;i < rect.Length;++i) {
				uiRect = rect[i];
				uiRect.alpha = alpha;
			}
		}
		
		public static float GetAlpha(this GameObject obj) {
			// Reads the first UIRect found, inactive ones included, and returns 1 when there is
			// none.
			UIRect uiRect = GameObjectExtension.GetComponentInChildren<UIRect>(obj, true);
			if (uiRect != null) {
				return uiRect.alpha;	
			}
			return 1;
		}
		
		public static void SetActiveChildren(this GameObject gameObject, bool state) {
			NGUITools.SetActiveChildren(gameObject, state);	
		}
		
		public static void SetActiveChildren(this Transform trans, bool state) {
			NGUITools.SetActiveChildren(trans.gameObject, state);	
		}
		
		
		public static BetterList<Transform> GetChildBetterList(this Transform t, bool includeInactive) {
			// With exactly one container, a UIGrid or UITable supplies its own child list. During
			// that read, hideInactive is temporarily set to the inverse of includeInactive and
			// then restored. With no container or several, direct children are collected, with
			// inactive ones dropped unless includeInactive is true. A single container of another
			// type, or a table with a null list, gives an empty list.
			UIWidgetContainer[] containers = t.GetComponents<UIWidgetContainer>();
			if (containers != null && containers.Length == 1) {
				UIWidgetContainer w = containers[0];
				if (w is UIGrid) {
					UIGrid c = (UIGrid)w;
					bool includeInactiveOld = c.hideInactive;
					c.hideInactive = !includeInactive;
					BetterList<Transform> transChilds = c.GetChildList();
					c.hideInactive = includeInactiveOld;
					return transChilds;
				} else if (w is UITable) {
					UITable c = (UITable) w;
					bool includeInactiveOld = c.hideInactive;
					c.hideInactive = !includeInactive;
					List<Transform> transChilds = c.children;
					c.hideInactive = includeInactiveOld;
					if (transChilds != null) {
						BetterList<Transform> retList = new BetterList<Transform>();
						for (int i = 0;i < transChilds.Count;++i) {
							retList.Add(transChilds[i]);
						}
						return retList;
					}
					
				}
			} else {
				BetterList<Transform> retList = new BetterList<Transform>();
				for (int i = 0;i < t.childCount;++i) {
					Transform child = t.GetChild(i);
					if (includeInactive || (child && NGUITools.GetActive(child.gameObject))) {
						retList.Add(child);
					}
				}
				return retList;
			}
			return new BetterList<Transform> ();
		}
		
		public static void ClearEventFinish(this UIPlayTween tween) {
			// Always leaves an empty list, creating one when null.
			if (tween.onFinished != null) {
				tween.onFinished.Clear();
			} else {
				tween.onFinished = new List<EventDelegate>();
			}
		}

		public static bool AddEventFinish(this UIPlayTween tween, EventDelegate e) {
			// Adds a BoxCollider to the GameObject if none exists and creates the list if it is
			// null. It then rejects null and duplicate delegates.
			NGUITools.AddMissingComponent<BoxCollider>(tween.gameObject);
			if (tween.onFinished == null) {
				tween.onFinished = new List<EventDelegate>();	
			}
			if (e != null && !tween.onFinished.Contains(e)) {
				tween.onFinished.Add(e);	
				return true;
			}
			return false;
		}

		public static bool AddEventFinish(this UIPlayTween tween, EventDelegate.Callback e, bool oneShot = false) {
			if (e != null) {
				EventDelegate s = new EventDelegate(e);
				s.oneShot = oneShot;
				return tween.AddEventFinish(s);	
			}
			return false;
		}


	}
	
}
