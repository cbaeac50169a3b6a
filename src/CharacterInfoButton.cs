/*
 * Builds, on first use, a button with a small overlay that shows either a default icon sprite or a
 * text label. The child objects Btn, MsgDefault and MsgText are created lazily by their
 * properties, and the component getters add any missing component, so reading a property can
 * change the hierarchy. RealStart sets up the sprites, click sound and label. RealRefresh picks
 * the visible overlay from CurrentTopMsg and the label text, and keeps it drawn above the button
 * sprite. Click callbacks are attached and detached through wrappers that return false for null.
 */
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// Character info button.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class CharacterInfoButton : ExampleBaseComponent 
{
    // The default effect sound name
    public const string DEFAULT_EFFECTSOUND_NAME = "clickyes";

    /// <summary>
    /// Chooses which overlay RealRefresh shows: the label for Text, the sprite for Default.
    /// </summary>
    public enum OnTopMsg
    {
        Text,
        Default,
    }

    /// <summary>
    /// Button normal status value
    /// </summary>
    public string normalStatus = "ui_team_info_00";

    /// <summary>
    /// Button press status value
    /// </summary>
    public string pressStatus = "ui_team_info_01";

    /// <summary>
    /// The effect sound.
    /// </summary>
    public AudioClip EffectSound;

    /// <summary>
    /// The default message sprite name.
    /// </summary>
    public string DefaultMsgSpriteName = "ui_team_info_icom_00";

    /// <summary>
    /// The current on top message.
    /// </summary>
    [SerializeField]
    private OnTopMsg _CurrentTopMsg = OnTopMsg.Default;

    public OnTopMsg CurrentTopMsg
    {
        get
        {
            return this._CurrentTopMsg;
        }
        set
        {
            _CurrentTopMsg = value;
            // Switching to Default empties the label; otherwise the next RealRefresh would find
            // text and switch straight back to Text.
            if(_CurrentTopMsg == OnTopMsg.Default)
            {
                this.MsgTextContent = null;
            }
            // Any assignment sets RefreshNow so the overlay can follow the new mode.
            this.RefreshNow = true;
        }
    }

    GameObject mMsgDefault;
    GameObject mMsgText;
    GameObject mBtn;

    public GameObject Btn
    {
        get
        {
            if(mBtn == null)
            {
                mBtn = this.gameObject.AddNewChild("Btn",true);
            }
            return mBtn;
        }
    }

    public UIButton uiButton
    {
        get
        {
            // Ensures the button object also carries a sprite, which RealStart later reads from
            // the same object.
            Btn.AddMissingComponent<UISprite>();
            return Btn.AddMissingComponent<UIButton>();
        }
    }

    public UISprite btnSprite
    {
        get
        {
            return Btn.AddMissingComponent<UISprite>();
        }
    }

    public UIPlaySound playSound
    {
        get
        {
            return Btn.AddMissingComponent<UIPlaySound>();
        }
    }

    public GameObject MsgDefault
    {
        get
        {
            if(mMsgDefault == null)
            {
                mMsgDefault = this.gameObject.AddNewChild("MsgDefault",true);
            }
            return mMsgDefault;
        }
    }

    public UISprite MsgDefaultSprite
    {
        get
        {
            return MsgDefault.AddMissingComponent<UISprite>();
        }
    }

    public GameObject MsgText
    {
        get
        {
            if(mMsgText == null)
            {
                mMsgText = this.gameObject.AddNewChild("MsgText",true);
            }
            return mMsgText;
        }
    }

    public UILabel MsgTextLabel
    {
        get
        {
            return MsgText.AddMissingComponent<UILabel>();
        }
    }

    public string MsgTextContent
    {
        get
        {
            return MsgTextLabel.text;
        }
        set
        {
            // Text only shows once RealRefresh enables the label, so writing while the label is
            // disabled sets RefreshNow.
            if(!MsgTextLabel.enabled)
            {
                this.RefreshNow = true;
            }
            MsgTextLabel.text = value;
        }
    }

    public UIPanel Panel
    {
        get
        {
            return this.gameObject.AddMissingComponent<UIPanel>();
        }
    }

    protected override void RealStart ()
    {
        UIButton btn = this.uiButton;
        btn.MakePerfectSpriteButton();
        
        if(EffectSound == null && 
           !string.IsNullOrEmpty(DEFAULT_EFFECTSOUND_NAME))
        {
            // Built from the Audio path entry; Resources is tried first and the loader only if
            // Resources found nothing.
            string file = PathDefined.Value("Audio") + "/clickyes";
            this.EffectSound = Resources.Load<AudioClip>(file);
            if(this.EffectSound == null)
            {
                this.EffectSound = FileLoader.Load<AudioClip>(file);
            }
        }
        
        this.playSound.audioClip = EffectSound;



        // Falls back to the shared default atlas when the sprite has none assigned.
        UISprite sprite = btn.GetComponent<UISprite>();
        if(sprite.atlas == null)
        {
            sprite.atlas = this.DefaultUIAtlas;
        }
        // Hover and disabled reuse the normal sprite, so only pressing changes the look.
        btn.normalSprite = normalStatus;
        btn.hoverSprite = normalStatus;
        btn.pressedSprite = pressStatus;
        btn.disabledSprite = normalStatus;

        sprite.Display(normalStatus, true);

        if(MsgDefaultSprite.atlas == null)
        {
            MsgDefaultSprite.atlas = this.DefaultUIAtlas;
        }
        // Hidden here; RealRefresh decides later which overlay is enabled.
        MsgDefaultSprite.enabled = false;


        this.CheckFontTypeOnAttach(this.MsgTextLabel);
        this.MsgTextLabel.applyGradient = true;
        this.MsgTextLabel.effectStyle = UILabel.Effect.Outline;
        this.MsgTextLabel.fontSize = 20;

    }

    protected override void RealRefresh ()
    {
        // Any text in the label forces Text mode regardless of the earlier setting; only an empty
        // label lets Default apply.
        if(!string.IsNullOrEmpty(MsgTextLabel.text))
        {
            this.CurrentTopMsg = OnTopMsg.Text;
        }

        switch(this.CurrentTopMsg)
        {
            case OnTopMsg.Default:
                MsgDefaultSprite.enabled = true;
                MsgTextLabel.enabled = false;
                MsgDefaultSprite.Display(DefaultMsgSpriteName, true);


                // Keeps the overlay above the button: with button depth 3 and overlay depth 2 the
                // overlay becomes 4, while an overlay already higher is left alone.
                if(MsgDefaultSprite.depth <= btnSprite.depth)
                {
                    MsgDefaultSprite.depth = btnSprite.depth + 1;
                }
                break;

            default:

                MsgDefaultSprite.enabled = false;

                MsgTextLabel.enabled = true;
                // The label takes the button sprite's size so its text is laid out over the whole
                // button.
                MsgTextLabel.width = btnSprite.width;
                MsgTextLabel.height = btnSprite.height;

                if(MsgTextLabel.depth <= btnSprite.depth)
                {
                    MsgTextLabel.depth = btnSprite.depth + 1;
                }
                break;

        }

    }

    /// <summary>
    /// Wraps the callback in a new EventDelegate and returns what AddClickEvent reports; a null
    /// callback returns false without touching the button.
    /// </summary>
    public bool AttachClickEventOnSafe(EventDelegate.Callback onClickAction)
    {
        if(onClickAction != null)
        {
            var eventDelegate = new EventDelegate(onClickAction);
            return uiButton.AddClickEvent(eventDelegate);
        }
        return false;
    }

    /// <summary>
    /// Counterpart of the attach call: returns what RemoveClickEvent reports for a wrapper built
    /// from the same callback, or false for null.
    /// </summary>
    public bool DetachClickEventOnSafe(EventDelegate.Callback onClickAction)
    {
        if(onClickAction != null)
        {
            var eventDelegate = new EventDelegate(onClickAction);
            return uiButton.RemoveClickEvent(eventDelegate);
        }
        return false;
    }
}
