using UnityEngine;
using CardDefense;

namespace CardDefense
{
    public class MonsterVillageSocailMainPanel : SocialMainPanel // 点击按钮要做的事情
    {
        protected override void OnSelectTab(ExampleTab selectedTab)
        {
            Debug.Log("current selected tab = " + selectedTab.name);
            // Restore old tab values to previous state
            if (CurrentSelectedTab != null)
            {
                // The old tab is deactivated and its sprite swapped back first. Reselecting the
                // same tab swaps twice and ends pressed and active.
                SetTabState(CurrentSelectedTab, false);
                SwapTabButtonNormalAndPressedSprite(CurrentSelectedTab);
                CurrentSelectedTab = null;
            }
            // Set new tab
            CurrentSelectedTab = selectedTab;

            // Set new tab state
            SetTabState(CurrentSelectedTab, true);

            // Swap to pressed sprite
            SwapTabButtonNormalAndPressedSprite(CurrentSelectedTab);
            
            
        }
        
    }
}
