/*
 * Base MonoBehaviour for NGUI scene components that drives a deferred refresh cycle and builds
 * optional background and input helpers. Awake raises the RefreshNow flag, Start runs Init through
 * CheckInitValid (RealStart, then the initialized flag), and Update calls RefreshImmediate while
 * that flag is set, so subclasses only implement RealRefresh. A child named "Background" is
 * created lazily when first needed, and default atlas and fonts are loaded from Resources once and
 * cached. String and object indexers find, insert or replace child transforms by path, and
 * Reawaken replays Awake and Start by reflection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using AlbeRex.Extensions;

using Path = System.IO.Path;
using Regex = System.Text.RegularExpressions.Regex;
using Reflection = System.Reflection;

// Example code
// a script component in game scene
public abstract class ExampleBaseComponent : MonoBehaviour
{
    
    /// <summary>
    /// Appended to GameConfigDefined.AtlasDir by InnerDefaultUIAtlas to form the Resources path.
    /// </summary>
    public const string DEFAULT_ATLAS = @"DecorationAtlas";
    /// <summary>
    /// Both font names are equal, so the default Font and UIFont are loaded from the same path
    /// under GameConfigDefined.FontDir.
    /// </summary>
    public const string DEFAULT_FONT = "msjhbd";
    public const string DEFAULT_UIFONT = "msjhbd";
    
    public object Parameter;
    /// <summary>
    /// Update copies this into RefreshNow at the end of every frame, so while it is true
    /// RealRefresh runs each frame; StopRefresh clears it.
    /// </summary>
    public bool KeepingRefresh;
    public bool debug;

    public bool IsInitialized
    {
        get { return mIsInitialized; }
    }

    public bool HasParameter
    {
        get
        {
            return !(Parameter == null);
        }
    }

    /// <summary>
    /// Reading Background may create the child. A UISprite is added only when the background has no
    /// UITexture; if it already has one, null is returned, so sprite and texture never share a
    /// background.
    /// </summary>
    public virtual UISprite BGUISprite
    {
        get
        {
            if (Background == null)
                return null;

            var _background_UIexture = Background.GetComponent<UITexture>();
            
            if(_background_UIexture == null)
                return NGUITools.AddMissingComponent< UISprite >( Background );

            return null;
        }
    }
    
    /// <summary>
    /// Mirror of BGUISprite: a UITexture is added only when the background has no UISprite;
    /// otherwise null.
    /// </summary>
    public virtual UITexture BGUITexture
    {
        get
        {
            if (Background == null)
                return null;

            var _background_UISprite = Background.GetComponent<UISprite>();
            
            if(_background_UISprite == null)
                return NGUITools.AddMissingComponent< UITexture >( Background );

            return null;
        }
    }

    /// <summary>
    /// Uses this object's own depth first and falls back to the background's; when neither has one
    /// the result is 0.
    /// </summary>
    public virtual int depth
    {
        get
        {
            int? _depth = this.gameObject.ComponentDepth();

            if (!_depth.HasValue)
            {
                if (Background != null)
                {
                    _depth = Background.ComponentDepth();
                }
            }

            return _depth.GetValueOrDefault();
        }
        set
        {
            this.gameObject.AdjustDepth(value);
        }
    }

    /// <summary>
    /// Reads false and ignores writes when there is no BoxCollider; it never adds one.
    /// </summary>
    public virtual bool ColliderEnable
    {
        get
        {
            var _boxCollider = GetBoxCollider();

            if (_boxCollider != null)
                return _boxCollider.enabled;

            return false;
        }
        set
        {
            var _boxCollider = GetBoxCollider();

            if (_boxCollider != null)
                _boxCollider.enabled = value;
        }
    }

    public BoxCollider GetBoxCollider()
    {
        return this.gameObject.GetComponent<BoxCollider>();
    }

    public BoxCollider AddMissingBoxCollider()
    {
        return NGUITools.AddMissingComponent<BoxCollider>(this.gameObject);
    }

    /// <summary>
    /// The getter has side effects: it ensures a trigger BoxCollider, lets an NGUI widget that owns
    /// a collider auto-resize it, and adds the UIEventTrigger if missing.
    /// </summary>
    public UIEventTrigger eventTrigger
    {
        get
        {
            AddMissingBoxCollider().isTrigger = true;

            var _widget = GetComponent<UIWidget>();

            if (_widget != null)
            {
                if (_widget.hasBoxCollider)
                    _widget.autoResizeBoxCollider = true;
            }
                

            return NGUITools.AddMissingComponent<UIEventTrigger>(gameObject);
        }
    }

    /// <summary>
    /// Same side effects as eventTrigger, but adds and returns a UIEventListener.
    /// </summary>
    public UIEventListener eventListener
    {
        get
        {
            AddMissingBoxCollider().isTrigger = true;

            var _widget = GetComponent<UIWidget>();

            if (_widget != null)
            {
                if (_widget.hasBoxCollider)
                    _widget.autoResizeBoxCollider = true;
            }


            return NGUITools.AddMissingComponent<UIEventListener>( gameObject );
        }
    } 

    /// <summary>
    /// Before Init the change cannot touch widgets yet, so it raises RefreshNow and the first
    /// RefreshImmediate applies the stored value. When false, RenderBackground also stops creating
    /// the background child.
    /// </summary>
    public bool enableBackgroundComponent
    {
        get { return _enableBackgroundComponent; }
        set {
            if( mIsInitialized )
                EnableNGUIBackgroundComponent( value );
            else
                RefreshNow = true;

            _enableBackgroundComponent = value;
        }
    }
    
    public virtual void Scaling(float s)
    {
        this.transform.Zoom(s);
    }

        public virtual void Scaling(float x, float y)
    {
        this.transform.Zoom(x, y);
    }

    /// <summary>
    /// Clears the initialized flag, then invokes Awake and Start on the runtime type, including
    /// non-public overrides. Start goes through CheckInitValid, so Init and RealStart run again. A
    /// method that returns an IEnumerator is started as a coroutine only in play mode.
    /// </summary>
    public virtual void Reawaken()
    {
        mIsInitialized = false;

        for (int i = 0; i < mUnityBehaviorMethodNames.Length; i++)
        {
            var _unityBehaviorMethodName = mUnityBehaviorMethodNames[i];

            if (!string.IsNullOrEmpty(_unityBehaviorMethodName))
            {
                var _unityBehaviorMethodInfo = this.GetType().GetMethod(_unityBehaviorMethodName, Reflection.BindingFlags.Public | Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance);

                if (_unityBehaviorMethodInfo != null)
                {
                    var __result = _unityBehaviorMethodInfo.Invoke(this, null);

                    if (__result != null)
                    {
                        var _iEnumerator = __result as IEnumerator;

                        if (_iEnumerator != null && Application.isPlaying)
                            StartCoroutine(_iEnumerator);
                    }
                }
                    
            }
        }
    }
    
    /// <summary>
    /// Only widgets with a main texture (2D NGUI output) and an existing collider are resized.
    /// </summary>
    public virtual void ResizeCollider()
    {
        var _UIWidget = GetComponent< UIWidget >();
                                                                 
        if( collider != null && _UIWidget != null && _UIWidget.mainTexture != null )
        { // just 2D GUI component can do resize
            _UIWidget.ResizeCollider();
        }
    }
    
    [SerializeField]
    bool _enableBackgroundComponent = true;

    /// <summary>
    /// RealStart runs before the flag is set, so RefreshImmediate calls made inside RealStart
    /// return without refreshing.
    /// </summary>
    public void Init()
    {
        RealStart();
        mIsInitialized = true;
    }
    
    public void StopRefresh()
    {
        RefreshNow = false;
        KeepingRefresh = false;
    }

    /// <summary>
    /// A null atlas leaves all sprites untouched; inactive children are included.
    /// </summary>
    public virtual void SetAllSpriteAtlas(UIAtlas atlas)
    {
        if ( atlas != null )
        {
            var __childSprites = GetComponentsInChildren<UISprite>(true); // include deactive game objects

            for (int i = 0; i < __childSprites.Length; i++)
            {
                var __childSprite = __childSprites[i];

                if (__childSprite == null)
                    continue;

                __childSprite.atlas = atlas;
            }
        }

    }

    /// <summary>
    /// Unlike SetAllSpriteAtlas, a null font is applied too, clearing trueTypeFont on every child
    /// label.
    /// </summary>
    public virtual void SetAllLabelType(Font font)
    {
        var __areas = GetComponentsInChildren<UIWidget>(true); // include deactive game objects

        for (int i = 0; i < __areas.Length; i++)
        {
            var __area = __areas[i];

            if (__area == null)
                continue;

            if (__area is UILabel)
                (__area as UILabel).trueTypeFont = font;
        }

    }
    
    /// <summary>
    /// The deferred path also enables the component so Update runs and performs the refresh on the
    /// next frame.
    /// </summary>
    public void Refresh( bool immediate = false )
    {
        if( immediate )
            RefreshImmediate();
        else
            enabled = RefreshNow = true;

    }
    
    /// <summary>
    /// Ignored before Init. RealRefresh runs first, then background widgets are switched to match
    /// enableBackgroundComponent, and the request flag is cleared last.
    /// </summary>
    public void RefreshImmediate()
    {
        if (!mIsInitialized)
            return;

        enabled = true;
        RealRefresh();
        EnableNGUIBackgroundComponent( _enableBackgroundComponent );
        RefreshNow = false;
    }
    
    public virtual void Clear()
    {
        Parameter = null;
    }
    
    /// <summary>
    /// Destroys every child, including the background, but not this object; Parameter and the
    /// cached background reference are kept.
    /// </summary>
    public virtual void Remove()
    {
        gameObject.ForEachChild( ( __child )=>{
            
            __child.gameObject.Destroy();
            
        } );
    }
    
    /// <summary>
    /// Returns null for an empty path without logging; a path that loads nothing logs an error and
    /// returns null.
    /// </summary>
    public static GameObject Create(string resource)
    {
        if( !string.IsNullOrEmpty( resource ) )
        {
            var _instance = UnityUtil.Create( resource );
            
            if( _instance == null )
                Debug.LogError( string.Format( "ExampleBaseComponent::Create - it doesn't exist at '{0}'", resource ) );
            
            return _instance;
        }
        
        return null;
    }
    
    /// <summary>
    /// Runs Init only once; later calls just report the flag.
    /// </summary>
    public bool CheckInitValid()
    {
        if( !mIsInitialized )
        {
            Init();            
        }

        return mIsInitialized;
    }

    protected abstract void RealRefresh();

    protected virtual void RealStart()
    {
        
    }
    
    /// <summary>
    /// Builds the background on first access. While background components are disabled
    /// RenderBackground returns null, so every access tries again.
    /// </summary>
    protected virtual GameObject Background
    {
        get
        {
            if(mBackground == null)
                mBackground = RenderBackground();
            
            return mBackground;
        }
    }
    
    /// <summary>
    /// The serialized field can be assigned in the inspector; otherwise InnerDefaultUIAtlas loads
    /// it, and a failed load is retried on each access.
    /// </summary>
    protected UIAtlas DefaultUIAtlas
    {
        get
        {
            if( _DefaultUIAtlas == null )
                _DefaultUIAtlas = InnerDefaultUIAtlas;
            
            return _DefaultUIAtlas;
        }
    }
                            
    protected virtual UIAtlas InnerDefaultUIAtlas
    {
        get
        {
            return Resources.Load< UIAtlas >( GameConfigDefined.AtlasDir + DEFAULT_ATLAS );
        }
    }
    
    protected Font DefaultFont
    {
        get
        {
            if( _DefaultFont == null )
                _DefaultFont = InnerDefaultFont;

            return _DefaultFont;
        }
    }
    
    protected virtual Font InnerDefaultFont
    {
        get
        {
            return Resources.Load< Font >( GameConfigDefined.FontDir + DEFAULT_FONT );
        }
    }
    
    protected UIFont DefaultUIFont
    {
        get
        {
            if( _DefaultUIFont == null )
                _DefaultUIFont = InnerDefaultUIFont;            
            
            return _DefaultUIFont;
        }
    }
    
    protected virtual UIFont InnerDefaultUIFont
    {
        get
        {
            return Resources.Load< UIFont >( GameConfigDefined.FontDir + DEFAULT_UIFONT );
        }
    }
    
    protected bool RefreshNow
    {
        get;
        set;
    }
                
    /// <summary>
    /// Creates a bare child with no widget.
    /// </summary>
    protected GameObject RenderBackground() {
        return RenderBackground( null );
    }
    
    /// <summary>
    /// Only UISprite or UITexture is added to the new child; any other type is ignored but the
    /// child is still created. Returns null when background components are disabled.
    /// </summary>
    protected GameObject RenderBackground(System.Type typeUISpriteOrUITexture)
    {
        if( _enableBackgroundComponent )
        {
            // Create a child game object named 'Background'
            var _background = this.gameObject.AddNewChild( "Background", true );
            
            if( typeUISpriteOrUITexture != null )
            {
                if( typeUISpriteOrUITexture == typeof(UISprite) ||
                    typeUISpriteOrUITexture == typeof(UITexture))
                {
                    var _widget = _background.AddMissingComponent(typeUISpriteOrUITexture);
                }
            }
            
            return _background;
        }
        
        return null;
    }
    
    // enable/disable all NGUI widgets on the background game object.
    protected void EnableNGUIBackgroundComponent( bool s )
    {
        // This may create the background child if it does not exist yet.
        var _background = Background;
        
        if( _background != null )
        {
            var _uiWidgets = _background.GetComponents< UIWidget >();
            
            if( _uiWidgets != null && _uiWidgets.Length > 0 )
            {
                for( int i = 0; i < _uiWidgets.Length; i++ )
                    _uiWidgets[ i ].enabled = s;
            }
        }
    }
    
    /// <summary>
    /// Tries Resources first and falls back to FileLoader when nothing is found there; an empty
    /// path returns null.
    /// </summary>
    protected Texture LoadTexture(string resource)
    {
        if (!string.IsNullOrEmpty(resource))
        {
            var _texture = Resources.Load<Texture>(resource);

            if (_texture == null)
                _texture = CardDefense.FileLoader.Load<Texture>(resource);

            return _texture;
        }

        return null;
    }
    
    /// <summary>
    /// Acts only when the label has neither font. The TrueType default is tried first, and the
    /// bitmap UIFont only when the TrueType font failed to load.
    /// </summary>
    protected void CheckFontTypeOnAttach(UILabel uiLabel)
    {
        
        if( uiLabel != null && uiLabel.trueTypeFont == null && uiLabel.bitmapFont == null && uiLabel.trueTypeFont == null )
        {
            uiLabel.trueTypeFont = DefaultFont;

            if (uiLabel.trueTypeFont == null)
                uiLabel.bitmapFont = DefaultUIFont;
        }
    }
    
    /// <summary>
    /// Only UISprite widgets without an atlas receive the default atlas.
    /// </summary>
    protected void CheckAtlasOnAttach(UIWidget uiWidget)
    {
        if (uiWidget != null)
        { 
            if (uiWidget is UISprite) 
            {
                var _uiSprite = (UISprite)uiWidget;

                if (_uiSprite.atlas == null)
                    _uiSprite.atlas = DefaultUIAtlas;
            }
        }
    }
    
    /// <summary>
    /// Set by Init and cleared by Reawaken; it gates RefreshImmediate and the refresh in Update.
    /// </summary>
    volatile bool mIsInitialized;
    [SerializeField]
    UIFont _DefaultUIFont;
    [SerializeField]
    Font _DefaultFont;
    [SerializeField]
    UIAtlas _DefaultUIAtlas;

    GameObject mBackground;

    /// <summary>
    /// Setter: an empty name is ignored. With no existing child, a path such as "Panel/Icon" places
    /// value under a child built from GetDirectoryName ("Panel"), while a single name appends it
    /// here. An existing child is replaced. value is then renamed to the segment after the last
    /// '/', here "Icon".
    /// </summary>
    public virtual Transform this [string name ]
    {
        get
        {
            return this.transform.Find( name );
        }
        set
        {
            if (string.IsNullOrEmpty(name))
                return;

            var _transform = this.transform.Find( name );
            
            if( _transform == null && value != null )
            {
                var _nameArray = name.Split( UnityDefined.SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries  );
                
                if( _nameArray.Length > 1 )
                {
                    var _preFix = System.IO.Path.GetDirectoryName( name );
                    
                    var _go = this.transform.AddNewChild( _preFix, true );
                    
                    value.AppendTo( _go );
                }
                else
                    value.AppendTo( this.transform );

            }
            
            if( _transform != null )
                UnityUtil.ReplaceChild( _transform, value );
            
            if( value != null )
                value.name = name.LastSplit( '/' );              
        }
    }
    
    /// <summary>
    /// Forwards to the string indexer through ToString; a null target reads as null and writes
    /// nothing.
    /// </summary>
    public virtual Transform this [object target ] {
        get
        {
            if( target != null )
                return this[ target.ToString() ];
            
            return null;
        }
        set
        {
            if( target != null )
                this[ target.ToString() ] = value;
            
        }
    }

    protected virtual void OnEnable()
    {

    }
    
    protected virtual void OnDisable()
    {

    }
    
    /// <summary>
    /// Raising the flag here makes the first Update after Init perform a refresh.
    /// </summary>
    protected virtual void Awake()
    {       
        RefreshNow = true;
    }
    
    protected virtual void Start()
    {
        CheckInitValid();

    }
    
    /// <summary>
    /// RefreshNow is overwritten every frame, so a request made while not yet initialized is
    /// dropped unless KeepingRefresh is set.
    /// </summary>
    protected virtual void Update()
    {
        if( mIsInitialized && RefreshNow )
        {
            RefreshImmediate();
        }
        
        RefreshNow = KeepingRefresh;        
    }
    
    /// <summary>
    /// Method names Reawaken looks up and invokes, in this order.
    /// </summary>
    string[] mUnityBehaviorMethodNames = new string[] { "Awake", "Start" };

    
    public virtual void Reset()
    {
    }

    /// <summary>
    /// Editor-only drawing hook: OnDrawEditorMode runs only outside play mode.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            OnDrawEditorMode();
    }
    
    protected virtual void OnDrawEditorMode ()
    {

    }
}
