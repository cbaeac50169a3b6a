// Stand-in for NGUI (UIWidget): a sized, coloured, depth-sorted rectangle; holds its values, draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public bool autoResizeBoxCollider = false;

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;
	protected Material mMaterial;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Mathf.Max(value, 2);
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(value, 2);
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public bool hasBoxCollider
	{
		get { return GetComponent<BoxCollider>() != null; }
	}

	public virtual Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public virtual Texture mainTexture
	{
		// Always null here, even with a material set. NGUI's widget returns its material's
		// mainTexture.
		get { return null; }
		set { }
	}

	// Pivot as a fraction of the size: x 0 = left, 1 = right; y 0 = bottom, 1 = top.
	internal static Vector2 PivotOffset(Pivot pv)
	{
		float x = (pv == Pivot.TopLeft || pv == Pivot.Left || pv == Pivot.BottomLeft) ? 0f :
			(pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (pv == Pivot.BottomLeft || pv == Pivot.Bottom || pv == Pivot.BottomRight) ? 0f :
			(pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}

	/// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = PivotOffset(mPivot);
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = LocalToWorld(c[i]);
			return c;
		}
	}

	public Vector3 localCenter
	{
		get
		{
			Vector3[] c = localCorners;
			return new Vector3((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f, 0f);
		}
	}

	/// <summary>Sizes the widget to its content (a texture's pixels); without content nothing changes.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}

	/// <summary>
	/// An empty body: NGUI's widget flags itself here so its geometry is rebuilt.
	/// </summary>
	public void MarkAsChanged() { }

	/// <summary>Fits a BoxCollider on this object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.center = localCenter;
			box.size = new Vector3(mWidth, mHeight, 0f);
		}
	}

	// Edges follow the anchors: each edge is the point "relative" between the target's matching
	// edges, plus "absolute" pixels, in the parent's space.
	protected override void OnAnchor()
	{
		Transform parentTrans = transform.parent;
		float left = AnchorEdge(leftAnchor, parentTrans, true, transform.localPosition.x - PivotOffset(mPivot).x * mWidth);
		float right = AnchorEdge(rightAnchor, parentTrans, true, left + mWidth);
		float bottom = AnchorEdge(bottomAnchor, parentTrans, false, transform.localPosition.y - PivotOffset(mPivot).y * mHeight);
		float top = AnchorEdge(topAnchor, parentTrans, false, bottom + mHeight);
		mWidth = Mathf.Max(Mathf.RoundToInt(right - left), 2);
		mHeight = Mathf.Max(Mathf.RoundToInt(top - bottom), 2);
		Vector2 po = PivotOffset(mPivot);
		transform.localPosition = new Vector3(left + po.x * (right - left), bottom + po.y * (top - bottom), transform.localPosition.z);
		if (autoResizeBoxCollider) ResizeCollider();
	}

	static float AnchorEdge(AnchorPoint ap, Transform parentTrans, bool horizontal, float current)
	{
		if (ap.target == null) return current;
		Vector3 p = parentTrans != null ? parentTrans.InverseTransformPoint(ap.target.position) : ap.target.position;
		float min, max;
		UIWidget w = ap.target.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] c = w.localCorners;
			Vector3 s = ap.target.localScale;
			min = horizontal ? p.x + c[0].x * s.x : p.y + c[0].y * s.y;
			max = horizontal ? p.x + c[2].x * s.x : p.y + c[2].y * s.y;
		}
		else
		{
			// In this stub, any target without a widget counts as a single point, a camera
			// included. NGUI anchors to the sides of a camera's view or of a panel.
			min = max = horizontal ? p.x : p.y;
		}
		return Mathf.Lerp(min, max, ap.relative) + ap.absolute;
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Filled = 3,
	}

	public enum FillDirection
	{
		Horizontal = 0,
	}

	public Type type;
	public FillDirection fillDirection = FillDirection.Horizontal;
	public bool invert = false;

	protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>The atlas entry named spriteName; atlases here hold no sprites, so null.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return null;
	}

	public void SetIfMissingAtlas(UIAtlas atlas)
	{
		if (this.atlas == null && atlas != null) this.atlas = atlas;
	}

	public override Material material
	{
		get { return atlas != null ? atlas.spriteMaterial : mMaterial; }
		set { mMaterial = value; }
	}
}

public class UITexture : UIBasicSprite
{
	Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null)
		{
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}

public class UIAlphaMaskWithTexture : UIWidget
{
	public Vector2 alphaMaskOffset;
}

/// <summary>Size of one sprite of an atlas.</summary>
public class UISpriteData
{
	public int width = 0;
	public int height = 0;
}

/// <summary>
/// A sprite atlas. No atlas art ships with this build, so an atlas here lists no sprites.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;

	public BetterList<string> GetListOfSprites()
	{
		return new BetterList<string>();
	}
}

public class UIFont : MonoBehaviour
{
}
