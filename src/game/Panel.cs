/*
 * Keeps a static list of panels and a chain of parents so only the topmost open panel reacts. A
 * panel is current while it is active with no open child, and CloseCurentPanel closes the first
 * current one unless isIgnorEsc is set. Open and Close hand button interactivity between a panel
 * and its Parent. Start registers the panel and caches the buttons under ButtonHolder or, without
 * it, under the panel itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Panel : MonoBehaviour
    {
        public static bool isIgnorEsc = false;

        private bool isChildIsActiv = false;

        static List<Panel> AllPanels = new List<Panel>();
        public GameObject ButtonHolder;
        [SerializeField]
        Panel Parent;
        Button[] selfButtons;

        public Panel()
        {
        }

        public static void CloseCurentPanel()
        {
            if (isIgnorEsc)
                return;
            foreach (var panel in AllPanels)
            {
                if (panel.isCurent)
                {
                    panel.Close();
                    break;
                }
            }
        }

        public bool isCurent
        {
            get { return gameObject.activeSelf && !isChildIsActiv; }
        }

        public Panel GetParent()
        {
            return Parent;
        }

        void Start()
        {
            bool hasDestroyedPanel = false;
            isChildIsActiv = false;

            foreach (var panel in AllPanels)
            {
                // A destroyed panel tests false, and finding even one clears the whole list before
                // this panel registers.
                if (panel)
                    continue;
                hasDestroyedPanel = true;
                break;
            }
            if (hasDestroyedPanel)
                AllPanels.Clear();
            AllPanels.Add(this);

            if (ButtonHolder)
                selfButtons = ButtonHolder.GetComponentsInChildren<Button>();
            else
                selfButtons = gameObject.GetComponentsInChildren<Button>();

            if (selfButtons == null)
                selfButtons = new Button[0];

            print("Panel " + gameObject.name + "have button count " + selfButtons.Length);
        }

        public void Open()
        {
            // Opening needs the parent to be the current panel; the parent is marked as having an
            // open child first, so it stops being current.
            if (!Parent.isCurent)
                return;

            Parent.isChildIsActiv = true;
            gameObject.SetActive(true);

            Parent.setSelfButtonInteraction(false);
            setSelfButtonInteraction(true);
        }

        public void Close()
        {
            if (!isCurent)
                return;

            // Clearing the flag before Parent.Open matters, yet that call still succeeds only if
            // the parent's own parent is current.
            Parent.isChildIsActiv = false;
            Parent.Open();
            gameObject.SetActive(false);

            setSelfButtonInteraction(false);

            Parent.setSelfButtonInteraction(true);
        }

        void setSelfButtonInteraction(bool isOn)
        {
            // Buttons are cached on first use if Start has not run yet, and that call also
            // registers the panel.
            if (selfButtons == null)
                Start();
            foreach (var button in selfButtons)
            {
                button.interactable = isOn;
            }
        }

    }
}
