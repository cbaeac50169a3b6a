/*
 * Shows a scrollable NGUI list. Init loads or finds the ScrollView, Items grid, Outline and
 * optional ScrollBar parts, and makes the Outline drag the scroll view. Callers fill ItemList and
 * call Reposition, which numbers each item, gives it drag, collider and click handling, moves it
 * into the Grid and sizes the drag area from ViewArea. Clicks go through EventOnSelectItem, which
 * checks canSelectItem, updates the selection and then calls onSelectItem. Reposition hides the
 * scroll view, and the next Update shows it again and resets its position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions; // NGUI
using Renmeto.UnityEngine.NGUI.Extensions;

using AlbeRex;
using System.ComponentModel;

/// <summary>
/// NGUI ScrollView
/// </summary>
public class UIScrollListBox : UIBaseView<UIScrollListBox.Composition>
{
	/// <summary>
	/// Names are used as child object names through ToString. The descriptions are display labels.
	/// </summary>
	public enum Composition
	{
		[Description("夾板")]
		ScrollView,
		[Description("輪廓")]
		Outline,
		[Description("捲條")]
		ScrollBar,
		[Description("物件列")]
		Items,
	}

	public const string RESOURCE_SELF = "Prefabs/ScrollListBox";
	
	public GameObject SelectedItem;

	public Transform Outline
	{
		get
		{
			if (!_IsInitialized)
			{
				Init();
			}
			return transform.Find(Composition.Outline.ToString());
		}
	}

	public UISprite Background
	{
		get
		{
			return this.gameObject.AddMissingComponent<UISprite>();
		}
	}

	public UIScrollView ScrollView
	{
		get
		{
			if (!_IsInitialized)
			{
				Init();
			}
			return _Uiscrollview;
		}
	}

	public UnityEngine.Vector2 ViewArea;
	public UnityEngine.Vector2 ViewPosition;

	public List<GameObject> ItemList;

	/// <summary>
	/// In multi mode a click adds an item, or removes it when AllowMultiSelectSameWillCancel is
	/// set. In single mode SelectList is emptied and only SelectedItem holds the choice.
	/// </summary>
	public bool AllowMultipleSelectStyle;
	public bool AllowMultiSelectSameWillCancel = true;
	private List<GameObject> _selectList = new List<GameObject>();
	public List<GameObject> SelectList
	{
		get
		{
			return _selectList;
		}
	}

	/// <summary>
	/// A one-time request: AttachScrollBar sets it back to false, so Update attaches the bar only
	/// once.
	/// </summary>
	public bool AttachScrollbar = false;
	public bool AutoAdjustGridCell = false;

	public UIGrid Grid;

	protected UIScrollView _Uiscrollview;
	protected UIScrollBar _Uiscrollbar;
	
	/// <summary>
	/// Uses _Uiscrollview without a check, so Init must already have run.
	/// </summary>
	protected override void Update()
	{
		if (AttachScrollbar)
		{
			AttachScrollBar();
		}
		
		if ( this.GetComposition<UIDragScrollView>(Composition.Outline).scrollView == null )
		{
			Debug.LogWarning("Outline lose the drag scroll view");
			this.GetComposition<UIDragScrollView>(Composition.Outline).scrollView = _Uiscrollview;
		}

		// Undoes the Hide at the end of Reposition on the next frame and resets the scroll
		// position to the new content.
		if (!_Uiscrollview.gameObject.activeSelf)
		{
			_Uiscrollview.gameObject.Show();
			_Uiscrollview.ResetPosition();
		}

		base.Update();
	}

	/// <summary>
	/// For example, in multi mode with cancel on, clicking A, then B, then A gives [A], [A,B], [B].
	/// SelectedItem stays A even though A has been removed from the list.
	/// </summary>
	private void EventOnSelectItem(UIItem item)
	{
		if (canSelectItem != null && !canSelectItem(item))
			return;

		this.SelectedItem = item.gameObject;

		if (AllowMultipleSelectStyle)
		{
			if (!SelectList.Contains(item.gameObject))
				SelectList.Add(item.gameObject);
			else if (AllowMultiSelectSameWillCancel)
				SelectList.Remove(item.gameObject);
		}
		else
		{
			SelectList.Clear();
		}

		if (onSelectItem != null)
			onSelectItem(item);
	}

	public override void Init()
	{
		if (ItemList == null)
			ItemList = new List<GameObject>();
		
		Transform t = null;
		string resource = null;

		///// INIT COMPONENT
		//  {
		//      children_1
		//      {
		//			"Items", "Grid"
		//      }
		//      "ScrollView"
		//      "ScrollBar"
		//      "Outline"
		//  }

		resource = Composition.ScrollView.ToString();
		t = LoadResources(resource, RESOURCE_BASE_SCROLLVIEW);

		resource = Composition.Items.ToString();
		//////// find the Grid component
		if (this.Grid == null)
		{
			// If Grid is unset, the Items child of the scroll view is used, or its first child
			// when there is none. An empty scroll view gets a new Items object with a UIGrid,
			// which is parented just below.
			if (t.childCount  > 0 )
			{
				Transform scrollViewTransform = t;
				t = t.Find(resource);
				if (t == null)
					t = scrollViewTransform.GetChild(0);
			}
			else
			{
				t = new GameObject(resource).transform;
				t.gameObject.AddComponent<UIGrid>();
			}

			if (t != null)
				this.Grid = t.GetComponent<UIGrid>();
		}

		_Uiscrollview = this[Composition.ScrollView].GetComponent<UIScrollView>();
		_Uiscrollview.dragEffect = UIScrollView.DragEffect.Momentum;
		_Uiscrollview.disableDragIfFits = true;

		if (this.Grid != null)
		{
			if (this.Grid.transform.parent != this[Composition.ScrollView])
				this.Grid.transform.AppendTo( this[Composition.ScrollView] );
			
			// Every other child of the scroll view is destroyed. Destroy is deferred to the end of
			// the frame, so the enumeration is not disturbed.
			foreach(Transform child in this.Grid.transform.parent)
			{
				if (this.Grid.transform != child.transform)
					GameObject.Destroy(child.gameObject);
			}
			foreach(Transform child in this.Grid.transform)
			{
				if (!ItemList.Contains(child.gameObject))
					ItemList.Add(child.gameObject);
			}
		}

		resource = Composition.Outline.ToString();
		t = LoadResources(resource, RESOURCE_BASE_OUTLINE);
		// Adds a UIWidget at depth 1 if the Outline has none, so DraggableArea can size it.
		if (t.GetComponent<UIWidget>() == null)
		{
			t.gameObject.AddComponent<UIWidget>().depth = 1;
		}

		//     Outline drag scrollview
		this[resource].GetComponent<UIDragScrollView>().scrollView = _Uiscrollview;

		if (AttachScrollbar)
		{
			AttachScrollBar();
		}

		_IsInitialized = true;
	}

	/// <summary>
	/// Loads the ScrollBar part only if it is not already present, and wires it as the horizontal
	/// bar only.
	/// </summary>
	public void AttachScrollBar()
	{
		string resource = Composition.ScrollBar.ToString();
		Transform t = null;
		if (!Contains(resource))
		{
			t = LoadResources(resource, RESOURCE_BASE_SCROLLBAR);
		}
		else
		{
			t = this[resource];
		}
		
		_Uiscrollbar = t.GetComponent<UIScrollBar>();
		_Uiscrollview.horizontalScrollBar = _Uiscrollbar;	
		_Uiscrollview.UpdateScrollbars(true);

		this[resource].gameObject.SetActive(true);

		AttachScrollbar = false;
	}

	/// <summary>
	/// Only deactivates the bar; the scroll view keeps its reference to it.
	/// </summary>
	public void DetachScrollBar()
	{
		string resource = Composition.ScrollBar.ToString();

		Transform t = transform.Find(resource);
		if (t != null)
		{
			t.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Sizes the Outline widget and its collider, and sets the clip size while keeping the clip
	/// centre. For example, (300.7, 200) gives a 300x200 widget, since the cast truncates, and a
	/// clip width of 300.7.
	/// </summary>
	public void DraggableArea(Vector2 vector)
	{
		///   solve drag area in UIPanel
		UIWidget outline = this[Composition.Outline].GetComponent<UIWidget>();
		UIPanel panel = this.GetComposition<UIPanel>(Composition.ScrollView);

		outline.autoResizeBoxCollider = true;
		outline.width = (int)vector.x;
		outline.height = (int)vector.y;
		
		outline.ResizeCollider();

		panel.baseClipRegion = new UnityEngine.Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, vector.x, vector.y ); 
	}

	public void DraggableArea(float x, float y)
	{
		DraggableArea(new Vector2(x,y));
	}

	/// <summary>
	/// Moves the Outline and the clip centre to the same x and y, adding a UIPanel if the
	/// ScrollView part has none.
	/// </summary>
	public void DraggableViewPosition(float x, float y)
	{
		Transform t = null;

		t = transform.Find(Composition.Outline.ToString());
		if (t != null)
		{
			t.localPosition = new UnityEngine.Vector3(x, y, 0);
		}

		t = transform.Find(Composition.ScrollView.ToString());
		if (t != null)
		{
			UIPanel uiPanel = t.gameObject.AddMissingComponent<UIPanel>();
			
			uiPanel.baseClipRegion = new UnityEngine.Vector4(x, y, uiPanel.baseClipRegion.z, uiPanel.baseClipRegion.w);
		}
	}

	public void DraggableViewPosition(UnityEngine.Vector2 vector)
	{
		DraggableViewPosition(vector.x, vector.y);
	}

	/// <summary>
	/// Destroys the listed items and any other children of the grid. If Grid is unset, it is first
	/// searched for among inactive children too.
	/// </summary>
	public override void Clear()
	{
		if (ItemList != null)
		{
			ItemList.ForEach(item => { NGUITools.Destroy(item); });
			ItemList.Clear();
		}
		if (this.Grid == null)
			this.Grid = ComponentExtension.GetComponentInChildren<UIGrid>(base.transform, true);
		if (this.Grid != null)
			this.Grid.transform.ForEachChild(t => NGUITools.Destroy(t.gameObject));
		
		if (SelectList != null)
		{
			SelectList.Clear();
		}
		SelectedItem = null;
	}
	
	/// <summary>
	/// A false result from canSelectItem drops the click entirely: the selection does not change
	/// and onSelectItem is not called.
	/// </summary>
	public delegate bool CanSelectItem(UIItem item);
	public CanSelectItem canSelectItem;

	public delegate void OnSelectItem(UIItem item);
	public OnSelectItem onSelectItem;

	public override void Reposition()
	{
		if (ItemList != null)
		{
			// Removes destroyed entries, which Unity compares equal to null, before numbering.
			ItemList.RemoveAll(item => item == null);
			
			var panel = _Uiscrollview.GetComponent<UIPanel>();
			
			int id = 0;
			int pad = 3;

			ItemList.ForEach( delegate(GameObject item) {
				
				if (item == null)
					return ;
				
				// The id is incremented before use, so names are 1-based and padded to three
				// digits: "001", "012", and then "1000" unchanged, since PadLeft never truncates.
				// ItemId gets the same number.
				item.name = Convert.ToString(id=id+1).PadLeft(pad, '0');
				
				var k = item.GetComponent<UIDragScrollView>();
				if (k == null)
					k = item.AddComponent<UIDragScrollView>();
				
				var b = item.GetComponent<BoxCollider>();
				if (b == null)
					b = item.AddComponent<BoxCollider>();
				
				var c = item.GetComponent<UIItem>();
				if (c == null)
					c = item.AddComponent<UIItem>();
				
				// ContainActions keeps repeated Reposition calls from adding the click handler
				// twice.
				if (!c.ContainActions(UIItem.Trigger.OnClick, new UIItem.DelegateAction(EventOnSelectItem)))
					c.AddAction(UIItem.Trigger.OnClick, new UIItem.DelegateAction(EventOnSelectItem));
				
				c.ItemId = id;
				
				k.scrollView = _Uiscrollview;
				item.transform.AppendTo(this.Grid.transform);
			});
			
			// A ViewArea left at zero gives a zero-size drag area and clip.
			DraggableArea( ViewArea );

			if (_Uiscrollview.verticalScrollBar != null || _Uiscrollview.horizontalScrollBar != null)
			{
				_Uiscrollview.UpdateScrollbars(true);
			}
			
			if (this.Grid != null)
			{
				if (AutoAdjustGridCell)
					this.Grid.AutoAdjustCellAspect();
				
				this.Grid.Reposition();
			}

			panel.cullWhileDragging = true;
			_Uiscrollview.disableDragIfFits = true;
			// Hidden here so that the next Update shows it again and calls ResetPosition.
			_Uiscrollview.gameObject.Hide();
		}
		
		// Cleared even when ItemList is null.
		RepositionNow = false;
	}

	/// <summary>
	/// Adds a UIItem to any item that lacks one, so this also works before Reposition.
	/// </summary>
	public void ForeachItem(System.Action<UIItem>action)
	{
		if (ItemList == null || action == null)
			return ;
		ItemList.ForEach(
			item =>
			{
				action(item.AddMissingComponent<UIItem>());	
			});
			
	}

	/// <summary>
	/// Builds an instance from the prefab at RESOURCE_SELF.
	/// </summary>
	public static UIScrollListBox Create()
	{
		return UnityUtil.Create<UIScrollListBox>(RESOURCE_SELF);
	}
}
