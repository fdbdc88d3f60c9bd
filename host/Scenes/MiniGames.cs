// The host's mini-game levels (built in code in place of their scene files): Majong tiles (level_4),
// Shard catching (level_5) and the Bang shooting gallery (level_6), each with its pause menu and
// result panel. The map's button "level (N)" loads "level_N".
using System.Collections.Generic;
using BangGame;
using game;
using Majong;
using MiniGame;
using ShardGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------ level_4: Majong
        /// <summary>Majong's board, bottom layer first, in rows of MajongWidth slots: a letter names a tile and the
        /// digit after it is its type (sprite "chip_&lt;digit&gt;"); "." is an empty slot (an inactive tile of type 0,
        /// which in the bottom layer a shuffle may bring into play). X and Y lie on A and D, B and C have a tile on
        /// both sides, and only Z and W match at first. A test may lay out another board.</summary>
        public static string[] MajongLayers = { "A2 B4 C4 D1", "X1 . . Y2  Z3 . . W3" };
        const int MajongWidth = 4;

        [Scene("level_4")]
        static void MajongLevel() {
            Camera();
            MiniLevelConfig();
            var layers = new List<GameObject>();
            var board = Obj("Board").transform;
            for (int l = 0; l < MajongLayers.Length; l++) {
                var layer = Obj("Layer" + l, board);
                string[] slots = MajongLayers[l].Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < slots.Length; i++) {
                    string slot = slots[i];
                    var tile = Obj(slot == "." ? "empty" : slot.Substring(0, 1), layer.transform);
                    tile.transform.position = new Vector3(i % MajongWidth - 1.5f, 0.5f - i / MajongWidth, -l);
                    var chip = Add<MajongChip>(tile);
                    chip.ChipImage = Add<SpriteRenderer>(tile, r => r.sprite = Blank("chip_" + (slot == "." ? "0" : slot.Substring(1))));
                    Add<BoxCollider2D>(tile, c => c.size = new Vector2(0.9f, 0.9f));
                    chip.SelectionImage = Add<SpriteRenderer>(Obj("selection", tile.transform), r => { r.sprite = Blank("chip_selection"); r.color = new Color(1, 1, 1, 0); });
                    tile.SetActive(slot != ".");
                }
                layers.Add(layer);
            }

            var ui = Canvas("Majong");
            var mc = Add<MajongController>(ui.gameObject, m => { m.Layers = layers; m.LayerFullWidth = MajongWidth; });
            var timer = Add<MajongTimer>(ui.gameObject);
            MiniTimerHud(ui, out timer.TimerImage, out timer.Stars);
            Button("Menu", ui, mc, "ShowInGameMenu", true);
            var menu = Obj("in_game_menu", ui, true);
            var buttons = Obj("buttons", menu.transform, true).transform;
            Button("resume", buttons, mc, "ShowInGameMenu", false);
            Button("restart", buttons, mc, "moveToScene", "Restart");
            Button("exit", buttons, mc, "moveToScene", "MapScene");
            menu.SetActive(false);
            mc.InGameMenuPanel = menu;
            mc.LevelResultPanel = ResultPanel(ui, mc);
            MiniStartPanel(ui, mc, "ShowInGameMenu");
        }

        // ------------------------------------------------------------------ level_5: Shard
        [Scene("level_5")]
        static void ShardLevel() {
            Camera();
            MiniLevelConfig();
            // Pattern digit d spawns TargetPrefab[d - 1].
            var prefabs = new List<Shard>();
            Engine.BuildingAsset = true;
            foreach (var type in new[] { E_SHARD_TYPE.S_PLUS_ONE, E_SHARD_TYPE.S_MINUS_ONE, E_SHARD_TYPE.S_PLUS_TIME, E_SHARD_TYPE.S_COLLECT_ALL }) {
                string name = new[] { "plus", "minus", "time", "all" }[prefabs.Count];
                var go = Obj(name);
                Add<BoxCollider2D>(go);
                Add<SpriteRenderer>(Obj("image", go.transform), r => r.sprite = Blank("shard_" + name));
                prefabs.Add(Add<Shard>(go, s => s.Type = type));
            }
            Engine.BuildingAsset = false;

            var ui = Canvas("Shard");
            var sg = Add<ShardGameController>(ui.gameObject, g => { g.Pattern = new List<int> { 111, 2, 3, 4111 }; g.TargetPrefab = prefabs; });
            var positions = Obj("Positions", ui, true).transform;
            for (int i = 0; i < 4; i++) {
                var p = Obj("p" + i, positions, true);
                p.transform.position = new Vector3(i - 1.5f, -1, 0);
                sg.Positions.Add(p.transform);
            }
            Obj("Targets", ui, true);
            var score = Obj("Score", ui, true);
            score.transform.position = new Vector3(0, 1.5f, 0);
            for (int i = 1; i <= 3; i++) Picture("shard" + i, score.transform, "score_shard");
            var glow = Obj("glow", score.transform, true);
            Add<Animator>(glow);
            glow.SetActive(false);
            Add<ShardScore>(score, s => s.NeedScore = 6);
            var timer = Add<ShardTimer>(ui.gameObject);
            MiniTimerHud(ui, out timer.TimerImage, out timer.Stars);
            Button("Menu", ui, sg, "ShowInGameMenu", true);
            var menu = MiniPauseMenu(ui, sg, "ShowInGameMenu");
            sg.InGameMenuPanel = menu.gameObject;
            ResultPanel(ui, menu);
            MiniStartPanel(ui, sg, "PauseTime");
        }

        // ------------------------------------------------------------------ level_6: Bang
        [Scene("level_6")]
        static void BangLevel() {
            Camera();
            MiniLevelConfig();
            // Pattern digit d spawns TargetPrefab[d - 1]; a hit calls the target's Effect.
            var prefabs = new List<Target>();
            Engine.BuildingAsset = true;
            foreach (string name in new[] { "apple", "pear", "bomb" }) {
                var go = Obj(name);
                Add<SpriteRenderer>(go, r => r.sprite = Blank("target_" + name));
                Add<BoxCollider2D>(go);
                prefabs.Add(Add<Target>(go, t => { t.Effect = new UnityEvent(); t.Effect.AddPersistentListener(t, name == "bomb" ? "SubScore" : "AddScore"); }));
            }
            Engine.BuildingAsset = false;

            var bang = Obj("Bang");
            // An entry every 2 s (PatternTime) over the clock's 20 s: up to 16 good targets, so gold (12) can be earned, silver from 2.
            var bg = Add<BangGameController>(bang, g => { g.Pattern = new List<int> { 1, 3, 21, 1111, 21 }; g.TargetPrefab = prefabs; });
            var positions = Obj("Positions", bang.transform).transform;
            for (int i = 0; i < 3; i++) {
                var p = Obj("p" + i, positions);
                p.transform.position = new Vector3(3 * i - 3, -1, 0);
                bg.Positions.Add(p.transform);
            }
            Obj("Targets", bang.transform);
            var ui = Obj("Minigame_Interface", bang.transform, true).transform;
            Add<Canvas>(ui.gameObject);
            var score = Obj("Score", ui, true);
            foreach (string star in new[] { "bronze", "silver", "gold" }) Picture(star, score.transform, "star");
            Label("Count", score.transform);
            Add<StarScore>(score, s => s.NeedToGold = 12);
            var clock = Obj("Clock", ui, true);
            var fill = Picture("fill", clock.transform, "clock_fill");
            var face = Obj("main_image", clock.transform, true).transform;
            foreach (string part in new[] { "dial", "hand" }) Add<SpriteRenderer>(Obj(part, face, true), r => r.sprite = Blank("clock_" + part));
            Add<TimerAction>(clock, t => {
                t.CountTime = 20;
                t.IsPauseAfterCount = true;
                t.AfterStart = new TimerAction.UnityEventF();
                t.InCount = new TimerAction.UnityEventF();
                t.InCount.AddPersistentListener(fill, "set_fillAmount");
                t.AfterCount = new UnityEvent();
                t.AfterCount.AddPersistentListener(bg, "FinishGame");
            });
            var menu = MiniPauseMenu(ui, null, "showInGameMenu");
            Button("Menu", ui, menu, "showInGameMenu", true);

            var panel = Obj("level_result_panel", ui, true);
            var result = Add<MiniGame.ResultPanel>(panel);
            result.title = Label("title", panel.transform);
            result.time_text = Label("time", panel.transform);
            Label("congrats_text", panel.transform);
            var medals = Obj("medals", panel.transform, true).transform;
            foreach (string medal in new[] { "bronze", "silver", "gold" }) Picture(medal, medals, "medal_" + medal);
            Button("continue_button", panel.transform, menu, "moveToScene", "continue_button");
            panel.SetActive(false);
        }

        // ------------------------------------------------------------------ their parts
        /// <summary>The level's CLevelConfig: its music and no cartoon after it, so Continue goes to the map.</summary>
        static void MiniLevelConfig() {
            Add<CLevelConfig>(Obj("LevelConfig"), c => c.music = LEVEL_MUSIC_TYPE.VILLAGE);
        }

        /// <summary>The medal timer's "Panel": the bar, and the stars bronze, silver, gold (Stars[m - 1] drops
        /// when medal m is lost).</summary>
        static void MiniTimerHud(Transform ui, out Image bar, out List<GameObject> stars) {
            var panel = Obj("Panel", ui, true).transform;
            bar = Picture("Timer", panel, "timer_bar");
            stars = new List<GameObject>();
            foreach (string star in new[] { "bronze", "silver", "gold" }) stars.Add(Picture(star, panel, "star").gameObject);
        }

        /// <summary>start_panel: its "play" button calls method(false) on target, which starts the game, and hides it.</summary>
        static void MiniStartPanel(Transform ui, Object target, string method) {
            var go = Obj("start_panel", ui, true);
            Label("title", go.transform, TextReplaceController.getLevelName(GameController.Current_level_number));
            Button("play", go.transform, target, method, false).onClick.AddPersistentListener(go, "SetActive", false);
        }

        /// <summary>in_game_menu (hidden, an InGameMenu): "buttons" resume (method(false) on target, or on the menu),
        /// restart and exit, which ask in its "simple_panel" first.</summary>
        static game.InGameMenu MiniPauseMenu(Transform ui, Object target, string method) {
            var go = Obj("in_game_menu", ui, true);
            var menu = Add<game.InGameMenu>(go);
            var buttons = Obj("buttons", go.transform, true).transform;
            Button("resume", buttons, target ?? menu, method, false);
            Button("restart", buttons, menu, "showSimplePanel", "Restart");
            Button("exit", buttons, menu, "showSimplePanel", "MapScene");
            var simple = Obj("simple_panel", go.transform, true);
            Label("title", simple.transform);
            Button("yes_button", simple.transform, null, null);
            var no = Button("no_button", simple.transform, menu, "SetButtonsInteractible", true);
            no.onClick.AddPersistentListener(simple, "SetActive", false);
            simple.SetActive(false);
            go.SetActive(false);
            return menu;
        }
    }
}
