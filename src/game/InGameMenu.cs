/*
 * Runs the pause menu: showInGameMenu shows or hides it while pausing or resuming time and all
 * sound, and Escape opens it. showSimplePanel disables the menu buttons and opens a confirmation
 * panel whose yes button calls moveToScene with the chosen name. moveToScene treats
 * continue_button and Restart specially and any other name as a scene name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game {
    
    public class InGameMenu : MonoBehaviour {
        void Start() {}
        
        void Awake() {
            
        }

        public void SetButtonsInteractible(bool isOn) {
            Button[] buttons = transform.Find("buttons").GetComponentsInChildren<Button>();
            foreach (var button in buttons) {
                button.interactable = isOn;
            }
        }

        public void showSimplePanel(string scene_name) {
            SetButtonsInteractible(false);
            Transform panel = transform.Find("simple_panel");
            // The title is looked up under the scene name plus "_title".
            panel.Find("title").GetComponent<Text>().text = TextReplaceController.getTextByKey(scene_name + "_title");
            panel.gameObject.SetActive(true);
            var button_event = panel.Find("yes_button").GetComponent<Button>().onClick;
            // Old listeners are cleared so reopening the panel does not stack several scene
            // changes on one click.
            button_event.RemoveAllListeners();
            button_event.AddListener(() => { moveToScene(scene_name); });
        }

        public void moveToScene(string button_name) {
            // Set before every move so whatever reads this key after a cartoon goes to the map.
            CProfileManager.SetString("AfterCartooneScene", "MapScene");
            if (button_name == "continue_button") {
                // Continue plays the level's next cartoon if one is configured, otherwise returns
                // to the map.
                if (CLevelConfig.Instance && CLevelConfig.Instance.next_cartoon != string.Empty) {
                    CSceneManager.Instance.moveToScene(CLevelConfig.Instance.next_cartoon, false);
                } else {
                    CSceneManager.Instance.moveToScene("MapScene", false);
                }
            } else if (button_name == "Restart") {
                // Restart reloads the active scene.
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name, false);
            } else {
                CSceneManager.Instance.moveToScene(button_name, false);
            }
        }

        public void showInGameMenu(bool show) {
            gameObject.SetActive(show);
            CSoundManager.SetAllSoundPause(show);
            if (show) {
                Time.timeScale = 0;
            } else {
                Time.timeScale = 1;
            }
        }

        void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                // Escape only opens the menu; pressing it while open sets the same paused state
                // again.
                showInGameMenu(true);
            }
        }
    }
}
