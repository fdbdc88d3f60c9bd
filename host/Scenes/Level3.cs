// The host's third play level, "level_3" (built in code in place of the scene file): crafting at the
// workshop, an investigation that opens once its crystals are found, the inventory, and the special
// objects: a sawmill's wood pile (BuildingResource), a farm whose crop and worker are chosen
// (ButtonInteraction), a shrine's ring of blessings (MagickInteraction), a mine whose deepening
// changes its shaft's stage (StageChanger), a granary's income bonus (ResourseProfitChanger), a
// smithy that processes delivered iron (YankeeBuilding), an altar woken by clicks and then by the
// rotating-stones puzzle (Clicker, ClickerHelper, ObjectsMiniGameCircle), a rain cloud's timer that
// grows the tree (TimerAction, GrowUpTree), and a bell whose ringing runs a chain of events (a bird,
// a boat and a cart fly: Moover, TransformMoover with MoveCurves, Car; the druid teleports).
// Objects sit on spurs off a straight road (x = -3..3), so no path crosses another object.
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("level_3")]
        static void Level3() {
            LevelParts p = LevelBase("level3_dialog_");
            Sprite crystal = Blank("crystal"), amulet = Blank("amulet"), lantern = Blank("lantern"), map = Blank("old_map");
            var points = new List<Vector3>();
            var edges = new List<int>();
            for (int x = -3; x <= 3; x++) {
                int road = points.Count;
                points.Add(new Vector3(x, 0));
                points.Add(new Vector3(x, 1));
                points.Add(new Vector3(x, -1));
                edges.AddRange(new[] { road, road + 1, road, road + 2 });
                if (x > -3) edges.AddRange(new[] { road - 3, road });
            }
            WaypointGraph(p, points.ToArray(), edges.ToArray());
            Vector3 Up(float x) { return new Vector3(x, 1.3f); }
            Vector3 Down(float x) { return new Vector3(x, -1.3f); }
            CUnitController castle = Castle(p, Vector3.zero, 2f, "Dig", "Build", "Gather", "Pray", "Forge", "Ring", "Chop");
            Set(castle, "workersCount", 3);
            var druid = Object.Instantiate(WorkerPrefab<CHero>("Druid", E_PEOPLE_TYPE.E_HERO_DRUID, "Gather"), p.World);
            druid.name = "Druid";
            druid.isInactiv = false;
            druid.speed = 2;

            // Crafting: the controller's Awake fills the recipe list; once the workshop is built the HUD
            // button opens the panel.
            var craft = CraftPanel(p.Hud);
            var craftButton = Button("craft_button", p.Hud, craft.gameObject, "SetActive", true);
            craftButton.gameObject.SetActive(false);
            var workshop = UniversalObject(p, "Workshop", "obj_workshop", Up(0),
                ObjectStage("build", Res(p.Wood, 10), null, 0.5f, Needs("Build")));
            workshop.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(craftButton.gameObject, "SetActive", true);
            p.Config.craft_objects.Add(Recipe(p, "amulet", amulet, Res(crystal, 1, p.Gold, 5)));
            p.Config.craft_objects.Add(Recipe(p, "lantern", lantern, Res(p.Wood, 10, p.Iron, 5)));

            Investigation(p, Res(crystal, 2, p.Gold, 5), map);
            Inventory(p);

            // The quarry gives a crystal, four times: its RepeatChecker counts down on its label.
            var quarry = UniversalObject(p, "Quarry", "obj_quarry", Up(1), ObjectStage("dig", null, Res(crystal, 1), 0.5f, Needs("Dig")));
            Repeat(quarry, 1, 4).TargetText = Label("left", quarry.transform.Find("Canvas"));

            // The sawmill, once built, fills its wood pile every GenerateTime; workers take from the pile.
            var sawmill = UniversalObject(p, "Sawmill", "obj_sawmill", Up(2), ObjectStage("build", Res(p.Wood, 10), null, 0.5f, Needs("Build")));
            Hidden(Add<SpriteRenderer>(Obj("zzz", sawmill.transform), r => r.sprite = Blank("zzz")).gameObject);   // shown while the pile is full
            var pile = UniversalObject(p, "Pile", "obj_pile", Down(2), ObjectStage("take", null, Res(p.Wood, 0), 0.5f, Needs("Gather")));
            pile.transform.SetParent(sawmill.transform, true);
            Label("count", pile.transform.Find("Canvas"));
            var pileResource = Add<BuildingResource>(pile.gameObject, b => { Set(b, "GenerateTime", 1f); Set(b, "UpgradeCount", 3); Set(b, "Resource", p.Wood); });
            sawmill.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(pileResource, "UpgradeAndStart");
            pile.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(pileResource, "ResouceTaken");
            Repeat(pile, 1, 9);

            // The farm: food by a worker or gold by the druid, chosen on its buttons.
            var farm = UniversalObject(p, "Farm", "obj_farm", Down(1), ObjectStage("harvest", null, Res(p.Food, 10), 0.5f, Needs("Gather")));
            Repeat(farm, 1, 9);
            ResImages(farm.transform, 2);
            var choice = Obj("farm_choice", p.Hud, true).transform;
            foreach (var n in new[] { "food", "gold" }) Picture("icon", Button(n, choice, null, null).transform);
            var farmChoice = Add<ButtonInteraction>(farm.gameObject, b => {
                Set(b, "Resourses", Res(p.Food, 10, p.Gold, 3));
                Set(b, "ButtonsParent", choice);
                Set(b, "WorkersTypes", new List<E_PEOPLE_TYPE> { E_PEOPLE_TYPE.E_WORKER, E_PEOPLE_TYPE.E_HERO_DRUID });
            });
            // Cancel: a clickable picture, not a Button (every Button in the panel is a choice of a resource).
            Add<EventTrigger>(Picture("cancel", choice, "cancel").gameObject).triggers.Add(MapTrigger(EventTriggerType.PointerClick, farmChoice, "Cancel"));

            // The granary, once built, adds half and then 2 to every food gain.
            var granary = UniversalObject(p, "Granary", "obj_granary", Down(0), ObjectStage("build", Res(p.Wood, 10), null, 0.5f, Needs("Build")));
            var profit = Add<ResourseProfitChanger>(granary.gameObject, r => r.Resourse = p.Food);
            granary.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(profit, "AddBonusIncomePercent", 50);
            granary.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(profit, "AddBonusIncomeResource", 2);

            Shrine(p, Up(3));

            // The mine, when deepened, makes its shaft yield 5 more iron for 5 food.
            var mine = UniversalObject(p, "Mine", "obj_mine", Up(-3),
                ObjectStage("build", Res(p.Wood, 10), null, 0.5f, Needs("Build")),
                ObjectStage("deepen", Res(p.Gold, 5), null, 0.5f, Needs("Dig")));
            var shaft = UniversalObject(p, "Shaft", "obj_shaft", Down(-3), ObjectStage("dig", null, Res(p.Iron, 5), 0.5f, Needs("Dig")));
            shaft.transform.SetParent(mine.transform, true);
            Repeat(shaft, 1, 9);
            var changer = Add<StageChanger>(shaft.gameObject, s => { s.StageIndex = 1; s.AddResource = new[] { Res(p.Food, -5, p.Iron, 5) }; });
            mine.config.arr_stage[1].interaction.EndInteraction.AddPersistentListener(changer, "ChangeStage");

            Smithy(p, Up(-2), Down(-2));
            Altar(p, Up(-1));
            Weather(p, Down(3));
            Bell(p, Down(-1));
            // Each object's "offset": where a worker stands beside it, nearest a waypoint the object does not block.
            Obj("offset", workshop.transform).transform.position = new Vector3(-0.2f, 0.4f);
            Obj("offset", quarry.transform).transform.position = new Vector3(0.8f, 0.4f);
            Obj("offset", sawmill.transform).transform.position = new Vector3(1.8f, 0.4f);
            Obj("offset", pile.transform).transform.position = new Vector3(1.8f, -0.4f);
            Obj("offset", farm.transform).transform.position = new Vector3(0.8f, -0.4f);
            Obj("offset", granary.transform).transform.position = new Vector3(-0.2f, -0.4f);
            Obj("offset", p.World.Find("Shrine")).transform.position = new Vector3(2.8f, 0.4f);
            Obj("offset", mine.transform).transform.position = new Vector3(-2.8f, 0.4f);
            Obj("offset", shaft.transform).transform.position = new Vector3(-2.8f, -0.4f);
            Obj("offset", p.World.Find("Smithy")).transform.position = new Vector3(-1.8f, 0.4f);
            Obj("offset", p.World.Find("Yard")).transform.position = new Vector3(-1.8f, -0.4f);
            Obj("offset", p.World.Find("Tree")).transform.position = new Vector3(2.8f, -0.4f);
            Obj("offset", p.World.Find("Bell")).transform.position = new Vector3(-1.2f, -0.4f);

            var c = p.Config;
            c.start_resorce = Res(p.Food, 30, p.Wood, 40, p.Gold, 20);
            c.max_worker_count = 3;
            c.objectives.Add(Goal("level3_goal_amulet", amulet, 1));
            c.objectives.Add(Goal("level3_goal_map", map, 1));
            c.objectives.Add(Goal("level3_goal_altar", "altar", -1, 1));
            c.EndLevelEvent.AddPersistentListener(castle, "endLevelDance");
        }

        /// <summary>Children "Res1".."ResN" of a "main_image" child: the sprites of a choice's resources.</summary>
        static void ResImages(Transform obj, int count) {
            var main = Obj("main_image", obj).transform;
            for (int i = 1; i <= count; i++) Add<SpriteRenderer>(Obj("Res" + i, main));
        }

        // ------------------------------------------------------------------ crafting
        /// <summary>craft_panel (CCraftController; active at load, it hides itself): "buttons_holder" that the
        /// recipes fill, and a close button.</summary>
        static CCraftController CraftPanel(Transform hud) {
            var go = Obj("craft_panel", hud, true);
            Add<Image>(go, i => i.sprite = Blank("craft_panel"));
            Obj("buttons_holder", go.transform, true);
            Engine.BuildingAsset = true;
            var self = Button("craft", null, null, null);
            self.transform.Find("Text").GetComponent<Text>().text = "%craft_make%";
            var prefab = Add<CraftButton>(self.gameObject, b => {
                b.Self = self;
                b.CraftImage = Picture("image", self.transform);
                b.CraftName = Label("name", self.transform);
                b.ResImages = new[] { Picture("res0", self.transform), Picture("res1", self.transform) };
                b.ResTexts = new[] { Label("count0", self.transform), Label("count1", self.transform) };
            });
            Engine.BuildingAsset = false;
            var craft = Add<CCraftController>(go, c => c.craft_button_prefrab = prefab);
            Button("close", go.transform, go, "SetActive", false);
            return craft;
        }

        static CCraftConfig Recipe(LevelParts p, string title, Sprite item, ResourceList need) {
            return Add<CCraftConfig>(Obj(title, p.Config.transform), c => { c.CraftTitle = title; c.Sprite = item; c.NeedObject = need; c.CraftCount = 1; c.MaxCraftCount = 1; });
        }

        // ------------------------------------------------------------------ investigation
        /// <summary>investigation_panel (CInvestigationPanel; a click on it closes it) and the HUD "quest"
        /// (Animator, icon, count) that shows the collected items and reopens the panel.</summary>
        static void Investigation(LevelParts p, ResourceList need, Sprite reward) {
            Engine.BuildingAsset = true;
            var data = Add<CInvestigation>(Obj("investigation_map"), x => {
                x.Name = "inv_map_name"; x.MainText = "inv_map_text"; x.NeedRes = need; x.NeedNotBaseResName = "inv_map_need";
                x.Incom = reward; x.IncomImage = reward; x.DarkIncomText = "inv_map_dark"; x.BrightIncomText = "inv_map_bright";
                x.FinalText = "inv_map_final"; x.Photo = Blank("map_photo");
            });
            Engine.BuildingAsset = false;

            var go = Obj("investigation_panel", p.Hud, true);
            Transform t = go.transform;
            Add<Image>(go, i => { i.sprite = Blank("investigation_panel"); i.enabled = false; });
            Add<BoxCollider2D>(go, c => c.size = new Vector2(4, 3));
            var panel = Add<CInvestigationPanel>(go);
            panel.PrefrabInvestigation = data;
            panel.Name = Label("Name", t);
            panel.Photo = Picture("Photo", t);
            panel.MainText = Label("MainText", t);
            panel.ResNameAndCount = Label("ResNameAndCount", t);
            panel.NotBaseResImages = new[] { Picture("item0", t), Picture("item1", t), Picture("item2", t) };
            panel.BaseResImages = new[] { Picture("base0", t), Picture("base1", t) };
            panel.BaseResTexts = new[] { Label("base0_count", t), Label("base1_count", t) };
            panel.QuestionMark = Picture("QuestionMark", t, "question_mark");
            panel.IncomImage = Picture("IncomImage", t);
            panel.IncomImage.color = Color.gray;                    // the dark tint until it is investigated
            panel.IncomText = Label("IncomText", t);
            panel.Rame = Picture("Rame", t, "photo_frame").gameObject;
            panel.FinalText = Label("FinalText", t);
            panel.InvestigateButton = Button("Investigate", t, panel, "InvestigateClick");
            Button("close", t, panel, "OnClose").onClick.AddPersistentListener(go, "SetActive", false);

            var quest = Obj("quest", p.Hud, true);
            Add<Image>(quest, i => i.sprite = Blank("quest"));
            Add<Button>(quest).onClick.AddPersistentListener(go, "SetActive", true);
            var questAnimation = new AnimatorController { name = "quest" };
            questAnimation.AddLayer("Base Layer").AddState(0, "empty", 1, true).AddState(0, "brightAndNormal", 1, true);
            Add<Animator>(quest, a => a.runtimeAnimatorController = questAnimation);
            panel.questResHolder = Label("count", Picture("icon", quest.transform).transform);
        }

        // ------------------------------------------------------------------ inventory
        /// <summary>CUIinventory on the controller (it shows its bubble): "inventory" with four slots (background,
        /// icon, count, flash; hovering one shows its bubble) and, last, a frame and a title.</summary>
        static void Inventory(LevelParts p) {
            var panel = Obj("inventory", p.Hud, true).transform;
            var inventory = Add<CUIinventory>(p.Controller.gameObject, u => u.inventory_panel = panel.gameObject);
            var bubble = p.Controller.GetComponent<CBubble>();
            for (int i = 0; i < 4; i++) {
                var slot = Picture("slot" + (i + 1), panel, "slot").gameObject;
                Picture("icon", slot.transform);
                Label("count", slot.transform);
                Add<ParticleSystem>(Obj("flash", slot.transform));
                Add<EventTrigger>(slot).triggers.AddRange(new[] { MapTrigger(EventTriggerType.PointerEnter, inventory, "ShowBubble", i),
                                                                  MapTrigger(EventTriggerType.PointerExit, bubble, "hideBubble") });
            }
            Picture("frame", panel, "inventory_frame");
            Label("title", panel, "Inventory");
        }

        // ------------------------------------------------------------------ shrine
        /// <summary>The shrine's blessings, one stage each, on a ring in the HUD: two buttons made here, the
        /// third from the prefab; "res" shows a blessing's cost and income while hovered.</summary>
        static void Shrine(LevelParts p, Vector3 at) {
            var shrine = UniversalObject(p, "Shrine", "obj_shrine", at,
                ObjectStage("magic_bonus", Res(p.Gold, 5), null, 0.5f, Needs("Pray")),
                ObjectStage("magic_speed", Res(p.Food, 10), null, 0.5f, Needs("Pray")),
                ObjectStage("magic_wood", Res(p.Food, 5), Res(p.Wood, 10), 0.5f, Needs("Pray")),
                ObjectStage("magic_done", null, null, 0));     // a blessing ends in the next stage: the third chosen first must not end the shrine
            ResImages(shrine.transform, 3);
            var ring = Obj("shrine_ring", p.Hud, true).transform;
            var res = Obj("res", ring, true).transform;
            foreach (var row in new[] { "need", "incom" }) {
                var r = Obj(row, res, true).transform;
                for (int i = 0; i < 2; i++) { Picture("icon" + i, r); Label("count" + i, r); }
            }
            Sprite[] icons = { Blank("magic_bonus"), Blank("magic_speed"), Blank("magic_wood") };
            RingButton("bonus", ring, icons[0]);
            RingButton("speed", ring, icons[1]);
            Engine.BuildingAsset = true;
            var prefab = RingButton("option", null, null);
            Engine.BuildingAsset = false;
            var magic = Add<MagickInteraction>(shrine.gameObject, m => {
                Set(m, "sprites", icons);
                Set(m, "ButtonsParent", ring.gameObject);
                Set(m, "ButtonPrefab", prefab);
                Set(m, "ButtonEnable", new List<bool> { true, true, true });
            });
            shrine.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(magic, "addOneToAllBaseRes");
            shrine.config.arr_stage[1].interaction.EndInteraction.AddPersistentListener(magic, "WorkersSpeedUp");
        }

        /// <summary>A ring button: its Image, child 0 the icon, whose child "fx" shows while it can be paid.</summary>
        static Button RingButton(string name, Transform parent, Sprite icon) {
            var go = Obj(name, parent, true);
            Add<Image>(go, i => i.sprite = Blank("ring_button"));
            var image = Picture("icon", go.transform);
            image.sprite = icon;
            Picture("fx", image.transform, "ring_fx");
            return Add<Button>(go);
        }

        // ------------------------------------------------------------------ smithy
        /// <summary>The smithy (YankeeBuilding): built, then staffed from its "staff_button"; the staffed
        /// smithy sends workers carrying iron to its yard, and turns each delivery into 1.5 times the iron.</summary>
        static void Smithy(LevelParts p, Vector3 at, Vector3 yardAt) {
            var smithy = UniversalObject(p, "Smithy", "obj_smithy", at,
                ObjectStage("build", Res(p.Wood, 10), null, 0.5f, Needs("Build")),
                ObjectStage("work", null, null, 600, Needs("Forge")));
            Repeat(smithy, 2, 9);
            var yard = UniversalObject(p, "Yard", "obj_yard", yardAt, ObjectStage("unload", null, null, 0.2f, Needs("Gather")));
            Repeat(yard, 1, 99);
            Add<Slider>(Obj("queue_timing", smithy.transform, true));
            var staff = Button("staff_button", smithy.transform.Find("Canvas"), null, null);
            var marker = Picture("marker", staff.transform, "staff_marker");
            marker.enabled = false;
            var work = Add<YankeeBuilding>(smithy.gameObject, y => {
                y.resource = p.Iron; y.work_timer = 1; y.helper_object = yard; y.work_animations = new List<Animator>();
                y.button_image = staff.GetComponent<Image>(); y.button_marker = marker;
            });
            staff.onClick.AddPersistentListener(work, "buttonPress");
            yard.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(work, "addProductToQueue");
        }

        // ------------------------------------------------------------------ altar and the stones puzzle
        /// <summary>The altar's one stage needs three clicks on its Clicker (the ClickerHelper names the task),
        /// then a praying worker, whose arrival opens the level's Circle_minigame_panel with -WorkTime steps.</summary>
        static void Altar(LevelParts p, Vector3 at) {
            var altar = UniversalObject(p, "Altar", "obj_altar", at,
                ObjectStage("wake", null, null, -3, Needs(null, E_PEOPLE_TYPE.E_CLICK), Needs("Pray")));
            altar.config.arr_stage[0].isPapallelWorks = false;
            altar.GetComponent<Collider2D>().enabled = false;      // the Clicker drives it: the altar itself takes no clicks
            // A stage of two workers reaches each at its own "offset" point, by worker index: leaves off the
            // road, since the altar itself blocks its spur.
            Obj("offset", altar.transform).transform.position = at + new Vector3(-0.2f, -0.9f);
            Obj("offset1", altar.transform).transform.position = at + new Vector3(0.2f, -0.9f);
            var go = Obj("clicker", altar.transform.Find("Canvas"), true);
            Picture("Circle", go.transform, "click_circle");
            Picture("Target", go.transform, "click_target");
            Picture("hand", Picture("Mouse", go.transform, "click_mouse").transform, "click_hand");
            var clicker = Add<Clicker>(go);
            Add<Button>(go).onClick.AddPersistentListener(clicker, "Click");
            Add<EventTrigger>(go).triggers.AddRange(new[] { MapTrigger(EventTriggerType.PointerEnter, clicker, "MouseAnim", true),
                                                            MapTrigger(EventTriggerType.PointerExit, clicker, "MouseAnim", false) });
            var helper = Obj("clicker_helper", altar.transform.Find("HitImage"), true);
            Label("Text", helper.transform);
            Add<ClickerHelper>(helper);

            // The stones: the first three Buttons (stone 2 holds the sprite of a stone in place), then
            // "Animation" (a final stone per button), "Light", "BG" and Skip.
            var circle = p.Hud.Find("Circle_minigame_panel").gameObject;
            Add<BoxCollider2D>(circle, c => c.size = new Vector2(4, 4));
            var puzzle = Add<ObjectsMiniGameCircle>(circle);
            for (int i = 0; i < 3; i++) {
                var stone = Button("stone" + (i + 1), circle.transform, puzzle, "ClickOn", i);
                stone.GetComponent<Image>().sprite = Blank(i == 1 ? "stone_set" : "stone");
            }
            var animation = Obj("Animation", circle.transform, true).transform;
            for (int i = 0; i < 3; i++) Obj("final_stone" + (i + 1), animation, true);
            Picture("Light", circle.transform, "circle_light").color = new Color(1, 1, 1, 0);
            Picture("BG", circle.transform, "circle_bg");
            Button("skip", circle.transform, puzzle, "Skip");
            circle.SetActive(true);                                  // its Awake hides it
        }

        // ------------------------------------------------------------------ weather
        /// <summary>A tree that stays "inactive" (a timed stage far too long to wait for) until the rain cloud's
        /// TimerAction counts 3 s and calls GrowUpTree; the cloud's bar shows the count.</summary>
        static void Weather(LevelParts p, Vector3 treeAt) {
            var tree = UniversalObject(p, "Tree", "obj_tree", treeAt,
                ObjectStage("inactive", null, null, 1000, Needs(null, E_PEOPLE_TYPE.E_TIME)),
                ObjectStage("chop", null, Res(p.Wood, 10), 0.5f, Needs("Chop")));
            var cloud = Obj("Cloud", p.World);
            cloud.transform.position = new Vector3(3, 2.5f);
            var drops = Obj("main_image", cloud.transform).transform;
            foreach (var n in new[] { "cloud", "rain" }) Add<SpriteRenderer>(Obj(n, drops), r => r.sprite = Blank(n));
            var canvas = Obj("Canvas", cloud.transform, true);
            Add<Canvas>(canvas);
            var bar = Picture("bar", canvas.transform, "cloud_bar");
            bar.fillAmount = 0;
            var grow = Add<GrowUpTree>(cloud);
            Add<TimerAction>(cloud, t => {
                t.CountTime = 3; t.IsPauseAfterCount = true;
                t.AfterStart = new TimerAction.UnityEventF(); t.InCount = new TimerAction.UnityEventF(); t.AfterCount = new UnityEvent();
                t.InCount.AddPersistentListener(bar, "set_fillAmount");
                t.AfterCount.AddPersistentListener(grow, "grow");
            });
        }

        // ------------------------------------------------------------------ bell
        /// <summary>The bell: its ringing stage starts a ChainOfInteraction that spreads four events over the
        /// ringing: the bird flies to its perch (Moover), the boat jumps to the dock (TransformMoover), the cart
        /// is thrown to its crater (Car, which rocks "BG_new"), and the druid teleports (TeleportFeatures).</summary>
        static void Bell(LevelParts p, Vector3 at) {
            var bell = UniversalObject(p, "Bell", "obj_bell", at, ObjectStage("ring", null, null, 1.5f, Needs("Ring")));
            Transform Thing(string name, Vector3 pos, Transform parent = null) {
                var go = Obj(name, parent ?? p.World);
                go.transform.position = pos;
                Add<SpriteRenderer>(go, r => r.sprite = Blank(name.ToLower()));
                return go.transform;
            }
            var bird = Add<Moover>(Thing("Bird", new Vector3(2, 2.5f)).gameObject, m => m.speed = 4);
            var perch = Thing("Perch", new Vector3(-1, 2.5f));
            var boat = Add<TransformMoover>(Thing("Boat", new Vector3(-2, -2.5f)).gameObject, m => m.Speed = 4);
            var dock = Thing("Dock", new Vector3(1, -2.5f));
            var cart = Obj("Cart", p.World);
            cart.transform.position = new Vector3(-3, 2.5f);
            Thing("main_image", new Vector3(-3, 2.5f), cart.transform);
            Hidden(Thing("crater", new Vector3(-3, 3.5f), Thing("final_position", new Vector3(-3, 3.5f), cart.transform)).gameObject);
            Add<AudioSource>(cart);
            var car = Add<Car>(cart, x => x.GroundHit = Clip("ground_hit"));
            var rock = new AnimatorController { name = "bg" };
            rock.AddLayer("Base Layer").AddParameter("Rock", AnimatorControllerParameterType.Trigger);
            rock.AddState(0, "idle", 1, true).AddState(0, "rock", 0.5f, false).AddTransition(0, "idle", "rock", AnimatorCondition.Trigger("Rock")).AddExitTransition(0, "rock", "idle", 1);
            Add<Animator>(Obj("BG_new"), a => a.runtimeAnimatorController = rock);
            var teleport = Add<TeleportFeatures>(bell.gameObject, t => t.PeoplesType = new List<E_PEOPLE_TYPE> { E_PEOPLE_TYPE.E_HERO_DRUID });

            var chain = Add<ChainOfInteraction>(bell.gameObject, x => {
                x.Interactions = new[] { new UnityEvent(), new UnityEvent(), new UnityEvent(), new UnityEvent() };
                x.Times = new[] { 1f, 1f, 1f };                      // the fourth weighs 1 too
            });
            chain.Interactions[0].AddPersistentListener(bird, "RotationFlyTo", perch);
            chain.Interactions[1].AddPersistentListener(boat, "JumpTo", dock);
            chain.Interactions[2].AddPersistentListener(car, "Hit");
            chain.Interactions[3].AddPersistentListener(teleport, "teleportInGame");
            bell.config.arr_stage[0].interaction.StartInteraction.AddPersistentListener(chain, "StartInteraction");
            p.Config.EndLevelEvent.AddPersistentListener(teleport, "teleportAway", 1f);
        }
    }
}
