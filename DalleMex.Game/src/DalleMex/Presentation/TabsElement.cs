/*
 * Switches between tab pages. A click selects the matching button and shows the tab at the same
 * index, while every other tab is hidden. The parent lifecycle calls are passed unchanged to each
 * tab, so Tabs must be assigned before any of them run.
 */
using UnityEngine;

namespace DalleMex.Presentation
{
    public class TabsElement : MonoBehaviour
    {
        public TabButtonElement[] Buttons;
        public TabBehaviour[] Tabs;

        private int currentTab;

        /// <summary>
        /// Uses the button's own Index, so each button's Index must match the position of its page
        /// in Tabs.
        /// </summary>
        public void OnTabClicked(ExtendedTabButtonElement button)
        {
            OnTabClicked(button.Index);
        }

        public void OnTabClicked(int tabId)
        {
            // Button highlighting is skipped when Buttons is null or tabId is past its end, but
            // the pages below are still switched.
            if (Buttons != null && tabId < Buttons.Length)
            {
                for (int index = 0; index < Buttons.Length; index++)
                {
                    TabButtonElement buttonElement = Buttons[index];
                    buttonElement.OnUnselect();
                }

                Buttons[tabId].OnSelect();
            }

            // Pages are matched by index alone. For example, tabId 1 shows Tabs[1] and hides
            // Tabs[0] and Tabs[2]. A tabId at or past Tabs.Length hides every page.
            currentTab = tabId;
            for (int i = 0; i < Tabs.Length; i++)
            {
                if (i == currentTab)
                {
                    Tabs[i].Show();
                }
                else
                {
                    Tabs[i].Hide();
                }
            }
        }

        public void SetParent(Behaviour parent)
        {
            foreach (TabBehaviour tab in Tabs)
            {
                tab.SetParent(parent);
            }
        }

        public virtual void OnActivateParent()
        {
            foreach (TabBehaviour tab in Tabs)
            {
                tab.OnActivateParent();
            }
        }

        public void OnDeactivateParent()
        {
            foreach (TabBehaviour tab in Tabs)
            {
                tab.OnDeactivateParent();
            }
        }

        public void OnDeactivateParentCompleted()
        {
            foreach (TabBehaviour tab in Tabs)
            {
                tab.OnDeactivateParentCompleted();
            }
        }

        public void OnActivateParentCompleted()
        {
            foreach (TabBehaviour tab in Tabs)
            {
                tab.OnActivateParentCompleted();
            }
        }
    }
}
