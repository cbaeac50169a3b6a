// Stand-in for NGUI (UIRect): base of widgets and panels: alpha, parent rect and edge anchors.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	/// <summary>One edge anchor: a point between the target's two edges plus a pixel offset.</summary>
	public class AnchorPoint
	{
		internal Transform target;
		internal float relative = 0f;
		internal int absolute = 0;

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	protected float mAlpha = 1f;

	public virtual float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3 p = LocalToWorld(Vector3.zero);
			return new Vector3[] { p, p, p, p };
		}
	}

	// A point in this object's local space, in world space.
	protected Vector3 LocalToWorld(Vector3 p)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			Vector3 s = t.localScale;
			p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		return p;
	}

	public GameObject cachedGameObject { get { return gameObject; } }

	/// <summary>The nearest rect above this one in the hierarchy.</summary>
	public UIRect parent
	{
		get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent.gameObject) : null; }
	}

	public bool isAnchored
	{
		get
		{
			return (leftAnchor.target != null || rightAnchor.target != null ||
				bottomAnchor.target != null || topAnchor.target != null);
		}
	}

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go != null ? go.transform : null);
	}

	/// <summary>Anchors all four edges to the target with no offsets; null removes the anchors.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.Set(0f, 0f);
		rightAnchor.Set(1f, 0f);
		bottomAnchor.Set(0f, 0f);
		topAnchor.Set(1f, 0f);
		ResetAnchors();
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchor(go != null ? go.transform : null);
		leftAnchor.Set(0f, left);
		rightAnchor.Set(1f, right);
		bottomAnchor.Set(0f, bottom);
		topAnchor.Set(1f, top);
		ResetAnchors();
	}

	public void ResetAnchors()
	{
		UpdateAnchors();
	}

	public void UpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	public void Update()
	{
		UpdateAnchors();
	}

	protected virtual void OnAnchor() { }
}
