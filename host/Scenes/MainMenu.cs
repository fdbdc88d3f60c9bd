// The host's main menu scene (built in code in place of the scene file): the menu buttons, its
// panels and the player profiles.
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the main menu scene: a camera, a canvas that carries CMainMenuScene, a hidden
        /// root panel, the menu with its buttons, the closed-collection notice, then the profiles,
        /// the other panels and the decorations.
        /// </summary>
        [Scene("MainMenuScene")]
        static void MainMenuScene() {
            Camera();
            Transform canvas = Canvas();
            var main = Add<CMainMenuScene>(canvas.gameObject);

            // The menu is the root panel; its parent is a panel that is never open, so closing a
            // child makes the menu current again.
            var never = Obj("ClosedRoot", canvas, true);
            never.SetActive(false);
            Panel neverPanel = Panel(never, null);
            var menu = Obj("Menu", canvas, true);
            Panel menuPanel = Panel(menu, neverPanel);
            main.playerName = Label("PlayerName", menu.transform);
            // The last argument of each Button call names a method on main, so these strings must
            // match CMainMenuScene's method names.
            Button("Standart", menu.transform, main, "moveToMapSceneStandart");
            Button("Collection", menu.transform, main, "moveToMapSceneCollection");
            Button("Cartoons", menu.transform, main, "moveToAllCartoonScene");
            Button("Quit", menu.transform, main, "quitGame");

            var closed = Obj("CollectionClosed", canvas, true);
            Panel closedPanel = Panel(closed, menuPanel);
            Label("Text", closed.transform, "Finish the campaign to open the collection.");
            Button("Close", closed.transform, closedPanel, "Close");
            // Hidden only after its label and button are added, so it stays closed until something
            // opens it.
            closed.SetActive(false);
            // The notice is handed to main by the field name collection_close_panel, while
            // playerName above is assigned directly.
            Set(main, "collection_close_panel", closedPanel);

            // Called after the four menu buttons, so the Profiles button and welcome label this
            // adds land after them on the menu.
            ProfilesPanel(canvas, menu, menuPanel, main);
            MenuPanels(canvas, menu, menuPanel);
            MenuDecorations(canvas);
        }

        /// <summary>Scene parts of the menu's other panels (credits, music, wallpapers).</summary>
        static partial void MenuPanels(Transform canvas, GameObject menu, Panel menuPanel);

        /// <summary>
        /// Builds the profiles panel for NewPlayerControl: name rows, action buttons, difficulty
        /// toggles, and the create and message panels, which are both children of this panel.
        /// </summary>
        static void ProfilesPanel(Transform canvas, GameObject menu, Panel menuPanel, CMainMenuScene main) {
            var go = Obj("Profiles", canvas, true);
            Panel self = Panel(go, menuPanel);
            var npc = go.AddComponent<NewPlayerControl>();
            npc.main = main;
            Add<BoxCollider2D>(go, c => c.size = new Vector2(400, 300));
            npc.textFields = new List<Text>();
            // Row i sits at y = 100 - 40 * i, so row 0 is at 100 and row 5 at -20. Each highlight
            // starts disabled, and its name label goes into textFields in row order.
            for (int i = 0; i < 6; i++) {
                var row = Picture("Row" + i, go.transform, "row_highlight");
                row.transform.localPosition = new Vector3(0, 100 - 40 * i, 0);
                row.enabled = false;
                npc.textFields.Add(Label("Name", row.transform));
            }
            var buttons = Obj("Buttons", go.transform, true);
            // Create and Select pass true. Cancel on the create panel calls the same
            // activateCreatePanel with false.
            Button("Create_button", buttons.transform, npc, "activateCreatePanel", true);
            Button("Delete_button", buttons.transform, npc, "deleteActivePlayer");
            Button("Select_button", buttons.transform, npc, "selectActivePlayer", true);
            Button("Close_button", buttons.transform, npc, "closePanel");
            npc.modeButtons = new List<Toggle>();
            var modes = Obj("Modes", go.transform, true);
            var group = Add<ToggleGroup>(modes);
            foreach (var mode in new[] { "Easy", "Normal", "Hard" }) {
                var toggle = Add<Toggle>(Obj(mode, modes.transform, true), t => t.group = group);
                // The argument is modeButtons.Count read before the toggle is added, so Easy
                // passes 0, Normal 1 and Hard 2.
                toggle.onValueChanged.AddPersistentListener(npc, "reSetDifficulty", npc.modeButtons.Count);
                npc.modeButtons.Add(toggle);
            }
            // The button that opens this panel sits on the menu, not on the panel.
            Button("Profiles", menu.transform, self, "Open");
            npc.playerNameOnButton = Label("Welcome", menu.transform);

            var create = Obj("CreatePanel", canvas, true);
            npc.createPanel = Panel(create, self);
            npc.inputField = Add<InputField>(Obj("NameInput", create.transform, true));
            npc.inputField.onValueChanged.AddPersistentListener(npc, "OnTextChange");
            npc.createPanelOkButton = Button("Ok", create.transform, npc, "createNewPlayer");
            npc.createPanelCanselButton = Button("Cancel", create.transform, npc, "activateCreatePanel", false);
            // Hidden until the create button opens it.
            create.SetActive(false);

            var message = Obj("MessagePanel", canvas, true);
            npc.mesagePanel = Panel(message, self);
            npc.messageField = Label("Text", message.transform);
            Button("Ok", message.transform, npc.mesagePanel, "Close");
            message.SetActive(false);
            // Both fields hold the same panel, so delete prompts and messages share one Text and
            // one Ok button.
            npc.deletePanel = npc.mesagePanel;
        }
    }
}
