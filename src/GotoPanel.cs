/*
 * Handles the menu buttons that take the player from the main screen to other screens. Most
 * handlers either call a GameEvents method with a return callback or broadcast a
 * TransformParameter on the "TransformHandler" message. In that case the onBegin and onEnd
 * closures set up the target panel and hide or destroy what was showing. The return behaviour
 * shows the Player again and hides the back button of PanelCountries. If only the special map is
 * awake, it hides the PanelSpecialMap back button and the Player's base status instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using CardDefense;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
public class GotoPanel : MonoBehaviour {

    public void GoToTeam()
    {
        GameEvents.GotoFormation();
    }

    public void GoToStore()
    {
        GoToStoreWithInt();
    }

    /// <summary>
    /// A value not defined in StoreCategory is logged as an error and falls back to General, so the
    /// store still opens.
    /// </summary>
    public void GoToStoreWithInt(int storeCategoryEnumValue = 1)
    {
        ShopTable.StoreCategory shopCategroy = ShopTable.StoreCategory.General;
        if (System.Enum.IsDefined(typeof(ShopTable.StoreCategory), storeCategoryEnumValue))
        {
            shopCategroy = (ShopTable.StoreCategory)System.Enum.ToObject(typeof(ShopTable.StoreCategory), storeCategoryEnumValue);
        }
        else
        {
            Debug.LogError("ShopTable.StoreCategory not have enum value = " + storeCategoryEnumValue);
        }
        // Runs on return from the store: PanelCountries takes precedence, and the base status is
        // hidden only in the special-map case.
        EventDelegate.Callback callback = () =>
        {
            Player.Instance.Show();
            
            if (PanelCountries.IsAwake)
            {
                PanelCountries.Instance.HideBack(true);
            }
            else if(PanelSpecialMap.IsAwake)
            {
                PanelSpecialMap.Instance.HideBack(true);
                Player.Instance.BaseStatus.Hide();
            }
            
        };
        GameEvents.GotoStore(shopCategroy, callback);
    }

    public void GoToPartner()
    {
        EventDelegate.Callback callback = () =>
        {
            Player.Instance.Show();
            
            if (PanelCountries.IsAwake)
            {
                PanelCountries.Instance.HideBack(true);
            }
            else if (PanelSpecialMap.IsAwake)
            {
                PanelSpecialMap.Instance.HideBack(true);
                Player.Instance.BaseStatus.Hide();
            }
        };
        GameEvents.GotoPartner(callback);
    }

    public void GoToOption()
    {
        EventDelegate.Callback callback = () =>
        {
            Player.Instance.Show();
            
            if (PanelCountries.IsAwake)
            {
                PanelCountries.Instance.HideBack(true);
            }
            else if (PanelSpecialMap.IsAwake)
            {
                PanelSpecialMap.Instance.HideBack(true);
                Player.Instance.BaseStatus.Hide();
            }
        };
        GameEvents.GotoOption(callback);
    }

    public void GoToCombine()
    {
        GoToCombinePart(PanelCombine.Part.Strengthening);
    }

    /// <summary>
    /// Shared by the Combine, Evolution and Make buttons, which differ only in the PanelCombine
    /// part they pass.
    /// </summary>
    void GoToCombinePart(PanelCombine.Part part)
    {
        EventDelegate.Callback callback = () =>
        {
            Player.Instance.Show();
            
            if (PanelCountries.IsAwake)
            {
                PanelCountries.Instance.HideBack(true);
            }
            else if (PanelSpecialMap.IsAwake)
            {
                PanelSpecialMap.Instance.HideBack(true);
                Player.Instance.BaseStatus.Hide();
            }
        };
        GameEvents.GotoCombine(part, callback);
    }

    public void GoToEvolution()
    {
        GoToCombinePart(PanelCombine.Part.Evolution);
    }

    public void GoToMake()
    {
        GoToCombinePart(PanelCombine.Part.Making);
    }

    public void GoToDeck()
    {
        EventDelegate.Callback callback = () =>
        {
            Player.Instance.Show();
            
            if (PanelCountries.IsAwake)
            {
                PanelCountries.Instance.HideBack(true);
            }
            else if (PanelSpecialMap.IsAwake)
            {
                PanelSpecialMap.Instance.HideBack(true);
                Player.Instance.BaseStatus.Hide();
            }
        };
        // Opens the Combine screen on its Retrieve part rather than a separate deck screen.
        GameEvents.GotoCombine(PanelCombine.Part.Retrieve, callback);
    }

    public void GotoProps()
    {
        GameEvents.GotoPropsLibrary(true);
    }

    public void GoToKacha()
    {
        GoToKachaWithInt();
    }

    /// <summary>
    /// kachaId is stored in PanelKacha.firstKachaId in onBegin, before the panel is shown in onEnd.
    /// The parameterless overload passes the default 99.
    /// </summary>
    public void GoToKachaWithInt(int kachaId = 99)
    {
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelKacha) },
            releaseAllResource = true,
            onBegin = () =>
            {
                PanelKacha.firstKachaId = kachaId;
            },
            onEnd = () =>
            {
                // The current remain panel is destroyed, not hidden, so OnBack restores only the
                // Player and the map back buttons.
                if (Player.Instance.CurrentRemainPanel != null)
                    Player.Instance.CurrentRemainPanel.gameObject.Destroy();
                Player.Instance.Hide();
                PanelKacha.Instance.Show();
                PanelKacha.Instance.OnBack = () =>
                {
                    Player.Instance.Show();
                    if (PanelCountries.IsAwake)
                    {
                        PanelCountries.Instance.HideBack(true);
                    }
                    else if (PanelSpecialMap.IsAwake)
                    {
                        PanelSpecialMap.Instance.HideBack(true);
                        Player.Instance.BaseStatus.Hide();
                    }
                };
            },
        });
    }
   
    public void GoToTrain()
    {
        // When the "pet" special switch exists and is closed, dialogue 1017 is shown and the
        // training screen is not opened; each of its buttons only closes it. A missing switch lets
        // the method go on.
        var specialSwitchCollection = DataCollectionFactory.Instance.GetDataCollection<SpecialSwitchCollection>();
        var petSwitch = specialSwitchCollection.GetSpSwitch("pet");
        if (petSwitch != null && !petSwitch.isOpen)
        {
            UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1017);
            window.transform.localPosition = new Vector3(0, 0, -50);
            window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, () =>
            {
                window.Close();
            });
            window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, () =>
            {
                window.Close();
            });
            window.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
            {
                window.Close();
            });

            return;
        }

        // The same list instance goes to ReLoadPet in onBegin and to ReSetPet in onEnd, so
        // whatever the first call leaves in it reaches the second.
        List<PetProto> petList = new List<PetProto>();
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelTrain) },
            releaseAllResource = true,
            onBegin = () =>
            {
                PanelTrain.Instance.ReLoadPet(petList);
            },
            onEnd = () =>
            {
                if (Player.Instance.CurrentRemainPanel != null)
                    Player.Instance.CurrentRemainPanel.gameObject.Destroy();
                Player.Instance.Hide();
                PanelTrain.Instance.InitTrainScene();
                PanelTrain.Instance.ReSetPet(petList);
            },
        });
    }

    public void OpenAwardsCalendarWindow()
    {
        // Names only the panel to instantiate. With no callbacks, releaseAllResource or showType,
        // nothing else is hidden or destroyed here.
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(AwardsCalendarPanel) },
        });
    }

    public void GoToSepcialQuest(int currentQuest = 1)
    {
        PanelQuest.SpeacialQuest(currentQuest);
    }

    public void OpenSpecialMap()
    {
        // The old remain panel is destroyed before CurrentRemain changes. CurrentRemainType is
        // read in the initializer after that assignment, so the broadcast instantiates the special
        // map's panel type.
        Object.Destroy(Player.Instance.CurrentRemainPanel.gameObject);
        Player.Instance.CurrentRemain = Player.Remain.SpecialMap;
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { Player.Instance.CurrentRemainType },
            releaseAllResource = true,
            onEnd = () =>
            {
                Player.Instance.CurrentRemainPanel.Show();
            },
        });
    }

    public void OpenEveryDayQuest()
    {
        // The flag is set before the broadcast, so it is already in place when the panel is
        // instantiated and shown over an alpha background.
        PanelGatherQuest.IsEveryDayQuest = true;
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelGatherQuest) },
            showType = BetterWaitPanel.ShowType.AlphaBackground,
            onEnd = () =>
            {
                PanelGatherQuest.Instance.Show();
            },
        });
    }

    public void GoToDesposit()
    {
        // Unlike the Kacha and Train paths, this keeps the Player and current remain panel alive
        // and only hides them. OnBack quits the deposit panel and shows both again.
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelDeposit) },
            onEnd = () =>
            {
                Player.Instance.Hide();
                Player.Instance.CurrentRemainPanel.Hide();
                PanelDeposit.Instance.OnBack=()=>
                {
                    PanelDeposit.Quit();
                    Player.Instance.Show();
                    Player.Instance.CurrentRemainPanel.Show();
                };
            },
        });
    }

    public void OpenPvPPanel()
    {
        // The Player is hidden before the transition starts, not in onEnd.
        Player.Instance.Hide();

        // Captured by both closures: the GetRivals callback stores the received list here, and
        // onEnd passes the value held at that moment to PanelPVP.SetRivals.
        List<PvpProto> pvpList = null;
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelPVP) },
            releaseAllResource = true,
            onBegin=()=>
            {
                PvpCollection pvp = DataCollectionFactory.Instance.GetDataCollection<PvpCollection>();
                pvp.GetRivals(list=>
                {
                    PanelMenuPage.Quit();
                    pvpList = list;
                });
            },
            onEnd = () =>
            {
                PanelMenuPage.Quit();
                PanelPVP.Instance.SetRivals(pvpList);
                PanelPVP.Instance.Show();
            },
        });
    }

    public void GoToMail()
    {
        // Follows the same hide-then-restore pattern as GoToDesposit, with MailPanel in place of
        // PanelDeposit.
        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter()
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(MailPanel) },
            onEnd = () =>
            {
                Player.Instance.Hide();
                Player.Instance.CurrentRemainPanel.Hide();
                MailPanel.Instance.OnBack = () =>
                {
                    MailPanel.Quit();
                    Player.Instance.Show();
                    Player.Instance.CurrentRemainPanel.Show();
                };
            },
        });
    }

}
