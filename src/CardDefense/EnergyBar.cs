using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
    /// <summary>
    /// Holds a hero team's energy balls in slot order and matches them to the screen positions of a
    /// row of UI nodes, so ball i always sits at node i.
    /// </summary>
    public class EnergyBar
    {
        private class Node
        {
            public Transform transform;
            public Vector3 pos;
        }

        private class Ball
        {
            public Energy energy;
            public bool active;
        }

        private const float EnergyObjectDepth = 1000f;

        /// <summary>
        /// Depth of the bar root in the energy layer's local space; Pull forces every repacked
        /// target to this z.
        /// </summary>
        private float localPosZ;

        public HeroTeam heroTeam;

        public EnergyPool energyObjectPool = new EnergyPool();

        private List<Node> nodes = new List<Node>();
        private List<Ball> balls = new List<Ball>();

        public EnergyBar(HeroTeam team)
        {
            heroTeam = team;
        }

        public void Load()
        {
            // Without this object the node list stays empty and localPosZ keeps its default of 0.
            Transform transform = Fight.Instance.transform.FindTransform("ui_failure_up_05");
            if (transform == null)
                return;

            nodes.Add(new Node { transform = transform, pos = transform.position });

            // Node 0 is the root itself, so child lookups start at suffix 2; a root with three
            // children gives nodes for suffixes 2, 3 and 4 after the root.
            for (int i = 0; i < transform.childCount; i++)
            {
                nodes.Add(new Node { transform = transform.Find("ui_failure_up_05_" + (i + 2)), pos = transform.Find("ui_failure_up_05_" + (i + 2)).position });
            }

            localPosZ = Fight.energyLayer.InverseTransformPoint(transform.position).z;
        }

        public void CreateAndPush(Character pChr, School eSchool)
        {
        }
        /// <summary>
        /// Only active balls of the school count, so with three active balls of that school and
        /// iCount 2 the counter ends at -1 and the result is true; an iCount of 0 or less is always
        /// met.
        /// </summary>
        public bool Check(School eSchool, int iCount)
        {
            for (int i = 0; i < balls.Count; i++)
            {
                var ball = balls[i];
                if (ball.energy != null && ball.active && ball.energy.school == eSchool)
                {
                    iCount--;
                }
            }

            if (iCount > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Matches by reference and stops at the first hit, so a ball becomes usable by Check and
        /// Pull only after this call.
        /// </summary>
        public void MakeActive(Energy pEnergy)
        {
            for (int i = 0; i < balls.Count; i++)
            {
                var ball = balls[i];
                if (ball.energy == pEnergy)
                {
                    ball.active = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Takes the first active matching balls in slot order; when fewer than iCount exist it
        /// returns false before changing any ball.
        /// </summary>
        public bool Pull(School eSchool, int iCount)
        {
            System.Collections.Generic.List<Ball> ballsErase = new List<Ball>();

            for (int i = 0; i < balls.Count; i++)
            {
                var ball = balls[i];
                if (ball.energy != null && ball.active && ball.energy.school == eSchool)
                {
                    ballsErase.Add(ball);

                    if (ballsErase.Count == iCount)
                        break;
                }
            }

            if (ballsErase.Count < iCount)
                return false;

            for (int i = 0; i < ballsErase.Count; i++)
            {
                var ball = ballsErase[i];
                ball.energy.state = Energy.State.FadingOut;
                balls.Remove(ball);
            }

            // Survivors shift down to fill the freed slots, and each node position is turned into
            // the ball parent's local space.
            for (int i = 0; i < balls.Count; i++)
            {
                var ball = balls[i];
                var node = nodes[i];
                var pos = ball.energy.transform.parent.InverseTransformPoint(node.pos);
                pos.z = localPosZ;

                // Active balls glide there over half a second, while inactive ones only store the
                // target in targetNode.
                if (ball.active)
                    TweenPosition.Begin(ball.energy.gameObject, 0.5f, pos);
                else
                {
                    ball.energy.targetNode = pos;
                }
            }

            return true;
        }
    }


    public class EnergyPool
    {
        private List<GameObject> gameObjs = new List<GameObject>();
        /// <summary>
        /// Reuses the first tracked object whose activeSelf is false, and creates and tracks a new
        /// one only when none is free.
        /// </summary>
        public GameObject GetGameObject()
        {
            GameObject gameobj = null;

            for (int i = 0, imax = gameObjs.Count; i < imax; i++)
            {
                var obj = gameObjs[i];
                if (obj.activeSelf == false)
                {
                    gameobj = obj;
                    break;
                }
            }

            if (gameobj == null)
            {
                gameobj = Fight.Instance.CreateEnergy().gameObject;
                gameObjs.Add(gameobj);
            }
            return gameobj;
        }
    }
}
