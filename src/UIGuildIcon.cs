/*
 * Shows a guild emblem as a UISprite from the card decoration atlas. _Reposition picks the sprite
 * named PrefixGuild plus the two-digit ValueType when that value is a ClanTable key and the atlas
 * holds such a sprite, and hides the sprite otherwise. Clear and PresentValueTypeNow change
 * ValueType and set RepositionNow.
 */
using UnityEngine;
using System;
using Renmeto.UnityEngine;
using System.Linq;
using DS = CardDefense;

[RequireComponent(typeof(UISprite))]
public class UIGuildIcon : UIBaseComponent
{

    #region FEATURES
    public const string RESOURCE_DECORATION_ATLAS = "Atlases/CardDecorationAtlas";
    #endregion

    #region INHERITANCES
    #region VIRTUAL PROPERTIES
    protected override UIAtlas DefaultDecorationAtlas
    {
        get { return Resources.Load<UIAtlas>(RESOURCE_DECORATION_ATLAS); }
    }
    #endregion
    #endregion

    #region EXTENSIONS
    #region PROPERTIES
    #region PUBLIC
    public String PrefixGuild = "guild_";

    public Int32 ValueType = -1;
    /// <summary>
    /// VALUE-TYPEの値
    /// </summary>
    public Int32 PresentValueTypeNow
    {
        get { return this.ValueType; }
        // Setting through this property also raises RepositionNow, unlike assigning ValueType
        // directly.
        set
        {
            this.ValueType  = value;
            RepositionNow   = true;
        }
    }

    public UISprite BackgroundSprite
    {
        // Adds a UISprite if none is present, so it never returns null.
        get { return this.gameObject.AddMissingComponent<UISprite>(); }
    }
    
    #endregion
    #region INTENAL
    /// <summary>
    /// Filled once per instance, when the field initializer runs, from the ClanTable keys.
    /// </summary>
    protected Int32[] _GuildCollection = BaseEntities.Table<DS.ClanTable>().GetKeys().ToArray();
    #endregion
    #endregion

    #region MONOBEHAVIOURS
    protected override void OnEnable()
    {
        if (!enabled)
        {
            enabled = true;
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        // Hides the emblem while disabled; _Reposition enables it again.
        BackgroundSprite.enabled = false;
        base.OnDisable();
    }
    #endregion
    #region INHERITANCES
    #region VIRTUALS
    protected override void _Init()
    {
        if (string.IsNullOrEmpty(name))
        {
            name                    = "BackgroundGuild"   ;
        }

        BackgroundSprite.atlas  = this.DecorationAtlas;
    }

    protected override void _Reposition()
    {
        Boolean Enabled = false;

        // Values below -1 are clamped to -1.
        if (ValueType < -1)
        {
            ValueType   = -1;
        }

        BackgroundSprite.enabled = true;

        if (_GuildCollection.Contains(ValueType))
        {

            // Example: ValueType 3 gives "guild_03", 12 gives "guild_12", and 123 stays
            // "guild_123".
            String r = string.Format(PrefixGuild + "{0}", ValueType.ToString().PadLeft(2, '0'));
            if (this.DecorationAtlas.GetListOfSprites().Contains(r))
            {
                if (this.BackgroundSprite.atlas != this.DecorationAtlas)
                {
                    this.BackgroundSprite.atlas  = this.DecorationAtlas;
                }
                BackgroundSprite.spriteName      = r;
                Enabled                          = true;
            }

        }
        
        if (!Enabled)
        {
            BackgroundSprite.enabled            = false;
        }
    }

    public override void Clear()
    {
        ValueType                               = -1;
        RepositionNow                           = true;
    }
    #endregion
    #endregion
    #endregion

}
