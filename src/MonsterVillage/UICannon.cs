/*
 * Animates a character carried to a cannon, loaded, fired along an arc and landed at a target
 * position. A reflection-driven state machine maps each StateEnum value to a private coroutine
 * named after it plus "State". Each coroutine loops while the state is unchanged; once it sets the
 * next state, it calls NextState to start that state's coroutine. Fire starts the cycle only from
 * Idle. The flight itself runs in Update, apart from the state machine, from the moment FireState
 * calls StartFly.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

using System;
using CardDefense;
namespace MonsterVillage {
public class UICannon : MonoBehaviour {
    /// <summary>
    /// A quarter turn in radians, used to map aim angles from 0 to 90 degrees onto 0 to 1.
    /// </summary>
    const float PI2 = (float)Math.PI * 0.5f;

    const string boomSfxName = "fx_boom_01";

    public enum StateEnum {
        Idle, Run, EnterCannon, Lift, Fire, Lower,
    }

    public StateEnum state { get; private set; }

    float runSpeed = 400f;
    public float enteringDistance = 150f;
    public float enteringFrozen = 0.7f;
    public float firestay = 0.3f;
    float flyingSpeedH = 500f;

    Camera mainCamera;
    Transform mainCameraTransform;
    Animator liftAnimator;
    int lifeState;
    Animator fireAnimator;
    int fireState;
    Transform boomSfxTrans;
    /// <summary>
    /// Normalized time, between 0 and 0.5, at which the lift clip stops; set by Fire.
    /// </summary>
    float targetAnimTime;

    MethodInfo[] stateMethods;

    Vector3 runStartPos;
    float runStartTime;
    float runEstimatedTime;
    float enteringStarted;
    Vector3 flyStartPos, targetPos;
    Character flyingCharacter;
    float flyingSpeedV, flyingStartTime, flyingEstimatedTime;

    void Awake() {
        mainCamera = Camera.main;
        mainCameraTransform = Camera.main.transform;
        liftAnimator = GetComponent<Animator>();
        fireAnimator = TransformUtils.FindComponent<Animator>(gameObject, "ui_cannon_01");
        // Both animators start paused. The state hashes captured here are the ones Lift, Fire and
        // Lower replay.
        liftAnimator.speed = 0f;
        lifeState = liftAnimator.GetCurrentAnimatorStateInfo( 0 ).nameHash;
        fireAnimator.speed = 0f;
        fireState = fireAnimator.GetCurrentAnimatorStateInfo( 0 ).nameHash;
        boomSfxTrans = TransformUtils.FindTransform( transform, "user" );
        // Also starts the Idle coroutine, so stateMethods is filled before any state change.
        AwakeStates();
    }

    void Update() {
        UpdateFly();
    }

    public void Fire( Character flying, Vector3 startPos, Vector3 targetPos ) {
        if( state != StateEnum.Idle )
            return;

        this.targetPos = targetPos;
        Vector3 dir = targetPos - transform.localPosition;
        // Example: a target 100 right and 100 above the cannon gives atan2 of pi/4, so f is 0.5
        // and targetAnimTime 0.25; directions below horizontal clamp to 0, and those pointing left
        // clamp to 1, giving 0.5.
        float f = (float)Math.Atan2( dir.y, dir.x ) / PI2;
        f = Mathf.Clamp( f, 0f, 1f );
        targetAnimTime = f * 0.5f;

        flyingCharacter = flying;
        // The character stays untargetable until UpdateFly lands it.
        flyingCharacter.untargetable = Character.Untargetable.BeHeld;

        runStartTime = Time.time; runStartPos = startPos;

        state = StateEnum.Run;
    }

    void AwakeStates() {
        Array states = Enum.GetValues(typeof(StateEnum));
        stateMethods = new MethodInfo[ states.Length ];
        for ( int i = 0; i < states.Length; ++i ) {
            object state = states.GetValue( i );
            string method = state + "State";
            // Each enum value needs a private instance method of this name returning IEnumerator,
            // since NextState invokes it and casts the result.
            MethodInfo info = GetType().GetMethod( method,
                                                    BindingFlags.NonPublic
                                                    | BindingFlags.Instance );
            int index = Convert.ToInt32( state );
            stateMethods[ index ] = info;
        }

        NextState();
    }

    void NextState() {
        MethodInfo f = stateMethods[ (int)state ];
        StartCoroutine( (IEnumerator)f.Invoke( this, null ) );
    }

    IEnumerator IdleState() {
        while ( state == StateEnum.Idle )
            yield return 0;

        NextState();
    }

    IEnumerator RunState() {
        Vector3 delta = transform.localPosition - runStartPos;
        delta.z = 0f;
        // The run time covers the distance minus enteringDistance: starting 550 units away gives
        // (550 - 150) / 400 = 1 second.
        runEstimatedTime = ( delta.magnitude - enteringDistance ) / runSpeed;

        flyingCharacter.TurnLeft( true );
        flyingCharacter.PlayWalkAnim();
        while ( state == StateEnum.Run ) {
            UpdateRun();
            yield return 0;
        }

        NextState();
    }

    void UpdateRun() {
        if ( runStartTime > 0f && flyingCharacter != null ) {
            Vector3 finalPos = transform.localPosition;
            // The character stops enteringDistance to the right of the cannon, not at the cannon
            // itself.
            finalPos.x += enteringDistance;
            float deltaTime = Time.time - runStartTime;
            if ( deltaTime >= runEstimatedTime ) {
                finalPos.z = flyingCharacter.transform.localPosition.z;
                flyingCharacter.transform.localPosition = finalPos;
                state = StateEnum.EnterCannon;
            } else {
                Vector3 start = runStartPos;
                // Lerps by elapsed fraction but keeps the character's own z.
                float f2 = deltaTime / runEstimatedTime;
                Vector3 result = Vector3.Lerp( start, finalPos, f2 );
                result.z = flyingCharacter.transform.localPosition.z;
                flyingCharacter.transform.localPosition = result;
            }
        }
    }

    IEnumerator EnterCannonState() {
        // play anim
        flyingCharacter.PlayEnteringCannonAnim();
        // wait for it playing anim
        while ( ! flyingCharacter.IsPlayingEnterCannonAnim() )
            yield return 0;
        // Timing starts only once the enter animation is playing, so enteringFrozen counts from
        // its first frame.
        enteringStarted = Time.time;
        while ( state == StateEnum.EnterCannon ) {
            if ( flyingCharacter.IsPlayingEnterCannonAnim()
                 && Time.time - enteringStarted > enteringFrozen ) {
                flyingCharacter.TurnLeft( false );
                // Freezing and hiding the character makes it look as if it is inside the barrel
                // while the cannon lifts.
                flyingCharacter.animatorSpeed = 0f;
                flyingCharacter.hudNode.gameObject.SetActive( false );
                flyingCharacter.model.gameObject.SetActive( false );
                state = StateEnum.Lift;
            }
            yield return 0;
        }

        NextState();
    }

    IEnumerator LiftState() {
        liftAnimator.Play( lifeState, 0, 0f );
        liftAnimator.speed = 1f;
        while ( state == StateEnum.Lift ) {
            // Lift stops at the aim point from Fire, so the barrel points toward the target.
            if ( liftAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= targetAnimTime ) {
                liftAnimator.speed = 0f;
                state = StateEnum.Fire;
            }
            yield return 0;
        }

        NextState();
    }

    IEnumerator FireState() {
        fireAnimator.Play( fireState, 0, 0f );
        fireAnimator.speed = 1f;
        while ( state == StateEnum.Fire ) {
            if ( fireAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1f ) {
                // stay in the last frame of boom
                fireAnimator.Play( fireState, 0, 0f );
                fireAnimator.speed = 0f;
                // boom effect
                Singleton<SfxManager>.Instance.CreateSfx( boomSfxName, boomSfxTrans );
                // resume animation of flying and turn in
                flyingCharacter.animatorSpeed = 1f;
                flyingCharacter.hudNode.gameObject.SetActive( true );
                flyingCharacter.model.gameObject.SetActive( true );
                // run into the stay state after show
                StartFly();
                // The Fire state holds for firestay seconds while the character is already flying,
                // and only then lowers.
                yield return new WaitForSeconds( firestay );
                state = StateEnum.Lower;
            }
            yield return 0;
        }
        
        NextState();
    }

    IEnumerator LowerState() {
        // Lower plays the lift clip from 1 - targetAnimTime to its end: with targetAnimTime 0.25,
        // lift ran 0 to 0.25 and lower runs 0.75 to 1.
        liftAnimator.Play( lifeState, 0, 1f - targetAnimTime );
        liftAnimator.speed = 1f;
        while ( state == StateEnum.Lower ) {
            if ( liftAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1f ) {
                // Rewinds and pauses so the next Lift starts from frame 0.
                liftAnimator.Play( lifeState, 0, 0f );
                liftAnimator.speed = 0f;
                state = StateEnum.Idle;
            }
            yield return 0;
        }

        NextState();
    }

    void StartFly() {
        // The launch point comes from the sound effect anchor, converted into the parent's local
        // space to match targetPos.
        flyStartPos = transform.parent.InverseTransformPoint( boomSfxTrans.position );
        flyStartPos.z = targetPos.z;
        Vector3 hDiff = targetPos - flyStartPos;
        flyingEstimatedTime = hDiff.magnitude / flyingSpeedH;
        // Vertical launch speed v = g T / 2 makes the offset (v - g t / 2) t return to zero at t =
        // T. Example: a 1000 unit flight takes 2 seconds, v equals g, and at t = 1 the character
        // reaches its peak, g / 2 above the straight line.
        flyingSpeedV = Fly.Gravity * flyingEstimatedTime * 0.5f;
        flyingStartTime = Time.time;
    }

    void UpdateFly() {
        // A flyingStartTime of 0 marks that no flight is in progress.
        if ( flyingStartTime > 0f && flyingCharacter != null ) {
            float delta = Time.time - flyingStartTime;
            if ( delta >= flyingEstimatedTime ) {
                Vector3 final = targetPos;
                final.z = flyingCharacter.transform.localPosition.z;
                flyingCharacter.transform.localPosition = final;
                // Landing makes the character targetable again, links it to the floor tile below
                // and queues its skill1.
                flyingCharacter.untargetable = Character.Untargetable.Null;

                // attach the floor tile if it is dropped on one
                flyingCharacter.UpdateLinkedTile();
                Singleton<SfxManager>.Instance.CreateSfx( flyingCharacter, "fx_into_l_01", SfxOption.AddComp, null, null );

                flyingCharacter.SetNextSkill( flyingCharacter.skill1, true, true );
                flyingCharacter = null;
                // Clearing both fields stops UpdateFly until the next StartFly.
                flyingStartTime = 0f;
            } else {
                Vector3 start = flyStartPos;
                float f2 = delta / flyingEstimatedTime;
                Vector3 result = Vector3.Lerp( start, targetPos, f2 );
                float y2 = ( flyingSpeedV - 0.5f * Fly.Gravity * delta ) * delta;
                result.y += y2;
                result.z = flyingCharacter.transform.localPosition.z;
                flyingCharacter.transform.localPosition = result;
            }
        }
    }
}
}
