/*
 * Opens URL through Application.OpenURL when the assigned UIButton, or the one on this object, is
 * clicked; the static OpenURL ignores null or empty addresses.
 */
using UnityEngine;

public class OpenURLButton : MonoBehaviour {

	void Start()
    {
        if(null == clickButton) clickButton = this.GetComponent<UIButton>();
        if(null == clickButton)
        {
            Debug.LogWarning("can't find UIButton.");
            return;
        }
        // Assigning onClick replaces any click handler already set on this listener.
        UIEventListener.Get(clickButton.gameObject).onClick = OnButtonClick;
	}

    private void OnButtonClick(GameObject go)
    {
        OpenURL(URL);
    }

    public static void OpenURL(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogWarning("try to open empty url.");
            return;
        }
        Debug.Log("open url => " + url);
        Application.OpenURL(url);
    }
    
    public UIButton clickButton;
    public string URL;
}
