/*
 * Card icon for forging sculptures, instantiated from the RESOURCE_SELF prefab by Create; Clear
 * also restores the default background after the base clear.
 */
using UnityEngine;
using DS = CardDefense;
using Renmeto.UnityEngine;

public class UIForgingSculpture : UIIcon
{
	public static readonly string RESOURCE_SELF	= "Prefabs/Cards/ForgingSculpture";
    public const short DEFAULT_CARDTYPE = 21;

    // 汎用プロパティ
    public UIDataView        Data	;
	
    protected override void Awake()
    {
		// Set before base.Awake so the base setup already sees it.
		UseNewRareComponent	= true;
        base.Awake();
    }
	
	protected override void _Init ()
	{
		base._Init ();
	}
	
	protected override void _Reposition ()
	{
		base._Reposition ();
	}
	
    public override void Clear()
    {
        base.Clear();
        DefaultBackground();
    }
	
	public override void Bind(DS.DataItem data)
	{
		base.Bind (data);
	}

    public static UIForgingSculpture Create()
    {
        return UnityUtil.Create<UIForgingSculpture>(RESOURCE_SELF);
    }
}
