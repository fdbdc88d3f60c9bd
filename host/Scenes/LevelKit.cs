// The reusable skeleton of a play level (built in code in place of the level scene files): the level
// controller with its HUD and panels, the level config and timing, the castle with the worker prefab
// and its animator, the waypoint graph, and staged CUniversalObjects. Level builders (Level1.cs, ...)
// call these and add their own objects.
using System.Collections.Generic;
using game;
using QPath;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>What LevelBase made, for the level builder to fill in.</summary>
    public class LevelParts
    {
        public CLevelController Controller;
        public Transform Hud;
        public CLevelConfig Config;
        public CLevelTiming Timing;
        public CMonologPanel Monolog;
        public Transform World;
        public Sprite Food, Wood, Iron, Gold;
    }

    public static partial class Scenes
    {
        // ------------------------------------------------------------------ level skeleton
        /// <summary>Cameras (main, "BG Camera"), the level controller (Canvas, CBubble, CDialog, InGameDialog, CLevelCheats) with
        /// its HUD and panels, CLevelConfig and CLevelTiming. The level adds the castle, graph and objects
        /// under parts.World, then fills parts.Config.</summary>
        public static LevelParts LevelBase(string dialogKey) {
            Camera();
            Add<Camera>(Obj("BG Camera"));
            Add<EventSystem>(Obj("EventSystem"));
            var p = new LevelParts { Food = Blank("food_res"), Wood = Blank("wood_res"), Iron = Blank("iron_res"), Gold = Blank("gold_res") };
            Sprite[] baseRes = { p.Food, p.Wood, p.Iron, p.Gold };

            var go = Obj("LevelController", null, true);
            Add<Canvas>(go);
            Transform hud = p.Hud = go.transform;
            var lc = p.Controller = Add<CLevelController>(go, c => {
                c.OnResourceCountChange = new UnityEvent();
                c.BaseResources = baseRes;
                c.resource_text = new List<Text>();
                c.incomParent = Obj("incomes", hud, true).transform;
                c.IncomeTextPrefrab = IncomeTextPrefab();
            });
            var resources = Obj("resources", hud, true).transform;
            foreach (Sprite s in baseRes) {
                Text t = Label(s.name.Replace("_res", ""), resources, "0");
                Picture("icon", t.transform, s.name);
                lc.resource_text.Add(t);
            }
            Bubble(go);
            Picture("bg_top_timer", hud, "bg_top_timer");
            Picture("bg_top_no_timer", hud, "bg_top_no_timer");
            p.Timing = Timing(hud);
            Objectives(hud);
            Button("menu_button", hud, lc, "showInGameMenu", true);
            var guide = GuidePanel(hud);
            Button("guide_button", hud, guide, "OnOff");
            // Active at load: CMonologPanel finds its Text on the first call, which must come before its
            // first Update hides it (e.g. from a timed first stage's start, in LevelStart).
            p.Monolog = Add<CMonologPanel>(Obj("monolog", hud, true));
            Label("Text", p.Monolog.transform);
            Achievments(hud);

            StartPanel(hud);
            var dialog = Add<CDialog>(go, d => d.DialogPanel = DialogPanel(hud));
            Button("next", dialog.DialogPanel.transform, dialog, "Next");
            Add<InGameDialog>(go, d => { d.DialogSprites = new[] { Blank("pers_hero"), Blank("pers_friend") }; d.DialogImages = new Sprite[0]; d.DialogKey = dialogKey + "end_"; });
            Add<CLevelCheats>(go, c => c.cheatsResources = baseRes);

            ResultPanel(hud, lc);
            InGameMenu(hud, lc);
            Hidden(Obj("scroll_panel", hud, true), sp => { Label("Text", sp.transform); Picture("Image", sp.transform); });
            Hidden(Obj("Circle_minigame_panel", hud, true));
            Hidden(Obj("fireworks", hud, true));
            Hidden(Obj("new_puzzle_panel", hud, true), pp => {
                Label("Text", pp.transform, "You found a part of the picture!");
                Hidden(Label("text_first", pp.transform, "Collect every part to see the whole picture.").gameObject);
            });

            p.Config = Add<CLevelConfig>(Obj("LevelConfig"), c => {
                c.start_resorce = new ResourceList();
                c.objectives = new List<CObective>();
                c.craft_objects = new List<CCraftConfig>();
                c.skills = new List<CLevelConfig.Skill>();
                c.EndLevelEvent = new UnityEvent();
                c.dialog_key = dialogKey;
                c.DialogSprites = new[] { Blank("pers_hero"), Blank("pers_friend") };
                c.DialogImage = new Sprite[0];
            });
            p.World = Obj("World").transform;
            return p;
        }

        static GameObject Hidden(GameObject go, System.Action<GameObject> fill = null) {
            fill?.Invoke(go);
            go.SetActive(false);
            return go;
        }

        /// <summary>The flying "+N" text with its "icon", a prefab CLevelController instantiates per gain.</summary>
        static CIncomeText IncomeTextPrefab() {
            Engine.BuildingAsset = true;
            var go = Obj("income_text", null, true);
            Add<Text>(go);
            Picture("icon", go.transform);
            var income = Add<CIncomeText>(go);
            Engine.BuildingAsset = false;
            return income;
        }

        /// <summary>CBubble's rows: a label Text then icon/count slots; Now/After/Left rows; picture, progress bar, heroes.</summary>
        static void Bubble(GameObject controller) {
            var bubble = Picture("bubble", controller.transform, "bubble");
            var b = Add<CBubble>(controller, x => x.bubble = bubble.gameObject);
            b.Title = Label("Title", bubble.transform);
            GameObject Row(string name, int slots) {
                var row = Obj(name, bubble.transform, true);
                Label("label", row.transform, name.Replace("Row", ""));
                for (int i = 0; i < slots; i++) { Picture("icon" + i, row.transform); Label("count" + i, row.transform); }
                return row;
            }
            b.NeedRow = Row("NeedRow", 2);
            b.IncomeRow = Row("IncomeRow", 2);
            b.NowRow = Row("NowRow", 1);
            b.AfterRow = Row("AfterRow", 1);
            b.LeftRow = Obj("LeftRow", bubble.transform, true);
            Label("label", b.LeftRow.transform, "Left");
            Label("count", b.LeftRow.transform);
            b.Picture = Picture("Picture", bubble.transform);
            var frame = Obj("progress", bubble.transform, true);
            b.ProgressBar = Picture("bar", Obj("bar_frame", frame.transform, true).transform, "progress_bar");
            b.HeroImages = new List<Image> { Picture("hero1", bubble.transform), Picture("hero2", bubble.transform) };
            // Indexed by E_PEOPLE_TYPE: slot 2 (E_CLICK, the default "no hero") stays empty.
            b.PeopleTypeToSprite = new Sprite[33];
            b.PeopleTypeToSprite[(int)E_PEOPLE_TYPE.E_WORKER] = Blank("icon_worker");
            foreach (E_PEOPLE_TYPE hero in new[] { E_PEOPLE_TYPE.E_HERO_WARRIOR, E_PEOPLE_TYPE.E_HERO_WARRIOR_POW, E_PEOPLE_TYPE.E_HERO_DRUID, E_PEOPLE_TYPE.E_HERO_DRUID_POW })
                b.PeopleTypeToSprite[(int)hero] = Blank("icon_" + hero.ToString().ToLower());
        }

        /// <summary>CLevelTiming with its medal images (index medal-1: bronze, silver, gold).</summary>
        static CLevelTiming Timing(Transform hud) {
            var go = Obj("timer", hud, true);
            var timing = Add<CLevelTiming>(go);
            timing.medalImages = new[] { Picture("bronze", go.transform, "medal_bronze"), Picture("silver", go.transform, "medal_silver"), Picture("gold", go.transform, "medal_gold") };
            timing.medalAnimator = new Animator[3];
            timing.freezeImage = Picture("freeze", hud, "freeze");
            return timing;
        }

        static void Objectives(Transform hud) {
            var go = Obj("objectives", hud, true);
            var oc = Add<CObjectivesController>(go, o => o.objectives_text = new List<Text>());
            Label("level_number_text", go.transform);
            for (int i = 1; i <= 3; i++) {
                Text t = Label("goal" + i, go.transform);
                Hidden(Picture("check", t.transform, "check").gameObject);
                oc.objectives_text.Add(t);
            }
        }

        static GuideController GuidePanel(Transform hud) {
            var go = Obj("Guide_panel", hud, true);
            var g = Add<GuideController>(go, x => { x.Loups = new List<Image>(); x.InactivColor = Color.gray; });
            g.CurentText = Label("Text", go.transform);
            g.IndexText = Label("Index", go.transform);
            for (int i = 1; i <= 4; i++) g.Loups.Add(Picture("page" + i, go.transform, "page_dot"));
            Button("prev", go.transform, g, "GoPriv");
            Button("next", go.transform, g, "GoNext");
            Button("close", go.transform, g, "OnOff");
            go.SetActive(false);
            return g;
        }

        static void Achievments(Transform hud) {
            var go = Obj("AchievmentPanel", hud, true);
            Picture("Image", go.transform);
            Label("Text", go.transform);
        }

        /// <summary>start_panel: content/Episode, Level_text, Goals/goal1..3 and a Play button; shown by the controller.</summary>
        static void StartPanel(Transform hud) {
            var go = Obj("start_panel", hud, true);
            var content = Obj("content", go.transform, true).transform;
            Label("Episode", content);
            Label("Level_text", content);
            var goals = Obj("Goals", content, true).transform;
            Label("title", goals, "Goals");
            for (int i = 1; i <= 3; i++) Label("goal" + i, goals);
            var sp = Add<StartPanel>(go);
            Button("Play", go.transform, sp, "ClosePanel");
            go.SetActive(false);
        }

        static GameObject DialogPanel(Transform hud) {
            var go = Obj("dialog_panel", hud, true);
            foreach (var side in new[] { "left_panel", "right_panel" }) {
                var panel = Obj(side, go.transform, true).transform;
                Picture("pers", panel);
                Label("Text", panel);
            }
            go.SetActive(false);
            return go;
        }

        /// <summary>level_result_panel (hidden; CLevelResult reads a mini-game's timer on its parent): title, time,
        /// "medals" (3 slots, then bronze, silver, gold) and continue_button calling target.moveToScene("continue_button").</summary>
        static CLevelResult ResultPanel(Transform parent, Object target) {
            var go = Obj("level_result_panel", parent, true);
            var r = Add<CLevelResult>(go);
            r.title = Label("title", go.transform);
            r.time_text = Label("time", go.transform);
            var medals = Obj("medals", go.transform, true).transform;
            foreach (var n in new[] { "slot1", "slot2", "slot3" }) Picture(n, medals, "medal_slot");
            foreach (var n in new[] { "bronze", "silver", "gold" }) Picture(n, medals, "medal_" + n);
            Button("continue_button", go.transform, target, "moveToScene", "continue_button");
            go.SetActive(false);
            return r;
        }

        /// <summary>in_game_menu (InGameMenu: Esc, resume) with its buttons, and the controller's simple_panel
        /// that asks before a restart or an exit.</summary>
        static void InGameMenu(Transform hud, CLevelController lc) {
            var go = Obj("in_game_menu", hud, true);
            var menu = Add<InGameMenu>(go);
            var buttons = Obj("buttons", go.transform, true).transform;
            Button("resume", buttons, menu, "showInGameMenu", false);
            Button("restart", buttons, lc, "showSimplePanel", "Restart");
            Button("exit", buttons, lc, "showSimplePanel", "MapScene");
            go.SetActive(false);
            var simple = Obj("simple_panel", hud, true);
            Label("title", simple.transform);
            Button("yes_button", simple.transform, null, null);
            var no = Button("no_button", simple.transform, lc, "SetButtonsInteractible", true);
            no.onClick.AddPersistentListener(simple, "SetActive", false);
            simple.SetActive(false);
        }

        // ------------------------------------------------------------------ castle and workers
        /// <summary>The castle: CUnitController with the worker icons "workers/1".."5" and the worker prefab.
        /// speed is in world units per second.</summary>
        public static CUnitController Castle(LevelParts parts, Vector3 position, float speed, params string[] workAnimations) {
            var go = Obj("Castle", parts.World);
            go.transform.position = position;
            Add<SpriteRenderer>(go, r => r.sprite = Blank("castle"));
            var icons = Obj("workers", go.transform).transform;
            for (int i = 1; i <= 5; i++)
                Add<CImageHolder>(Picture(i.ToString(), icons, "worker_away").gameObject, h => h.Sprites = new List<Sprite> { Blank("worker_away"), Blank("worker_home") });
            return Add<CUnitController>(go, u => {
                Set(u, "WorkerPrefrab", WorkerPrefab("Worker", E_PEOPLE_TYPE.E_WORKER, workAnimations));
                u.default_speed = u.debug_default_speed = speed;
                u.slow_speed = speed / 2;
            });
        }

        /// <summary>The castle's own hire button "ControllerCanvas/upgrade_button": a click calls AddWorker, hovering
        /// it shows the price; one price a purchase, the last repeating.</summary>
        public static Button HireButton(CUnitController castle, params ResourceList[] prices) {
            var canvas = Obj("ControllerCanvas", castle.transform, true);
            Add<Canvas>(canvas);
            var button = Button("upgrade_button", canvas.transform, null, null);
            button.onClick.AddPersistentListener(castle, "AddWorker", PersistentListenerMode.Void);
            Add<EventTrigger>(button.gameObject, t => {
                t.triggers.Add(MapTrigger(EventTriggerType.PointerEnter, castle, "mouseEnterUpgradeButton"));
                t.triggers.Add(MapTrigger(EventTriggerType.PointerExit, castle, "mouseExitButton"));
            });
            Set(castle, "upgrade_price", new List<ResourceList>(prices));
            return button;
        }

        public static CWorker WorkerPrefab(string name, E_PEOPLE_TYPE type, params string[] workAnimations) {
            return WorkerPrefab<CWorker>(name, type, workAnimations);
        }

        /// <summary>A worker prefab (CWorker or a subclass such as CHero) with an "image" child holding the
        /// Animator (WorkerAnimator), ToolsActivator (child 0 the body, then one tool per work animation) and
        /// AnimationHelper.</summary>
        public static T WorkerPrefab<T>(string name, E_PEOPLE_TYPE type, params string[] workAnimations) where T : CWorker {
            Engine.BuildingAsset = true;
            var go = Obj(name);
            var image = Obj("image", go.transform);
            Add<SpriteRenderer>(image, r => r.sprite = Blank(name.ToLower()));
            var body = Obj("body", image.transform);
            Add<SpriteRenderer>(Obj("head", body.transform), r => r.sprite = Blank(name.ToLower() + "_head"));
            foreach (string anim in workAnimations)
                Hidden(Add<SpriteRenderer>(Obj("tool_" + anim.ToLower(), image.transform), r => r.sprite = Blank("tool_" + anim.ToLower())).gameObject);
            Add<Animator>(image, a => a.runtimeAnimatorController = WorkerAnimator(workAnimations));
            Add<ToolsActivator>(image);
            Add<AnimationHelper>(image, h => h.AudioClips = System.Array.ConvertAll(workAnimations, a => Clip("work_" + a.ToLower())));
            var worker = Add<T>(go, w => { w.hero_type = type; Set(w, "walk_speed", 0.5f); });
            Engine.BuildingAsset = false;
            return worker;
        }

        /// <summary>The worker's controller. Layer 1 holds the states CWorker and CUnitController read
        /// (InHome, RunTo, Work, GoBack, GoBackWithBag, IdleFree) and the triggers CWorker sets; layer 2 the
        /// work animations SetWorkAnimation plays, each showing its tool (ToolsActivator.ActivateTools) and
        /// sounding it (AnimationHelper.StartSound), until the worker is home again.</summary>
        public static AnimatorController WorkerAnimator(params string[] workAnimations) {
            var T = (System.Func<string, AnimatorCondition>)AnimatorCondition.Trigger;
            var c = new AnimatorController { name = "worker" };
            c.AddLayer("Base Layer").AddLayer("Move").AddLayer("Work");
            foreach (var f in new[] { "Speed", "isBag", "Direction" }) c.AddParameter(f, AnimatorControllerParameterType.Float);
            foreach (var b in new[] { "isLadderUp", "isLadderDown", "isPortal" }) c.AddParameter(b, AnimatorControllerParameterType.Bool);
            foreach (var t in new[] { "GoToWork", "ResetTask", "FinishWork", "Arived", "ArivedHome", "Win", "SadWin", "EnemyHit", "EnemyMagick", "Kill", "EnemyFree", "Fight", "FinishAnimation" })
                c.AddParameter(t, AnimatorControllerParameterType.Trigger);
            c.AddState(0, "Idle", 1, true);
            // Back home, the end of InHome's clip tells the work layer to put the tool away.
            c.AddState(1, "InHome", 0.5f, false).AddEvent(1, "InHome", 1, "ActivateTrigger", "PutAway");
            foreach (var s in new[] { "RunTo", "Work", "GoBack", "GoBackWithBag", "Frozen", "SadWin" }) c.AddState(1, s, 0.5f, true);
            c.AddState(1, "Win", 2, true).AddEvent(1, "Win", 0.25f, "RotationTo", 0f).AddEvent(1, "Win", 0.75f, "RotationTo", 180f);   // sways left and right
            c.AddState(1, "IdleFree", 0.3f, false);
            c.AddTransition(1, "InHome", "InHome", T("Arived"))          // the Arived of CWorker.Start
             .AddTransition(1, "InHome", "InHome", T("ArivedHome"))
             .AddTransition(1, "InHome", "RunTo", T("GoToWork"))
             .AddTransition(1, "GoBack", "RunTo", T("GoToWork"))
             .AddTransition(1, "IdleFree", "RunTo", T("GoToWork"))
             .AddTransition(1, "RunTo", "Work", T("Arived"))
             .AddTransition(1, "RunTo", "GoBack", T("ResetTask"))
             .AddTransition(1, "Work", "GoBackWithBag", T("FinishWork"), AnimatorCondition.Greater("isBag", 0.5f))
             .AddTransition(1, "Work", "IdleFree", T("FinishWork"))
             .AddTransition(1, "Work", "GoBack", T("ResetTask"))
             .AddExitTransition(1, "IdleFree", "GoBack", 1)
             .AddTransition(1, "GoBack", "InHome", T("ArivedHome"))
             .AddTransition(1, "GoBackWithBag", "InHome", T("ArivedHome"))
             .AddTransition(1, "GoBackWithBag", "Work", T("Arived"))      // a carrier sent on with its bag (YankeeBuilding)
             .AddTransition(1, null, "Frozen", T("EnemyMagick"))
             .AddTransition(1, "Frozen", "GoBack", T("FinishWork"))
             .AddTransition(1, null, "Win", T("Win"))
             .AddTransition(1, null, "SadWin", T("SadWin"));
            c.AddState(2, "None", 1, true);
            for (int i = 0; i < workAnimations.Length; i++)
                c.AddState(2, workAnimations[i], 1, true).AddEvent(2, workAnimations[i], 0, "ActivateTools", i + 1).AddEvent(2, workAnimations[i], 0.5f, "StartSound", i);
            // The work animation's end: AnimationEnd (its goHome does nothing at home) readies the tools, which are put away, and finishes it.
            c.AddState(2, "PutAway", 0.02f, false).AddEvent(2, "PutAway", 1, "AnimationEnd").AddEvent(2, "PutAway", 1, "ActivateTools", 0)
             .AddTransition(2, null, "PutAway", T("PutAway")).AddTransition(2, "PutAway", "None", T("FinishAnimation"));
            return c;
        }

        // ------------------------------------------------------------------ waypoints
        /// <summary>CWaypoins with its Graf: points in world units (the object sits at the origin), edges as
        /// pairs of point indices, optional point properties (e.g. "isLadderUp").</summary>
        public static CWaypoins WaypointGraph(LevelParts parts, Vector3[] points, int[] edgePairs, string[] properties = null) {
            var go = Obj("Waypoints", parts.World);
            Add<Graf>(go, g => {
                g.points = new List<Vector3>(points);
                g.pointProperties = new List<string>();
                for (int i = 0; i < points.Length; i++) g.pointProperties.Add(properties != null ? properties[i] : "");
                g.edges = new List<Edge>();
                for (int i = 0; i + 1 < edgePairs.Length; i += 2) g.edges.Add(new Edge { start = edgePairs[i], end = edgePairs[i + 1] });
            });
            Engine.BuildingAsset = true;
            var step = Obj("step");
            Add<SpriteRenderer>(Obj("footprint", step.transform), r => r.sprite = Blank("step"));
            Engine.BuildingAsset = false;
            return Add<CWaypoins>(go, w => w.stepPrefab = step);
        }

        // ------------------------------------------------------------------ staged objects
        public static ResourceList Res(params object[] spriteCountPairs) {
            var list = new ResourceList();
            for (int i = 0; i + 1 < spriteCountPairs.Length; i += 2) list.AddResource((Sprite)spriteCountPairs[i], (int)spriteCountPairs[i + 1]);
            return list;
        }

        public static StageNeedWorker Needs(string animation, E_PEOPLE_TYPE type = E_PEOPLE_TYPE.E_WORKER) {
            return new StageNeedWorker { workerType = type, Animation = animation };
        }

        /// <summary>A stage: what it costs, what it yields, its work time and workers (none: a click or an upgrade ends it).</summary>
        public static Stage ObjectStage(string name, ResourceList need, ResourceList incom, float workTime, params StageNeedWorker[] workers) {
            return new Stage {
                StageName = name,
                Need = new StageNeed { Resources = need ?? new ResourceList() },
                Incom = new StageIncom { Resources = incom ?? new ResourceList() },
                Workers = workers, WorkTime = workTime, isPapallelWorks = true,
                interaction = new Interaction { StartInteraction = new UnityEventFloat(), EndInteraction = new UnityEvent() },
            };
        }

        /// <summary>A CUniversalObject at pos (reached at the waypoint nearest to it): a collider, the
        /// HitImage (hit_material), "reachable_mark" (ready / not enough), one "marker_V" per worker slot, and
        /// a "Canvas" with the CTimeBar "time_bar" that each stage's start fills. title is a text key.</summary>
        public static CUniversalObject UniversalObject(LevelParts parts, string name, string title, Vector3 pos, params Stage[] stages) {
            var go = Obj(name, parts.World);
            go.transform.position = pos;
            var hit = Obj("HitImage", go.transform);
            Add<SpriteRenderer>(hit, r => { r.sprite = Blank(name.ToLower()); r.sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "hit_material" }; });
            Add<HitImage>(hit);
            var mark = Obj("reachable_mark", go.transform).transform;
            Add<SpriteRenderer>(Obj("ready", mark), r => r.sprite = Blank("mark_ready"));
            Add<SpriteRenderer>(Obj("not_enough", mark), r => r.sprite = Blank("mark_not_enough"));
            int slots = 1;
            foreach (Stage s in stages) slots = Mathf.Max(slots, s.Workers.Length);
            for (int i = 0; i < slots; i++) Add<SpriteRenderer>(Obj(i == 0 ? "marker_V" : "marker_V" + i, go.transform), r => { r.sprite = Blank("marker_v"); r.enabled = false; });
            var canvas = Obj("Canvas", go.transform, true);
            Add<Canvas>(canvas);
            var bar = Picture("time_bar", canvas.transform, "time_bar");
            Picture("fill", bar.transform, "time_bar_fill");
            var timeBar = Add<CTimeBar>(bar.gameObject);
            foreach (Stage s in stages) if (s.Workers.Length > 0) s.interaction.StartInteraction.AddPersistentListener(timeBar, "StartFilling");
            Add<BoxCollider2D>(go, c => c.size = new Vector2(0.5f, 0.5f));
            return Add<CUniversalObject>(go, u => {
                u.Name = name.ToLower();
                Set(u, "nameTitle", title);
                u.config = new CObjectConfig { DefaultInteraction = new UnityEvent(), current_stage = 1, arr_stage = stages };
            });
        }

        /// <summary>Repeats the object's stage repeatStage (1-based) count times: RepeatChecker on each end of it.</summary>
        public static RepeatChecker Repeat(CUniversalObject obj, int stage, int count) {
            var r = Add<RepeatChecker>(obj.gameObject, x => x.RepeatCount = count);
            obj.config.arr_stage[stage - 1].interaction.EndInteraction.AddPersistentListener(r, "CheckNextRepeat", stage);
            return r;
        }

        /// <summary>CObjectBuildLikeUpgrade with its "upgrade_button" on the object's Canvas; hovering it shows the bubble.</summary>
        public static CObjectBuildLikeUpgrade Upgrade(CUniversalObject obj, E_UPGRADE_TYPE type) {
            var up = Add<CObjectBuildLikeUpgrade>(obj.gameObject, u => u.upgradeType = type);
            up.UpgradeButton = Button("upgrade_button", obj.transform.Find("Canvas"), up, "Uprgade");
            Add<EventTrigger>(up.UpgradeButton.gameObject, t => {
                t.triggers.Add(MapTrigger(EventTriggerType.PointerEnter, up, "mouseEnterUpgradeButton"));
                t.triggers.Add(MapTrigger(EventTriggerType.PointerExit, up, "mouseExitButton"));
            });
            return up;
        }

        /// <summary>A goal on an object reaching a stage (-1: all stages done), or on a stock of a resource.</summary>
        public static CObective Goal(string textKey, string objectName, int stage, int count) {
            return new CObective { dict_text = textKey, object_name = objectName, object_stage = stage, need_count = count };
        }
        public static CObective Goal(string textKey, Sprite resource, int count) {
            return new CObective { dict_text = textKey, inventory_name = resource, need_count = count };
        }
    }
}
