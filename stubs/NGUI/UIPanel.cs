// Stand-in for NGUI (UIPanel, UIDrawCall, UIRoot, UICamera): panels, the UI root and the UI
// camera; they hold their values, draw nothing and read no input.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		SoftClip = 3,
	}
}

public class UIPanel : UIRect
{
	/// <summary>Every enabled panel.</summary>
	public static BetterList<UIPanel> list = new BetterList<UIPanel>();

	public Vector4 baseClipRegion = Vector4.zero;
	public UIDrawCall.Clipping clipping;
	public bool cullWhileDragging = true;
	public int startingRenderQueue = 3000;

	/// <summary>Called with the panel when its content was moved (by a spring or a scroll view).</summary>
	public System.Action<UIPanel> onClipMove;

	int mDepth = 0;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>
	/// World corners of the clip region (x, y centre, z, w size); without clipping a zero-size
	/// region at the panel. Bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = baseClipRegion;
			float x0 = cr.x - cr.z * 0.5f, x1 = cr.x + cr.z * 0.5f;
			float y0 = cr.y - cr.w * 0.5f, y1 = cr.y + cr.w * 0.5f;
			return new Vector3[]
			{
				LocalToWorld(new Vector3(x0, y0, 0f)), LocalToWorld(new Vector3(x0, y1, 0f)),
				LocalToWorld(new Vector3(x1, y1, 0f)), LocalToWorld(new Vector3(x1, y0, 0f)),
			};
		}
	}

	public void RebuildAllDrawCalls() { }

	public void Refresh() { }

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		for (int i = 0; i < list.size; ++i)
		{
			if (list.buffer[i] == this)
			{
				for (int j = i + 1; j < list.size; ++j) list.buffer[j - 1] = list.buffer[j];
				list.buffer[--list.size] = null;
				break;
			}
		}
	}
}

public class UIRoot : MonoBehaviour
{
	/// <summary>Every enabled root.</summary>
	public static List<UIRoot> list = new List<UIRoot>();

	public int activeHeight = 720;
	public int maximumHeight = 1536;

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }
}

public class UICamera : MonoBehaviour
{
	/// <summary>The touch or mouse button being handled.</summary>
	public class MouseOrTouch
	{
		public GameObject current;
		public GameObject pressed;
		public Vector2 totalDelta;
		public bool pressStarted = false;
		public bool dragStarted = false;
	}

	public static MouseOrTouch currentTouch = null;
	public static GameObject genericEventHandler;
	public static Vector3 lastWorldPosition = Vector3.zero;

	public bool debug = false;
	public int eventReceiverMask = -1;
}
