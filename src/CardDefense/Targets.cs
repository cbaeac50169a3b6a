/*
 * Holds the characters picked as targets for one skill, plus optional nearest and farest picks and
 * a floor position. Characters added through AddRange are watched for beginDying. A dying one is
 * only queued, and it leaves the list and is unsubscribed when RemoveDyingTargets runs. ClearAll
 * flushes that queue before unsubscribing and dropping the rest.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using AlbeRex;
namespace CardDefense {
public class Targets : List<Character> {
    Character owner;
    public Skill skill;
    /// <summary>
    /// Starts at float.MinValue so any measured distance exceeds it; nearestDistance starts at
    /// float.MaxValue for the same reason.
    /// </summary>
    public float farestDistance = float.MinValue;
    public float nearestDistance = float.MaxValue;
    public Character farest;
    public Character nearest;
    public Vector3? position;
    public Vector3? floorPosition;

    public Targets( Character pOwner ) {
        owner = pOwner;
    }

    /// <summary>
    /// A floor position alone counts as a target even when no characters were picked.
    /// </summary>
    public static bool Any( Targets pTargets ) {
        return pTargets != null &&
                ( pTargets.Count > 0 || pTargets.floorPosition != null );
    }

    public static bool HasCount( Targets pTargets ) {
        return pTargets != null && pTargets.Count > 0;
    }

    public override string ToString() {
        return StringUtils.StringJoin( ",", this );
    }

    /// <summary>
    /// Hides List.AddRange, so only calls made through this type subscribe to beginDying.
    /// </summary>
    public void AddRange( List<Character> pTargets ) {
        base.AddRange( pTargets );

        // delay remove just for accident crash
        for( int i = pTargets.Count, j = 0; j < i; ++j ) {
            Character chr = pTargets[j];

            // listening to be killed
            chr.beginDying += OnTargetDying;
        }
    }

    void OnTargetDying( Character pChr ) {
        if( MonoSingleton<Fight>.Instance.debugSkill ) {
            var sOwner = ( skill != null ? skill.owner.ToString() : "null" );
            Debug.Log( string.Format( "{0}'s\t{1}\tkilled {2}", sOwner, skill, pChr ) );
        }
        mDying.Add( pChr );
        mDyingStrs.Add( pChr.ToString() ); // cache name here cause when still-to-be-removed gameObjects are dead, they are destroyed soon after
    }

    List<Character> mDying = new List<Character>();
    List<string> mDyingStrs = new List<string>();

    public void RemoveDyingTargets() {
        for( int i = mDying.Count, j = 0; j < i; ++j ) {
            Character chr = mDying[j];

            // remove in order
            chr.beginDying -= OnTargetDying;
            // Removes only the first occurrence of the character.
            Remove( chr );

            if( MonoSingleton<Fight>.Instance.debugSkill ) {
                Debug.Log( string.Format( "{0}\tRemoveDyingTarget {1}",
                                          owner,
                                          mDyingStrs[j]
                                   ) );
            }
        }
        mDying.Clear();
        mDyingStrs.Clear();
    }

    public void ClearAll() {
        RemoveDyingTargets();

        for( int i = Count, j = 0; j < i; ++j ) {
            Character chr = this[ j ];
            chr.beginDying -= OnTargetDying;
        }
        base.Clear();
    }
}
}
