/*
 * Init takes this object's Fly and starts it with the cast. After Fly's first hit, the handler
 * unsubscribes itself and deactivates the object.
 */
using UnityEngine;
using CardDefense;

namespace CardDefense
{
public class Bullet : MonoBehaviour {

    Fly mFly;

    public void Init( CastInstant pCast )
    {
        mFly = gameObject.GetComponent<Fly>();

        mFly.Init( pCast );

        mFly.afterHit += OnAfterHit;
    }

    void OnAfterHit(Fly pFly, Character pChr)
    {
        pFly.afterHit -= OnAfterHit;

        gameObject.SetActive( false );
    }
}
}
