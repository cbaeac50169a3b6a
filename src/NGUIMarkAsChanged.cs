/*
 * Marks the attached NGUI widget as changed every frame, in edit mode too, forcing a redraw.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/NGUI MarkAsChanged")]
public class NGUIMarkAsChanged : MonoBehaviour {

	UIWidget mWidget;

	void Start () {
		mWidget=GetComponent<UIWidget>();
	}
	
	void Update () {
		mWidget.MarkAsChanged();
	}
}
