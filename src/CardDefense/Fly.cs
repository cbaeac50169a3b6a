/*
 * Moves a skill's projectile or leap from its start to a target, either in a straight line at
 * fixed speed or along a gravity arc of set peak height. Init computes the target, speeds and
 * flight time once, and Update then places the object from elapsed time alone. Hits come from 2D
 * trigger contacts, and arcs also hit all targets on landing. Every path ends in AfterHit, which
 * stops the component, removes its sound effect, raises afterHit and ends the cast.
 */
namespace CardDefense
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class Fly : MonoBehaviour
    {
        public delegate void Event( Fly pFly, Character pChr );

        /// <summary>
        /// Downward acceleration per second squared, shared by the arc setup in Init and the height
        /// formula in Update.
        /// </summary>
        public static readonly float Gravity = 980f;

        CastInstant mCast;
        SkillTable.Item skillData;
        float mStartTime;

        Vector3 mOriginPos;
        Vector3 mTargetPos;

        float velocityX;
        float totalTime;

        float velocityY;
        float velocityVertical;

        /// <summary>
        /// Objects currently overlapping this trigger, so one contact counts as one hit until that
        /// object leaves.
        /// </summary>
        List<GameObject> mEnteredObjects = new List<GameObject>();

        GameObject mSfx;

        public event Event afterHit;

        public void Init( CastInstant pCast )
        {

            enabled = true;
            mCast = pCast;
            mStartTime = Time.time;
            Skill skill = pCast.skill;
            Character owner = skill.owner;
            skillData = skill.data;

            // sound
            mSfx = Singleton<SfxManager>.Instance.CreateSfx( owner, skill.data.inprocessSfx, SfxOption.AutoInvertScaleX, this );
            if ( SfxManager.error ) Debug.LogError( string.Format( "{0}: Can't load inprocessSfx '{1}' in '{2}'", owner, skill.data.inprocessSfx, skill ) );

            mOriginPos = transform.localPosition;

            float distance;

            if ( !skill.data.isCurve )
            {
                // On a straight path, range in tiles becomes a signed x offset; for example, range
                // 3 facing left gives three tile widths to the left. The result is then clamped to
                // the effect bounds or the move bounds.
                distance = skill.range * Fight.tileWidth;
                if ( owner.IsFaceLeft() ) distance = -distance;
                mTargetPos = mOriginPos;
                mTargetPos.x += distance;
                if ( skill.data.isBullet )
                {
                    mTargetPos.x = Mathf.Clamp( mTargetPos.x, -Fight.sfxMarginX, Fight.sfxMarginX );
                }
                else
                {
                    mTargetPos.x = Mathf.Clamp( mTargetPos.x, Fight.moveRange[ 0 ], Fight.moveRange[ 1 ] );
                }

                // Distance is recomputed after clamping. velocityX carries the facing's sign, so
                // totalTime stays positive; for example, 300 units at speed 600 takes 0.5 s.
                distance = mTargetPos.x - mOriginPos.x;
                if ( owner.IsFaceLeft() ) velocityX = -skill.data.sfxSpeed;
                else velocityX = skill.data.sfxSpeed;

                totalTime = distance / velocityX;
                velocityVertical = 0;

                // A kinematic, gravity-free Rigidbody2D lets the trigger callbacks below fire
                // without physics moving the object.
                if ( rigidbody2D == null )
                {
                    gameObject.AddComponent<Rigidbody2D>();
                    rigidbody2D.gravityScale = 0f;
                    rigidbody2D.isKinematic = true;
                }
            }
            else
            {
                mTargetPos = pCast.targets.floorPosition.Value;

                distance = mTargetPos.x - mOriginPos.x;

                if ( skill.data.castType == CastType.FlyCurve )
                {
                    // The flight lands one tile short on the caster's side, and the moved point is
                    // written back so the cast hits from where the flyer lands.
                    float offsetMargin = distance >= 0 ? -Fight.tileWidth : Fight.tileWidth;
                    mTargetPos.x += offsetMargin;
                    distance += offsetMargin;
                    pCast.targets.floorPosition = mTargetPos;
                }

                float distanceV = mTargetPos.y - mOriginPos.y;

                float height = skill.data.castPath;
                // Rising to height h takes sqrt(2h/g), the launch speed is g times that time, and
                // the flight lasts twice as long. For example, height 122.5 gives 0.5 s up, launch
                // speed 490 and 1 s in total, with x and y spread evenly over that second.
                float dropTime = 2f / Gravity;
                float velocityBeginTime = Mathf.Sqrt( height * dropTime );
                velocityVertical = Gravity * velocityBeginTime;

                totalTime = velocityBeginTime + velocityBeginTime;

                velocityX = distance / totalTime;
                velocityY = distanceV / totalTime;
            }
        }

        void Update()
        {
            float elapsedTime = Time.time - mStartTime;

            if ( elapsedTime < totalTime )
            {
                Vector3 position = mOriginPos;
                position.x += velocityX * elapsedTime;
                if ( velocityVertical > 0 )
                {
                    // For FlyCurve the object moves in a straight line while the arc height goes
                    // to the owner's model offset, so the caster's model shows the jump.
                    if ( skillData.castType == CastType.FlyCurve )
                    {
                        position.y += velocityY * elapsedTime;
                        if ( mCast != null ) mCast.skill.owner.modelOffsetV.localPosition = new Vector3( 0, ( velocityVertical - 0.5f * Gravity * elapsedTime ) * elapsedTime );
                    }
                    else position.y += ( velocityVertical - 0.5f * Gravity * elapsedTime ) * elapsedTime;
                }
                transform.localPosition = position;
            }
            else
            {
                if ( velocityVertical > 0 && skillData.castType == CastType.FlyCurve )
                {
                    // A FlyCurve whose cast animation is not attack waits here until 1.3 s have
                    // passed. Returning keeps the component enabled, so this check repeats next
                    // frame.
                    if ( elapsedTime < 1.3f && !string.Equals( skillData.castAni, "attack", StringComparison.OrdinalIgnoreCase ) ) return;
                    if ( mCast != null ) mCast.skill.owner.modelOffsetV.localPosition = Vector3.zero;
                }
                transform.localPosition = mTargetPos;
                if ( mCast != null && skillData.isCurve ) mCast.HitAllTargets( transform.localPosition.y );
                AfterHit();

            }
        }

        void AfterHit()
        {
            // Disabling the component stops Update and further trigger hits, so AfterHit runs
            // only once.
            enabled = false;

            mEnteredObjects.Clear();

            if ( rigidbody2D != null ) Destroy( rigidbody2D );

            if ( mSfx != null )
            {
                Destroy( mSfx );
                mSfx = null;
            }

            if ( afterHit != null ) afterHit( this, null );

            if ( mCast != null ) mCast.End();
        }

        string ParentsToString( GameObject pObject )
        {
            List<string> sb = new List<string>();

            for ( Transform tr = pObject.transform; tr != null; tr = tr.parent )
            {

                sb.Add( tr.name );
            }

            sb.Reverse();
            string s = string.Join( ".", sb.ToArray() );

            return s;
        }

        void OnTriggerEnter2D( Collider2D pColl )
        {
            if ( pColl == null || !enabled ) return;
            if ( mEnteredObjects.IndexOf( pColl.gameObject ) != -1 ) return;

            if ( pColl.gameObject.layer == Fight.enemyBulletLayer && mCast.skill.owner.gameObject.layer == Fight.friendLayer ) return;
            if ( pColl.gameObject.layer == Fight.friendBulletLayer && mCast.skill.owner.gameObject.layer == Fight.enemyLayer ) return;

            if ( Fight.Instance.debugColl ) Utils.DebugLogFormat
                ( gameObject
                , this + " OnTriggerEnter2D " + pColl.gameObject
                );

            mEnteredObjects.Add( pColl.gameObject );
            OnHit( pColl.gameObject );
        }

        void OnTriggerExit2D( Collider2D pColl )
        {
            if ( Fight.Instance.debugColl ) Utils.DebugLogFormat
                ( gameObject
                , this + " OnTriggerExit2D " + pColl.gameObject
                );

            mEnteredObjects.Remove( pColl.gameObject );
        }

        void OnHit( GameObject pObj )
        {
            if ( mCast != null )
            {
                Character chr = pObj.GetComponent<Character>();
                if ( chr != null ) mCast.Hit( chr, transform.localPosition.y );
            }

            // Only through skills keep flying after a hit; every other skill finishes on its first
            // contact.
            if ( !skillData.isThrough ) AfterHit();
        }
    }
}
