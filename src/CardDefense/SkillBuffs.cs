/*
 * Keeps one character's active skill buffs and runs their life cycle each tick. Add replaces an
 * earlier buff of the same skill id or stacks a new one. FixedUpdate resets the owner's buffed
 * attributes, lets every buff recompute them, then unloads and drops the ones that report isEnd.
 * Unload is called on a buff before it leaves the list, whether it was replaced or expired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense {
public class SkillBuffs : List<SkillBuff> {
    Character mOwner;
    public SkillBuffs( Character pOwner ) {
        mOwner = pOwner;
    }

    public override string ToString() {
        return string.Format( "{{{0}}}", AlbeRex.StringUtils.StringJoin( ",", this ) );
    }

    public SkillBuff Get( EffectType eType ) {
        for( int i = 0; i < Count; ++i ) {
            SkillBuff buff = this[ i ];
            if( buff.skill.data.effectType == eType )
                return buff;
        }
        return null;
    }

    /// <summary>
    /// On a match iStartIndex becomes the match's own index, so a caller walking all matches must
    /// add one before calling again; on no match it becomes Count, which ends such a loop.
    /// </summary>
    public SkillBuff Get( EffectType eType, ref int iStartIndex ) {
        for( int i = iStartIndex; i < Count; ++i ) {
            SkillBuff buff = this[i];
            if( buff.skill.data.effectType == eType ) {
                iStartIndex = i;
                return buff;
            }
        }
        iStartIndex = Count;
        return null;
    }

    public void Add( Skill pSkill ) {
        SkillBuff buff;
        int iTmp = -1;

        // remove the old one if needed
        if( !pSkill.data.isBuff || !pSkill.data.intervalRun ) {
            // Only skills that are not both a buff and interval-run replace an earlier copy, and
            // only the first buff with that id is taken out; interval-run buffs stack.
            for( int i = 0; i < Count; ++i ) {
                buff = this[ i ];
                if( buff.skill.data.id == pSkill.data.id ) {
                    buff.Unload();
                    RemoveAt( i );
                    iTmp = i;
                    break;
                }
            }
        }
        if( MonoSingleton<Fight>.Instance.debugSkill ) {
            Debug.Log( string.Format( "{0}\tAddBuff {1}{2}",
                                      mOwner,
                                      pSkill,
                                      ( iTmp != -1 ? "\treplace the old one" : string.Empty )
                                ) );
        }

        // add a new one here
        buff = new SkillBuff( mOwner, pSkill );
        // The new buff always goes to the end of the list, not into the freed slot; iTmp only
        // feeds the log line.
        base.Add( buff );
    }

    public void FixedUpdate() {
        mOwner.ResetBuffedAttributes();

        // iterate non-ipairs here cause buff update may create new ones
        var iCur = Count;
        // iCur is fixed first, so buffs created during an update are neither updated nor checked
        // for removal until the next tick.
        for( int i = 0; i < iCur; ++i ) {
            SkillBuff buff = this[ i ];
            buff.Update();
        }

        // remove after all of them finished computing, to make sure every buff pays attention on attributes
        for( int i = 0; i < iCur; ++i ) {
            SkillBuff buff = this[ i ];
            if( buff.isEnd ) {
                if( MonoSingleton<Fight>.Instance.debugSkill ) {
                    Debug.Log( string.Format( "{0}\tRemoveBuff {1}",
                                              mOwner,
                                              buff.skill
                                       ) );
                }
                buff.Unload();
                // Stepping i back and shrinking iCur keeps the scan on the element that slid into
                // the freed slot: with three buffs and index 1 ending, the old index 2 moves to 1
                // and is checked next.
                RemoveAt( i-- );
                --iCur;
            }
        }
    }
}
}
