/*
 * Builds the special-area map. For each SpecialMapTable row it labels the matching button, wires
 * it to open that row's quest group and hide the back button, and sets whether it is enabled from
 * the player's special switch state. Back returns to the world panel through a TransformHandler
 * transition and then quits this panel.
 */
using System.Collections;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using CardDefense;

/// <summary>
/// 特殊区域 关卡界面
/// </summary>
[Prefab("Game/special_map/special_map 1")]
public class PanelSpecialMap : BaseGamePanel<PanelSpecialMap>, IGamePanel
{
    #region Fields
    private GameObject backBtn;

    private SpecialSwitchCollection specialSwitchCollection;
    #endregion

    protected override IEnumerator OnRequest()
    {
        yield break;
    }

    protected override void RealInit() { _Init(); }

    #region New Methods
    /// <summary>
    /// Inits this instance.
    /// </summary>
    private void _Init()
    {
        // Kept so that HideBack can toggle the back button when a quest group opens.
        backBtn = transform.Find("BackButton").gameObject;

        specialSwitchCollection = GetCollection<SpecialSwitchCollection>();

        // Hides the Player's BaseStatus while this map is open.
        Player.Instance.BaseStatus.Hide();

        //根据开关表 决定是否显示 条款条目
        foreach(var each in SpecialMapTable.Instance)
        {
            var data = each.Value;
            if (data != null)
            {
                string Name = data.name;
                int groupId = data.questGroup;
                string objName = data.objName;
                
                // objName must name a child that has a UIButton and an sp_map_name/Label under it;
                // these lookups have no null checks.
                UIButton specialRegion = transform.Find(objName).GetComponent<UIButton>();
                UILabel regionName = specialRegion.transform.Find("sp_map_name/Label").GetComponent<UILabel>();
                regionName.text = Name;
                // groupId is a new local on each pass of the loop, so each button's click opens
                // its own row's quest group.
                specialRegion.AddClickEvent(() =>
                {
                    PanelQuest.SpeacialQuest(groupId);
                    HideBack(false);
                }, false);
    
                // The switch row is looked up by the map row's id, and the player's switch by that
                // row's name. If either is missing, the button keeps the enabled state set in the
                // prefab.
                SpecialSwitchTable.Item sw = SpecialSwitchTable.Instance.GetData(data.id);
                if (sw != null)
                {
                    SpecialSwitchProto spSw = specialSwitchCollection.GetSpSwitch(sw.name);
                    
                    if (spSw != null)
                    {
                        if (spSw.isOpen == true)
                        {
                            specialRegion.isEnabled = true;
                            Debug.Log("SpecialMap " + data.id + " : true.");
                        }
                        else
                        {
                            specialRegion.isEnabled = false;
                        }
                    }
                }
            }
        }
         
    }

    /// <summary>
    /// 点击Back按键
    /// </summary>
    public void Back()
    {
        // Set before the broadcast so that CurrentRemainType, read in the initializer, gives the
        // world panel's type. onEnd then shows that panel and the player before quitting.
        Player.Instance.CurrentRemain = Player.Remain.World;

        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { Player.Instance.CurrentRemainType },
            releaseAllResource = true,
            onEnd = () =>
            {
                Player.Instance.CurrentRemainPanel.Show();
                Player.Instance.Show();

                PanelSpecialMap.Quit();
            }
        });
    }

    /// <summary>
    /// 展示关闭特殊关卡专属界面返回按钮
    /// </summary>
    public void HideBack(bool IsShow = false)
    {
        // IsShow becomes the back button's active state, so the default false hides it and true
        // shows it.
        if (backBtn != null)
        {
            backBtn.SetActive(IsShow);
        }
    }
    #endregion


    /// <summary>
    /// These explicit IGamePanel members forward to the base panel and MonoBehaviour members of the
    /// same names.
    /// </summary>
    void IGamePanel.Init() { Init(); }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine) { return StartCoroutine(routine); }

    Coroutine IGamePanel.StartCoroutine(string methodName) { return StartCoroutine(methodName); }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter) { return StartCoroutine(methodName, parameter); }

    GameObject IGamePanel.gameObject { get { return base.gameObject; } }

    bool IGamePanel.IsInitialized
    {
        get { return IsInitialized; }
    }
}
