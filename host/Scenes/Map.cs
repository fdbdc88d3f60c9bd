// The host's world map (built in code in place of the scene file): the level buttons of CMapScene,
// the diary, the character book, the strategy guide, the puzzle collection and the awards; and the
// cartoon scenes (CCartoonScene), alone or all in a row.
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Standard levels on the map (CMapScene.debug_levels_count): those with a scene, level_1 to level_6;
        /// no extra level has one (extra_levels_count 0).</summary>
        const int MapLevels = 6;
        /// <summary>Levels with a puzzle part: level 1's (host/Scenes/Level1.cs), then those whose bubble shows one (CMapScene.showBubble).</summary>
        static readonly int[] MapPuzzleLevels = { 1, 4, 5, 7, 8, 10, 11, 13 };
        static readonly string[] MapNpcs = { "npc_king", "npc_queen", "npc_warrior", "npc_druid", "npc_witch", "npc_ghost" };
        /// <summary>The award keys: the progress keys of CInGameAwards, then the one-off level awards.</summary>
        static readonly string[] MapAwardKeys = {
            "ach_magicWand", "ach_stars", "ach_heand", "ach_nonMagicHeat", "ach_wreath", "ach_ghost", "ach_beer",
            "ach_food", "ach_gem", "ach_iron", "ach_gold", "ach_wood", "ach_cage", "ach_runes", "ach_staffLife",
            "ach_staffLifeDeath", "ach_swordFire", "ach_swordFireIce", "ach_tree", "ach_warlock", "ach_goddess",
            "ach_stalactite", "ach_sqordAndStaff", "ach_lotus", "ach_hostage", "ach_restore", "ach_dispel", "ach_punishment" };

        // ------------------------------------------------------------------ MapScene
        [Scene("MapScene")]
        static void MapScene() {
            Camera();
            // The map itself: a scroll view whose content "Move" holds the level sections.
            Transform canvas = Canvas();
            var mapScene = Add<CMapScene>(canvas.gameObject, m => { m.debug_levels_count = MapLevels; m.extra_levels_count = 0; });
            var view = Obj("Map", canvas, true);
            var viewport = Obj("Viewport", view.transform, true);
            ((RectTransform)viewport.transform).sizeDelta = new Vector2(1000, 600);
            var move = Obj("Move", viewport.transform, true);
            ((RectTransform)move.transform).sizeDelta = new Vector2(2600, 800);
            Add<ScrollRect>(view, s => { s.content = (RectTransform)move.transform; s.viewport = (RectTransform)viewport.transform; });

            var star = new[] { "playable", "locked", "medal1", "medal2", "medal3" };
            mapScene.starSprites = star.Select(s => Blank("map_" + s)).ToArray();
            mapScene.extraSprites = star.Select(s => Blank("extra_" + s)).ToArray();
            var standart = Obj("StandartLevels", move.transform, true);
            Picture("pointer", standart.transform, "map_pointer");
            for (int i = 1; i <= MapLevels; i++) MapLevelButton(mapScene, standart.transform, i, new Vector2(-1200 + 180 * i, i % 2 == 0 ? 120 : -120));
            Obj("ExtraLevels", move.transform, true);   // empty, but CMapScene.Start looks the section up
            // The cartoons: their section is opened by a button; each sets the scene after it and is
            // loaded as "Cartoon_N" by moveToGame.
            var cartoons = Obj("ColectionsLevels", move.transform, true);
            for (int i = 1; i <= 4; i++) {
                var b = Button("Cartoon (" + i + ")", cartoons.transform, mapScene, "setAfterCartooneScene", "MapScene");
                b.onClick.AddPersistentListener(mapScene, "moveToGame", b);
            }
            Button("Close", cartoons.transform, cartoons, "SetActive", false);
            cartoons.SetActive(false);

            var bubble = Obj("bubble", canvas, true);
            var body = Obj("body", bubble.transform, true);
            Label("Text", body.transform);
            Picture("puzzle_part", body.transform, "puzzle_part");
            bubble.SetActive(false);
            mapScene.bubble = bubble;

            // The interface over the map: its buttons, panels and the award notice.
            Transform ui = Canvas("Canvas_UI");
            var menu = Obj("Menu", ui, true);
            Button("Back", menu.transform, mapScene, "moveBackToMenu");
            Button("Play", menu.transform, mapScene, "PlayLastLevel");
            Button("Cartoons", menu.transform, cartoons, "SetActive", true);
            Label("done_all_levels", menu.transform);
            var goldStar = Obj("gold_star_buble", ui, true);
            Label("Text", goldStar.transform, "Finish a level in the gold time to earn a gold star.");
            Button("Ok", goldStar.transform, mapScene, "HideGoldStarBubble");

            MapOpener(menu, "Diary", MapDiaryPanel(ui));
            MapOpener(menu, "Characters", MapCharactersPanel(ui));
            MapOpener(menu, "Guide", MapGuidePanel(ui));
            MapOpener(menu, "Puzzle", MapPuzzlePanel(ui));
            // Open while the scene loads: AwardsControl hides it after its first frame.
            MapOpener(menu, "Awards", MapAwardsPanel(ui));

            var notice = Obj("AchievmentPanel", ui, true);
            ((RectTransform)notice.transform).anchoredPosition = new Vector2(0, -400);
            Picture("Image", notice.transform);
            Label("Text", notice.transform);
            MapDecorations(canvas);
        }

        /// <summary>"level (N)": child 0 its number, children 1-3 the medal marks; a click moves to the
        /// level, hovering shows the bubble.</summary>
        static void MapLevelButton(CMapScene map, Transform parent, int level, Vector2 at) {
            Button b = Button("level (" + level + ")", parent, null, null);
            b.GetComponent<RectTransform>().anchoredPosition = at;
            for (int i = 1; i <= 3; i++) Picture("medal" + i, b.transform, "map_medal_mark");
            b.onClick.AddPersistentListener(map, "moveToGame", b);
            Add<EventTrigger>(b.gameObject, t => {
                t.triggers.Add(MapTrigger(EventTriggerType.PointerEnter, map, "showBubble", b));
                t.triggers.Add(MapTrigger(EventTriggerType.PointerExit, map, "hideBubble"));
            });
        }

        static EventTrigger.Entry MapTrigger(EventTriggerType type, Object target, string method, object argument = null) {
            var e = new EventTrigger.Entry { eventID = type };
            e.callback.AddPersistentListener(target, method, argument);
            return e;
        }

        /// <summary>A menu button that opens the panel; the panel gets a button that closes it.</summary>
        static void MapOpener(GameObject menu, string name, GameObject panel) {
            Button(name, menu.transform, panel, "SetActive", true);
            Button("Close", panel.transform, panel, "SetActive", false);
        }

        /// <summary>"Levels": rows (a Text and Button each) that call SetActivIndexByCurentGroup(row), and
        /// the arrows "ButtonUP"/"ButtonDown" that call moveGroup(-1/+1).</summary>
        static Transform MapBookRows(Transform parent, Object book, int rows) {
            var levels = Obj("Levels", parent, true).transform;
            for (int i = 0; i < rows; i++) {
                Text row = Label("Row" + i, levels);
                row.rectTransform.anchoredPosition = new Vector2(0, 100 - 40 * i);
                Add<Button>(row.gameObject).onClick.AddPersistentListener(book, "SetActivIndexByCurentGroup", i);
            }
            foreach (var arrow in new[] { ("ButtonUP", -1), ("ButtonDown", 1) }) {
                var go = Obj(arrow.Item1, levels, true);
                Add<Image>(go, i => i.sprite = Blank("arrow"));
                Add<Button>(go).onClick.AddPersistentListener(book, "moveGroup", arrow.Item2);
            }
            return levels;
        }

        /// <summary>MapDiary: five level rows; the right page shows name, story, task and photo.</summary>
        static GameObject MapDiaryPanel(Transform ui) {
            var go = Obj("Diary", ui, true);
            var diary = Add<MapDiary>(go);
            MapBookRows(go.transform, diary, 5);
            var page = Obj("TailsRightPanel", go.transform, true).transform;
            Picture("Photo", page);
            Label("Name", page);
            Label("Story", page);
            Label("TaskTitle", page, "Task:");
            Label("Task", page);
            go.SetActive(false);
            return go;
        }

        /// <summary>NpcPanel: three rows of characters; the right page shows the chosen one.</summary>
        static GameObject MapCharactersPanel(Transform ui) {
            var go = Obj("Characters", ui, true);
            var book = Add<NpcPanel>(go);
            book.NpcImages = MapNpcs.Select(Blank).ToList();
            MapBookRows(go.transform, book, 3);
            var page = Obj("PersRightPanel", go.transform, true).transform;
            Picture("Photo", page);
            Label("Name", page);
            Label("Text", page);
            go.SetActive(false);
            return go;
        }

        /// <summary>GuidePanelController: five rows with a pointer; the chosen level's screenshot
        /// (Resources "N"), task and strategy, in a scroll view.</summary>
        static GameObject MapGuidePanel(Transform ui) {
            var go = Obj("Guide", ui, true);
            var guide = Add<GuidePanelController>(go);
            Label("CurentLevel", go.transform);
            Picture("ScreenImage", go.transform);
            var levels = MapBookRows(go.transform, guide, 5);
            Picture("Pointer", levels, "guide_pointer");
            var scroll = Obj("Scroll", go.transform, true);
            var strings = Obj("Strings", scroll.transform, true);
            Label("task_body", strings.transform);
            Label("strategy_body", strings.transform);
            var bar = Add<Scrollbar>(Obj("Scrollbar", scroll.transform, true));
            Add<ScrollRect>(scroll, s => { s.content = (RectTransform)strings.transform; s.verticalScrollbar = bar; });
            guide.Strings = strings.transform;
            go.SetActive(false);
            return go;
        }

        /// <summary>PuzzleScene: the picture under a cover per part; a collected part's cover is gone.</summary>
        static GameObject MapPuzzlePanel(Transform ui) {
            var go = Obj("Puzzle", ui, true);
            var puzzle = Add<PuzzleScene>(go);
            Picture("Picture", go.transform, "puzzle_picture");
            puzzle.parts_holder = Obj("Parts", go.transform, true);
            foreach (int level in MapPuzzleLevels) Picture("puzzle_part" + level, puzzle.parts_holder.transform, "puzzle_cover");
            go.SetActive(false);
            return go;
        }

        /// <summary>Awards_panel/Scroll View/Viewport/AwardsControl with an Award per key: its frame,
        /// child 0 the icon, and the tooltip texts name, text and result.</summary>
        static GameObject MapAwardsPanel(Transform ui) {
            var go = Obj("Awards_panel", ui, true);
            var viewport = Obj("Viewport", Obj("Scroll View", go.transform, true).transform, true);
            var control = Obj("AwardsControl", viewport.transform, true);
            foreach (string key in MapAwardKeys) {
                var award = Obj(key, control.transform, true);
                Add<Image>(award, i => i.sprite = Blank("award_frame"));
                var a = Add<Award>(award, x => x.Sprites = new List<Sprite> { Blank(key + "_b"), Blank(key + "_s"), Blank(key + "_g") });
                Add<EventTrigger>(award, t => {
                    t.triggers.Add(MapTrigger(EventTriggerType.PointerEnter, a, "MouseOver"));
                    t.triggers.Add(MapTrigger(EventTriggerType.PointerExit, a, "MouseExit"));
                });
                Picture("icon", award.transform, key);
                Label("name", award.transform);
                Label("text", award.transform);
                Label("result", award.transform);
            }
            Add<AwardsControl>(control);
            return go;
        }

        // ------------------------------------------------------------------ cartoons
        /// <summary>Slides per cartoon; "AllCartoon" plays them all, one after another (NextCartoon).</summary>
        static readonly int[] CartoonSlides = { 0, 2, 2, 2, 2 };

        [Scene("AllCartoon"), Scene("Cartoon_1"), Scene("Cartoon_2"), Scene("Cartoon_3"), Scene("Cartoon_4")]
        static void CartoonScene() {
            string scene = SceneManager.GetActiveScene().name;
            Camera();
            Transform canvas = Canvas();
            Label("Text", canvas);
            IEnumerable<int> numbers = scene == "AllCartoon" ? Enumerable.Range(1, 4) : new[] { int.Parse(scene.Substring(8)) };
            CCartoonScene previous = null;
            foreach (int n in numbers) {
                var go = Obj("Cartoon" + n, canvas, true);
                var cartoon = Add<CCartoonScene>(go, c => {
                    c.strings = new List<string>();
                    c.isSoftMusic = new List<bool>();
                });
                for (int i = 1; i <= CartoonSlides[n]; i++) {
                    cartoon.strings.Add("cartoon" + n + "_" + i);
                    cartoon.isSoftMusic.Add(i % 2 == 1);
                    Picture("Slide" + i, go.transform, "cartoon" + n + "_" + i);
                }
                if (previous != null) { previous.NextCartoon = cartoon; go.SetActive(false); }
                previous = cartoon;
            }
        }
    }
}
