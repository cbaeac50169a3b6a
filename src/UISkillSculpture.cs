/*
 * A UIIcon for skill artwork that loads from its own prefab. It turns on the newer rarity
 * component before the base Awake runs, and after the base Clear it restores the default
 * background.
 */
using UnityEngine;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

public class UISkillSculpture : UIIcon
{
	public const short DEFAULT_CARDTYPE = 13;

    public static readonly string RESOURCE_SELF = "Prefabs/Cards/SkillSculpture";

    public UIDataView Data;

    protected override void Awake()
	{
		// Set before base.Awake so the base class sees the flag during its own Awake.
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

    public override void Bind(DataItem data)
	{
		base.Bind(data);
    }

    public static UISkillSculpture Create()
	{
        return UnityUtil.Create<UISkillSculpture>(RESOURCE_SELF);
	}
}
