using UnityEngine;

/// <summary>
/// Attach to a UIScrollView on children objects to make them center on scroll stop.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center Scroll View On ChildPlus")]
public class UICenterOnChildPlus : MonoBehaviour
{
	// 记录中心物体在阵列中的顺序
	int mCenterNumber;
	/// <summary>
	/// Index among this object's children of the last centered child.
	/// </summary>
	public int CenterNumber
	{
		get { return mCenterNumber; }
		set { mCenterNumber = value; }
	}
	
	public float springStrength = 8f;
	/// <summary>
	/// Swipe distance, in touch delta units, that forces a move to the neighbour page; 0 turns that
	/// rule off.
	/// </summary>
	public float nextPageThreshold = 0f;
	public SpringPanel.OnFinished onFinished;

	public delegate void RecenterEvent(int number);
	/// <summary>
	/// Static, so every instance reports to the same subscribers; subscribers must unsubscribe
	/// themselves.
	/// </summary>
	public static event RecenterEvent OnRecenterAdded;
	
	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}
	
	void OnEnable() { Recenter(); }

	/// <summary>
	/// If the drag scroll view is present, it should stop the motion.
	/// </summary>
	void OnDragFinished()
	{
		// 修改原NGUI中Disable会导致XR界面下冲，会有滑动的情况
		if (enabled) {
			Recenter ();
		}
	}

	/// <summary>
	/// Kept non-negative because the page rule compares against both +threshold and -threshold.
	/// </summary>
	void OnValidate() { nextPageThreshold = Mathf.Abs(nextPageThreshold); }
	
	/// <summary>
	/// Recenter the draggable list on the center-most child.
	/// </summary>
	
	public virtual void Recenter()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			else
			{
				// Overwrites any existing drag-finished handler on the scroll view and its scroll
				// bars.
				mScrollView.onDragFinished = OnDragFinished;

				if (mScrollView.horizontalScrollBar != null)
					mScrollView.horizontalScrollBar.onDragFinished = OnDragFinished;

				if (mScrollView.verticalScrollBar != null)
					mScrollView.verticalScrollBar.onDragFinished = OnDragFinished;
			}
		}

		if (mScrollView.panel == null) return;

		// Calculate the panel's center in world coordinates
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		// Shifts the picking point against the remaining momentum so the child the list is heading
		// to wins, then zeroes momentum to stop drifting past it.
		Vector3 pickingPoint = panelCenter - mScrollView.currentMomentum * (mScrollView.momentumAmount * 0.1f);
		mScrollView.currentMomentum = Vector3.zero;
		float min = float.MaxValue;
		
		Transform closest = null;
		Transform trans = transform;
		int closetNumber = 0;
		
		// Determine the closest child to the panel's center
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
				closetNumber = i;
			}
		}

		// If a touch is in progress and the time is right, force the next page rule
		if (nextPageThreshold > 0f && UICamera.currentTouch != null)
		{
			// The page rule applies only while the nearest child is still the one already
			// centered, so a short drag still moves one page.
			if (mCenteredObject != null && mCenteredObject.transform == trans.GetChild(closetNumber))
			{
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				
				// A positive x drag goes to the previous child, a negative one to the next,
				// clamped at both ends.
				if (totalDelta.x > nextPageThreshold)
				{
					if (closetNumber > 0)
						closest = trans.GetChild(closetNumber - 1);
				}
				else if (totalDelta.x < -nextPageThreshold && closetNumber < trans.childCount - 1)
				{
					closest = trans.GetChild(closetNumber + 1);
				}
			}
		}
		// Center the panel over the closest object
		CenterOn(closest, panelCenter);
		
		// Finds the centered child's index and reports it; nothing is reported when there are no
		// children.
		if(centeredObject != null)
		{
			for(int i = 0, imax = this.transform.childCount; i < imax; ++i)
			{
				Transform t = this.transform.GetChild(i);
				
				if(t.gameObject.Equals(this.centeredObject))
				{
					CenterNumber = i;
					RecenterFinished( CenterNumber );
				}
			}
		}
	}

	/// <summary>
	/// Center the panel on the specified target.
	/// </summary>
	
	void CenterOn (Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			mCenteredObject = target.gameObject;

			// Figure out the difference between the chosen child and the panel's center in local coordinates
			Vector3 cp = panelTrans.InverseTransformPoint(target.position);
			Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 localOffset = cp - cc;

			// Offset shouldn't occur if blocked
			if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
			if (!mScrollView.canMoveVertically) localOffset.y = 0f;
			// Z is dropped so springing never moves the panel in depth.
			localOffset.z = 0f;

			// Spring the panel to this calculated position
			SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
		}
		else mCenteredObject = null;
	}

	/// <summary>
	/// Center the panel on the specified target.
	/// </summary>

	public void CenterOn (Transform target)
	{
		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			CenterOn(target, panelCenter);
		}
	}

	public static void RecenterFinished(int number)
	{
		if (OnRecenterAdded != null)
		{
			OnRecenterAdded(number);
		}
	}
}
