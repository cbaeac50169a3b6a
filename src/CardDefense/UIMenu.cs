/*
 * Pause menu that ties a mute toggle to the audio singleton's total volume and hands resume and
 * quit to the Fight singleton before destroying itself. It also swaps between the help panel and
 * the menu panel.
 */
using UnityEngine;

using CardDefense;
using AlbeRex;
namespace CardDefense {
public class UIMenu : MonoBehaviour {
    GameObject goHelp;
    GameObject goMenu;
    UIToggle uiMute;

	// Use this for initialization
	void Start() {
        var trans = Utils.FindChildR( transform, "Help" );
        goHelp = trans == null ? null : trans.gameObject;
        trans = Utils.FindChildR( transform, "Menu" );
        goMenu = trans == null ? null : trans.gameObject;
        trans = Utils.FindChildR(transform, "ui_pause_mute_00");
        uiMute = trans.GetComponent<UIToggle>();
        if(uiMute != null) {
            // The toggle shows checked above 0.5 volume, which matches Mute setting only 1 or 0.
            uiMute.value = MonoSingleton<Audio>.Instance.TotalVolume > 0.5f;
        }
	}

    public void Mute() {
        MonoSingleton<Audio>.Instance.TotalVolume = uiMute.value ? 1f : 0f;
        MonoSingleton<Audio>.Instance.Reposition();
    }

    public void Resume() {
        MonoSingleton<Fight>.Instance.Resume();
        // Destroying this object closes the pause menu once the fight carries on.
        Destroy( gameObject );
    }

    public void Quit() {
        MonoSingleton<Fight>.Instance.Quit();
        Destroy( gameObject );
    }

    public void Help() {
        goHelp.SetActive( true );
        goMenu.SetActive( false );
    }

    public void HelpTouched() {
        goHelp.SetActive( false );
        goMenu.SetActive( true );
    }
}
}
