/*
 * Slides its parent's local position from where it stood at StartMoving to endPos over the given
 * duration. Afterwards it disables itself and the Animator to stop the idle animation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Treasure : MonoBehaviour {
    public Vector3 endPos = new Vector3( -400f, 275f );
    float duration;
    float startTime = 0f;
    Vector3 startPos;

    void Update() {
        // A startTime of 0 means StartMoving has not run yet, so nothing moves.
        if( startTime > 0f ) {
            float deltaTime = Time.time - startTime;
            // Vector3.Lerp clamps the fraction to 1, so frames past the duration land exactly on
            // endPos.
            transform.parent.transform.localPosition = Vector3.Lerp( startPos, endPos, deltaTime / duration );
            if( deltaTime > duration ) {
                // stop moving
                enabled = false;
                // stop idle anim
                GetComponent<Animator>().enabled = false;
            }
        }
    }

    public void StartMoving( float fDuration ) {
        duration = fDuration;
        startTime = Time.time;
        startPos = transform.parent.localPosition;
    }
}
