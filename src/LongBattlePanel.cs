/*
 * Runs the team-setup screen for long-battle mode, reusing the singleton slot and team UI of
 * PanelFormation. Bind switches the shared master group to LongBattle and remembers the previous
 * value, which OnDestroy puts back. It also removes team members whose long-battle HP has dropped
 * to zero or below before passing the team to SetTeamData. EventBattle starts a Fight only when
 * every placed member passes CanTeamUp, and Back asks the transform handler to return to the
 * remembered panel. Both methods then destroy this panel.
 */
using System;
using System.Collections.Generic;
using CardDefense;
using Renmeto.UnityEngine;
using UnityEngine;

/// <summary>
/// 長征戰PANEL。
/// </summary>
[Prefab("Game/LongBattle/LongBattle")]
public class LongBattlePanel : PanelFormation
{
    /// <summary>
    /// Holds the value master had before Bind replaced it. OnDestroy restores it, so if Bind never
    /// ran, OnDestroy writes back this field's default value.
    /// </summary>
    FormationGroup oldMaster;

    /// <summary>
    /// Shares the PanelFormation singleton slot, so the cast below throws if that slot already
    /// holds a PanelFormation that is not a LongBattlePanel.
    /// </summary>
    public static new LongBattlePanel Instance
    {
        get
        {
            if (AMonoSingleton<PanelFormation>._Instance == null)
            {
                InitializeInstance();
            }
            return (LongBattlePanel)AMonoSingleton<PanelFormation>._Instance;
        }
    }

    public static new void InitializeInstance()
    {
        // Uses the same path as the Prefab attribute. The component is added to the new instance
        // if the prefab does not already carry it.
        var prefab = Resources.Load<GameObject>("Game/LongBattle/LongBattle");
        var go = (GameObject)Instantiate(prefab);

        AMonoSingleton<PanelFormation>._Instance = go.AddMissingComponent<LongBattlePanel>();
    }

    public void Back()
    {
        // The handler listening on "TransformHandler" gets these callbacks: onBegin resets quest
        // state, and onEnd shows the player's remembered panel and hides Player.
        var v = new TransformParameter
        {
            checkGamePanelIsInstantiate = new[] { Player.Instance.CurrentRemainType },
            releaseAllResource = true,

            onBegin = delegate {
                QuestManager.Instance.Reset();
            },
            onEnd = delegate {
                Player.Instance.CurrentRemainPanel.Show();
                Player.Instance.Hide();
            }
        };

        Renmeto.UnityEngine.Messenger.Broadcast("TransformHandler", (EventArgs)v);


        // Destroyed right after the broadcast, so the callbacks above do not use this panel.
        // OnDestroy then restores master.
        Destroy(gameObject);
    }

    public void EventBattle()
    {
        FormationCollection formationCollection = GetCollection<FormationCollection>();

        var dict = formationCollection.GetTeamDic(FormationGroup.LongBattle);
        // An empty long-battle team leaves the panel open and starts nothing.
        if (dict.Count == 0)
            return;

        // Stays true only if every non-null slot passes CanTeamUp. Null values are empty positions
        // and are skipped.
        bool flag = true;
        foreach (var kvp in dict)
        {
            OwnCardData oc = kvp.Value;
            if (oc == null)
                continue;

            if (CanTeamUp(oc) == false)
            {
                flag = false;
                break;
            }
        }

        // One downed member blocks the fight with no message shown.
        if (flag == false)
        {
            return;
        }


        var service = LongBattleService.Instance;
        Fight.Create(service.fightId, service, QuestManager.Instance.QuestBattle);
        Destroy(gameObject);
    }


    GameObject cardIconPrefab;

    protected override void RealInit()
    {
        // Set before base.RealInit runs, so the base initialization already sees this value.
        canDetachLeader = false;

        base.RealInit();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        master = oldMaster;
    }

    /// <summary>
    /// 綁定所有要在此Panel顯示的資訊。
    /// </summary>
    public override void Bind()
    {
        FormationCollection fc = GetCollection<FormationCollection>();
        OwnCardCollection oc = GetCollection<OwnCardCollection>();
        // Only owned cards whose card type is 10 are offered in the character list.
        yourCharacterList = oc.FindAll(x => x.CardItem != null && x.CardItem.cardType == 10);
        // Each position change made in the UI is saved through FormationCollection, and the result
        // is logged.
        onChangePosition = (g, order, ocard) =>
        {
            fc.SavePosition(g, order, ocard, (r) =>
            {
                Debug.Log(string.Format("{0} - save position '{1}'", this.ToString(), r));
            });
        };

        // SetTeamData
        oldMaster = master;
        // From here until OnDestroy, the shared master field points at LongBattle.
        master = FormationGroup.LongBattle;
        FormationGroup g2 = FormationGroup.LongBattle;
        var dict = fc.GetTeamDic(g2);

        // Removals are collected first, because removing from dict while enumerating it would
        // throw InvalidOperationException.
        List<object[]> shouldRemove = new List<object[]>();
        foreach (var kvp in dict)
        {
            OwnCardData oc2 = kvp.Value;
            if (oc2 == null)
                continue;

            if (CanTeamUp(oc2) == false)
            {
                shouldRemove.Add(new object[] { kvp.Key, oc2 });
            }
        }

        FormationProto proto = fc.Get();
        for (int i = 0; i < shouldRemove.Count; i++)
        {
            var t = shouldRemove[i];
            // Each pair was stored as an object array, so the slot key is cast back to int and the
            // card back to OwnCardData.
            int t0 = (int)t[0];
            OwnCardData oc2 = t[1] as OwnCardData;
            dict.Remove(t0);
            fc.SavePosition(g2, t0, oc2, null);
        }

        SetTeamData(FormationGroup.LongBattle, dict);
    }

    /// <summary>
    /// 加入一個新的角色項目至列表。
    /// </summary>
    /// <param name="index"></param>
    protected override UICardIcon AddNewCharacterItem(int index)
    {
        if (cardIconPrefab == null)
            cardIconPrefab = Resources.Load<GameObject>("Game/LongBattle/UICardIcon");

        GameObject go = Instantiate(cardIconPrefab) as GameObject;
        go.name = index.ToString();
        return go.AddMissingComponent<UICardIcon>();
    }

    protected override void BindCardIconExtended(UICardIcon cardIcon, OwnCardData ownCard)
    {
        LongBattleService service = LongBattleService.Instance;
        LongBattleCharacterProto character;
        if (service.characters.TryGetValue(ownCard.Id, out character))
        {
            // Float casts avoid integer division: for example, hp 300 with maxHp 1200 gives 0.25.
            cardIcon.hpRatio = (float)character.hp / (float)ownCard.CardItem.maxHp;
        }
        else
        {
            // A card with no long-battle record is shown at full HP.
            cardIcon.hpRatio = 1f;
        }
    }

    protected override bool CanTeamUp(OwnCardData ownCard)
    {
        var service = LongBattleService.Instance;
        LongBattleCharacterProto character;
        // Only cards that have a record with hp at or below zero are refused. Cards without a
        // record can always join.
        if (service.characters.TryGetValue(ownCard.Id, out character)
            && character.hp <= 0)
        {
            return false;
        }

        return true;
    }
}
