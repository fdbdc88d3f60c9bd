/*
 * Collectible puzzle piece, one per level. On enable it hides itself if the profile already
 * records the piece for the current level. A click records the piece, shows new_puzzle_panel for
 * four seconds and saves the profile. The first piece ever also shows the first-time text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class PuzzlePart : MonoBehaviour
    {

        int current_level = 1;
        // Use this for initialization
        void OnEnable()
        {
            current_level = GameController.Current_level_number;
            // Level 0 skips the profile check, so the piece stays visible there.
            if (current_level == 0)
            {
                return;
            }
            if (CProfileManager.getProperty("puzzle_part" + current_level) != 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        public static IEnumerator showPanel(GameObject panel)
        {
            panel.SetActive(true);
            yield return new WaitForSeconds(4.0f);
            panel.SetActive(false);
        }

        public void OnMouseUp()
        {
            // временое решение. Только в окне поуза мы не можем взять деталь пазла
            if (Time.timeScale == 0f)
            {
                return;
            }

            var panel = CLevelController.Instance.transform.Find("new_puzzle_panel");
            if (CProfileManager.getProperty("first_puzzle") == 0)
            {
                CProfileManager.setProperty("first_puzzle", 1);
                CProfileManager.setProperty("puzzle_attention", 1);
                panel.Find("text_first").gameObject.SetActive(true);
            }
            StartCoroutine(showPanel(panel.gameObject));

            // Example: level 3 writes "puzzle_part3", the same key OnEnable reads to hide the
            // piece next time.
            CProfileManager.setProperty("puzzle_part" + current_level, 1);
            CProfileManager.saveProfile();
        }
    }
}
