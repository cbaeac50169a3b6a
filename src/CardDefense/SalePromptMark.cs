/*
 * Shows a status tag on the attached UISprite, picked by a commodity status. Status is stored as
 * its numeric enum value in Index, and Index selects an entry of SpriteNames. SpriteNames falls
 * back to a lazily built table that is shared by all instances. Awake fills in the names and the
 * atlas, then hides the sprite. Reposition later shows the chosen sprite, or keeps it hidden when
 * the name is empty.
 */
using System;
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;

namespace CardDefense
{
    [RequireComponent(typeof(UISprite))]
    public class SalePromptMark : AMonoBase
    {
        private int _Index;
        private bool _MakePerfectPixel;
        private static string[] _DefaultSpriteNames;

        public string[] SpriteNames;
        public CommodityStatus Status
        {
            get
            {
                // Looks up the enum value by number, so Index is the status's value.
                return (CommodityStatus)AlbeRex.EnumUtils.GetEnumValue(typeof(CommodityStatus), _Index);
            }
            set
            {
                // Stores the numeric enum value, the number the getter reads.
                this.Index = (int)value;
            }
        }
        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                // RepositionNow is set only when the index really changes, so assigning the same
                // value does not ask for a new layout.
                if (_Index != value)
                {
                    RepositionNow = true;
                }
                _Index = value;
            }
        }
        public bool MakePerfectPixel
        {
            get
            {
                return _MakePerfectPixel;
            }
            set
            {
                if (_MakePerfectPixel != value)
                {
                    RepositionNow = true;
                }
                _MakePerfectPixel = value;
            }
        }
        public static string[] DefaultSpriteNames
        {
            get
            {
                // Built once, on first access. Entries follow Enum.GetValues order, which sorts by
                // underlying value, so SpriteNames[Index] matches its status only when the
                // statuses are numbered 0, 1, 2 and so on.
                if (_DefaultSpriteNames == null)
                {
                    var lis = Enum.GetValues(typeof(CommodityStatus));
                    _DefaultSpriteNames = new string[lis.Length];
                    for (int i = 0; i < lis.Length; i++)
                    {
                        CommodityStatus s = (CommodityStatus)lis.GetValue(i);
                        switch (s)
                        {
                            case CommodityStatus.EndSale:
                                _DefaultSpriteNames[i] = "tag_endSale";
                                break;
                            case CommodityStatus.Hot:
                                _DefaultSpriteNames[i] = "tag_hot";
                                break;
                            case CommodityStatus.SpecialOffer:
                                _DefaultSpriteNames[i] = "tag_onsale";
                                break;
                            case CommodityStatus.Limited:
                                _DefaultSpriteNames[i] = "tag_limited";
                                break;

                            // A status without a case gets null, and Reposition hides the sprite
                            // for it instead of displaying anything.
                            default:
                                _DefaultSpriteNames[i] = default(string);
                                break;
                        }
                    }
                }
                return _DefaultSpriteNames;
            }
        }

        void OnEnable()
        {
            RepositionNow = true;
        }
        void Awake()
        {
            if (SpriteNames == null)
            {
                // This assigns the shared static array by reference, so changing an element
                // affects every mark that uses the defaults.
                SpriteNames = DefaultSpriteNames;
            }
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                if (sprite.atlas == null)
                {
                    // An atlas set in the prefab is kept; the card decoration atlas is used only
                    // when none is set.
                    sprite.atlas = GameDefines.GetCardDecorationAtlas();
                }
            }
            // The tag stays hidden until Reposition finds a non-empty sprite name for the current
            // index.
            sprite.enabled = false;
        }
        public override void Reposition()
        {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                string spriteName = SpriteNames[Index];
                if (!string.IsNullOrEmpty(spriteName))
                {
                    // MakePerfectPixel is passed straight through to Display each time the tag is
                    // shown.
                    sprite.Display(spriteName, MakePerfectPixel);
                }
                else
                {
                    sprite.enabled = false;
                }
            }
        }
    }
}
