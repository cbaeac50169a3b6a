// Stand-in for NGUI (NGUITools): helpers to add children and components, activate objects and
// shift depths.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Instantiates the prefab under the parent with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The component of type T on the object, added when missing.</summary>
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	/// <summary>The component of the given type on the object, added when missing.</summary>
	public static Component AddMissingComponent(this GameObject go, System.Type type)
	{
		Component comp = go.GetComponent(type);
		if (comp == null) comp = go.AddComponent(type);
		return comp;
	}

	/// <summary>Adds a widget of type T to the object, drawn above every widget already under it.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = int.MinValue;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			if (w.depth > depth) depth = w.depth;
		T widget = go.AddComponent<T>();
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth == int.MinValue ? 0 : depth + 1;
		return widget;
	}

	/// <summary>
	/// Adds the adjustment to the depth of every panel under the object, or, when there is none,
	/// of every widget. Returns how many were changed.
	/// </summary>
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null || adjustment == 0) return 0;
		UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
		if (panels.Length > 0)
		{
			foreach (UIPanel p in panels) p.depth = p.depth + adjustment;
			return panels.Length;
		}
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget w in widgets) w.depth = w.depth + adjustment;
		return widgets.Length;
	}

	/// <summary>Destroys the object; a GameObject leaves its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>The nearest T on the object or its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null) return;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) t.GetChild(i).gameObject.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	/// <summary>Puts the object and everything under it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}
}
