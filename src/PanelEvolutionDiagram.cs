/*
 * Shows the evolution line of one character. A caller sets the static characterId before the panel
 * opens. During the request, PreLoad reads the EvoTable row for the first three digits of that id,
 * queues the small icon files, and records which of the five slots hold a card. RealInit then
 * fills the first three slots with card icons, names the first card, and hides the question and X
 * marks on occupied slots. OnBack resets the id and the slot map before closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardDefense;
using Renmeto.UnityEngine;

[Prefab("Game/Combine/Evolution_Occupation")]
public class PanelEvolutionDiagram : BaseGamePanel<PanelEvolutionDiagram>, IGamePanel
{
    #region Static

    /// <summary>
    /// Maps a slot index (0 to 4) to a card id. Only icons that are non-zero and have a CardTable
    /// row get an entry.
    /// </summary>
    private Dictionary<int, int> cardDiagramDict = new Dictionary<int, int>();

    /// <summary>
    /// Static, so it has to be set before the panel opens. OnBack puts it back to 0.
    /// </summary>
    public static int characterId = 0;

    #endregion
    /// <summary>
    /// 初始化
    /// </summary>
	protected override IEnumerator OnRequest()
    {
        // PreLoad runs before the base request, so icon loads are queued and the slot map is
        // filled first.
        this.PreLoad();
        return base.OnRequest();
    }

    private void PreLoad()
    {
        List<string> __list = new List<string>();

        string __characterId_str = characterId.ToString();
        // For example, 123045 gives "123", so row 123 is read. An id shorter than three
        // characters, such as the default 0, makes Substring throw ArgumentOutOfRangeException.
        string __RootIdStr = __characterId_str.Substring(0, 3);
        EvoTable.Item __EvoTable = DataTable<EvoTable, EvoTable.Item>.Instance.GetData(System.Convert.ToInt32(__RootIdStr));
        if (__EvoTable != null)
        {
            int[] __icons = new int[]{__EvoTable.icon1, 
                                      __EvoTable.icon2,
                                      __EvoTable.icon3,
                                      __EvoTable.icon4,
                                      __EvoTable.icon5};
            // The slot index advances for every icon, zeros included, so positions stay fixed.
            // Icons {a, 0, c} fill slots 0 and 2.
            var tmpNumber = 0;
            foreach (var __val in __icons)
            {
                if (__val != 0)
                {
                    var tmp = CardTable.Instance.GetData(__val);
                    if (tmp != null)
                    {
                        // Each small icon file is requested once, even if several slots share it.
                        if (!__list.Contains(tmp.smallFile))
                        {
                            FileLoader.CheckAndRequest("Textures/Icons/" + tmp.smallFile, LoadType.FromCache);
                            __list.Add(tmp.smallFile);
                        }
                        // Add throws if the slot is already present. OnBack's Clear empties the
                        // map between openings.
                        cardDiagramDict.Add(tmpNumber, __val);
                    }
                }
                tmpNumber++;
            }
        }
        else
        {
            Debug.Log(string.Format("EvoTable : No Item - {0}", __RootIdStr));
        }


    }

    /// <summary>
    /// 真正初始化
    /// </summary>
    protected override void RealInit()
    {
        UILabel name = transform.Find("item/CharacterIcon01/name").GetComponent<UILabel>();

        // There are five slots. Slot 0 has only a card icon path, with no X or question mark
        // paths.
        for (int i = 0; i < 5; i++)
        {
            string __CardIconPath = null;
            string __XMarkPath = null;
            string __QuestionMarkPath = null;
            if (i == 0)
            {
                __CardIconPath = "item/CharacterIcon01/CharacterIcon";
            }
            else
            {
                __CardIconPath = "item/CharacterIcon01/CharacterIcon" + i.ToString();
                __XMarkPath = "item/CharacterIcon01/Xmark" + i.ToString();
                __QuestionMarkPath = "item/CharacterIcon01/QuestionMark" + i.ToString();
            }

            if (cardDiagramDict.ContainsKey(i))
            {

                // Only slots 0 to 2 get a bound card icon. For slots 3 and 4, only the X mark is
                // hidden.
                if (i < 3)
                {
                    Transform __target = transform.Find(__CardIconPath);
                    if (__target != null)
                    {
                        GameObject __targetObj = __target.gameObject;
                        __targetObj.SetActive(true);
                        UICardIcon __uiCardIcon = __targetObj.GetComponent<UICardIcon>();

                        if (__uiCardIcon != null)
                        {
                            __uiCardIcon.CheckInitValid();
                            // Turns off the level, cost, guild and battle parts of the icon.
                            __uiCardIcon.ActiveComposition(UICardIcon.Composition.Lv, false);
                            __uiCardIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
                            __uiCardIcon.ActiveComposition(UICardIcon.Composition.Guild, false);
                            __uiCardIcon.ActiveComposition(UICardIcon.Composition.Battle, false);

                            var __cardTableItem = CardTable.Instance.GetData(cardDiagramDict[i]);
                            __uiCardIcon.Bind(__cardTableItem);
                            __uiCardIcon.RefreshImmediate();
                            if (i == 0) {
                                name.text = __cardTableItem.name;
                            }
                        }
                    }
                }
                // Slots without an entry keep their prefab state, so their question and X marks
                // stay as authored.
                if (i > 0)
                {
                    if (i < 3)
                    {
                        Transform __target = transform.Find(__QuestionMarkPath);
                        if (__target != null)
                        {
                            GameObject __targetObj = __target.gameObject;
                            __targetObj.SetActive(false);
                        }
                    }
                    Transform __Xtarget = transform.Find(__XMarkPath);
                    if (__Xtarget != null)
                    {
                        GameObject __XtargetObj = __Xtarget.gameObject;
                        __XtargetObj.SetActive(false);
                    }
                }
            }
        }
    }

    #region 系統按鈕事件

    /// <summary>
    /// 返回
    /// </summary>
    public void OnBack()
    {
        // Clears both pieces of state so the next opening starts clean.
        characterId = 0;
        cardDiagramDict.Clear();
        PanelEvolutionDiagram.Quit();
    }

    #endregion

    #region IGamePanel
    void IGamePanel.Init()
    {
        this.Init();
    }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return StartCoroutine(methodName, parameter);
    }

    GameObject IGamePanel.gameObject
    {
        get
        {
            return gameObject;
        }
    }

    bool IGamePanel.IsInitialized
    {
        get
        {
            return IsInitialized;
        }
    }
    #endregion
}
