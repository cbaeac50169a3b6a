/*
 * Extends the single amount tip into a value / maximum display, adding a maximum label and a
 * separator label created lazily as children. When valueStrictly is set, the amount is clamped to
 * the maximum and a negative maximum becomes zero. Spacing is stored and applied through anchors
 * on the background: at once if isRealLoaded is set, otherwise through the flagged refresh. The
 * color and font size setters reach all three labels, while the value and max variants each touch
 * a single label.
 */
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine.Extensions;

public class ComplexAmountTip : SimpleAmountTip
{
    public const string DEFAULT_BG_NAME = "ui_team_info_00";
    
    const string DEFAULT_SEGMENT_SYMBOL = "/";
    const int DEFAULT_SEGMENT_SPACING = 1;
    UILabel mMaxValueLabel;
    UILabel mSegmentLabel;
    int mfontSize;
    Color mColor;
    int mSpacing;

    /// <summary>
    /// Read back by parsing the label text, so an empty or non-numeric label yields 0.
    /// </summary>
    public int MaxAmount
    {
        get
        {
            int result = 0;
            int.TryParse(this.MaxValueLabel.text,out result);

            return result;
        }
        set
        {
            // In strict mode a negative maximum becomes 0 and the amount is set to the new
            // maximum, so a maximum of 20 also sets the amount to 20.
            if(this.valueStrictly)
            {
                if(value < 0)
                {
                    value = 0;
                }
                
                this.MaxValueLabel.text = value.ToString();
                this.Amount = value;
            }
            this.MaxValueLabel.text = value.ToString();
            // Writing a maximum enables the component, which switches the extra labels back on
            // through OnEnable if it was disabled.
            this.enabled = true;
        }
    }

    public override int Amount 
    {
        get
        {
            return base.Amount;
        }
        set
        {
            // In strict mode the amount cannot exceed the maximum: with MaxAmount 10, setting 15
            // stores 10.
            if(this.valueStrictly &&
                value > this.MaxAmount)
            {
                value = this.MaxAmount;
            }
            base.Amount = value;
        }
    }

    public override Color color 
    {
        get
        {
            // Reading the color re-applies the stored color to every label before returning it.
            this.color = this.mColor;
            return this.mColor;
        }
        set
        {
            base.color = value;
            this.MaxValueLabel.color = value;
            this.SegmentLabel.color = value;
            this.mColor = value;
        }
    }

    public Color valueColor
    {
        get
        {
            return this.ValueLabel.color;
        }
        set
        {
            this.ValueLabel.color = value;
        }
    }

    public Color maxValueColor
    {
        get
        {
            return this.MaxValueLabel.color;
        }
        set
        {
            this.MaxValueLabel.color = value;
        }
    }

    public override int fontSize 
    {
        get
        {
            // Reading re-applies the stored size to all labels and then returns the base size.
            this.fontSize = this.mfontSize;
            return base.fontSize;
        }
        set
        {
            base.fontSize = value;
            this.MaxValueLabel.fontSize = value;
            this.SegmentLabel.fontSize = value;
            this.mfontSize = value;
        }
    }

    public int valueFontSize
    {
        get
        {
            return this.ValueLabel.fontSize;
        }
        set
        {
            this.ValueLabel.fontSize = value;
        }
    }

    public int maxValueFontSize
    {
        get
        {
            return this.MaxValueLabel.fontSize;
        }
        set
        {
            this.MaxValueLabel.fontSize = value;
        }
    }

    public int Spacing
    {
        get
        {
            return this.mSpacing;
        }
        set
        {
            // Before the tip is loaded only the field is stored and a refresh is flagged;
            // RealRefresh later applies the stored value.
            if(this.isRealLoaded)
            {
                this.setSpacing(value);
            }
            else
            {
                this.RefreshNow = true;
            }
            this.mSpacing = value;
        }
    }

    protected UILabel MaxValueLabel
    {
        get
        {
            if(mMaxValueLabel == null)
            {
                mMaxValueLabel = this.gameObject.AddNewChild<UILabel>("MaxValue",true);
            }
            return mMaxValueLabel;
        }
    }

    protected UILabel SegmentLabel
    {
        get
        {
            if(mSegmentLabel == null)
            {
                mSegmentLabel = this.gameObject.AddNewChild<UILabel>("Segment",true);
            }
            return mSegmentLabel;
        }
    }

    public virtual string SegmentSymbol
    {
        get
        {
            return this.SegmentLabel.text;
        }
        set
        {
            if(string.IsNullOrEmpty(value))
            {
                value = DEFAULT_SEGMENT_SYMBOL;
            }
            this.SegmentLabel.text = value;
        }
    }

    /// <summary>
    /// Offsets count from the horizontal centre of the anchor target. With factor 1 the separator
    /// spans 11 px on either side of the centre, the value label ends 11 px left of it and the max
    /// label starts 11 px right of it. Spec01's -5 narrows this to 5 px.
    /// </summary>
    protected void setSpacing(float factor)
    {
        this.SegmentLabel.leftAnchor.Set(0.5f,-10 - factor);
        this.SegmentLabel.rightAnchor.Set(0.5f,10 + factor);

        this.ValueLabel.rightAnchor.Set(0.5f,-10 - factor);
        this.MaxValueLabel.leftAnchor.Set(0.5f,10 + factor);
    }

    protected override void setDefaultTextAnchor (bool open)
    {
        if(open)
        {

            // Anchors all three labels to the background with the same top inset; the value label
            // keeps the left edge and the max label the right edge, while setSpacing supplies the
            // inner edges.
            this.ValueLabel.SetAnchor(this.Background);
            this.ValueLabel.topAnchor.Set(1,-1);
            this.ValueLabel.bottomAnchor.Set(0,0);
            this.ValueLabel.leftAnchor.Set(0,0);
            
            this.MaxValueLabel.SetAnchor(this.Background);
            this.MaxValueLabel.topAnchor.Set(1,-1);
            this.MaxValueLabel.bottomAnchor.Set(0,0);
            this.MaxValueLabel.rightAnchor.Set(1,0);
            
            
            this.SegmentLabel.SetAnchor(this.Background);
            this.SegmentLabel.topAnchor.Set(1,-1);
            this.SegmentLabel.bottomAnchor.Set(0,1);
        }
        else
        {
            this.ValueLabel.CancelAnchor();
            this.MaxValueLabel.CancelAnchor();
            this.SegmentLabel.CancelAnchor();
        }
    }

    public override void Clear ()
    {
        // Amount is reset before the maximum. Spacing returns to 1 in the field only and is
        // applied by the flagged refresh through setSpacing.
        this.Amount = 0;
        this.MaxAmount = 0;
        this.mfontSize = 0;
        this.mSpacing = 1;
        this.mColor = Color.white;
        this.RefreshNow = true;
    }

    protected override void OnDisable ()
    {
        // The extra labels follow the component's state, so a disabled tip hides the whole
        // fraction and not just the value.
        this.MaxValueLabel.enabled = false;
        this.SegmentLabel.enabled = false;
        
        base.OnDisable ();
    }
    
    protected override void OnEnable ()
    {
        this.MaxValueLabel.enabled = true;
        this.SegmentLabel.enabled = true;
        
        base.OnEnable ();
    }

    protected override void Awake()
    {
        // The default background name has to be in place before base.Awake runs.
        if(string.IsNullOrEmpty(this._BackgroundName))
        {
            this._BackgroundName = DEFAULT_BG_NAME;
        }

        this.Spacing = DEFAULT_SEGMENT_SPACING;
        base.Awake();
    }

    protected override void RealStart ()
    {
        // The value aligns right and the maximum left, so both sit against the separator in the
        // middle.
        this.ValueLabel.alignment =  NGUIText.Alignment.Right;

        this.CheckFontTypeOnAttach(this.MaxValueLabel);
        this.MaxValueLabel.alignment = NGUIText.Alignment.Left;
        this.MaxValueLabel.effectStyle = UILabel.Effect.Outline;
        this.MaxValueLabel.applyGradient = true;

        this.CheckFontTypeOnAttach(this.SegmentLabel);
        this.SegmentLabel.effectStyle = UILabel.Effect.Outline;
        this.SegmentLabel.applyGradient = true;
        
        // A separator label with no text falls back to a slash.
        if(string.IsNullOrEmpty(this.SegmentSymbol))
        {
            this.SegmentSymbol = DEFAULT_SEGMENT_SYMBOL;
        }

        base.RealStart();
    }
    
    protected override void RealRefresh ()
    {
        // Each extra label that sits at or below the background sprite's depth is moved one above
        // it.
        if(this.MaxValueLabel.depth <= this.BGUISprite.depth)
        {
            this.MaxValueLabel.depth = this.BGUISprite.depth + 1;
        }
        if(this.SegmentLabel.depth <= this.BGUISprite.depth)
        {
            this.SegmentLabel.depth = this.BGUISprite.depth + 1;
        }
        
        // An empty max label is written as 0, which also enables the component.
        if(string.IsNullOrEmpty(this.MaxValueLabel.text))
        {
            this.MaxAmount = 0;
        }

        // Applies the stored spacing on every refresh, including values set before loading.
        this.setSpacing(this.mSpacing);

        base.RealRefresh();
    }

    public override void Append (UnityEngine.Component componet, AppendStyle style)
    {
        base.Append(componet,style);

        switch(style)
        {
            // Applied after the base styling: Spec01 narrows the separator gap and uses size 24
            // for the value and max text.
            case AppendStyle.Spec01:
                this.Spacing = -5;
                this.valueFontSize = 24;
                this.maxValueFontSize = 24;
                break;
                
        }
    }

    public static ComplexAmountTip Create(string resourceName)
    {
        // Loads from the prefab directory; an empty name returns null without loading anything.
        if(!string.IsNullOrEmpty(resourceName))
        {
            return UnityUtil.Create<ComplexAmountTip>(GameConfigDefined.PrefabDir+resourceName);
        }
        return null;
    }

}
