/*
 * Builds and manages an NGUI scroll box made of three child parts. DragOutline is a widget with a
 * collider that forwards drags. ScrollView holds a soft-clipped UIPanel and a UIScrollView.
 * ViewAnchor sits under ScrollView and holds the elements, optionally laid out by a UIGrid or
 * UITable. RenderComposition finds each part by name through the base indexer, creates it if
 * missing, adds the components it needs and caches it in a field. Element edits set RefreshNow.
 * RealRefresh then equips the children, optionally renames them and repositions the layout, and
 * ArrangeOnFinish resets or updates the scroll position. Removed elements are parked under a
 * hidden GarbagePool child instead of being destroyed.
 */
namespace AlbeRex {
	using System;
	using System.Collections.Generic;
	using Renmeto.UnityEngine;
	using Renmeto.UnityEngine.NGUI;
	using Renmeto.UnityEngine.NGUI.Extensions;
	using Renmeto.UnityEngine.Extensions;
	using UnityEngine;
	using AlbeRex;

	public class ExampleScrollViewBox : ExampleBaseComponent {
		/// <summary>
		/// Chooses which NGUI layout component RenderComposition puts on ViewAnchor; None strips
		/// both UIGrid and UITable from it.
		/// </summary>
		public enum Arrangement {
			None,
			NGUIGrid,
			NGUITable,
		}

		/// <summary>
		/// Each value's ToString is used as a child name, except that ViewAnchor is looked up at
		/// the path "ScrollView/ViewAnchor".
		/// </summary>
		public enum Composition {
			DragOutline, ScrollView, ViewAnchor,
		}

		/// <summary>
		/// When true, each element is renamed to its one-based index padded to three digits during
		/// refresh.
		/// </summary>
		public bool NumericNamed = false;
		public Arrangement SpecifyArrangement = Arrangement.NGUIGrid;

		/// <summary>
		/// Cached part transforms, filled lazily by the properties and eagerly by RealStart;
		/// RefreshViews re-renders mViewAnchor every time it runs.
		/// </summary>
		private Transform mScrollView;
		private Transform mDragOutline;
		private Transform mViewAnchor; 
		/// <summary>
		/// Clip size last handled by OnDrawEditorMode, which repositions the layout only when the
		/// current size differs from it.
		/// </summary>
		private Vector2 mCurrentViewSize;
		/// <summary>
		/// Set by ResetPosition and cleared by ArrangeOnFinish, so each request causes exactly one
		/// ResetPosition after the next layout pass.
		/// </summary>
		private bool _ApplyResetPosition;

		[SerializeField]
		private bool _AutoArrangementCell = true;
		[SerializeField]
		private bool _ExtraComponentOnViewChilds = true;


		#region API
		/// <summary>
		/// Depth is read from and written to the ScrollView part; a null ComponentDepth result
		/// reads as 0.
		/// </summary>
		public override int depth {
			get {
				return ScrollView.ComponentDepth () ?? 0;
			}
			set {
				ScrollView.AdjustDepth ( value );
			}
		}

		/// <summary>
		/// Width and height are the z and w of the panel's baseClipRegion. The setter keeps the
		/// centre x,y and sets RefreshNow only on a real change: region (0,0,300,200) set to
		/// (300,400) keeps (0,0) and sets RefreshNow.
		/// </summary>
		public Vector2 ViewSize{
			get {
				Vector4 region = uiScrollPanel.baseClipRegion;
				return new Vector2( region.z, region.w );
			}

			set {
				Vector4 region = uiScrollPanel.baseClipRegion;

				if ( region.z != value.x || region.w != value.y ) {
					RefreshNow = true;
				}
				uiScrollPanel.baseClipRegion = new Vector4( region.x, region.y, value.x, value.y );
			}
		}

		/// <summary>
		/// Looked up on each access; reading ScrollView creates that part if it does not exist yet.
		/// </summary>
		public UIScrollView uiScrollView {
			get {
				return ScrollView.GetComponent<UIScrollView>();
			}
		}
		
		public UIPanel uiScrollPanel {
			get {
				return ScrollView.GetComponent<UIPanel>();
			}
		}

		/// <summary>
		/// Null unless the arrangement is NGUIGrid and ViewAnchor exists; reading ViewAnchor may
		/// create the anchor.
		/// </summary>
		public UIGrid Grid{
			get {
				if ( SpecifyArrangement == Arrangement.NGUIGrid 
				    && ViewAnchor != null ) {
					return ViewAnchor.GetComponent<UIGrid>();
                }
                return null;
			}
		}

		/// <summary>
		/// Null unless the arrangement is NGUITable and ViewAnchor exists.
		/// </summary>
		public UITable Table{
			get {
				if ( SpecifyArrangement == Arrangement.NGUITable 
				    && ViewAnchor != null ) {
					return ViewAnchor.GetComponent<UITable>();
				}
				return null;
			}
		}

		/// <summary>
		/// Excludes inactive children.
		/// </summary>
		public BetterList<Transform> GetElementBetterList() {
			return GetElementBetterList( false );
        }

		/// <summary>
		/// Returns an empty list, not null, when there is no anchor.
		/// </summary>
		public BetterList<Transform> GetElementBetterList( bool includeInactive ) {
			GameObject grp = ViewAnchor;

			if ( grp != null ) {
				return grp.transform.GetChildBetterList( includeInactive );
            }
			return new BetterList<Transform>();
        }

		/// <summary>
		/// Copies the BetterList into a new List.
		/// </summary>
		public List<Transform> GetElementList(bool includeInactive) {
            BetterList<Transform> elements = GetElementBetterList( includeInactive );
			return new List<Transform>( elements.ToArray() );
		}

		/// <summary>
		/// childCount includes inactive children, unlike the parameterless GetElementBetterList.
		/// </summary>
		public int GetElementCount() {
			GameObject grp = ViewAnchor;

			if ( grp != null ) {
				return ViewAnchor.transform.childCount;
			}
			return 0;
		}

		/// <summary>
		/// Both setters set RefreshNow even when the value does not change.
		/// </summary>
		public bool AutoArrangementCell {
			get {
				return _AutoArrangementCell;
			}

			set {
				_AutoArrangementCell = value;
				RefreshNow = true;
			}
		}

		public bool ExtraComponentOnViewChilds {
			get {
				return _ExtraComponentOnViewChilds;
			}

			set {
				_ExtraComponentOnViewChilds = value;
				RefreshNow = true;
			}
		}

		/// <summary>
		/// The bare name "ViewAnchor" is redirected to "ScrollView/ViewAnchor" because the anchor
		/// is nested under ScrollView. Other names, including the full path that RenderComposition
		/// passes, reach the base indexer unchanged.
		/// </summary>
		public override Transform this[ string name] {
			get {
				if ( Composition.ViewAnchor.ToString() == name ) {
					name = Composition.ScrollView.ToString() + "/" + name;
				}
				return base[ name ];
			}

			set {
				if ( Composition.ViewAnchor.ToString() == name ) {
					name = Composition.ScrollView.ToString() + "/" + name;
				}
				base[ name ] = value;
			}
		}

		/// <summary>
		/// Applies the same redirect to the key's ToString, so Composition.ViewAnchor can be passed
		/// directly.
		/// </summary>
		public override Transform this[ object target] {
			get {
				string name = target.ToString();
				if( Composition.ViewAnchor.ToString() == name ) {
					name = Composition.ScrollView.ToString() + "/" + name;
				}
				
				return base[ name ];
			}
			
			set {
				string name = target.ToString();
				
				if( Composition.ViewAnchor.ToString() == name ) {
					name = Composition.ScrollView.ToString() + "/" + name;
				}
				
				base[ name ] = value;
			}
		}

		public void SetAllElementActive(bool s) {
			GameObject grp = ViewAnchor;
			
			if ( grp != null ) {
				NGUITools.SetActiveChildren( grp, s );
			}
		}

		/// <summary>
		/// Returns false for a null GameObject.
		/// </summary>
		public bool AddElement(GameObject go) {
			if ( go != null ) {
				return AddElement( go.transform );
			}
			return false;
		}

		/// <summary>
		/// Returns true only when the element is reparented under ViewAnchor. An element that is
		/// already a child is left alone and yields false.
		/// </summary>
		public bool AddElement(Transform element) {
			if ( element != null 
				&& ViewAnchor.transform.ContainChild( element ) == false ) { 

				( element ).AppendTo( ViewAnchor.transform );
				RefreshNow = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Out-of-range or negative indexes return null instead of throwing.
		/// </summary>
		public Transform GetElement(int idx) {
			if ( ViewAnchor != null 
				&& idx >= 0 && idx < ViewAnchor.transform.childCount ) {
				return ViewAnchor.transform.GetChild( idx );
			}
			return null;
		}

		/// <summary>
		/// Uses Transform.Find under the anchor; a null or empty name returns null.
		/// </summary>
		public Transform GetElement( string name ) {
			if ( ViewAnchor != null 
				&& string.IsNullOrEmpty( name ) == false ) { 
				return ViewAnchor.transform.Find( name );
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the element was detached from the anchor. It is then parked in
		/// GarbagePool rather than destroyed.
		/// </summary>
		public bool RemoveElement(Transform element) {
			if ( element != null ) {
				GameObject grp = ViewAnchor;
				
				if ( grp != null 
					&& grp.transform.Remove( element ) ) {
					
					moveToGarbagePool( element );
					RefreshNow = true;
					element = null;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With isImmediately false, children can still be attached after ClearChilds returns. Any
		/// that remain are moved to GarbagePool and RefreshNow is set. The return value is whatever
		/// ClearChilds reports.
		/// </summary>
		public int RemoveAllElement() {
			GameObject grp = ViewAnchor;
			
			if ( grp != null ) {
				int len = 0;

				len = grp.transform.ClearChilds( isImmediately:false );
				int childs = grp.transform.childCount; 

				if ( childs > 0 ) {
					grp.transform.ForEachChild( c => { moveToGarbagePool( c ); } );
				
					RefreshNow = true;
				}
				return len;
			}
			return 0;
		}

		/// <summary>
		/// Children without TComponent give the predicate null, so the predicate must accept null.
		/// </summary>
		public TComponent FindElement<TComponent>(Predicate<TComponent> predicate) 
			where TComponent : Component {

			if ( predicate != null ) { 
				Transform trans = FindElement( t => predicate( t.GetComponent<TComponent>() ) ); 
				if ( trans != null ) {
					return trans.GetComponent<TComponent>();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first match in child order, or null when the predicate or anchor is missing.
		/// </summary>
		public Transform FindElement(Predicate<Transform> predicate) {
			if ( predicate != null ) {
				if ( ViewAnchor == null ) {
					return null;
                }
				
				for ( int i = 0; i < ViewAnchor.transform.childCount; i++ ) {
					Transform child = ViewAnchor.transform.GetChild( i ); 

					if ( predicate( child ) ) {
						return child;
                    }
				}
			}
			return null;
		}

		/// <summary>
		/// Returns an empty list for a null predicate but null when there is no anchor, so callers
		/// must handle both.
		/// </summary>
		public List<Transform> FindAllElement(Predicate<Transform> predicate) {
			List<Transform> results = new List<Transform>();

			if ( predicate != null ) {
				if ( ViewAnchor == null ) {
					return null;
                }
				
				for ( int i = 0; i < ViewAnchor.transform.childCount; i++ ) {
					Transform child = ViewAnchor.transform.GetChild( i ); 

					if ( predicate( child ) ) {
						results.Add( child );
                    }
				}
			}
			return results;
		}

		public override void Clear() {
			RemoveAllElement();
        }

        /// <summary>
        /// A null comparer does nothing. NGUIGrid stores the comparer for Custom sorting, applied
        /// at the next reposition. NGUITable sorts its children list at once. None only sets
        /// RefreshNow without changing order.
        /// </summary>
        public void Sort(BetterList<Transform>.CompareFunc comparer) {
            if (comparer!=null) {
                switch (SpecifyArrangement) {
                    case Arrangement.NGUIGrid:
                        if (Grid!=null) {
                            Grid.sorting = UIGrid.Sorting.Custom;
                            Grid.onCustomSort = comparer;
                            RefreshNow = true;
                        }
                        break;
                    case Arrangement.NGUITable:
                        if (Table!=null) {
                            Table.sorting = UITable.Sorting.Custom;

                            Table.children.Sort( (left,right) => {
                                return comparer(left,right);
                                } );
                            RefreshNow = true;
                        }
                        break;
                    default:
                        GameObject grp = ViewAnchor;
                        if (grp!=null) {
                            RefreshNow = true;
                        }
                        break;
                } //end switch
            }
        }

		/// <summary>
		/// Returns early until ScrollView is cached. It re-renders ViewAnchor so layout components
		/// match SpecifyArrangement, and does layout work only when the anchor has children.
		/// </summary>
		public void RefreshViews() {
			if ( mScrollView == null ) {
				return;
            }

			mViewAnchor = RenderComposition( Composition.ViewAnchor );
			if ( mViewAnchor != null ) {

				if ( mViewAnchor.childCount > 0 ) { 
					if ( SpecifyArrangement == Arrangement.NGUIGrid ) {
						if ( AutoArrangementCell ) {
							Grid.AutoAdjustCellAspect();
						}

						// Horizontal scrolling places top pivots at y = clip height and bottom
						// pivots at y = -height; for example, clip height 200 with TopLeft gives y
						// 200. Vertical scrolling places left pivots at x = -width and right
						// pivots at x = width. Centre pivots keep their position.
						switch ( uiScrollView.movement ) {
						case UIScrollView.Movement.Horizontal :
							switch ( Grid.pivot ) {
							case UIWidget.Pivot.TopLeft:
							case UIWidget.Pivot.Top:
							case UIWidget.Pivot.TopRight:
								Grid.transform.localPosition = new Vector3(
									Grid.transform.localPosition.x,
									uiScrollPanel.baseClipRegion.w,
									Grid.transform.localPosition.z);
								break;
							case UIWidget.Pivot.BottomLeft:
							case UIWidget.Pivot.Bottom:
							case UIWidget.Pivot.BottomRight:
								Grid.transform.localPosition = new Vector3(
									Grid.transform.localPosition.x,
									-uiScrollPanel.baseClipRegion.w,
									Grid.transform.localPosition.z);
								break;
							default: 
								break;  
							}
							break;
						case UIScrollView.Movement.Vertical :
							switch ( Grid.pivot ) {
							case UIWidget.Pivot.TopLeft:
							case UIWidget.Pivot.Left:
							case UIWidget.Pivot.BottomLeft:
								Grid.transform.localPosition = new Vector3(
									-uiScrollPanel.baseClipRegion.z,
									Grid.transform.localPosition.y,
									Grid.transform.localPosition.z);
								break;
							case UIWidget.Pivot.TopRight:
							case UIWidget.Pivot.Right:
							case UIWidget.Pivot.BottomRight:
								Grid.transform.localPosition = new Vector3(
									uiScrollPanel.baseClipRegion.z,
									Grid.transform.localPosition.y,
									Grid.transform.localPosition.z);
								break;
							default: 
								break;  
							}
							break;
						}

						// Adds ArrangeOnFinish to the reposition callback, so the scroll position
						// is adjusted after the grid lays out.
						Grid.onReposition = ( UIGrid.OnReposition )
							Grid.onReposition.CombineDistinctDelegate( 
								new UIGrid.OnReposition( ArrangeOnFinish ) );
						Grid.Reposition();
					} else if ( SpecifyArrangement == Arrangement.NGUITable ) {
						Table.onReposition = ( UITable.OnReposition )
							Table.onReposition.CombineDistinctDelegate( 
								new UITable.OnReposition( ArrangeOnFinish ) );
						Table.Reposition();
					}
				}
			}
		}

		/// <summary>
		/// Only sets the flag; the actual reset happens in ArrangeOnFinish after the next layout
		/// pass.
		/// </summary>
		public void ResetPosition() {
			_ApplyResetPosition = true;

			RefreshNow = true;
		}

		/// <summary>
		/// Re-anchors the drag outline to the scroll view; it does nothing until both parts are
		/// cached.
		/// </summary>
		public void ResetDragOutlineAnchorFollowScrollView() {
			if ( mDragOutline != null && mScrollView != null ) {
				mDragOutline.GetComponent<UIWidget>().autoResizeBoxCollider = true;

				mDragOutline.GetComponent<UIWidget>()
					.SetPerfectAnchor( mScrollView );
			}
		}

		/// <summary>
		/// Renders every part, creating any that are missing and re-applying their component
		/// settings.
		/// </summary>
		public void ResetRenderCompositions() {
			Composition[] comps = EnumUtils.GetEnumValues<Composition>();

			for ( int i = 0; i < comps.Length; i++ ) { 
				RenderComposition( comps[ i ] );
			}
		}

		/// <summary>
		/// Instantiates the box from the given resource through UnityUtil.Create.
		/// </summary>
		public static ExampleScrollViewBox Create( string resource ) {
			return UnityUtil.Create<ExampleScrollViewBox>( resource );
		}
		#endregion
			

		#region Auto Generated Loose Coupling Property
		/// <summary>
		/// The three part properties cache on first access and return null only if rendering gave
		/// no transform.
		/// </summary>
		public GameObject DragOutline {
			get {
				if ( mDragOutline == null ) {
					mDragOutline = RenderComposition( Composition.DragOutline );
				}
				return mDragOutline != null ? mDragOutline.gameObject : null;
			}
		}

		public GameObject ScrollView { 
			get {
				if ( mScrollView == null ) {
					mScrollView = RenderComposition( Composition.ScrollView );
				}

				return mScrollView != null ? mScrollView.gameObject : null;
			}
		}
		
		public GameObject ViewAnchor { 
			get {
				if ( mViewAnchor == null ) {
					mViewAnchor = RenderComposition( Composition.ViewAnchor );
				}

				return mViewAnchor != null ? mViewAnchor.gameObject : null;
			}
		}
		#endregion
		/// <summary>
		/// Obtained through AddNewChild with the name "GarbagePool" on every access.
		/// </summary>
		protected Transform GarbagePool {
			get {
				return transform.AddNewChild( "GarbagePool", worldPositionStays:true );
			}
		}

		#region NGUI processing method
		/// <summary>
		/// Called after a grid or table reposition. It uses ResetPosition once after a
		/// ResetPosition request, and otherwise UpdatePosition.
		/// </summary>
		void ArrangeOnFinish () {
			GameObject grp = ViewAnchor;
			if ( grp != null ) {
				if ( _ApplyResetPosition ) {
					uiScrollView.ResetPosition();
					_ApplyResetPosition = false;
				} else {
					uiScrollView.UpdatePosition();
				}
			}
		}

		/// <summary>
		/// Hides the pool before reparenting, so parked elements stop being shown.
		/// </summary>
		private void moveToGarbagePool(Transform t) { 
			if ( t != null ) {
				if ( GarbagePool.gameObject.activeInHierarchy ) {
					GarbagePool.gameObject.Hide();
				}

				t.AppendTo( GarbagePool );
            }
        }
		#endregion



		/// <summary>
		/// Gives each anchor child a collider, an event listener and a UIDragScrollView bound to
		/// this scroll view, so dragging an element scrolls the box.
		/// </summary>
		protected void CorrectExtraComponentOnChilds( ) {
			if ( mViewAnchor != null 
				&& mViewAnchor.childCount > 0 ) {

                for( int i=0; i<mViewAnchor.childCount; i++) {
                    Transform child = mViewAnchor.GetChild(i);

					NGUITools.AddMissingComponent<BoxCollider>( child.gameObject );
					NGUITools.AddMissingComponent<UIEventListener>( child.gameObject );
					NGUITools.AddMissingComponent<UIDragScrollView>( child.gameObject )
						.scrollView = mScrollView.GetComponent<UIScrollView>();
                }
            }
		}
		#region Unity behaviour
		/// <summary>
		/// ScrollView is rendered first because DragOutline is anchored to it and ViewAnchor lives
		/// under it.
		/// </summary>
		protected override void RealStart () {
			mScrollView = RenderComposition( Composition.ScrollView );
			mDragOutline = RenderComposition( Composition.DragOutline );
			mViewAnchor = RenderComposition( Composition.ViewAnchor );

			mDragOutline.GetComponent<UIWidget>().SetPerfectAnchor( mScrollView );
			
			mDragOutline.GetComponent<UIDragScrollView>().scrollView = 
				mScrollView.GetComponent<UIScrollView>();
		}

		/// <summary>
		/// Children are equipped and renamed before RefreshViews lays them out.
		/// </summary>
		protected override void RealRefresh () {
			if ( _ExtraComponentOnViewChilds ) {
				CorrectExtraComponentOnChilds();
            }
			FilterNamedHandle();

			RefreshViews();
		}

		/// <summary>
		/// Runs in the editor; it initialises first if needed and repositions only when the clip
		/// size changed since the last call.
		/// </summary>
		protected override void OnDrawEditorMode () {
			if( !IsInitialized )
			{
				Init ();
			}
			
			Vector2 newViewSize = ViewSize;
			
			switch ( SpecifyArrangement ) {
			case Arrangement.NGUIGrid :
				if ( Grid != null 
				    && mCurrentViewSize != newViewSize ) {
					
					// The pivot is set to its vertical opposite and then back, ending on the
					// original value before Reposition runs.
					UIWidget.Pivot currPivot = Grid.pivot;
					
					switch ( currPivot ) {
					case UIWidget.Pivot.Top: 
						Grid.pivot = UIWidget.Pivot.Bottom; 
						break;
					case UIWidget.Pivot.TopLeft: 
						Grid.pivot = UIWidget.Pivot.BottomLeft; 
						break;
					case UIWidget.Pivot.TopRight: 
						Grid.pivot = UIWidget.Pivot.BottomRight; 
						break; 
						
					case UIWidget.Pivot.Bottom: 
						Grid.pivot = UIWidget.Pivot.Top; 
						break; 
					case UIWidget.Pivot.BottomLeft: 
						Grid.pivot = UIWidget.Pivot.TopLeft; 
						break; 
					case UIWidget.Pivot.BottomRight: 
						Grid.pivot = UIWidget.Pivot.TopRight; 
						break; 
					}
				
					Grid.pivot = currPivot;
					// Assignment, not combination, so ArrangeOnFinish becomes the only reposition
					// callback.
					Grid.onReposition = new UIGrid.OnReposition( ArrangeOnFinish );
					
					mCurrentViewSize = newViewSize;
					Grid.Reposition();
				}
				break;
			case Arrangement.NGUITable :
				if ( Table != null 
				    && mCurrentViewSize != newViewSize ) {
					
					// The direction is flipped between Up and Down and then restored before
					// Reposition runs.
					UITable.Direction currDirection = Table.direction;
					
					switch ( currDirection ) {
					case UITable.Direction.Down:
						Table.direction = UITable.Direction.Up; 
						break;
					case UITable.Direction.Up: 
						Table.direction = UITable.Direction.Down; 
						break;
                    default:
                        break;
					}
				
					Table.direction = currDirection;
					Table.onReposition = new UITable.OnReposition( ArrangeOnFinish );
					
					mCurrentViewSize = newViewSize;
					Table.Reposition();
				}
				break;
			}
		}
		#endregion

		#region private

		/// <summary>
		/// Renames every anchor child in order through FilterNumericNamed; nothing is renamed
		/// unless NumericNamed is set.
		/// </summary>
		private void FilterNamedHandle() {
			GameObject grp = ViewAnchor;

			if ( grp != null ) {
				string fString;
				int wLen = ViewAnchor.ChildCount().ToString().Length;

				for ( int i = 0; i < ViewAnchor.ChildCount(); i++ ) {
					Transform child = grp.transform.GetChild( i );  
					
					fString = FilterNumericNamed( child, i, wLen );
				}
			}
		}
		
		/// <summary>
		/// Index 0 gives "001" and index 11 gives "012". Index 1233 gives "1234", because PadLeft
		/// never truncates. Returns null when renaming is off or the transform is null.
		/// </summary>
		private string FilterNumericNamed(Transform trans, int idx, int wLen) {
			string fString = null;
			if ( NumericNamed && trans != null ) {
				
				fString = ( idx + 1 ).ToString().PadLeft( 3, '0' );
				
				trans.name = fString;
			}
			
			return fString;
		}

		/// <summary>
		/// Produces "ScrollView/ViewAnchor", the path the indexer and RenderComposition use for the
		/// anchor.
		/// </summary>
		private string GetFullViewAnchorPath() {
			return Composition.ScrollView.ToString()
				+ "/" + Composition.ViewAnchor.ToString();
		}
	
		/// <summary>
		/// Finds the part by name or creates it, then adds any missing components and applies its
		/// settings. It returns the part's transform.
		/// </summary>
		private Transform RenderComposition( Composition comp ) {
			string name = null;
			Transform render = null;
	
			switch ( comp ) 
			{
			case Composition.DragOutline :
				{
					name = comp.ToString();
					render = this[ name ];
					if ( render == null ) {
						render = transform.AddNewChild( name, worldPositionStays:true );
					}
	
					UIWidget widget = NGUITools.AddMissingComponent<UIWidget>( render.gameObject );
					// A depth of zero or less is raised to 1; a positive depth is kept.
					if ( widget.depth <= 0 ) {
						widget.depth = 1;
					}
					widget.autoResizeBoxCollider = true;
					
					NGUITools.AddMissingComponent<UIDragScrollView>( render.gameObject ); 
					NGUITools.AddMissingComponent<BoxCollider>( render.gameObject );
				}
				break;
			case Composition.ScrollView :
				{
					name = comp.ToString();
					render = this[ name ];
					if ( render == null ) {
						render = transform.AddNewChild( name, worldPositionStays:true );
					}
	
					UIScrollView sView = NGUITools.AddMissingComponent<UIScrollView> ( render.gameObject );
					// Dragging is disabled when the content already fits inside the clip region.
					sView.disableDragIfFits = true;

					UIPanel panel = NGUITools.AddMissingComponent<UIPanel>( render.gameObject );
					panel.clipping = UIDrawCall.Clipping.SoftClip;
					if ( panel.depth <= 0 ) {
						panel.depth = 1;
					}
				}
				break;
			case Composition.ViewAnchor :
				{
					name = GetFullViewAnchorPath();
					render = this[ name ];
					if ( render == null ) {
						render = transform.AddNewChild( name, worldPositionStays:true );
					}

					//clear all component to arrangement view position
					if ( SpecifyArrangement == Arrangement.None ) {
						render.ClearComponent<UIGrid>();
						render.ClearComponent<UITable>();
                    }
                    else if ( SpecifyArrangement == Arrangement.NGUIGrid ) {
						UIGrid grid = NGUITools.AddMissingComponent<UIGrid>( render.gameObject );
						// Keeps the laid-out content within the panel.
						grid.keepWithinPanel = true;

					} else if ( SpecifyArrangement == Arrangement.NGUITable ) {
						UITable table = NGUITools.AddMissingComponent<UITable>( render.gameObject );
						table.keepWithinPanel = true;
					}
				}
				break;
			}
	
			return render;
		}
		 
		#endregion
	}
}
