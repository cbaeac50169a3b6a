/*
 * Card icon component that is spawned from its prefab by Create, switches on the new rare display
 * before the base class wakes, and restores the default background after a base Clear. The
 * remaining overrides defer to the base class.
 */
using Renmeto.UnityEngine;

public class UISpiritSculpture : UIIcon
{
    public static readonly string RESOURCE_SELF = "Prefabs/Cards/SpiritSculpture";

    public const short DEFAULT_CARDTYPE = 12;
    public UIDataView Data;

    protected override void Awake()
    {
        // Set before base.Awake() so the flag is already true for anything the base class does
        // while waking.
        UseNewRareComponent = true;
        base.Awake();
    }

    protected override void _Init()
    {
        base._Init();
    }

    protected override void _Reposition()
    {
        base._Reposition();
    }

    public override void Clear()
    {
        base.Clear();
        DefaultBackground();
    }

    public override void Bind(CardDefense.DataItem data)
    {
        base.Bind(data);
    }

    public static UISpiritSculpture Create()
    {
        return UnityUtil.Create<UISpiritSculpture>(RESOURCE_SELF);
    }
}
