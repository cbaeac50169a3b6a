/*
 * Runs a scripted tutorial from a data table of command rows, each with a command name and
 * parameters p1 to p6. Start loads the table, moves a shared enumerator forward to the configured
 * row and calls Run. Run carries out immediate commands one after another until it reaches a wait
 * command or a dialog step that needs input, then returns with the wait recorded in fields.
 * Update, the touch handlers, the dialog callback and Skip each clear their own wait and call Run
 * again, which resumes at the next row. When the rows run out, the component disables itself and,
 * unless noRecord is set, fires the finish callbacks and gives input back to the map colliders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace CardDefense
{
  public class Tutorial : MonoSingleton<Tutorial>
  {
    public bool debug;
    /// <summary>
    /// Passed to Reload whenever it is not null, so an empty string still triggers a reload.
    /// </summary>
    public string table;
    /// <summary>
    /// Start calls MoveNext startLine - 2 times before Run advances once more. With startLine 5
    /// that is 3 calls, so Run first executes the 4th row. With 0, 1 or 2, nothing is skipped.
    /// </summary>
    public int startLine;
    public bool noRecord;  // 強制不要記錄完成教程這件事情，通常使用在產生教程目標的時候，要設定為True

    /// <summary>
    /// Dictionary enumerators are structs, so this must stay a field and MoveNext must be called on
    /// it directly. A copy in a local or a parameter would advance without moving the stored
    /// position.
    /// </summary>
    private Dictionary<int, TutorialTable.Item>.Enumerator enumerator;
    /// <summary>
    /// Filled through AddFinishAction, which ignores null and duplicate delegates.
    /// </summary>
    private List<OnFinishDelegate> onFinishList = new List<OnFinishDelegate>();
    /// <summary>
    /// Zero means no timer is pending; otherwise it is the deadline, in the clock that
    /// realStartTime selects.
    /// </summary>
    private float startTime;
    private bool realStartTime;
    private GameObject blockPrefab;
    private GameObject arrow;
    private GameObject block;
    private GameObject fullscreenBlock;
    private TutorialStory story;
    private const string OPEN_AWARDS_WINDOW_AFTER_TUTORIAL_FINISH = "Tutorial1";

    /// <summary>
    /// Set each time Dialog creates a story prefab. It decides whether a text step waits for the
    /// story's afterStep event.
    /// </summary>
    private bool hasDialogCollider;  // 根據 dialog 是否有啟用的 BoxCollider 來判斷
    /// <summary>
    /// Set by waitb so the fullscreen block is removed once the awaited touch lands.
    /// </summary>
    private bool destroyBlockAfterTouch;
    /// <summary>
    /// Up to three object names that finish a touch wait. An empty first slot means no touch wait
    /// is pending, and "*" in slot 0 accepts any object.
    /// </summary>
    private string[] waitForTouch = new string[3];
    /// <summary>
    /// True only for waitc, which routes the wait through OnClick; otherwise it resolves on OnPress
    /// release.
    /// </summary>
    bool isClick;
    string waitForPanel;
    string waitForPanelDisabled;
    /// <summary>
    /// Latch for waitpdisable: it turns true once the named panel has been seen enabled, so that a
    /// panel which has not yet opened does not count as closed.
    /// </summary>
    bool isWaitForPanelDisabledExistAndEnabled;

    /// <summary>
    /// Seconds for waitf, applied once the fight has started.
    /// </summary>
    float delay;

    WaitForMoveState waitForMoveState;
    /// <summary>
    /// Summon waits reuse the move state type; chr and tile hold the soldier and tile names.
    /// </summary>
    WaitForMoveState waitForSummonState;

    void Start()
    {
      // Without this prefab, Start returns before the table is loaded, and Run is never called
      // from here.
      blockPrefab = Resources.Load<GameObject>("Block");
      if (blockPrefab == null)
      {
        Debug.LogError("Miss asset 'Block'");
        return;
      }

      Debug.Log(name + " is runing.");

      // Init must come before Reload and GetEnumerator, which both go through Instance.
      DataTable<TutorialTable, TutorialTable.Item>.Init();
      if (table != null)
      {
        DataTable<TutorialTable, TutorialTable.Item>.Instance.Reload(table);
      }
      enumerator = DataTable<TutorialTable, TutorialTable.Item>.Instance.GetEnumerator();
      for (int i = startLine - 2; i > 0; --i)
      {
        if (!enumerator.MoveNext())
        {
          break;
        }
      }
      Run();
    }

    /// <summary>
    /// Stops camera events reaching this object while it is disabled.
    /// </summary>
    void OnDisable()
    {
      Logger.RemoveCameraEventHandler(gameObject);
    }

    void OnDestroy()
    {
      // Drops a waitf subscription that may still be pending, so a later fight start does not call
      // into a destroyed object.
      Fight.start -= OnFightStart;
    }

    /// <summary>
    /// Each satisfied wait clears its field, calls Run and returns, so at most one wait resolves
    /// per frame. The checks run in the fixed order timer, move, summon, panel, panel disabled.
    /// </summary>
    void Update()
    {
      if (startTime > 0f)
      {
        // realtimeSinceStartup keeps advancing while timeScale is 0, so after a pause row only a
        // real-time wait can expire. A Time.time wait stalls until resume.
        if (realStartTime ? Time.realtimeSinceStartup >= startTime : Time.time >= startTime)
        {
          startTime = 0f;
          Run();
          return;
        }
      }
      if (waitForMoveState != null && waitForMoveState.completed)
      {
        waitForMoveState = null;
        Run();
        return;
      }
      if (waitForSummonState != null && waitForSummonState.completed)
      {
        waitForSummonState = null;
        Run();
        return;
      }
      if (!string.IsNullOrEmpty(waitForPanel))
      {
        BetterList<UIPanel> panels = UIPanel.list;
        for (int i = 0, imax = panels.size; i < imax; ++i)
        {
          UIPanel panel = panels[i];
          // Matches only enabled panels, by exact case-sensitive name.
          if (panel.enabled && string.Compare(panel.name, waitForPanel, StringComparison.Ordinal) == 0)
          {
            waitForPanel = null;
            Run();
            return;
          }
        }
      }
      if (!string.IsNullOrEmpty(waitForPanelDisabled))
      {
        BetterList<UIPanel> panels = UIPanel.list;
        // First phase: wait until the named panel appears enabled. Until then the method returns
        // early each frame.
        if (!isWaitForPanelDisabledExistAndEnabled)
        {
          for (int i = 0, imax = panels.size; i < imax; ++i)
          {
            UIPanel panel = panels[i];
            if (panel.enabled && string.Compare(panel.name, waitForPanelDisabled, StringComparison.Ordinal) == 0)
            {
              isWaitForPanelDisabledExistAndEnabled = true;
              break;
            }
          }
        }

        if (!isWaitForPanelDisabledExistAndEnabled)
        {
          return;
        }

        bool isExist = false;
        bool isDisabled = false;

        // Second phase: scans every panel with that name and stops at the first disabled one.
        for (int i = 0, imax = panels.size; i < imax; ++i)
        {
          UIPanel panel = panels[i];
          bool isThisPanel = string.Compare(panel.name, waitForPanelDisabled, StringComparison.Ordinal) == 0;
          if (isThisPanel)
          {
            isExist = true;
          }
          if (isThisPanel && !panel.enabled)
          {
            isDisabled = true;
            break;
          }
        }

        // The wait also ends when no panel with the name exists any more, as happens when the
        // panel was destroyed rather than disabled.
        if (isDisabled || !isExist)
        {
          isWaitForPanelDisabledExistAndEnabled = false;
          waitForPanelDisabled = null;
          Run();
        }
      }
    }

    void OnClick()
    {
      // Only waitc sets isClick, so clicks are ignored during plain touch waits.
      if (!isClick) return;

      if (string.IsNullOrEmpty(waitForTouch[0]))
      {
        return;
      }

      Touch();
    }

    void OnPress(bool isDown)
    {
      if (isClick) return;

      if (string.IsNullOrEmpty(waitForTouch[0]))
      {
        return;
      }
      if (isDown)
      {
        // Acts on release only, so a press that starts the gesture does not advance the script.
        return;
      }
      Touch();
    }

    void Touch()
    {
      GameObject touch = UICamera.currentTouch.pressed;

      string name = touch.name;
      const string CLONE = "(Clone)";
      {
        // Cuts the last seven characters when the name contains the clone suffix, so
        // "Button(Clone)" compares as "Button".
        var i = name.LastIndexOf(CLONE, StringComparison.Ordinal);
        if (i != -1)
        {
          name = name.Substring(0, name.Length - CLONE.Length);
        }
      }

      if (debug)
      {
        Debug.Log("Tutorial.OnPressUp " + name, touch);
      }

      bool isTouch = false;

      // All name comparisons ignore case. The wildcard is only recognised in slot 0.
      if (string.Compare("*", waitForTouch[0], StringComparison.OrdinalIgnoreCase) == 0)
      {
        isTouch = true;
      }
      else if (string.Compare(name, waitForTouch[0], StringComparison.OrdinalIgnoreCase) == 0)
      {
        isTouch = true;
      }
      else if (!string.IsNullOrEmpty(waitForTouch[1]) &&
        string.Compare(name, waitForTouch[1], StringComparison.OrdinalIgnoreCase) == 0)
      {
        isTouch = true;
      }
      else if (!string.IsNullOrEmpty(waitForTouch[2]) &&
        string.Compare(name, waitForTouch[2], StringComparison.OrdinalIgnoreCase) == 0)
      {
        isTouch = true;
      }

      if (isTouch)
      {
        // Slots are cleared before Run, because the next wait row may fill them again.
        waitForTouch[0] = null;
        waitForTouch[1] = null;
        waitForTouch[2] = null;

        // Removed before Run; a following touch wait adds the handler back.
        Logger.RemoveCameraEventHandler(gameObject);

        if (destroyBlockAfterTouch)
        {
          DestroyBlock(ref fullscreenBlock);
          destroyBlockAfterTouch = false;
        }

        Run();
      }
    }

    /// <summary>
    /// Cancels the timer, move, panel and touch waits, removes both block overlays and continues
    /// with the next row. The summon and panel-disabled waits are left as they are.
    /// </summary>
    public void Skip()
    {
      startTime = 0f;
      waitForMoveState = null;
      waitForPanel = null;
      waitForTouch[0] = null;
      waitForTouch[1] = null;
      waitForTouch[2] = null;

      Logger.RemoveCameraEventHandler(gameObject);

      DestroyBlock(ref block);
      DestroyBlock(ref fullscreenBlock);
      destroyBlockAfterTouch = false;

      Run();
    }

    void Run()
    {
      bool moveNext;
      // Wait commands return with the enumerator on their own row, and the next Run continues from
      // the row after it. Unknown command names are skipped.
      while ((moveNext = enumerator.MoveNext()))
      {
        TutorialTable.Item item = enumerator.Current.Value;
        if (debug)
        {
          Debug.LogWarning("Tutorial " + AlbeRex.StringUtils.StringJoin(new string[] { item.cmd, item.p1, item.p2, item.p3, item.p4, item.p5, item.p6 }));
        }
        // Lower-casing lets table rows use any capitalisation.
        switch (item.cmd.ToLower())
        {
          case "arrow":
            Arrow(item);
            break;
          case "baseinv":
            BaseInvulnerable(item);
            break;
          case "block":
            Block(item);
            break;
          case "disableannouncement":
            DisableAnnouncement(item);
            break;
          case "dialog":
            // Dialog returns false when a text step must be clicked through. Run then stops, and
            // DialogContinue resumes it.
            if (!Dialog(item)) return;
            break;
          case "doubleclick":
            DoubleClick(item);
            break;
          case "fakefriend":
            FakeFriend(item);
            break;
          case "immobilize":
            Immobilize(item);
            break;
          case "nonclick":
            Nonclick(item);
            break;
          case "pause":
            // Freezes Time.time-based waits and fights until a resume row; real-time waits still
            // expire.
            Time.timeScale = 0f;
            break;
          case "resume":
            Time.timeScale = 1f;
            break;
          case "waitb":
            WaitForBlock();
            return;
          case "waitc":
            WaitForClick(item);
            return;
          case "waitf":
            WaitForFight(item);
            return;
          case "waitm":
            WaitForMove(item);
            return;
          case "waitp":
            WaitForPanel(item);
            return;
          case "waitpdisable":
            WaitForPanelDisabled(item);
            return;
          case "waits":
            WaitSeconds(item);
            return;
          case "waitt":
            WaitForTouch(item);
            return;
          case "waitu":
            WaitForSummon(item);
            return;
          case "resetmenu":
            Player.Instance.Menu.ResetMenuPosition();
            Player.Instance.Menu.open = true;

            break;
          case "lockmenu":
            Player.Instance.Menu.LockMenuPosition();
            break;
          case "unlockmenu":
            Player.Instance.Menu.UnLockMenuPosition();
            break;
        }
      }
      // Only reached through a false MoveNext, because every early exit returns from inside the
      // loop.
      if (!moveNext)
      {
        enabled = false;
        // With noRecord, neither the finish callbacks nor the map collider restore in
        // InvokeFinishDelegate run.
        if (!noRecord)
        {
          InvokeFinishDelegate();
        }
      }
    }

    /// <summary>
    /// p1 is the arrow id, and 0 removes the arrow and the fullscreen block. p2 and p3 give the
    /// position, taken as an offset from the object named p6 when p6 is set. p4 and p5 give the
    /// size of a clickable hole in a fullscreen block at that position.
    /// </summary>
    void Arrow(TutorialTable.Item pItem)
    {
      if (string.IsNullOrEmpty(pItem.p1)) return;

      int arrowId = int.Parse(pItem.p1);
      float p2, p3;

      if (arrowId == 0)
      {
        Destroy(arrow);
        arrow = null;

        DestroyBlock(ref fullscreenBlock);

        return;
      }

      string arrowName = "Arrow" + arrowId;
      // An arrow with a different id is replaced; one with the same id is reused and only moved.
      if (arrow != null && arrow.name != arrowName)
      {
        Destroy(arrow);
        arrow = null;
      }
      if (arrow == null)
      {
        GameObject arrowPrefab = Resources.Load<GameObject>(arrowName);
        if (arrowPrefab == null)
        {
          Debug.LogError("Miss asset '" + arrowName + "'");
          return;
        }
        arrow = Instantiate(arrowPrefab) as GameObject;
      }
      Renmeto.UnityEngine.NGUIUtil.ForceUIOnTop(arrow);

      Transform uiRoot = Utils.GetUIRoot().transform;

      if (String.IsNullOrEmpty(pItem.p6))
      {
        p2 = float.Parse(pItem.p2, CultureInfo.InvariantCulture);
        p3 = float.Parse(pItem.p3, CultureInfo.InvariantCulture);
      }
      else
      {
        Transform Target = Utils.FindR(uiRoot, pItem.p6);
        // Converted into UI root local space. If no target is found, the offset is taken from the
        // origin.
        Vector3 TargetCurVec = (Target == null) ? Vector3.zero : uiRoot.InverseTransformPoint(Target.position);
        p2 = TargetCurVec.x + float.Parse(pItem.p2, CultureInfo.InvariantCulture);
        p3 = TargetCurVec.y + float.Parse(pItem.p3, CultureInfo.InvariantCulture);

        if (Renmeto.UnityEngine.AMonoSingleton<PanelWorld>.IsAwake && Target != null)
        {
          // On the world map, the position is recomputed relative to the map camera for targets
          // under Countries. The map collider is then turned off; InvokeFinishDelegate turns it
          // back on.
          if (Target.parent.name.Equals("Countries"))
          {
            Transform newTarget = Utils.FindR(uiRoot, pItem.p6);
            Transform MapTrans = Renmeto.UnityEngine.AMonoSingleton<PanelWorld>.Instance.GetCameraTransform();
            Vector3 newTargetCurVec = (newTarget == null) ? Vector3.zero : MapTrans.InverseTransformPoint(newTarget.position);
            p2 = newTargetCurVec.x + float.Parse(pItem.p2, CultureInfo.InvariantCulture);
            p3 = newTargetCurVec.y + float.Parse(pItem.p3, CultureInfo.InvariantCulture);
            BoxCollider CamBox = MapTrans.GetComponent<BoxCollider>();
            CamBox.enabled = false;                                                             //剝奪世界地圖的點同作權
          }
        }
        else if (Renmeto.UnityEngine.AMonoSingleton<PanelCountries>.IsAwake && Target != null)
        {
          if (Target.name.Contains("Dot") || Target.parent.name.Equals("Cities"))
          {
            // The placement is handed to the countries panel through SetAction and runs whenever
            // the panel invokes it. This call returns without placing the arrow now.
            Renmeto.UnityEngine.AMonoSingleton<PanelCountries>.Instance.SetAction(() =>
            {
              Transform newTarget = Utils.FindR(uiRoot, pItem.p6);
              Transform MapTrans = Renmeto.UnityEngine.AMonoSingleton<PanelCountries>.Instance.GetCameraTransform();
              Vector3 newTargetCurVec = (newTarget == null) ? Vector3.zero : MapTrans.InverseTransformPoint(newTarget.position);
              p2 = newTargetCurVec.x + float.Parse(pItem.p2, CultureInfo.InvariantCulture);
              p3 = newTargetCurVec.y + float.Parse(pItem.p3, CultureInfo.InvariantCulture);
              arrow.transform.localPosition = new Vector3(p2, p3, 0f);
              Utils.AddChild(uiRoot, arrow);

              DestroyBlock(ref fullscreenBlock);
              if (!String.IsNullOrEmpty(pItem.p4) && !String.IsNullOrEmpty(pItem.p5))
              {
                float width = float.Parse(pItem.p4, CultureInfo.InvariantCulture);
                float height = float.Parse(pItem.p5, CultureInfo.InvariantCulture);
                CreateFullscreenBlock(p2, p3, width, height);
              }

              BoxCollider CamBox = MapTrans.GetComponent<BoxCollider>();
              CamBox.enabled = false;                                                             //剝奪國家地圖的點同作權
            });
            return;
          }
        }
      }

      // Example: p2 "100", p3 "-50" with no p6 places the arrow at (100, -50) in UI root space.
      arrow.transform.localPosition = new Vector3(p2, p3, 0f);
      Utils.AddChild(uiRoot, arrow);

      // Any earlier fullscreen block is removed first. A new one is made only when both p4 and p5
      // are given.
      DestroyBlock(ref fullscreenBlock);
      if (!String.IsNullOrEmpty(pItem.p4) && !String.IsNullOrEmpty(pItem.p5))
      {
        float width = float.Parse(pItem.p4, CultureInfo.InvariantCulture);
        float height = float.Parse(pItem.p5, CultureInfo.InvariantCulture);
        CreateFullscreenBlock(p2, p3, width, height);
      }
    }

    void BaseInvulnerable(TutorialTable.Item pItem)
    {
      if (string.IsNullOrEmpty(pItem.p1))
      {
        return;
      }
      // Any non-zero integer turns invulnerability on, and "0" turns it off.
      int isBaseInvulnerable = int.Parse(pItem.p1);
      Fight.Instance.baseInvulnerable = isBaseInvulnerable != 0;
    }

    /// <summary>
    /// With only p1, a positive id creates a fullscreen block with a zero-size hole and 0 removes
    /// it. With p2 to p5 all set, it builds a rectangular block from those four integers instead.
    /// </summary>
    void Block(TutorialTable.Item pItem)
    {
      if (String.IsNullOrEmpty(pItem.p1)) return;

      int blockId = int.Parse(pItem.p1);
      if (String.IsNullOrEmpty(pItem.p2)
        || String.IsNullOrEmpty(pItem.p3)
        || String.IsNullOrEmpty(pItem.p4)
        || String.IsNullOrEmpty(pItem.p5))
      {
        DestroyBlock(ref fullscreenBlock);
        if (blockId > 0)
        {
          CreateFullscreenBlock(0f, 0f, 0f, 0f);
        }
        return;
      }

      // The rectangular block is replaced before the id is checked, so id 0 with four parameters
      // simply removes it.
      DestroyBlock(ref block);

      if (blockId == 0) return;

      int p2, p3, p4, p5;
      // Text that does not parse leaves the value at 0 rather than throwing.
      int.TryParse(pItem.p2, out p2);
      int.TryParse(pItem.p3, out p3);
      int.TryParse(pItem.p4, out p4);
      int.TryParse(pItem.p5, out p5);

      block = InstantiateOnTheTopPrefab(blockPrefab);
      Utils.AddChild(Utils.GetUIRoot().gameObject, block);
      Transform box = block.transform.Find("Box");

      BlockFactory.Create(box.gameObject, p2, p3, p4, p5);
    }

    void CreateFullscreenBlock(float p2, float p3, float p4, float p5)
    {
      this.fullscreenBlock = this.InstantiateOnTheTopPrefab(this.blockPrefab);
      Utils.AddChild(Utils.GetUIRoot().gameObject, this.fullscreenBlock);
      Transform fullscreenBox = this.fullscreenBlock.transform.Find("Box");

      // The four values are passed through unchanged; the zero call in Block and WaitForBlock
      // leaves no open area of its own size.
      BlockFactory.CreateHole(fullscreenBox.gameObject, p2, p3, p4, p5);
    }

    GameObject InstantiateOnTheTopPrefab(UnityEngine.Object sourcePrefab)
    {
      var go = GameObject.Instantiate(sourcePrefab) as GameObject;
      Renmeto.UnityEngine.NGUIUtil.ForceUIOnTop(go);
      return go;
    }

    /// <summary>
    /// Takes the field by reference so the caller's field is nulled even when it already was null.
    /// </summary>
    void DestroyBlock(ref GameObject blockGo)
    {
      if (blockGo != null)
      {
        GameObject.Destroy(blockGo);
      }
      blockGo = null;
    }

    void DisableAnnouncement(TutorialTable.Item pItem)
    {
      if (string.IsNullOrEmpty(pItem.p1)) return;
      int valStr = int.Parse(pItem.p1);
      // Non-zero p1 sets AnnouncementTrigger.ForceScheduledCheckDisabled, and "0" clears it.
      AnnouncementTrigger.ForceScheduledCheckDisabled = valStr != 0;
    }

    /// <summary>
    /// The return value tells Run whether to continue. An empty p1 shows one text step on the
    /// current story, "0" closes the story, and any other p1 loads the prefab "TutorialStory" plus
    /// that text. For example, "2" loads TutorialStory2.
    /// </summary>
    bool Dialog(TutorialTable.Item pItem)
    {
      if (story != null)
      {
        Renmeto.UnityEngine.NGUIUtil.ForceUIOnTop(story.gameObject);
      }
      if (string.IsNullOrEmpty(pItem.p1))
      {
        var storyItem = new StoryTable.Item()
        {
          numberId = pItem.numberId,
          characterId = pItem.characterId,
          name = pItem.name,
          pic = pItem.pic,
          position = pItem.position,
          expression = pItem.expression,
          play = pItem.play,
          text = pItem.text,
        };
        if (!hasDialogCollider)
        {
          story.Step(storyItem);
          return true;
        }
        // The handler is attached before Step, so it is already in place whenever afterStep fires.
        story.afterStep += DialogContinue;
        story.Step(storyItem);
        return false;
      }
      int dialogType = int.Parse(pItem.p1);
      if (dialogType == 0)
      {
        if (story != null)
        {
          story.ClosingPanel();
          story = null;
        }
        return true;
      }
      GameObject go = InstantiateOnTheTopPrefab(Resources.Load("TutorialStory" + pItem.p1));
      story = go.GetComponent<TutorialStory>();
      story.Init();

      // A missing or disabled BoxCollider means text steps will not wait for a click.
      BoxCollider dialogBox = go.GetComponent<BoxCollider>();
      if (dialogBox == null || !dialogBox.enabled)
      {
        hasDialogCollider = false;
      }
      else
      {
        hasDialogCollider = true;
      }
      return true;
    }

    void DialogContinue()
    {
      // Unsubscribing first means each clickable text step leaves exactly one handler attached.
      story.afterStep -= DialogContinue;
      Run();
    }

    void DoubleClick(TutorialTable.Item pItem)
    {
      if (String.IsNullOrEmpty(pItem.p1)) return;
      int valStr = int.Parse(pItem.p1);
      // Non-zero p1 enables double-click input in the fight.
      FightInput.Instance.doubleClick = valStr != 0;
    }

    void FakeFriend(TutorialTable.Item pItem)
    {
      if (string.IsNullOrEmpty(pItem.p1)) return;
      int valStr = int.Parse(pItem.p1);
      QuestManager.Instance.ForceFakeFriend = valStr != 0;
    }

    void Immobilize(TutorialTable.Item pItem)
    {
      // p1 names what to immobilise, and p2 is the on/off flag; both are required.
      if (String.IsNullOrEmpty(pItem.p1) || String.IsNullOrEmpty(pItem.p2))
      {
        Debug.LogError("Miss parameters");
        return;
      }
      if (FightInput.IsNull())
      {
        Debug.LogError("FightInput is null");
        return;
      }
      int valStr = int.Parse(pItem.p2);
      FightInput.Instance.Immobilize(pItem.p1, valStr != 0);
    }

    void Nonclick(TutorialTable.Item pItem)
    {
      if (String.IsNullOrEmpty(pItem.p1) || String.IsNullOrEmpty(pItem.p2))
      {
        Debug.LogError("Miss parameters");
        return;
      }
      if (FightInput.IsNull())
      {
        Debug.LogError("FightInput is null");
        return;
      }
      int valStr = int.Parse(pItem.p2);
      // Same parameter layout as Immobilize, forwarded to FightInput.Disable.
      FightInput.Instance.Disable(pItem.p1, valStr != 0);
    }

    void WaitForBlock()
    {
      // Covers the screen with a hole-less block and waits for a touch on an object named Box,
      // which the block prefab's child matches. The block is removed after that touch.
      DestroyBlock(ref fullscreenBlock);
      CreateFullscreenBlock(0f, 0f, 0f, 0f);

      waitForTouch[0] = "Box";
      destroyBlockAfterTouch = true;
      Logger.AddCameraEventHandler(gameObject);
    }

    void WaitForClick(TutorialTable.Item pItem)
    {
      // Sets up an ordinary touch wait first, then switches it to click handling, because
      // WaitForTouch resets isClick to false.
      WaitForTouch(pItem);
      this.isClick = true;
    }

    void WaitForFight(TutorialTable.Item pItem)
    {
      // p1 must be an integer number of seconds; a fractional value fails to parse.
      int p = int.Parse(pItem.p1);
      this.delay = p;
      // If no fight is running yet, the delay starts counting when Fight.start fires. The handler
      // removes itself, so a later fight start leaves the timer alone.
      if (Fight.IsNull() || Fight.Instance.startTime <= 0f)
      {
        Fight.start += OnFightStart;
        return;
      }
      OnFightStart();
    }

    void OnFightStart()
    {
      Fight.start -= OnFightStart;
      // Uses game time, so the delay stretches while timeScale is below 1.
      startTime = Time.time + this.delay;
      this.realStartTime = false;

      if (this.debug)
      {
        Debug.Log(string.Format("startTime {0} {1} now {2} ({3})",
          startTime,
          realStartTime,
          Time.time,
          Time.realtimeSinceStartup
          ));
      }
    }

    void WaitForPanel(TutorialTable.Item pItem)
    {
      // A non-zero p2 passes the panel name through RegionFormat before matching.
      if (!String.IsNullOrEmpty(pItem.p2) && int.Parse(pItem.p2) != 0)
      {
        waitForPanel = GameConfigDefined.Instance.RegionFormat(pItem.p1);
      }
      else
      {
        waitForPanel = pItem.p1;
      }
    }

    void WaitForPanelDisabled(TutorialTable.Item pItem)
    {
      if (!String.IsNullOrEmpty(pItem.p2) && int.Parse(pItem.p2) != 0)
      {
        waitForPanelDisabled = GameConfigDefined.Instance.RegionFormat(pItem.p1);
      }
      else
      {
        waitForPanelDisabled = pItem.p1;
      }
    }

    void WaitSeconds(TutorialTable.Item pItem)
    {
      // Example: p1 "1.5" with no p2 expires 1.5 seconds of game time later, while p2 "1" counts
      // real seconds instead.
      float seconds = float.Parse(pItem.p1, CultureInfo.InvariantCulture);
      if (!String.IsNullOrEmpty(pItem.p2) && int.Parse(pItem.p2) != 0)
      {
        realStartTime = true;
      }
      else
      {
        realStartTime = false;
      }
      if (realStartTime)
      {
        startTime = Time.realtimeSinceStartup + seconds;
      }
      else
      {
        startTime = Time.time + seconds;
      }

      if (debug)
      {
        Debug.Log(string.Format("startTime {0} {1} now {2} ({3})",
          startTime,
          realStartTime,
          Time.time,
          Time.realtimeSinceStartup
          ));
      }
    }

    void WaitForTouch(TutorialTable.Item pItem)
    {
      // Empty p2 or p3 leave their slots empty, and Touch skips them.
      waitForTouch[0] = pItem.p1;
      waitForTouch[1] = pItem.p2;
      waitForTouch[2] = pItem.p3;

      // Registers with the camera event handler so this object receives OnPress and OnClick.
      Logger.AddCameraEventHandler(gameObject);
      this.isClick = false;
    }

    class WaitForMoveState
    {
      public bool completed;

      public string chr;  // character name
      public string tile;  // tile name
    }

    void WaitForMove(TutorialTable.Item pItem)
    {
      if (FightInput.IsNull())
      {
        Debug.LogError("FightInput is null");
        return;
      }
      // Removes the earlier handler so a repeated waitm row does not subscribe twice.
      if (waitForMoveState != null)
      {
        FightInput.Instance.onHeroMove -= OnHeroMove;
      }
      FightInput.Instance.onHeroMove += OnHeroMove;
      waitForMoveState = new WaitForMoveState()
      {
        chr = pItem.p1,
        tile = pItem.p2,
      };
    }

    /// <summary>
    /// The move counts only when the tile matches and the character matches, or the wait names
    /// "team". All comparisons ignore case. Update resumes Run once completed is set.
    /// </summary>
    void OnHeroMove(GameObject pChrObj, GameObject pTileObj)
    {
      if (waitForMoveState == null)
      {
        Debug.LogError("waitForMoveState is null");
        return;
      }
      if (
        (!String.Equals("team", waitForMoveState.chr, StringComparison.OrdinalIgnoreCase)
        && !String.Equals(pChrObj.name, waitForMoveState.chr, StringComparison.OrdinalIgnoreCase))
        || !String.Equals(pTileObj.name, waitForMoveState.tile, StringComparison.OrdinalIgnoreCase))
      {
        return;
      }
      waitForMoveState.completed = true;
      FightInput.Instance.onHeroMove -= OnHeroMove;
    }

    void WaitForSummon(TutorialTable.Item pItem)
    {
      if (FightInput.IsNull())
      {
        Debug.LogError("FightInput is null");
        return;
      }
      // Same guard as WaitForMove, so a repeated waitu row subscribes once.
      if (waitForSummonState != null)
      {
        FightInput.Instance.soldierDropped -= OnSoldierDropped;
      }
      FightInput.Instance.soldierDropped += OnSoldierDropped;
      waitForSummonState = new WaitForMoveState()
      {
        chr = pItem.p1,
        tile = pItem.p2,
      };
    }

    bool OnSoldierDropped(GameObject pChrObj, GameObject pTileObj)
    {
      if (waitForSummonState == null)
      {
        Debug.LogError("waitForSummonState is null");
        return true;
      }
      // Unlike the move check, these names are compared case-sensitively and by culture, and
      // "team" has no special meaning.
      if (string.Compare(pChrObj.name, waitForSummonState.chr) != 0
        || string.Compare(pTileObj.name, waitForSummonState.tile) != 0)
      {
        return false;
      }
      waitForSummonState.completed = true;
      FightInput.Instance.soldierDropped -= OnSoldierDropped;
      return true;
    }

    void InvokeFinishDelegate()
    {
      // Only callbacks present when the call starts are invoked, in the order they were added.
      int count = onFinishList.Count;
      if (count > 0)
      {
        for (int i = 0; i < count; ++i)
        {
          onFinishList[i](this);
        }
      }

      // Re-enables the map collider that Arrow disabled; only the first awake panel is handled.
      if (Renmeto.UnityEngine.AMonoSingleton<PanelWorld>.IsAwake)
      {
        Transform MapTrans = Renmeto.UnityEngine.AMonoSingleton<PanelWorld>.Instance.GetCameraTransform();
        BoxCollider CamBox = MapTrans.GetComponent<BoxCollider>();
        CamBox.enabled = true;        // 點擊權還給世界地圖
      }
      else if (Renmeto.UnityEngine.AMonoSingleton<PanelCountries>.IsAwake)
      {
        Transform MapTrans = Renmeto.UnityEngine.AMonoSingleton<PanelCountries>.Instance.GetCameraTransform();
        BoxCollider CamBox = MapTrans.GetComponent<BoxCollider>();
        CamBox.enabled = true;        // 點擊權還給國家地圖
      }
    }

    public delegate void OnFinishDelegate(Tutorial tutorial);

    /// <summary>
    /// Adding the same delegate again has no effect.
    /// </summary>
    public void AddFinishAction(OnFinishDelegate action)
    {
      if (action != null && !onFinishList.Contains(action))
      {
        onFinishList.Add(action);
      }
    }

    public void ClearAllFinishAction()
    {
      onFinishList.Clear();
    }
  }
}
