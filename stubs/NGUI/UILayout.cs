// Stand-in for NGUI (UIGrid, UITable, UIScrollView, UIDragScrollView, UIDraggableCamera,
// UICenterOnChild, SpringPanel): grids and tables lay out their children in order; scroll views
// and springs move transforms; no input is read.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
	}

	public enum Sorting
	{
		Custom = 4,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;
	public bool hideInactive = false;
	public bool keepWithinPanel = false;
	public bool repositionNow = false;
	public OnReposition onReposition;
	public BetterList<Transform>.CompareFunc onCustomSort;

	/// <summary>The children in layout order: inactive ones left out when hideInactive is set.</summary>
	public BetterList<Transform> GetChildList()
	{
		var list = new BetterList<Transform>();
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t && t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorting == Sorting.Custom && onCustomSort != null && list.size > 1)
		{
			var sorted = new List<Transform>(list);
			var cmp = onCustomSort;
			sorted.Sort((a, b) => cmp(a, b));
			list.Clear();
			foreach (var t in sorted) list.Add(t);
		}
		return list;
	}

	/// <summary>Puts the transform under the grid and lays the grid out again.</summary>
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		if (trans.parent != transform) trans.parent = transform;
		ResetPosition(GetChildList());
	}

	/// <summary>Takes the transform out of the layout (it stays a child) and lays out the rest.</summary>
	public bool RemoveChild(Transform t)
	{
		if (t == null) return false;
		BetterList<Transform> list = GetChildList();
		int index = IndexOf(list, t);
		if (index < 0) return false;
		RemoveAt(list, index);
		ResetPosition(list);
		return true;
	}

	/// <summary>Takes the index-th laid-out child out of the layout and returns it, or null.</summary>
	public Transform RemoveChild(int index)
	{
		BetterList<Transform> list = GetChildList();
		if (index < 0 || index >= list.size) return null;
		Transform t = list[index];
		RemoveAt(list, index);
		ResetPosition(list);
		return t;
	}

	public void Reposition()
	{
		repositionNow = false;
		ResetPosition(GetChildList());
		if (onReposition != null) onReposition();
	}

	// Cells run left to right, maxPerLine to a row (0 = one row), rows going down.
	void ResetPosition(BetterList<Transform> list)
	{
		for (int i = 0; i < list.size; ++i)
		{
			Transform t = list[i];
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			t.localPosition = new Vector3(cellWidth * x, 0f - cellHeight * y, t.localPosition.z);
		}
	}

	static int IndexOf(BetterList<Transform> list, Transform t)
	{
		for (int i = 0; i < list.size; ++i) if (list[i] == t) return i;
		return -1;
	}

	static void RemoveAt(BetterList<Transform> list, int index)
	{
		for (int i = index + 1; i < list.size; ++i) list[i - 1] = list[i];
		list[--list.size] = null;
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}
}

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public enum Sorting
	{
		Custom = 4,
	}

	public Direction direction = Direction.Down;
	public Sorting sorting;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;

	List<Transform> mChildren = new List<Transform>();

	/// <summary>
	/// The children to lay out. With Sorting.Custom the order a caller gave this list (e.g. by
	/// Sort) is kept; otherwise it is the hierarchy order.
	/// </summary>
	public List<Transform> children
	{
		get
		{
			var list = new List<Transform>();
			Transform myTrans = transform;
			if (sorting == Sorting.Custom)
				foreach (Transform t in mChildren)
					if (t != null && t.parent == myTrans && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				if ((!hideInactive || t.gameObject.activeSelf) && !list.Contains(t)) list.Add(t);
			}
			mChildren = list;
			return mChildren;
		}
	}

	/// <summary>Stacks the children one under another (or above, for Direction.Up) by their widget heights.</summary>
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform t in children)
		{
			UIWidget w = t.GetComponent<UIWidget>();
			float h = w != null ? w.height * t.localScale.y : 0f;
			t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
			y += direction == Direction.Down ? -h : h;
		}
		if (onReposition != null) onReposition();
	}

	void Start()
	{
		Reposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public enum DragEffect
	{
		Momentum = 1,
	}

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.Momentum;
	public bool disableDragIfFits = false;
	public float momentumAmount = 35f;
	public Vector3 currentMomentum = Vector3.zero;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public System.Action onDragFinished;

	Vector2 mDragAmount = Vector2.zero;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical; }
	}

	/// <summary>Box around the child widgets, in this object's space.</summary>
	public Bounds bounds
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
			foreach (UIWidget w in widgets)
			{
				Vector3 p = transform.InverseTransformPoint(w.transform.position);
				Vector3[] c = w.localCorners;
				min = Vector3.Min(min, p + c[0]);
				max = Vector3.Max(max, p + c[2]);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	/// <summary>Moves the view by the given offset.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		transform.localPosition = transform.localPosition + absolute;
		UIPanel p = panel;
		if (p != null && p.onClipMove != null) p.onClipMove(p);
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Keeps the drag amounts (0..1) and, when asked, passes them to the scroll bars.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
		if (updateScrollbars) UpdateScrollbars(true);
	}

	public void RestrictWithinBounds(bool instant, bool horizontal, bool vertical) { }

	public void UpdatePosition() { }

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar != null) horizontalScrollBar.value = mDragAmount.x;
		if (verticalScrollBar != null) verticalScrollBar.value = mDragAmount.y;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIDraggableCamera : MonoBehaviour
{
	public void ConstrainToBounds(bool immediate) { }

	public void Press(bool isPressed) { }
}

/// <summary>Moves a panel's transform toward a target each frame, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public OnFinished onFinished;

	Vector3 mTarget = Vector3.zero;
	float mStrength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.AddMissingComponent<SpringPanel>(go);
		sp.mTarget = pos;
		sp.mStrength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 after = Vector3.Lerp(transform.localPosition, mTarget, 1f - (float)System.Math.Exp(-mStrength * Time.deltaTime));
		bool done = (after - mTarget).sqrMagnitude < 0.0001f;
		transform.localPosition = done ? mTarget : after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null && p.onClipMove != null) p.onClipMove(p);
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}

/// <summary>Springs the parent scroll view so the chosen child sits at the panel's centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	const float springStrength = 8f;
	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel panel = sv != null ? sv.panel : null;
		if (target == null || panel == null)
		{
			mCenteredObject = null;
			return;
		}
		mCenteredObject = target.gameObject;
		Vector3[] corners = panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Transform panelTrans = panel.transform;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(panel.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
	}
}
