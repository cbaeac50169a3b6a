/*
 * Recomputes an object's z from its x and y whenever either changes, adding offsetZ unless fixedZ
 * is set. An object that starts at the origin keeps its z until it moves.
 */
namespace CardDefense
{
    using UnityEngine;
	
	public class SceneObject : MonoBehaviour
    {
        public bool debug;

        public float offsetZ; // 特效偏移
        public bool fixedZ;

        protected Vector3 mLastPos;

        // Update is called once per frame
        protected virtual void Update()
        {
            Vector3 c = transform.localPosition;
            if ( mLastPos.x != c.x || mLastPos.y != c.y )
            {
                mLastPos = transform.localPosition;
                if ( !fixedZ ) c.z = Utils.GetSceneObjectPosZ( c ) + offsetZ;
                transform.localPosition = c;
            }
        }
    }
}
