/*
 * Pop shows the label at full alpha with the message and fades it to zero over two seconds, then
 * deactivates the object when the fade finishes.
 */
using UnityEngine;
namespace CardDefense {
public class UISkillMessage : MonoBehaviour {
    UILabel mMsg;

    void Awake() {
        mMsg = GetComponent<UILabel>();
    }

    public void Pop( string strMsg ) {
        gameObject.SetActive( true );
        mMsg.alpha = 2f; // mathf.clamp01 makes it 1
        mMsg.text = strMsg;
        var tween = TweenAlpha.Begin( mMsg.gameObject, 2f, 0f );
        EventDelegate.Set( tween.onFinished, OnFinished );
    }

    void OnFinished() {
        gameObject.SetActive( false );
    }
}
}
