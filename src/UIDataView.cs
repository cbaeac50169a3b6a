/*
 * A generic label factory: each Composition value names one child UILabel, and the child is
 * renamed to that value's text so ConvertComposition can map it back. Views lists which labels to
 * build, and Reposition or CreateLabels creates any that are missing. Setting RunDefaultView makes
 * the next Update replace the labels with the six preset stat labels once. The Text overloads read
 * or write a label by key and quietly do nothing when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using AlbeRex;
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine.Extensions;

//交给Ui的通用Label生成器。需要Label时丢给他。
public class UIDataView : UIBaseView<UIDataView.Composition>
{
    #region 版面配置列举

    public enum Composition
    {
        /// <summary>
        /// 攻擊
        /// </summary>
        [Description("攻擊")]
        attackPower,

        /// <summary>
        /// 暴擊
        /// </summary>
        [Description("爆擊")]
        critical,

        /// <summary>
        /// 物防
        /// </summary>
        [Description("物防")]
        def,

        /// <summary>
        /// 體力
        /// </summary>
        [Description("HP")]
        maxHp,

        /// <summary>
        /// 魔力
        /// </summary>
        [Description("MP")]
        maxMp,

        /// <summary>
        /// 魔防
        /// </summary>
        [Description("魔防")]
        mdf,

        /// <summary>
        /// 等級
        /// </summary>
        [Description("Lv")]
        lv,

        /// <summary>
        /// 費用
        /// </summary>
        [Description("Cost")]
        cost,

        /// <summary>
        /// 攻速
        /// </summary>
        [Description("AP")]
        ap,

        /// <summary>
        /// 稀有度
        /// </summary>
        [Description("Rank")]
        rank,
        
        /// <summary>
        /// 名稱
        /// </summary>
        [Description("Name")]
        name,

        /// <summary>
        /// 稱號
        /// </summary>
        [Description("匿名")]
        title,

        /// <summary>
        /// 經驗值
        /// </summary>
        [Description("經驗值")]
        Exp,
    }
    #endregion

    /// <summary>
    /// 預設的Prefabs的相對位置
    /// </summary>
    public const string RESOURCE_DATA = "Cards/Prefabs/Data";

    /// <summary>
    /// 紀錄要顯示的版面
    /// </summary>
    public List<Composition> Views;

    /// <summary>
    /// 勾此選項後直接在<see cref="Update"/>創建。
    /// </summary>
    public bool RunDefaultView;

    /// <summary>
    /// Fonts are tried in order: this Font, GetFont(), this UIFont, then GetUIFont().
    /// </summary>
    public Font Font;
    public UIFont UIFont;

    /// <summary>
    /// Rebuilt on every read from the current Views, skipping keys with no label and keys listed
    /// more than once. A new array is returned each time.
    /// </summary>
    public UILabel[] Labels
    {
        get
        {
            mLbList.Clear();
        
            if (Views != null)
            {
                for (int i = 0; i < Views.Count; i++)
                {
                    var label = GetComposition<UILabel>(Views[i]);

                    if (label != null && !mLbList.Contains(label))
                        mLbList.Add(label);
                }
            }
            return mLbList.ToArray();
        }
    }

    /// <summary>
    /// Scratch buffer reused by Labels to avoid allocating a list on every read.
    /// </summary>
    private BetterList<UILabel> mLbList = new BetterList<UILabel>();

    /// <summary>
    /// Demo
    /// </summary>
    HashSet<string> _defaultCreateLabelsnew = new HashSet<string>
    {
        "attackPower", "critical", "def", "maxHp", "maxMp", "mdf"
    };

    protected override void Start()
    {
        name = "Data";
        base.Start();
    }

    protected override void Update()
    {
        // The flag is cleared inside Default, so the preset labels are built on one frame only.
        if (RunDefaultView)
            Default();
        base.Update();
    }

    public override void Init()
    {
    }

    /// <summary>
    /// 遍历字典创建Label
    /// </summary>
    public override void Reposition()
    {
        CreateLabels(Views.ToArray());

        RepositionNow = false;
    }

    /// <summary>
    /// 创建预设的Label
    /// </summary>
    public void Default()
    {
        // Children whose names are outside the preset set are destroyed and their composition slot
        // is nulled. Unity's Destroy is deferred to the end of the frame, so the slot must be
        // cleared here to keep it from pointing at a dying object.
        transform.ForEachChild(__child =>
        {
            if (!_defaultCreateLabelsnew.Contains(__child.name))
            {
                Destroy(__child.gameObject);
                var retVal = ConvertComposition(__child.name);
                if (retVal != null)
                    this[retVal.Value] = null;
            }
        });

        // Views is rebuilt from the HashSet's enumeration order, and names that ConvertComposition
        // cannot map are skipped.
        Views.Clear();
        for (int i = 0; i < _defaultCreateLabelsnew.Count; i++)
        {
            var x = _defaultCreateLabelsnew.ElementAt(i);

            var retVal = ConvertComposition(x);
            if (retVal != null)
                Views.Add(retVal.Value);
        }

        // Labels already present keep their child and only get their fonts and style refreshed;
        // missing ones are loaded.
        CreateLabels(_defaultCreateLabelsnew.ToArray());

        RunDefaultView = false;
        RepositionNow = false;
    }

    public void CreateLabel(Composition key)
    {
        UILabel label = null;
        Transform target = null;
        //檢查Child是否已有該標籤，沒有的話載入預設的指派Prefab。
        if (!Contains(key))
        {
            //目標屬性先創建出來，放入子物件。
            target = LoadResources(key.ToString(), RESOURCE_BASE_LABEL);
            // The child is renamed to the enum text, which is the name that Default and
            // ConvertComposition match on.
            target.name = key.ToString();//重命名為列舉字串。
        }
        
        //檢查標籤清單有無必須要實現的屬性。
        //Key進入Views，代表是要產生的Label的清單。
        if (!Views.Contains(key))
            Views.Add(key);

        //如果取得失敗，創建新的
        label = GetComposition<UILabel>(key);
        if (label == null)
            label = this[key].gameObject.AddComponent<UILabel>();

        //檢查該標籤是否以UI素材為基礎。
        label.trueTypeFont = Font;

        //檢查Font是否已定義，若無就抓取設定的字體
        if (label.trueTypeFont == null)
            label.trueTypeFont = GetFont();

        //兩套字體都為Null代表沒有任何定義Font的進入點。
        if (label.trueTypeFont == null)
        {
            //賦予字體(Bitmap Font,使用UI方式建立的資源庫)
            label.bitmapFont = UIFont;

            //決定Font後，賦予點陣大小(最完整的模式!!)

            if (label.bitmapFont == null)
                label.bitmapFont = GetUIFont();
        }

        label.fontStyle = FontStyle.Normal;
    }

    /// <summary>
    /// Unknown names are ignored, because ConvertComposition returns null for them.
    /// </summary>
    public void CreateLabel(string key)
    {
        var retVal = ConvertComposition(key);
        if (retVal != null)
            CreateLabel(retVal.Value);
    }

    public void CreateLabels(string[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            CreateLabel(keys[i]);
        }
    }

    public void CreateLabels(Composition[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            CreateLabel(keys[i]);
        }
    }

    public void Text(Composition key, string text)
    {
        var lb = GetComposition<UILabel>(key);
        if (lb != null)
            lb.text = text;
    }

    /// <summary>
    /// 套用Label的Text值。
    /// </summary>
    /// <typeparam name="IType">必須是基本型態，如果非基本自己with public static string ToString(this T) function and ToString attribute.</typeparam>
    public void Text<IType>(Composition key, IType value)
    {
        // With a generic parameter this binds to Convert.ToString(object), so a null value becomes
        // an empty string rather than null.
        Text(key, Convert.ToString(value));
    }

    /// <summary>
    /// 取出Label的Text值
    /// </summary>
    public string Text(Composition key)
    {
        var lb = GetComposition<UILabel>(key);
        if (lb != null)
            return lb.text;
        // Null means no label exists for the key, which is different from a label with empty text.
        return null;
    }

    public override void Clear()
    {
        if (Views != null)
            Views.Clear();
        base.Clear();
    }

    /// <summary>
    /// Clamps both values at zero and caps value at limit: (120, 100) gives "100/100" and (-3, 50)
    /// gives "0/50".
    /// </summary>
    public static string LimitValueTextFormat(int value, int limit)
    {
        value = value < 0 ? 0 : value;
        limit = limit < 0 ? 0 : limit;
        value = value > limit ? limit : value;
        return string.Format("{0}/{1}", value, limit);
    }
}
