/*
 * A card icon for experience material that adds no behavior of its own to UIIcon: Clear, Bind,
 * _Init and _Reposition only forward to the base. Awake turns on the new rare component before
 * base.Awake runs. Create builds an instance from the ExperienceSculpture resource path.
 */
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using CardDefense;

public class UIExperienceSculpture : UIIcon
{
    #region fields

    /// <summary>
    /// Card type number associated with experience cards; nothing in this class reads it.
    /// </summary>
    public const short DEFAULT_CARDTYPE = 11;
    public static readonly string RESOURCE_SELF = "Prefabs/Cards/ExperienceSculpture";

    public UIDataView Data;

    #endregion

    #region Unity Event
    /// <summary>
    /// 可复写的Clear方法。
    /// </summary>
    public override void Clear()
    {
        base.Clear();
    }

    /// <summary>
    /// 資料Bind
    /// </summary>
    public override void Bind(DataItem data)
    {
        base.Bind(data);
    }

    public static UIExperienceSculpture Create()
    {
        return UnityUtil.Create<UIExperienceSculpture>(RESOURCE_SELF);
    }

    protected override void Awake()
    {
        UseNewRareComponent = true;
        base.Awake();
    }
    #endregion

    #region NGUI
    protected override void _Init()
    {
        base._Init();
    }

    protected override void _Reposition()
    {
        base._Reposition();
    }
    #endregion
}
