/*
 * A singleton NGUI loading overlay that blocks input while queued coroutines and registered wait
 * processors finish, then fades itself out. Play shows the panel and fades it in, and the fade-in
 * callback sets doPlayOnce, so the next Update picks a tip and starts doPlay. doPlay fires onBegin
 * and runs every queued coroutine in parallel, counting them down. It then waits until
 * runningCount reaches zero, fires onFinish and fades out; Update recomputes runningCount each
 * frame through CheckProcs. OnAlphaFadeOutFinished hides the panel, fires onFinishFadingOut and
 * may clear events or destroy the object, while Update also opens a retry dialog when every
 * unfinished processor reports an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

/// <summary>
/// 用於等待服務器處理工作,以進行場景轉場
/// 在需要進行場景轉場的地方,調用 show, 並把動作放置到 useCoroutine
/// 轉場時會執行 useCoroutine 裡面的工作
/// 如果有指定 onFinish handler, 會在 useCoroutine 都執行完畢後調用
/// </summary>
[Prefab(PREFAB)]
[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(BoxCollider))]
public class BetterWaitPanel : AMonoSingleton<BetterWaitPanel> {
    /// <summary>
    /// Path of the prefab, passed to the Prefab attribute on the class.
    /// </summary>
    public const string PREFAB = "Game/Others/BetterWaitPanel";

    /// <summary>
    /// Width and height of the input-blocking collider, used when Awake finds no UIRoot.
    /// </summary>
    private readonly Vector2 DEFAULT_BOUNDARY_LINE = new Vector2(1200f, 640f);

    /// <summary>
    /// Set true at the start of doPlay and false when the fade-out finishes or Stop runs; Play
    /// refuses to start while it is true.
    /// </summary>
    private bool _isPlaying;

    /// <summary>
    /// Hide resets this to FillWithCharacter, so any other type has to be set after the last Hide
    /// and before Play or Show.
    /// </summary>
    private ShowType _showType = ShowType.FillWithCharacter;

    /// <summary>
    /// process queue
    /// </summary>
    private Queue<IEnumerator> coroutineQueue = new Queue<IEnumerator>();
    /// <summary>
    /// Set by the fade-in callback in Play and consumed by the next Update, which starts doPlay
    /// once and clears it.
    /// </summary>
    private bool doPlayOnce;
    /// <summary>
    /// Child label named "Gold", reused to show a random tip each time a play starts.
    /// </summary>
    private UILabel label;
    /// <summary>
    /// Handlers not yet finished; doPlay sets it to the queue size before starting any, because a
    /// coroutine that ends without yielding decrements it while StartCoroutine is still running.
    /// </summary>
    private int runningTasks;
    /// <summary>
    /// 跳過下一次的渐透明动画，默认为FALSE
    /// </summary>
    public bool SkipFadeOutThisTime = false;

    #region procLocker 相關屬性
    /// <summary>
    /// Makes InitCheckProcFlags run only on the first Update.
    /// </summary>
    private bool procFlagsInited;
    /// <summary>
    /// Non-null while a retry dialog is open; WaitAndRetryAllProcs does nothing in that state.
    /// </summary>
    private UIDialogueWindow retryWindow = null;
    /// <summary>
    /// Processors not yet done, recomputed by CheckProcs on each Update; doPlay waits for it to
    /// reach zero.
    /// </summary>
    private int runningCount;
    /// <summary>
    /// Processors currently reporting an error, recounted from zero by CheckProcs.
    /// </summary>
    private int errorCount;
    /// <summary>
    /// This and networkError record which kind of processor failed, so the retry button knows what
    /// to retry; ResetProcFlags clears both.
    /// </summary>
    private bool fileLoaderError;
    private bool networkError;
    /// <summary>
    /// Per-processor flags indexed like processorList, so each error or completion is logged only
    /// once until ResetProcFlags clears them.
    /// </summary>
    private bool[] error;
    private bool[] done;
    private object procLocker = new object();
    #endregion
    
    #region public 事件
    #region 事件本身
    /// <summary>
    /// callback when all operation finished
    /// </summary>
    public EventDelegate.Callback onFinish = null;
    /// <summary>
    /// callback when load screen shown
    /// </summary>
    public EventDelegate.Callback onBegin = null;
    /// <summary>
    /// callback when fade out finished
    /// </summary>
    public EventDelegate.Callback onFinishFadingOut = null;
    #endregion
    /// <summary>
    /// clear the events when Stop() invoked
    /// only valid for onBegin, onFinish, onFinishFadingOut
    /// </summary>
    public bool onlyEventOnce = true;
    #endregion
    /// <summary>
    /// destroy the load screen when display finished
    /// </summary>
    public bool destroyWhenFinished = false;

    #region prefab 內的元件
    /// <summary>
    /// 不使用底圖，有阻擋點擊作用
    /// </summary>
    public GameObject fillBackgroundLoadingObj = null;
    /// <summary>
    /// 使用透明底圖，有阻擋點擊作用
    /// </summary>
    public GameObject alphaBackgroundLoadingObj = null;
    /// <summary>
    /// 有底圖，有阻擋點擊作用
    /// </summary>
    public GameObject fillWithCharacterLoadingObj = null;
    /// <summary>
    /// 使用背景, 有阻擋點擊作用
    /// </summary>
    public bool useBackground = true;

    /// <summary>
    /// Filled on the first call to GetAllBGObj, so Hide does not see later reassignment of the
    /// three object fields.
    /// </summary>
    private GameObject[] bgObjs;
    #endregion

    #region processorList
    /// <summary>
    /// 預設處理項目，如 FileLoader 與 Network
    /// </summary>
    private static List<IWaitProcessor> defaultProcessorList = new List<IWaitProcessor>();
    /// <summary>
    /// 用來加入測試允許各別模組不會卡住
    /// </summary>
    private static List<IWaitProcessor> processorList = new List<IWaitProcessor>();
    #endregion

    #region 進度條
    /// <summary>
    /// Found in Awake by AwakeProgressBar, hidden by every Show and made visible again by
    /// SetProgress.
    /// </summary>
    private Transform loadingBar;
    private UISprite loadingBarSprite;
    private UILabel loadingBarLabel;
    #endregion

    #region 物件获取
    /// <summary>
    /// Gets the collider or adds one; its size and enabled state decide whether clicks under the
    /// panel are blocked.
    /// </summary>
    private BoxCollider boxCollider {
        get {
            return this.gameObject.AddMissingComponent<BoxCollider>();
        }
    }
    #endregion

    /// <summary>
    /// Initializes the boundary lines
    /// </summary>
    private void Awake() {
        // A side of twice the root's maximum height covers the screen: a maximumHeight of 640
        // gives a 1280 by 1280 collider.
        UIRoot uiRoot = NGUIUtil.GetUIRoot();
        if (uiRoot != null) {
            float newSize = uiRoot.maximumHeight * 2;
            boxCollider.Resized(newSize, newSize);
        } else {
            boxCollider.Resized(DEFAULT_BOUNDARY_LINE.x, DEFAULT_BOUNDARY_LINE.y);
        }
        // Starts hidden with every background object inactive, so nothing shows until Play.
        Hide();
        this.SetParent("UI Root (2D)");
        label = Utils.FindChildR(transform, "Gold").GetComponent<UILabel>();
        AwakeProgressBar();
        
        // init processor list
        defaultProcessorList.AddRange(new IWaitProcessor[] {
            FileLoader.Instance,
            CardDefense.Network.Instance
        });
        processorList.AddRange(defaultProcessorList);
    }

    private void Update() {
        if (doPlayOnce) {
            // A tip is chosen only when the tip table is already loaded; Show starts loading it
            // for types other than AlphaBackground.
            if (DataTable<TipTable,TipTable.Item>.IsAwake && label != null) {
                TipTable.Item tipItem = DataTable<TipTable,TipTable.Item>.Instance.GetRandomData(1);
                if (tipItem != null) {
                    label.text = Utils.ChangeKeywordToColor(tipItem.message);
                }
            }
            StartCoroutine(doPlay());
            doPlayOnce = false;
        }
        // Polled every frame this component updates, whether or not a play is in progress.
        WaitAndRetryAllProcs();
    }

    /// <summary>
    /// Wraps a handler so its completion decrements runningTasks, letting doPlay wait on all
    /// handlers started in parallel.
    /// </summary>
    private IEnumerator doAsyncTask(IEnumerator ir) {
        yield return StartCoroutine(ir);
        runningTasks--;
    }

    private IEnumerator doPlay() {
        _isPlaying = true;
        #region 顯示場面
        // The yield after onBegin gives the callback a frame to take effect before the handlers
        // start.
        if (this.onBegin != null) {
            Debug.Log( string.Format("{0}::doPlay - invoke begin event.",this.ToString()) );
            onBegin.Invoke();
            yield return null;
        }
        #endregion

        #region 需執行的工作
        // 執行工作，在 loading 的同時
        // - 讀取檔案
        // - 讀取場景
        runningTasks = coroutineQueue.Count;
        // With three queued entries, one of them null, runningTasks starts at 3, drops to 2 for
        // the null and reaches 0 when both wrapped coroutines finish; dequeuing empties the queue,
        // so later handlers are not part of this play.
        while (coroutineQueue.Count > 0) {
            IEnumerator ie = coroutineQueue.Dequeue();
            if (ie != null) {
                StartCoroutine(doAsyncTask(ie));
            } else {
                runningTasks--;
            }
        }
        while (runningTasks > 0) {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log( string.Format("{0}::doPlay - step 'handler' finish", this) );
        #endregion

        yield return new WaitForEndOfFrame();

        #region 等待狀況結束
        // Processors are awaited only after the handlers; a null entry in processorList is skipped
        // by CheckProcs and never counted as done, so it keeps this loop waiting.
        lock (procLocker) {
            while (runningCount > 0) {
                yield return new WaitForEndOfFrame();
            }
        }
        Debug.Log(string.Format("{0}::doPlay - step 'process' finish", this));
        #endregion

        #region 隱藏場面
        if (onFinish != null) {
            Debug.Log( string.Format("{0}::doPlay - invoke finish",this) );
            onFinish.Invoke();
            yield return new WaitForEndOfFrame();
        }
        #endregion

        // SkipFadeOutThisTime covers one play only and is reset below; when set, the finish
        // handler runs at once and the fade state is reset.
        if (!SkipFadeOutThisTime) {
            PlayTween.AlphaFadeOut(this.gameObject, new EventDelegate.Callback(OnAlphaFadeOutFinished));
        } else {
            OnAlphaFadeOutFinished();
            PlayTween.ResetFadeOut(this.gameObject);
        }
        SkipFadeOutThisTime = false;
        Debug.Log( string.Format("{0}::doPlay - finish",this) );
    }
    

    private void OnAlphaFadeOutFinished() {
        Debug.Log( string.Format("{0}::OnAlphaFadeOutFinished - start",this) );
        Hide();
        // Captured before ClearEvents nulls the field, so the callback still fires when
        // onlyEventOnce is true.
        EventDelegate.Callback _onFinishFadingOut = onFinishFadingOut;
        if (onlyEventOnce) {
            ClearEvents();
        }
        // Cleared before the callback runs, so the callback can call Play again.
        _isPlaying = false;
        if (_onFinishFadingOut != null) {
            _onFinishFadingOut();
        }
        if (destroyWhenFinished) {
            this.gameObject.Destroy();
        }
        Debug.Log(string.Format("{0}::OnAlphaFadeOutFinished - finish", this));
    }

    private void WaitAndRetryAllProcs() {
        if (retryWindow == null) {
            if (!procFlagsInited) {
                InitCheckProcFlags();
                procFlagsInited = true;
            }
            lock (procLocker) {
                CheckProcs();
                // A retry dialog opens only when every unfinished processor has errored. If
                // FileLoader has errored and is not done while Network is done, runningCount 1
                // minus errorCount 1 is 0 and the dialog opens; if Network were still running, 2
                // minus 1 keeps it closed. A processor that is both done and errored makes the
                // difference negative, so no dialog opens.
                if (runningCount - errorCount == 0 && errorCount > 0) {
                    retryWindow = ShowRetryWindow();
                }
            }
        }
    }

    /// <summary>
    /// Logs the processor list, then clears the flags.
    /// </summary>
    private void InitCheckProcFlags() {
        int count = processorList.Count;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendFormat("{0}::doPlay - {1} processor(s)", this, count);
        for (int i = 0; i < count; i++) {
            IWaitProcessor waitProcessor = processorList[i];
            if (waitProcessor != null) {
                sb.AppendFormat("\n\tprocessor '{0}'", waitProcessor);
            }
        }
        Debug.Log(sb.ToString());
        
        ResetProcFlags();
    }

    /// <summary>
    /// Clearing the flags lets a later failure be logged and flagged for retry again.
    /// </summary>
    private void ResetProcFlags() {
        this.fileLoaderError = false;
        this.networkError = false;
        if (error != null) {
            Array.Clear(error, 0, error.Length);
        }
        if (done != null) {
            Array.Clear(done, 0, done.Length);
        }
    }

    private void CheckProcs() {
        int count = processorList.Count;
        if (count == 0) {
            return;
        }
        // The arrays are reallocated whenever the processor count changes, which drops all
        // per-index flags.
        if (error == null || error.Length != count) {
            error = new bool[count];
        }
        if (done == null || done.Length != count) {
            done = new bool[count];
        }
        errorCount = 0;
        runningCount = count;
        for (int i = 0; i < count; i++) {
            IWaitProcessor waitProcessor = processorList[i];
            if (waitProcessor == null) {
                continue;
            }
            bool waitProcessorError = waitProcessor.IsError;
            if ( waitProcessorError ) {
                errorCount++;
                if (!error[i]) {
                    error[i] = true;
                    // Only FileLoader and Network set a retry flag; other processors count toward
                    // errorCount, but the retry button only resets flags and closes for them.
                    if (waitProcessor is FileLoader) {
                        fileLoaderError = true;
                    } else if (waitProcessor is CardDefense.Network) {
                        networkError = true;
                    }
                    Debug.LogError( string.Format("{0} - processor '{1}' has an error",this, waitProcessor) );
                }
            }
            bool waitProcessorDone = waitProcessor.IsDone;
            if (waitProcessorDone) {
                runningCount--;
                if (!done[i]) {
                    done[i] = true;
                    Debug.Log( string.Format("{0} - processor '{1}' is done",this, waitProcessor) );
                }
            }
        }
    }

    private UIDialogueWindow ShowRetryWindow() {
        // Placed one depth above this panel so the dialog draws over it.
        UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1019);
        UIPanel panel = window.GetComponent<UIPanel>();
        if (panel != null) {
            panel.depth = Instance.panel.depth+1;
        }
        window.AddEventClick(UIDialogueWindow.EventUsage.Self, new EventDelegate.Callback(delegate {
            // FileLoader takes priority: if both have errored, only FileLoader.Retry is called on
            // this click.
            if (this.fileLoaderError) {
                FileLoader.Instance.Retry();
            } else if (this.networkError) {
                CardDefense.Network.Instance.Retry();
            }
            ResetProcFlags();
            window.Close();
            window = null;
        }));
        return window;
    }
    
    #region public matter
    /// <summary>
    /// Gets the UIPanel or adds one; ShowRetryWindow reads its depth.
    /// </summary>
    public UIPanel panel {
        get {
            UIPanel p = GetComponent<UIPanel>();
            if (p == null) {
                p = this.gameObject.AddComponent<UIPanel>();
            }
            return p;
        }
    }

    public bool isPlaying {
        get {
            return _isPlaying;
        }
    }

    /// <summary>
    /// Handlers still queued; it reads 0 once doPlay has drained the queue.
    /// </summary>
    public int waitHandlerCount {
        get {
            return coroutineQueue.Count;
        }
    }

    #region show type
    public enum ShowType {
        FillBackground,
        AlphaBackground,
        FillWithCharacter
    };
    public ShowType showType {
        get {
            return _showType;
        }
        set {
            _showType = value;
        }
    }
    /// <summary>
    /// 获取所有形式的 object
    /// </summary>
    /// <returns></returns>
    private GameObject[] GetAllBGObj() {
        if (bgObjs == null) {
            bgObjs = new GameObject[] {
                fillBackgroundLoadingObj,
                alphaBackgroundLoadingObj,
                fillWithCharacterLoadingObj
            };
        }
        return bgObjs;
    }
    
    /// <summary>
    /// 当前的 loading object
    /// </summary>
    public GameObject currentShowTypeObj {
        get {
            GameObject ret = null;
            switch (showType) {
                case ShowType.FillBackground:
                    ret = fillBackgroundLoadingObj;
                    break;
                case ShowType.AlphaBackground:
                    ret = alphaBackgroundLoadingObj;
                    break;
                case ShowType.FillWithCharacter:
                    ret = fillWithCharacterLoadingObj;
                    break;
            }
            // Falls back to the panel's own GameObject when the chosen slot is unassigned, so Show
            // then toggles that object with useBackground.
            return (ret != null) ? ret : this.gameObject;
        }
    }
    #endregion
    #endregion

    #region public function
    #region IWaitProcessor
    /// <summary>
    /// 增加 waitProcessor, 必須要實作 IWaitProcessor
    /// </summary>
    /// <param name="waitProcessor"></param>
    public static void AddProcessor(IWaitProcessor waitProcessor) {
        // Null and duplicate processors are ignored; the list is static, so additions last until
        // RemoveProcessor or ClearProcessor.
        if (waitProcessor != null ) {
            if (!ContainsProcessor(waitProcessor)) {
                processorList.Add(waitProcessor);
            }
        }
    }

    public static bool ContainsProcessor(IWaitProcessor waitProcessor) {
        return processorList.Contains(waitProcessor);
    }

    /// <summary>
    /// 移除 waitProcessor
    /// </summary>
    /// <param name="waitProcessor"></param>
    public static void RemoveProcessor(IWaitProcessor waitProcessor) {
        // Removing a processor that is not in the list does nothing.
        processorList.Remove(waitProcessor);
    }

    /// <summary>
    /// <para>清除所有等待項目</para>
    /// <para>並恢復為預設項目</para>
    /// </summary>
    public void ClearProcessor() {
        processorList.Clear();
        processorList.AddRange(defaultProcessorList);
    }
    #endregion

    /// <summary>
    /// 加入需執行工作
    /// </summary>
    /// <param name="ie"></param>
    public void AddWaitHandler(IEnumerator ie) {
        if (ie != null) {
            // prevent two same coroutine
            if ( !coroutineQueue.Contains(ie)) {
                // The duplicate check is by reference, so one enumerator instance queued twice
                // runs once.
                coroutineQueue.Enqueue(ie);
            }
        }
    }

    /// <summary>
    /// Clears the wait handler.
    /// </summary>
    public void ClearWaitHandler() {
        coroutineQueue.Clear();
    }

    /// <summary>
    /// 清除所有事件
    /// </summary>
    public void ClearEvents() {
        // The callbacks are logged before clearing, and the handler queue is cleared too, so
        // pending work is dropped.
        Debug.LogWarning(string.Format("BetterWaitPanel::ClearEvents{0}{1}{2}", Utils.ToString<EventDelegate.Callback>(() => onBegin),
                                                                                Utils.ToString<EventDelegate.Callback>(() => onFinish),
                                                                                Utils.ToString<EventDelegate.Callback>(() => onFinishFadingOut)));
        onFinish = null;
        onBegin = null;
        onFinishFadingOut = null;
        ClearWaitHandler();
    }

    /// <summary>
    /// 執行
    /// </summary>
    public void Play() {
        Play(null);
    }

    /// <summary>
    /// 執行
    /// </summary>
    public void Play(EventDelegate.Callback onStart) {
        Debug.LogWarning(string.Format("BetterWaitPanel::Play{0}{1}{2}{3}", Utils.ToString<EventDelegate.Callback>(() => onStart)
                                                                          ,Utils.ToString<EventDelegate.Callback>(() => onBegin)
                                                                          ,Utils.ToString<EventDelegate.Callback>(() => onFinish)
                                                                          ,Utils.ToString<EventDelegate.Callback>(() => onFinishFadingOut)));
        // Ignored while a play runs or is waiting to start in the next Update; onStart runs after
        // the fade-in, before doPlay and onBegin.
        if (!_isPlaying && !doPlayOnce) {
            Show();
            PlayTween.AlphaFadeIn(this.gameObject, delegate {
                if (onStart != null) {
                    onStart();
                }
                doPlayOnce = true;
            });
        }
    }

    /// <summary>
    /// 清除全部，包含函數和事件
    /// </summary>
    public void Clear() {
        // Unlike Hide, which chooses FillWithCharacter, this leaves showType at FillBackground.
        ClearProcessor();
        ClearEvents();
        _isPlaying = false;
        doPlayOnce = false;
        showType = ShowType.FillBackground;
    }

    /// <summary>
    /// 中斷
    /// </summary>
    public void Stop() {
        Debug.Log(string.Format("{0}::Stop", this.ToString()));
        // Does nothing until doPlay has started; StopAllCoroutines also stops every handler
        // started through doAsyncTask, since they run on this component.
        if (_isPlaying) {
            StopAllCoroutines();
            if (onlyEventOnce) {
                ClearEvents();
            }
            _isPlaying = false;
            doPlayOnce = false;
            Hide();
        }
    }

    /// <summary>
    /// 切換狀態
    /// </summary>
    public override void Show() {
        base.Show();
        // The tip table is loaded for every type except AlphaBackground, so Update can show a tip.
        if ( showType != ShowType.AlphaBackground) {
            if (!DataTable<TipTable,TipTable.Item>.IsAwake) {
                DataTable<TipTable,TipTable.Item>.Init();
            }
        }
        currentShowTypeObj.SetActive(useBackground);
        // With useBackground false the collider is disabled and clicks pass through.
        boxCollider.enabled = useBackground;
        NGUIUtil.ForceUIOnTop(this.gameObject);
        HideProgressBar();
    }

    /// <summary>
    /// 切換狀態
    /// </summary>
    public override void Hide() {
        // Every background object is deactivated here, and Show reactivates only the current one.
        showType = ShowType.FillWithCharacter;
        GameObject[] objs = GetAllBGObj();
        for (int i = 0; i < objs.Length; i++) {
            NGUITools.SetActive(objs[i], false);
        }
        base.Hide();
    }
    #endregion

    #region 進度條相關方法
    private void AwakeProgressBar() {
        loadingBar = Utils.FindR(transform, "loadingbar");
        // Both children are looked up by name under the "loadingbar" object.
        loadingBarSprite = Utils.FindR(Utils.FindR(this.transform, "loadingbar"), "bar").GetComponent<UISprite>();
        loadingBarLabel = Utils.FindR(Utils.FindR(this.transform, "loadingbar"), "value").GetComponent<UILabel>();
    }
    /// <summary>
    /// 隐藏进度条
    /// </summary>
    private void HideProgressBar() {
        loadingBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the process.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetProgress(float value) {
        // Ignored for other show types. The value is a fraction: 0.456 sets fillAmount to 0.456
        // and the label to "46%", since N0 rounds 45.6.
        if (showType != ShowType.FillWithCharacter) {
            return;
        }
        if (!loadingBar.gameObject.activeSelf) {
            loadingBar.gameObject.SetActive(true);
        }
        loadingBarSprite.fillAmount = value;
        loadingBarLabel.text = string.Format("{0:N0}%", value * 100);
    }
    #endregion
}
