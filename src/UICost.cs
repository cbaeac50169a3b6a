/*
 * A cost badge that draws a background sprite with a UIDataView child showing "current/max". The
 * renderCost and renderMaxCost setters clamp negatives to zero and rewrite the label at once. Init
 * must run first: it loads or adopts the Background and Data children, and it sets up the cost
 * label that the setters and Reposition write to. Reposition reapplies the background name and the
 * label text from the stored fields.
 */
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine.Extensions;

[RequireComponent(typeof(BoxCollider))]
public class UICost : UIBaseView<UICost.Composition>
{
    #region 版面配置列举
    public enum Composition
    {
        /// <summary>
        /// 背景
        /// </summary>
        [System.ComponentModel.Description("背景")]
        Background,

        [System.ComponentModel.Description("Data")]
        Data
    }
    #endregion
    public int Cost;
    public int maxCost;
    public UIDataView Data;
    public string BackgroundName = "teamlist_btn1";

    public int renderCost
    {
        get
        {
            return Cost;
        }
        set
        {
            // Negative costs are stored as 0, so renderCost = -5 shows "0/" followed by maxCost.
            if (value <= 0)
                value = 0;
            // The label is written with the new value and the currently stored maxCost before the
            // field is updated.
            _costValue(value, maxCost);
            Cost = value;
        }
    }
    public int renderMaxCost
    {
        get
        {
            return maxCost;
        }
        set
        {
            if (value <= 0)
                value = 0;
            _costValue(Cost, value);
            maxCost = value;
        }
    }

    public string pBackgroundName
    {
        get
        {
            return BackgroundName;
        }
        set
        {
            var sprite = GetComposition<UISprite>(Composition.Background);
            sprite.spriteName = value;
            // MakePixelPerfect resizes the sprite to the new image's native size, because
            // backgrounds can differ in dimensions.
            sprite.MakePixelPerfect();
            BackgroundName = value;
        }
    }

    public UISprite Background
    {
        get
        {
            return GetComposition<UISprite>(Composition.Background);
        }
    }

    private void _costValue(int current, int max)
    {
        // Before Init creates Data, setting a cost only stores the value; Reposition writes the
        // label text later.
        if (Data != null)
        {
            var label = Data.GetComposition<UILabel>(UIDataView.Composition.cost);
            label.text = current.ToString() + "/" + max.ToString();
        }
    }

    private void _Test()
    {
        renderCost = 150;
        renderMaxCost = 255;
    }

    /// <summary>
    /// 初始化物件，產生實體
    /// </summary>
    public override void Init()
    {
        //Defaults. 預設素材
        if (DecorationAtlas == null)
            DecorationAtlasResource = "Game/Team/Atlases/Team Atlas";

        var key = Composition.Background.ToString();
        Transform target = null;
        //檢查是否已有基本背景素材，沒有的話載入預設的背景素材
        if (!Contains(key))
        {
            // A Background child already in the hierarchy is reused; otherwise one is loaded from
            // the base decoration resource.
            target = LoadResources(key, RESOURCE_BASE_DECORATION);
        }
        else
            target = this[key];
        var background = GetComposition<UISprite>(key);
        background.atlas = DecorationAtlas;
        // Depth 1 keeps the background under the cost number, which is set to depth 2 below.
        background.depth = 1;

        //Data實體化。創建Data。
        key = Composition.Data.ToString();
        if (Data == null)
        {
            target = LoadResources(key, UIDataView.RESOURCE_DATA);
            Data = target.GetComponent<UIDataView>();
        }
        else
            Data.transform.AppendTo(transform);
            
        //設定的Data位置
        Data.transform.localPosition = new Vector3(-6,-19, 0);

        {
            Data.Font = Resources.Load<UnityEngine.Font>("Font/msjhbd");
            // Adding cost to Views and calling Reposition is what makes the Data view create the
            // cost label that GetComposition reads next.
            Data.Views.Add(UIDataView.Composition.cost);
            Data.Reposition();
            UILabel number = Data.GetComposition<UILabel>(UIDataView.Composition.cost);
            // ResizeFreely lets the label grow to fit longer texts such as "150/255" without
            // clipping.
            number.overflowMethod = UILabel.Overflow.ResizeFreely;
            number.effectStyle = UILabel.Effect.Outline;
            number.fontSize = 14;
            number.depth = 2;
        }
            
        _IsInitialized = true;
    }
    
    public override void Reposition()
    {
        var background = GetComposition<UISprite>(Composition.Background);
        // An empty BackgroundName falls back to the same default sprite the field starts with.
        background.spriteName = !string.IsNullOrEmpty(BackgroundName) ? BackgroundName : "teamlist_btn1";
        background.MakePixelPerfect();
        var __lable = Data.GetComposition<UILabel>(UIDataView.Composition.cost);
        __lable.text = Cost + "/" + maxCost;

        RepositionNow = false;
    }
}
