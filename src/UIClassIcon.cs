/*
 * Shows a unit's class emblem as this object's own UISprite, picked from the decoration atlas by
 * the leading digit of ValueType. Setting PresentValueTypeNow stores the value and raises
 * RepositionNow. _Reposition then turns the value into a class number and checks it against the
 * BattleClassTable keys. It looks for a sprite with the matching name and shows it, or hides the
 * sprite when no match is found.
 */
using UnityEngine;
using System;
using System.Linq;
using AlbeRex;
using AlbeRex.Extensions;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UIClassIcon : UIBaseComponent
{
    public const string RESOURCE_DECORATION_ATLAS = "Atlases/CardDecorationAtlas";
    public string PrefixClass = "class_";
    public int ValueType = -1;
    /// <summary>
    /// The set of valid class numbers, read once from BattleClassTable's keys when each instance is
    /// constructed.
    /// </summary>
    protected int[] _ClassCollection = BaseEntities.Table<BattleClassTable>().GetKeys().ToArray();

    protected override UIAtlas DefaultDecorationAtlas
    {
        get
        {
            return Resources.Load<UIAtlas>(RESOURCE_DECORATION_ATLAS);
        }
    }

    public int PresentValueTypeNow
    {
        get
        {
            return ValueType;
        }
        set
        {
            ValueType = value;
            RepositionNow = true;
        }
    }

    public UISprite BackgroundSprite
    {
        get
        {
            // RequireComponent already puts a UISprite on the object, so this returns that sprite
            // rather than adding a second one.
            return gameObject.AddMissingComponent<UISprite>();
        }
    }
    
    //--- Unity Revice --------------------------------------------------------
    
    protected override void OnEnable()
    {
        #region Fixed
        
        if (!this.enabled)
            this.enabled = true;
        
        #endregion
        
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        // Hides the emblem while the component is off, so a stale class sprite never stays
        // visible.
        BackgroundSprite.enabled = false;
        base.OnDisable();
    }
    
    //-------------------------------------------------------------------------
    
    protected override void _Init()
    {
        if (string.IsNullOrEmpty(base.name))
            base.name = "BackgroundClass";

        BackgroundSprite.atlas = DecorationAtlas;
    }
    
    protected override void _Reposition()
    {
        var behind = false;
        if (ValueType < -1)
            ValueType = -1;
        // Only the first character of the decimal text of ValueType is used: 305 gives "305", so
        // classValue comes from '3'. Clamping to -1 above means every negative value starts with
        // '-'.
        int classValue = ValueType.ToString()[0].ParseNumberToInt();
        
        #region 檢查阵营是否有效
        
        if (_ClassCollection.Contains(classValue))
        {
            // The class number is padded to two digits after the prefix, so class 3 with the
            // default prefix becomes "class_03".
            string spriteName = string.Format(PrefixClass + "{0}", classValue.ToString().PadLeft(2, '0'));
            #region 当图集找的到该贴图时

            if (DecorationAtlas.GetListOfSprites().Contains(spriteName))
            {
                BackgroundSprite.enabled = true;
                #region 检查Atlas

                // The atlas is reassigned only when it differs, because DecorationAtlas may have
                // changed since _Init.
                if (BackgroundSprite.atlas != DecorationAtlas)
                    BackgroundSprite.atlas = DecorationAtlas;
                
                #endregion
                BackgroundSprite.spriteName = spriteName; //change Background
                behind = true;
            }

            #endregion
            #region 当图集找寻不到时

            else
            {

            }

            #endregion
        }
        else if (classValue > 0) // 阵营值不为0 也不在清单内
        {

        }

        #endregion

        #region 设定如果阵营无法设置

        // Any path that did not set a sprite, whether an unknown class or a name missing from the
        // atlas, hides the background.
        if (!behind)
            BackgroundSprite.enabled = false;

        #endregion
    }

    public override void Clear()
    {
        ValueType = -1;
        RepositionNow = true;
    }
}
