// The host's second play level, "level_2" (built in code in place of the scene file): magic skills on
// a bar, heroes (a warrior and a druid) crowned at an altar, enemy camps whose ghosts and skeletons
// scare or freeze workers, towers, worker shields, gangsters, a witch's curse and a citizen who hides
// in the castle. Each region hangs off the castle on its own branch of the waypoint graph; timers and
// distances are short so a run takes little simulated time.
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("level_2")]
        static void Level2() {
            LevelParts p = LevelBase("level2_dialog_");
            Sprite gem = Gems(p);
            // Regions: centre (castle, bush, farm, amulet), west (altar, well, witch, citizen, bell), north
            // (ghost camp, mine), south (skeleton camp, tower, quarry), east (bandit, gangsters, orchard,
            // dark tower over the lumber).
            WaypointGraph(p, new[] {
                V(0, 0), V(1, 0), V(1, -1), V(2, 0), V(2, -1),                         //  0 castle, 2 bush, 4 farm
                V(-1, 0), V(-1, -1), V(-2, 0), V(-2, -1), V(-2, 1), V(-3, 0), V(-1, 1),  //  6 altar, 8 well, 9 witch, 10 citizen, 11 bell
                V(0, 1), V(0, 2), V(-1, 2), V(1, 2), V(0, 3),                          // 14 ghost camp, 13-15 its beat, 16 mine
                V(0, -1), V(0, -2), V(-1, -2), V(1, -2), V(0, -3),                     // 19 skeleton camp, 18-20 its beat, 21 quarry
                V(3, 0), V(3, 1), V(3, 2), V(3, 3),                                    // 23-25 the bandit's road
                V(4, 0), V(4, -1), V(5, 0), V(5, -1), V(4, 1), V(5, 1),                // 27/29 gangster posts, 30 soda, 31 orchard
                V(6, 0), V(7, 0), V(1, 1),                                             // 33 lumber, 34 amulet
            }, new[] { 0, 1, 1, 2, 1, 3, 3, 4, 0, 5, 5, 6, 5, 7, 7, 8, 7, 9, 7, 10, 5, 11, 0, 12, 12, 13, 13, 14, 13, 15, 13, 16,
                       0, 17, 17, 18, 18, 19, 18, 20, 18, 21, 3, 22, 22, 23, 23, 24, 24, 25, 22, 26, 26, 27, 26, 28, 28, 29,
                       26, 30, 28, 31, 28, 32, 32, 33, 1, 34 });
            CUnitController castle = Castle(p, Vector3.zero, 2f, "Gather", "Chop", "Dig", "Build");
            Set(castle, "workersCount", 2);
            WorkerEffects((CWorker)Get(castle, "WorkerPrefrab"));
            castle.WorkerFreezObj = Asset(() => {
                var ice = UniversalObject(new LevelParts(), "Ice", "obj_ice", Vector3.zero, ObjectStage("melt", null, null, 0));
                ice.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(ice.gameObject, "SetActive", false);
                return ice;
            });
            var snow = Add<Animator>(Obj("snow", p.Hud, true), a => a.runtimeAnimatorController = Switch("snow", "isWorking", "Snowing"));
            p.Timing.snowParticle = snow;

            // ---------------------------------------------------------------- centre: skills' targets
            var bush = UniversalObject(p, "Bush", "obj_bush", V(1, -1.3f), ObjectStage("gather", null, Res(p.Food, 10), 1, Needs("Gather")));
            Repeat(bush, 1, 9);
            var farm = UniversalObject(p, "Farm", "obj_farm", V(2, -1.3f), ObjectStage("expand", Res(p.Wood, 10), null, 1, Needs("Build")));
            var harvest = UniversalObject(p, "Harvest", "obj_harvest", V(2.3f, -1.3f), ObjectStage("collect", null, Res(p.Food, 0), 0.5f, Needs("Gather")));
            harvest.transform.SetParent(farm.transform, true);
            Label("count", harvest.transform.Find("Canvas"));
            var crops = Add<BuildingResource>(harvest.gameObject, b => { Set(b, "GenerateTime", 3f); Set(b, "Resource", p.Food); });
            Repeat(harvest, 1, 99);
            harvest.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(crops, "ResouceTaken");
            farm.config.DefaultInteraction.AddPersistentListener(crops, "UpgradeAndStart");
            farm.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(crops, "UpgradeAndStart");
            Add<CInGameHeroSkills>(Obj("HeroSkills", p.World));

            // ---------------------------------------------------------------- heroes and the altar
            Hero(p, "Warrior", E_PEOPLE_TYPE.E_HERO_WARRIOR);
            Hero(p, "Druid", E_PEOPLE_TYPE.E_HERO_DRUID);
            var altar = UniversalObject(p, "WarriorAltar", "obj_altar", V(-1, -1.3f),
                ObjectStage("crown_king", Res(p.Gold, 10), null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)),
                ObjectStage("crown_queen", Res(p.Gold, 10), null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_DRUID)));
            var magic = Altar(altar, "crown_king", "crown_queen");
            altar.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(magic, "UpgradeHero", (int)E_PEOPLE_TYPE.E_HERO_WARRIOR);
            altar.config.arr_stage[1].interaction.EndInteraction.AddPersistentListener(magic, "UpgradeHero", (int)E_PEOPLE_TYPE.E_HERO_DRUID);

            // ---------------------------------------------------------------- north: the ghost camp (a boss that freezes)
            CEnemy ghostPrefab = Asset(() => {
                var g = UniversalObject(new LevelParts(), "Ghost", "obj_ghost", Vector3.zero, ObjectStage("fight", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)));
                CEnemy e = Enemy<CEnemy>(g.gameObject, "ghost", 1, E_ENEMY_TYPES.ENEMY_BOSS);
                g.config.arr_stage[0].interaction.StartInteraction.AddPersistentListener(e, "HitEnemy", 1f);
                Repeat(g, 1, 3);
                return e;
            });
            Camp(p, "GhostCamp", V(-1.3f, 2), ghostPrefab, ObjectStage("raze", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)));
            UniversalObject(p, "Mine", "obj_mine", V(0, 3.3f), ObjectStage("dig", null, Res(p.Gold, 10), 1, Needs("Dig")));

            // ---------------------------------------------------------------- south: the skeleton camp and the tower
            EnemySkeleton skeletonPrefab = Asset(() => {
                var s = Obj("Skeleton");
                EnemySkeleton e = Enemy<EnemySkeleton>(s, "skeleton", 2, E_ENEMY_TYPES.ENEMY_SIMPLE);
                var death = Obj("image_death", s.transform);
                Add<SkinnedMeshRenderer>(Obj("body", death.transform));
                death.SetActive(false);
                return e;
            });
            Camp(p, "SkeletonCamp", V(-1.3f, -2), skeletonPrefab, ObjectStage("raze", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR_POW)));
            Tower(p, "Tower", V(1.6f, -2.4f), V(1, -2), V(1.8f, 1.2f), true);
            UniversalObject(p, "Quarry", "obj_quarry", V(0, -3.3f), ObjectStage("dig", null, Res(p.Iron, 10), 1, Needs("Dig")));

            // ---------------------------------------------------------------- east: the dark tower, shields, gangsters
            Tower(p, "DarkTower", V(7.5f, 0.8f), V(6.5f, 0), V(1.6f, 1), false);
            Repeat(UniversalObject(p, "Lumber", "obj_lumber", V(7.3f, 0), ObjectStage("chop", null, Res(p.Wood, 10), 1, Needs("Chop"))), 1, 9);
            var shields = Add<WorkerShieldController>(Obj("Shields", p.World));
            var amulet = UniversalObject(p, "Amulet", "obj_amulet", V(1, 1.3f), ObjectStage("enchant", Res(p.Gold, 5), null, 1, Needs("Build")));
            amulet.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(shields, "enableShields", true);

            var bandit = UniversalObject(p, "Bandit", "obj_bandit", V(3.3f, 1),
                ObjectStage("fight1", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)),
                ObjectStage("fight2", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)),
                ObjectStage("fight3", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)));
            Path(bandit.gameObject, V(-0.3f, 0), V(-0.3f, 1), V(-0.3f, 2));
            Hidden(Obj("teleportFx", bandit.transform));
            Picture("time", Obj("timebar", bandit.transform, true).transform, "bandit_timebar");
            Poser(bandit.transform, "main_image", "bandit", "Attack", "Teleport");
            Add<RetreatingEnemy>(bandit.gameObject, r => {
                Set(r, "returnTime", 4f);
                Set(r, "particlePrefab", Asset(() => Add<ParticleSystem>(Obj("road_mark"))));
            });

            var gangsters = Add<DoubleGangster>(Obj("Gangsters", p.World), d => { d.Cooldown = 2; d.speed = 2; });
            foreach (var post in new[] { UniversalObject(p, "gangsterFirst", "obj_gangster", V(4, -1.3f), ObjectStage("catch", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR))),
                                         UniversalObject(p, "gangsterSecond", "obj_gangster", V(5, -1.3f), ObjectStage("catch", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR))) }) {
                post.transform.SetParent(gangsters.transform, true);
                Obj("main_image", post.transform);
            }
            // The second post starts off, as DoubleGangster's setObjActiv(..., false) leaves it: its Start switches on only the first.
            var second = gangsters.transform.Find("gangsterSecond");
            second.GetComponent<Collider2D>().enabled = false;
            foreach (var mark in second.Find("reachable_mark").GetComponentsInChildren<SpriteRenderer>()) mark.enabled = false;
            Add<SpriteRenderer>(Obj("main_image", gangsters.transform), r => r.sprite = Blank("gangster")).transform.position = V(4, -1.3f);

            var orchard = UniversalObject(p, "Orchard", "obj_orchard", V(5.3f, 1),
                ObjectStage("grow", null, null, 1, Needs(null, E_PEOPLE_TYPE.E_TIME)),
                ObjectStage("pick", null, Res(p.Food, 10), 1, Needs("Gather")),
                ObjectStage("clean", null, null, 1, Needs("Gather")));
            Add<SpriteRenderer>(Obj("target_image", orchard.transform), r => { r.sprite = Blank("soda_bottle"); r.enabled = false; });
            var soda = UniversalObject(p, "Soda", "obj_soda", V(4.3f, 1), ObjectStage("stop", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_WARRIOR)));
            Obj("StartPosition", soda.transform).transform.localPosition = V(0, 0.5f);
            Poser(soda.transform, "image", "soda", "FlyUp", "Fire", "Reset=Idle");
            Add<SodaGangster>(soda.gameObject, s => { s.Targets = new System.Collections.Generic.List<CUniversalObject> { orchard }; s.Cooldown = 2; s.speed = 2; });

            // ---------------------------------------------------------------- west: the witch's curse, the citizen
            UniversalObject(p, "Well", "obj_well", V(-2, -1.3f), ObjectStage("build", Res(p.Wood, 15), null, 1, Needs("Build")));
            var curse = Add<Curse>(Obj("Curse", p.World));
            curse.transform.position = V(-2.2f, -1.5f);
            Add<Animator>(Add<SpriteRenderer>(Obj("image", curse.transform), r => r.sprite = Blank("curse")).gameObject,
                a => a.runtimeAnimatorController = Switch("curse", "IsEnable", "Cursed"));
            var witch = UniversalObject(p, "WitchHut", "obj_witch_hut", V(-2, 1.3f),
                ObjectStage("curse", null, null, 1, Needs(null, E_PEOPLE_TYPE.E_TIME)),
                ObjectStage("dispel", null, null, 1, Needs("Work", E_PEOPLE_TYPE.E_HERO_DRUID)));
            witch.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(curse, "SetEnable", true);
            witch.config.arr_stage[1].interaction.EndInteraction.AddPersistentListener(curse, "SetEnable", false);

            var citizen = Add<Citizen>(Obj("Citizen", p.World), c => c.speed = 1);
            citizen.transform.position = V(-3, 0);
            Add<SpriteRenderer>(Obj("image", citizen.transform), r => r.sprite = Blank("citizen"));
            var bell = UniversalObject(p, "Bell", "obj_bell", V(-1, 1.3f), ObjectStage("ring", null, null, 0));
            bell.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(citizen, "HideInCastle");
            // Each object's "offset": where a worker stands beside it, nearest a waypoint the object does not block.
            Obj("offset", bush.transform).transform.position = V(0.8f, -0.4f);
            Obj("offset", farm.transform).transform.position = V(1.7f, -0.4f);
            Obj("offset", harvest.transform).transform.position = V(2.3f, -0.4f);
            Obj("offset", altar.transform).transform.position = V(-0.8f, -0.4f);
            Obj("offset", p.World.Find("GhostCamp")).transform.position = V(-0.4f, 1.8f);
            Obj("offset", p.World.Find("Mine")).transform.position = V(0.2f, 2.4f);
            Obj("offset", p.World.Find("SkeletonCamp")).transform.position = V(-0.4f, -1.8f);
            Obj("offset", p.World.Find("Quarry")).transform.position = V(0.2f, -2.4f);
            Obj("offset", p.World.Find("Lumber")).transform.position = V(6.4f, -0.2f);
            Obj("offset", amulet.transform).transform.position = V(0.8f, 0.4f);
            Obj("offset", gangsters.transform.Find("gangsterFirst")).transform.position = V(3.8f, -0.4f);
            Obj("offset", second).transform.position = V(4.8f, -0.4f);
            Obj("offset", soda.transform).transform.position = V(4.2f, 0.4f);
            Obj("offset", orchard.transform).transform.position = V(5.2f, 0.4f);
            Obj("offset", p.World.Find("Well")).transform.position = V(-1.8f, -0.4f);
            Obj("offset", witch.transform).transform.position = V(-1.8f, 0.4f);

            // ---------------------------------------------------------------- the config: skills and goals
            var c = p.Config;
            c.start_resorce = Res(p.Food, 20, p.Wood, 20, p.Gold, 30, gem, 0);
            c.max_worker_count = 3;
            c.next_cartoon = "Cartoon_2";   // the cartoon this level opens on the map (CMapScene.SetCartoons)
            c.objectives.Add(Goal("level2_goal_bandit", "bandit", -1, 1));
            c.objectives.Add(Goal("level2_goal_food", p.Food, 60));
            Skills(p, E_SKILL_TYPE.E_SKILL_FAST_SPEED, E_SKILL_TYPE.E_SKILL_FREEZE, E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE,
                   E_SKILL_TYPE.E_SKILL_PLUS_RES_3, E_SKILL_TYPE.E_SKILL_MORE_RES, E_SKILL_TYPE.E_SKILL_PLUS_WORKER);
            c.EndLevelEvent.AddPersistentListener(castle, "endLevelDance");
        }

        static Vector3 V(float x, float y) { return new Vector3(x, y); }

        /// <summary>Builds a prefab (an asset outside the scene).</summary>
        static T Asset<T>(System.Func<T> build) {
            Engine.BuildingAsset = true;
            try { return build(); } finally { Engine.BuildingAsset = false; }
        }

        /// <summary>A fifth base resource, gems: the skills give one of each of five base resources.</summary>
        static Sprite Gems(LevelParts p) {
            Sprite gem = Blank("gem_res");
            p.Controller.BaseResources = p.Controller.BaseResources.Concat(new[] { gem }).ToArray();
            Text t = Label("gem", p.Hud.Find("resources"), "0");
            Picture("icon", t.transform, gem.name);
            p.Controller.resource_text.Add(t);
            return gem;
        }

        /// <summary>The effects People and CWorker switch on a worker: "fast_particle" (speed-up skill) and
        /// "scary_particle" (running home in panic).</summary>
        static void WorkerEffects(CWorker prefab) {
            Asset(() => {
                foreach (string fx in new[] { "fast_particle", "scary_particle" }) Hidden(Add<ParticleSystem>(Obj(fx, prefab.transform)).gameObject);
                return prefab;
            });
        }

        /// <summary>A one-layer ("Base") controller: "Idle", then per "Trigger=State" (or a name serving as both)
        /// a state reached from any state by its trigger.</summary>
        static AnimatorController Poses(string name, params string[] pairs) {
            var c = new AnimatorController { name = name };
            c.AddLayer("Base").AddState(0, "Idle", 1, true);
            foreach (string pair in pairs) {
                string trigger = pair.Split('=')[0], state = pair.Split('=').Last();
                if (state != "Idle") c.AddState(0, state, 1, true);
                c.AddTransition(0, null, state, AnimatorCondition.Trigger(trigger));
            }
            return c;
        }

        /// <summary>A controller between "Idle" and onState on a bool.</summary>
        static AnimatorController Switch(string name, string flag, string onState) {
            var c = new AnimatorController { name = name };
            c.AddLayer("Base").AddState(0, "Idle", 1, true).AddState(0, onState, 1, true);
            return c.AddTransition(0, "Idle", onState, AnimatorCondition.True(flag)).AddTransition(0, onState, "Idle", AnimatorCondition.False(flag));
        }

        /// <summary>A child with a sprite and an Animator of those triggers.</summary>
        static Animator Poser(Transform parent, string child, string sprite, params string[] triggers) {
            var go = Obj(child, parent);
            Add<SpriteRenderer>(go, r => r.sprite = Blank(sprite));
            return Add<Animator>(go, a => a.runtimeAnimatorController = Poses(sprite, triggers));
        }

        /// <summary>A Graf of points in the object's local units (a camp's patrol, the bandit's road).</summary>
        static Graf Path(GameObject go, params Vector3[] points) {
            return Add<Graf>(go, g => { g.points = points.ToList(); g.pointProperties = points.Select(x => "").ToList(); });
        }

        // ------------------------------------------------------------------ skills
        /// <summary>The skill bar: CSkillController with "Bar/Slider" and the button prefab (Image, Button,
        /// child 0 "active" with the running effect "fx"); one sprite pair and active time per E_SKILL_TYPE.</summary>
        static void Skills(LevelParts p, params E_SKILL_TYPE[] skills) {
            foreach (E_SKILL_TYPE s in skills) p.Config.skills.Add(new CLevelConfig.Skill(s, p.Config.skills.Count + 1));
            var go = Obj("skills", p.Hud, true);
            var bar = Obj("Bar", go.transform, true);
            ((RectTransform)bar.transform).sizeDelta = new Vector2(400, 20);
            Picture("Slider", bar.transform, "skill_bar");
            CSkillButton button = Asset(() => {
                var b = Obj("skill_button", null, true);
                Add<Image>(b);
                Add<Button>(b);
                Hidden(Obj("fx", Picture("active", b.transform).transform, true));
                return Add<CSkillButton>(b);
            });
            var types = System.Enum.GetValues(typeof(E_SKILL_TYPE)).Cast<E_SKILL_TYPE>().Where(t => t != E_SKILL_TYPE.E_LAST).ToList();
            Add<CSkillController>(go, c => {
                c.skillButtonPrefrab = button;
                c.activeSkillSprites = types.Select(t => Blank("skill_" + t.ToString().Substring(8).ToLower())).ToList();
                c.inactiveSkillSprites = types.Select(t => Blank("skill_" + t.ToString().Substring(8).ToLower() + "_off")).ToList();
                // Seconds each skill runs, by type: speed, freeze, fast generation, +3, more income, extra worker.
                c.SkillActiveTime = new System.Collections.Generic.List<float> { 3, 2, 4, 0, 5, 6, 0, 0, 0, 0, 0, 0 };
            });
        }

        // ------------------------------------------------------------------ heroes
        /// <summary>A hero at the castle, active from the start: a CHero (work animations "Work" and its
        /// crowned form "WorkPow", the tool ToolsActivator shows once the offset is 1) with a "shine".</summary>
        static CHero Hero(LevelParts p, string name, E_PEOPLE_TYPE type) {
            CHero prefab = WorkerPrefab<CHero>(name, type, "Work", "WorkPow");
            Asset(() => {
                var shine = Obj("shine", prefab.transform);
                Add<SpriteRenderer>(shine, r => r.sprite = Blank("shine"));
                Add<ParticleSystem>(shine);
                return Hidden(shine);
            });
            CHero hero = Object.Instantiate(prefab, p.World);
            hero.name = name;
            hero.isInactiv = false;
            hero.speed = 2;
            return hero;
        }

        /// <summary>MagickInteraction on the object: a menu of one button per stage ("buttons" on its Canvas,
        /// each with its ready effect at child 0/0), the "res" panel of need and income slots, and
        /// "main_image" with a "Res" icon per button.</summary>
        static MagickInteraction Altar(CUniversalObject obj, params string[] buttons) {
            var menu = Obj("buttons", obj.transform.Find("Canvas"), true);
            var image = Obj("main_image", obj.transform);
            var sprites = buttons.Select(b => Blank(b)).ToArray();
            var magic = Add<MagickInteraction>(obj.gameObject, m => { Set(m, "sprites", sprites); Set(m, "ButtonsParent", menu); Set(m, "ButtonEnable", buttons.Select(b => true).ToList()); });
            foreach (string b in buttons) {
                Button button = Button(b, menu.transform, null, null);
                Hidden(Picture("ready", Picture("icon", button.transform, b).transform, "ready_glow").gameObject);
                button.transform.Find("icon").SetAsFirstSibling();
                Add<SpriteRenderer>(Obj("Res" + b, image.transform));
            }
            var res = Obj("res", menu.transform, true).transform;
            foreach (string row in new[] { "need", "incom" }) {
                var r = Obj(row, res, true).transform;
                for (int i = 0; i < 2; i++) { Picture("icon" + i, r); Label("count" + i, r); }
            }
            return magic;
        }

        // ------------------------------------------------------------------ enemies
        /// <summary>Makes go an enemy: "image" with the enemy Animator (Base.Die), "radar_zone" (a 3D box
        /// collider) that scares workers, walking at half a unit a second.</summary>
        static T Enemy<T>(GameObject go, string sprite, float hp, E_ENEMY_TYPES type) where T : CEnemy {
            Poser(go.transform, "image", sprite, "Move=Walk", "Stop=Idle", "Attack", "LosingFight=Die");
            Add<BoxCollider>(Obj("radar_zone", go.transform), b => b.size = new Vector3(0.8f, 0.8f, 1));
            return Add<T>(go, e => { e.max_HP = hp; e.speed = 0.5f; e.enemy_type = type; });
        }

        /// <summary>An enemy camp: a staged object (its RespawnObject) with an EnemyBase spawning one enemy of
        /// the prefab every 3 s on the camp's Graf patrol (the camp's point, then two points east).</summary>
        static EnemyBase Camp(LevelParts p, string name, Vector3 pos, CEnemy prefab, Stage stage) {
            var camp = UniversalObject(p, name, "obj_" + name.ToLower(), pos, stage);
            Path(camp.gameObject, V(0.3f, 0), V(1.3f, 0), V(2.3f, 0));
            return Add<EnemyBase>(camp.gameObject, b => { b.enemyPrefrab = prefab; Set(b, "Timer", 3f); });
        }

        /// <summary>A Tower with its "bullet" and its "radar" box (centre and size in world units); anti_enemy
        /// shoots enemies, otherwise it scares unshielded workers.</summary>
        static Tower Tower(LevelParts p, string name, Vector3 pos, Vector3 radarCenter, Vector3 radarSize, bool antiEnemy) {
            var go = Obj(name, p.World);
            go.transform.position = pos;
            Add<SpriteRenderer>(go, r => r.sprite = Blank(name.ToLower()));
            var bullet = Obj("bullet", go.transform);
            bullet.transform.localPosition = V(0, 0.3f);
            Add<SpriteRenderer>(bullet, r => r.sprite = Blank("bullet"));
            var radar = Obj("radar", go.transform);
            radar.transform.position = radarCenter;
            Add<BoxCollider2D>(radar, b => b.size = radarSize);
            return Add<Tower>(go, t => { t.bullet = bullet; t.radar = radar; Set(t, "anti_enemy", antiEnemy); t.fire_cooldown = 1; });
        }
    }
}
