/*
 * Base for singleton NGUI pages that load resources before initializing. Start parents the panel
 * under a UIRoot and calls CheckInitValid, whose Init either runs RealInit at once when
 * SkipCoroutineInit is set or, while active and not already loading, starts the
 * ToInitAfterLoadComplete coroutine. That coroutine runs OnRequest, tries local loads of
 * background music and art, waits for FileLoader, calls RealInit, fills remaining gaps through
 * FileLoader, plays the music, then sets mIsInitialized and calls OnInitComplete. Update calls
 * OnOnceUpdate on the first initialized frame and OnKeepUpdate afterward. OnDisable stops the
 * coroutine so a later CheckInitValid can restart it.
 */
using System;
using System.Collections;
using System.Reflection;
using CardDefense;
using AlbeRex;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

/// <summary>
/// 基礎遊戲頁面
/// </summary>
[RequireComponent(typeof(UIPanel))]
public abstract class BaseGamePanel<TMono> : AMonoSingleton<TMono> where TMono : MonoBehaviour
{
	public bool AppendToRoot = true;
	public bool AllowResetTransform = false;
	/// <summary>
	/// 略過 OnRequest 載入 thread。
	///		此選項是對頁面，是否使用 thread 在背景回應 BeforeRealInit 來進行資源加載
	/// </summary>
	public bool SkipCoroutineInit = false;
	/// <summary>
	/// 預設背景名稱
	/// </summary>
	public string DefaultBackgroundName;
	/// <summary>
	/// 預設背景音樂名稱
	/// </summary>
	public string DefaultBGMName;
	/// <summary>
	/// While true, the next initialized Update calls OnOnceUpdate instead of OnKeepUpdate; Update
	/// and Refresh clear it.
	/// </summary>
	protected bool allowUpdateOnce = true;
	/// <summary>
	/// A static field of a generic class, so each TMono gets its own cached player data.
	/// </summary>
	private static PlayerData _playerData;

	protected readonly string DEFAULT_ATLAS = "DecorationAtlas";
	protected readonly string UI_BACKGROUND = "Background";

	/// <summary>
	/// 是否已經通過加載
	/// </summary>
	protected bool mIsInitialized = false;
	/// <summary>
	/// 是否各項條件已經齊備，等待下次 ReInit 或 Init 時能略過資源加載
	/// </summary>
	protected bool mSkipLoadThisTime;

	/// <summary>
	/// 背景音效
	/// </summary>
	[SerializeField]
	private AudioClip _BGM;
	/// <summary>
	/// 預設使用的圖集，也可以透過 DefaultUIAtlas 取得預設的圖集
	/// </summary>
	[SerializeField]
	private UIAtlas _DefaultUIAtlas;
	/// <summary>
	/// 是否已在加載
	/// </summary>
	private bool mIsResourceLoading = false;

	private GameObject mBackground;
	protected string mAudioDir;
	protected string mBackgroundTextureDir;

	protected object Parameter;

	/// <summary>
	/// Together with isUpdated and mIsInitialized this forms isFullyDone.
	/// </summary>
	private bool isStarted = false;
	private bool isUpdated = false;
	private LogService logService;

	#region Properties

	/// <summary>
	/// 預設的背景物件（自動建立，且不需要預先配置的背景物件）
	/// </summary>
	public virtual GameObject Background
	{
		get
		{
			if (this.mBackground == null)
			{
				// Created on first access as a child named by UI_BACKGROUND.
				this.mBackground = this.gameObject.AddNewChild(UI_BACKGROUND, true);
			}
			return this.mBackground;
		}
	}
	/// <summary>
	/// 預設的背景貼圖物件（若在綁定版面的階段找到貼圖元件，則由版面內的預設貼圖元件來進行渲染）
	/// </summary>
	public virtual UITexture BGUiTexture
	{
		get
		{
			// Returns null when the background already has a UISprite, otherwise adds or reuses a
			// UITexture; BGUiSprite mirrors this, so the two properties don't both add a widget.
			return (Background.GetComponent<UISprite>() == null ? NGUITools.AddMissingComponent<UITexture>(Background) : null);
		}
	}
	/// <summary>
	/// 預設的背景圖示物件（若在綁定版面的階段找到圖示元件，則由版面內的預設圖示元件來進行渲染）
	/// </summary>
	public virtual UISprite BGUiSprite
	{
		get
		{
			return (Background.GetComponent<UITexture>() == null ? NGUITools.AddMissingComponent<UISprite>(Background) : null);
		}
	}
	/// <summary>
	/// 面板的渲染順序
	/// </summary>
	public int depth
	{
		get
		{
			return panel.depth;
		}
		set
		{
			NGUIUtil.AdjustDepth(gameObject, value);
		}
	}
	/// <summary>
	/// 當前頁面的面板物件
	/// </summary>
	public UIPanel panel
	{
		get { return NGUITools.AddMissingComponent<UIPanel>(gameObject); }
	}
	/// <summary>
	/// 是否需要略過載入階段
	/// </summary>
	public static bool SkipLoadThisTime
	{
		get
		{
			// Reads the private mSkipLoadThisTime of the singleton Instance by reflection on the
			// BaseGamePanel type that FindBaseType locates, and returns false when the type or
			// field is not found.
			Type type = Instance.GetType().FindBaseType(AlbeRex.ContainAlignment.Front, "BaseGamePanel");
			if (type != null)
			{
				FieldInfo field = type.GetField("mSkipLoadThisTime", BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
				{
					return (bool)field.GetValue(Instance);
				}
			}
			return false;
		}
		set
		{
			// Writes the same field by reflection and does nothing when the type or field is not
			// found.
			Type type = Instance.GetType().FindBaseType(AlbeRex.ContainAlignment.Front, "BaseGamePanel");
			if (type != null)
			{
				FieldInfo field = type.GetField("mSkipLoadThisTime", BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
				{
					field.SetValue(Instance, value);
				}
			}
		}
	}
	/// <summary>
	/// 是否已經初始化完成
	/// </summary>
	public bool IsInitialized { get { return mIsInitialized; } }
	/// <summary>
	/// 預設使用的圖集，也可以透過 DefaultUIAtlas 取得預設的圖集
	/// </summary>
	public virtual UIAtlas DefaultUIAtlas
	{
		get
		{
			if (_DefaultUIAtlas == null)
			{
				// Loaded from Resources when no atlas was assigned in the inspector; if the load
				// fails the field stays null and the load is tried again on the next access.
				_DefaultUIAtlas = Resources.Load<UIAtlas>(GameConfigDefined.AtlasDir + DEFAULT_ATLAS);
			}
				return _DefaultUIAtlas;
		}
	}

	/// <summary>
	/// 玩家資料（簡潔化、比較容易寫的）
	/// </summary>
	public static PlayerData playerData
	{
		get
		{
			if (_playerData == null)
			{
				// Cached after the first non-null result; assign through the setter to switch
				// players.
				_playerData = DataCollectionFactory.CurrentPlayerData;
			}
			return _playerData;
		}
		set
		{
			_playerData = value;
		}
	}

	public virtual bool isFullyDone
	{
		get
		{
			// True only after Start has run, Update has run at least once and initialization has
			// finished.
			return isStarted && isUpdated && mIsInitialized;
		}
	}
	#endregion

	/// <summary>
	/// 執行初始化（在載入完成後）。
	///		要補充請使用 OnInitComplete() 方法
	/// </summary>
	protected virtual void RealInit() { }
	/// <summary>
	/// 最後完成操作（在載入完成後）
	/// </summary>
	protected virtual void OnInitComplete() { }
	/// <summary>
	/// 第一次進行新一個框架的更新
	/// </summary>
	protected virtual void OnOnceUpdate() { }
	/// <summary>
	/// 作為太空中每個框架反覆執行所需要執行的內容（透過 Update 來呼叫）
	/// </summary>
	protected virtual void OnKeepUpdate() { }

	#region Monobehaviour Interface

	protected virtual void Start()
	{
		mAudioDir = GameConfigDefined.AudioDir;
		mBackgroundTextureDir = GameConfigDefined.BgDir;
		if (AllowResetTransform)
		{
			ResetTransform();
		}
		if (AppendToRoot)
		{
			// Uses the first UIRoot found; without one, a UIRoot is added to the object returned
			// by SetParent("Root").
			UIRoot root = FindObjectOfType<UIRoot>();
			if (root != null)
			{
				AppendTo(root.transform);
			}
			else
			{
				NGUITools.AddMissingComponent<UIRoot>(SetParent("Root"));
			}
		}

		CheckInitValid();

		isStarted = true;
	}
	protected virtual void Update()
	{
		// Nothing subclass-specific runs until initialization finishes, but isUpdated is still set
		// every frame.
		if (mIsInitialized)
		{
			if (allowUpdateOnce)
			{
				OnOnceUpdate();
				allowUpdateOnce = false;
			}
			else
			{
				OnKeepUpdate();
			}
		}
		isUpdated = true;
	}
	protected virtual void OnDestroy()
	{

	}
	protected virtual void OnDrawGizmosSelected()
	{
		if (Application.isPlaying == false)
		{
			Background.Show();
		}
	}

	#endregion

	/// <summary>
	/// 透過 DataCollectionFactory.Instance 來取得資料集
	/// </summary>
	protected static C GetCollection<C>() where C : ABaseDataCollection
	{
		return DataCollectionFactory.Instance.GetDataCollection<C>();
	}

	/// <summary>
	/// 從本機加載資料流（ThreadLoad 時）
	/// </summary>
	private void LoadOnLocal()
	{
		String path = null;
		// Tries Resources first; on a miss it asks FileLoader for the same path, so the later
		// FileLoader.Load in LoadOnNet can find it after the wait.
		if (this._BGM == null && (!String.IsNullOrEmpty(this.DefaultBGMName)))
		{
			path = mAudioDir + DefaultBGMName;
			this._BGM = Resources.Load<AudioClip>(path);
			if (this._BGM == null)
			{
				FileLoader.CheckAndRequest(path, LoadType.FromCache);
			}
		}

		UIWidget WIDGET_OF_BACKGROUND = Background.GetComponent<UIWidget>();
		if (WIDGET_OF_BACKGROUND != null)
		{
			if (WIDGET_OF_BACKGROUND.mainTexture == null && (!String.IsNullOrEmpty(DefaultBackgroundName)))
			{
				path = mBackgroundTextureDir + DefaultBackgroundName;
				Boolean loadresult = WIDGET_OF_BACKGROUND.Display(path, true);
				// Only a UITexture background falls back to FileLoader; a sprite that fails to
				// display is not requested.
				if (WIDGET_OF_BACKGROUND is UITexture && (!loadresult))
				{
					FileLoader.CheckAndRequest(path, LoadType.FromCache);
				}
			}
		}
	}

	/// <summary>
	/// 從網路加載資料流（ThreadLoad 後）
	/// </summary>
	private void LoadOnNet()
	{
		String path = null;
		if (this._BGM == null && (!String.IsNullOrEmpty(this.DefaultBGMName)))
		{
			path = mAudioDir + DefaultBGMName;
			// Runs after the FileLoader wait and fills only music still missing. Example:
			// DefaultBGMName "Theme" with no clip in Resources loads mAudioDir + "Theme" through
			// FileLoader.
			this._BGM = FileLoader.Load<AudioClip>(path);
		}

		UIWidget WIDGET_OF_BACKGROUND = Background.GetComponent<UIWidget>();
		if (WIDGET_OF_BACKGROUND != null)
		{
			if (WIDGET_OF_BACKGROUND.mainTexture == null && (!String.IsNullOrEmpty(DefaultBackgroundName)))
			{
				path = mBackgroundTextureDir + DefaultBackgroundName;
				if (WIDGET_OF_BACKGROUND is UITexture)
				{
					// Only a UITexture receives the fetched texture, then MakePixelPerfect resizes
					// it to the texture's size.
					WIDGET_OF_BACKGROUND.mainTexture = FileLoader.Load<Texture>(path);
					WIDGET_OF_BACKGROUND.MakePixelPerfect();
				}
			}
		}
	}

	/// <summary>
	/// 用來略過資料流讀取階段
	/// </summary>
	private IEnumerator ToInitAfterLoadComplete()
	{
		// Set first so that Init does not start a second copy of this coroutine.
		mIsResourceLoading = true;

		if (SkipLoadThisTime == false)
		{
			// Waits for the subclass's OnRequest to finish before any local load. This coroutine
			// is started by name in Init because OnDisable stops it by that name.
			yield return StartCoroutine("OnRequest");
		}

		LoadOnLocal();

		if (SkipLoadThisTime == false)
		{
			// Polls once per frame end until FileLoader reports done, covering requests queued by
			// OnRequest and LoadOnLocal.
			while (FileLoader.isDone == false)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// RealInit runs before LoadOnNet, so a background texture fetched through FileLoader may
		// not be assigned yet when it runs.
		RealInit();

		LoadOnNet();

		if (_BGM != null)
		{
			Audio.PlayOnSafe(_BGM, Audio.SourceDefined.BGM);
		}

		MonoSingleton<Audio>.Instance.UpdateAllNGUIPlaySoundVolume();

		mIsInitialized = true;

		mIsResourceLoading = false;
		// Resets the skip flag so the next initialization loads again unless it is set once more.
		mSkipLoadThisTime = false;
		OnInitComplete();
	}

	/// <summary>
	/// 強制刷新整個頁面
	/// </summary>
	public virtual void Refresh()
	{
		// Starts initialization if needed; the updates run here only when it has already finished,
		// otherwise Update runs them later.
		if (CheckInitValid())
		{
			OnOnceUpdate();
			OnKeepUpdate();
			allowUpdateOnce = false;
		}
	}

	/// <summary>
	/// 規畫要初始化
	/// </summary>
	public bool CheckInitValid()
	{
		if (mIsInitialized == false)
		{
			// An inactive object cannot run coroutines, so the loading flag is cleared and Init
			// will not start one now; a later call while active can.
			if (gameObject.activeInHierarchy == false)
			{
				mIsResourceLoading = false;
			}
			Init();
		}
		return mIsInitialized;
	}

	public void Init()
	{
		// Skips OnRequest, the resource loads, the music and OnInitComplete; only RealInit runs.
		if (SkipCoroutineInit)
		{
			RealInit();
			mIsInitialized = true;
		}
		else
		{
			if (mIsResourceLoading == false && gameObject.activeInHierarchy == true)
			{
				StartCoroutine("ToInitAfterLoadComplete");
			}
		}
	}

	public virtual void Clear()
	{
		Parameter = null;
	}

	/// <summary>
	/// 執行請求背景加載（例如：取得額外資料等）
	/// </summary>
	protected virtual IEnumerator OnRequest()
	{
		yield break;
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
		// Stopping mid-load leaves mIsInitialized false, and clearing the flag lets the next
		// CheckInitValid start the coroutine again.
		StopCoroutine("ToInitAfterLoadComplete");
		mIsResourceLoading = false;
	}
}
