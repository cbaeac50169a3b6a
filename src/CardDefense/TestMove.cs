/*
 * Moves an object toward a target in two stages. FixedStep computes, each physics step, the next
 * point toward targetPos at speed. Step moves the position each frame toward stepNextPos. MoveTo
 * tests a circle at a candidate point against 2D colliders and cuts the move short at the first
 * contact, found with IntersectLineCircle. Setting targetPos restarts fixed stepping, and each
 * active FixedStep re-enables Step.
 */
using UnityEngine;

namespace CardDefense
{
    public class TestMove : MonoBehaviour
    {
        public float bodyRadius;
        private float bodyRadiusWorld;

        public int bodyLayerMask;

        [System.NonSerialized]
        public float speed;
        private float bodyRangeWorldRatio = 1.5f;
        public float bodyOffsetY = 52;

        private Vector2 mTargetPos;
        public bool fixedStepStopped = true;
        public bool stepStopped = true;
        public Vector2 stepNextPos;

        void Start()
        {
            // World radius for the overlap test: bodyRadius 20 at a scale of 0.01 gives 20 × 1.5 ×
            // 0.01 = 0.3.
            bodyRadiusWorld = bodyRadius * bodyRangeWorldRatio * Utils.localToWorldPosScale;
        }

        public Vector2 targetPos
        {
            get { return mTargetPos; }
            set
            {
                mTargetPos = value;
                fixedStepStopped = false;
            }
        }

        public void FixedStep(ref Vector3 localPosition, out Vector3 nextPosition)
        {
            if (fixedStepStopped)
            {
                // When stopped, the output is Vector3.zero, not the current position.
                nextPosition = Vector3.zero;
                return;
            }

            Vector2 v2IL = localPosition;
            Vector2 v2TL = mTargetPos - v2IL;
            float dist = v2TL.magnitude;

            float dpt = speed * Time.fixedDeltaTime;
            // If one step covers the gap, the target is returned and stepping stops. At speed 100
            // and fixedDeltaTime 0.02 the step is 2, so a gap of 1.5 snaps.
            if (dpt >= dist)
            {
                nextPosition = mTargetPos;
                fixedStepStopped = true;
            }
            else
            {
                Vector2 v2OL = v2TL * dpt / dist;
                nextPosition = v2IL + v2OL;
            }
            stepStopped = false;
        }
        public void Step(ref Vector3 localPosition)
        {
            if (stepStopped) return;

            Vector2 v2IL = localPosition;
            Vector2 v2TL = stepNextPos - v2IL;
            float dist = v2TL.magnitude;

            float dpt = speed * Time.deltaTime;
            if (dpt >= dist)
            {
                // The Vector2 is widened to a Vector3, so arrival sets z to 0.
                localPosition = stepNextPos;
                stepStopped = true;
            }
            else
            {
                // The offset is converted with z 0, so adding it keeps the current depth.
                Vector3 v3OL = v2TL * dpt / dist;
                localPosition = localPosition + v3OL;
            }
        }

        private bool MoveTo(Vector2 v2Next)
        {
            Vector2 v2NextW = v2Next * Utils.localToWorldPosScale;
            // The overlap test is in world space with the scaled radius, but the segment test uses
            // local positions and a radius of 2 × bodyRadius.
            Collider2D[] colliderA = Physics2D.OverlapCircleAll(v2NextW, bodyRadiusWorld, bodyLayerMask);
            bool collide = colliderA.Length != 0;
            if (collide)
            {
                Vector2 v2Pos = new Vector2(transform.localPosition.x, transform.localPosition.y);
                float retT = 1f;
                bool bLeaving = false;
                for (int i = 0; i < colliderA.Length; i++)
                {
                    Collider2D collider = colliderA[i];
                    Vector3 v3Target = collider.transform.localPosition;
                    bool bL = false;
                    float t = IntersectLineCircle(v2Pos, v2Next, v3Target, bodyRadius + bodyRadius, out bL);
                    // Keeps the smallest t, the earliest contact along the path, together with
                    // that collider's bLeaving.
                    if (retT > t)
                    {
                        retT = t;
                        bLeaving = bL;
                    }
                }
                Vector2 v2Found = v2Pos + (v2Next - v2Pos) * retT;
                if (retT < 1f)
                {
                    // Reached when t2 is 0 and t1 is below 0, meaning the start lies on the
                    // circle's edge and the path heads outward, so the full move is allowed.
                    if (retT == 0f && bLeaving)
                    {
                        Debug.Log(string.Format("Special case: t {0} leaving {1}", retT, bLeaving));
                        collide = false;
                    }
                    else
                    {
                        // The step ends at the contact point: from (0,0) to (10,0) with retT 0.4
                        // it ends at (4,0).
                        stepNextPos = new Vector2(v2Found.x, v2Found.y);
                    }
                }
                else
                {
                    // Every circle returned t 1, so no contact lies on the segment and the full
                    // move is allowed.
                    collide = false;
                }
            }
            if (!collide)
            {
                stepNextPos = new Vector2(v2Next.x, v2Next.y);
            }
            // True when the whole move was accepted.
            return !collide;
        }

        private float IntersectLineCircle(Vector2 v2Start, Vector2 v2End, Vector3 v3Circle, float fRadius, out bool bLeaving)
        {
            //		A = (xb-xa)^2 + (yb-ya)^2
            //		B = 2*(xb-xa)*(xa-xc)+2*(yb-ya)*(ya-yc))
            //		C = (xa-xc)^2+(ya-yc)^2-r^2
            //		B^2-4AC = 0，有1个解 = 0, 0解
            //		B^2-4AC > 0，左右方各有1个解 t = (-B ± sqrt(B^2-4AC))/2A
            //		B^2-4AC < 0，无解
            //		xi = xa + (xb-xa)*t
            //		yi = ya + (yb-ya)*t

            Vector2 v2Circle = new Vector2(v3Circle.x, v3Circle.y);
            Vector2 v2EndStart = v2End - v2Start;
            Vector2 v2StartCircle = v2Start - v2Circle;
            // These are the quadratic terms in t for |start + t(end - start) - circle|² = r².
            float a = Vector2.Dot(v2EndStart, v2EndStart);
            float b = 2 * Vector2.Dot(v2StartCircle, v2EndStart);
            float c = Vector2.Dot(v2StartCircle, v2StartCircle) - fRadius * fRadius;

            float fDelta = b * b - 4 * a * c;
            if (fDelta >= 0)
            {
                fDelta = Mathf.Sqrt(fDelta);
                float t1 = (-b - fDelta) / (2 * a);
                float t2 = (-b + fDelta) / (2 * a);
                // Checks in order: t1 in [0,1] is the entry point; t2 in [0,1] is the exit point,
                // with bLeaving set when the start is inside (t1 below 0); both roots outside
                // [0,1] on either side means the whole segment is inside, so 0 is returned. From
                // (0,0) to (10,0) with a circle at (5,0) and r 2: a 100, b -100, c 21, root 40,
                // giving t1 0.3 and t2 0.7, so 0.3 is returned.
                if (t1 >= 0 && t1 <= 1)
                {
                    bLeaving = false;
                    return t1;
                }
                if (t2 >= 0 && t2 <= 1)
                {
                    bLeaving = t1 < 0;
                    return t2;
                }
                if (t1 < 0 && t2 > 1)
                {
                    bLeaving = false;
                    return 0;
                }
            }

            bLeaving = false;
            return 1;
        }
    }
}
