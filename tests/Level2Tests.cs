// Jobs of the second play level ("level_2") through the host: skills, hero skills, heroes, enemies,
// towers and shields, gangsters, the curse and the citizen; and the rules they rest on (when a worker
// is scared or defenceless, an enemy's death at zero HP, the curse, a tower's fire loop, the camps),
// run in-process on the same level.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Facts that run scripts of host commands against level_2 and check the text Play.Run returns.
    /// Two rules at the end instead run in-process through Play.InProcess and call live components
    /// directly. Every Fact begins with Begin, either as a script prefix or split into single
    /// commands.
    /// </summary>
    public class Level2Tests
    {
        /// <summary>
        /// Waits 0.1 s, presses Play on the start panel and passes one dialog "next". The
        /// in-process rules Trim it before splitting on '\n', so its trailing newline does not
        /// leave an empty last command.
        /// </summary>
        const string Begin = "wait 0.1\nclick LevelController/start_panel/Play\nclick LevelController/dialog_panel/next\n";
        /// <summary>
        /// Presses KeypadEnter, waits, passes one more dialog and waits 3.5 s. It ends the two
        /// scripts whose asserts then look for "ach_" items in the output.
        /// </summary>
        const string Complete = "key KeypadEnter\nwait 0.1\nclick LevelController/dialog_panel/next\nwait 3.5\n";
        /// <summary>
        /// Prefix of a skill button's path: with "ADD_WORKER" appended it names
        /// LevelController/skills/BUTTON_SKILL_ADD_WORKER.
        /// </summary>
        const string Skill = "LevelController/skills/BUTTON_SKILL_";

        /// <summary>
        /// Counts non-overlapping occurrences as the number of pieces Split makes minus one. For
        /// example, "a,b,a" split on "a" gives "", ",b," and "", three pieces, so 2. Text without
        /// the part gives one piece, so 0.
        /// </summary>
        static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        [Fact]
        public void Skills_StoredTimeEnablesButtons_AClickSpendsItAndRunsTheSkill_TooLittleIsRefused_TheWandCounts() {
            // On HARD with "CHEATS", ADD_WORKER is refused after 2.1 s while FREEZE is taken. The
            // freeze spends what was stored, so the SPEED_UP click right after it is refused.
            // After one more second SPEED_UP goes through, and ADD_WORKER later does too.
            string output = Play.Run(Begin + $@"
wait 2.1
show LevelController/skills
click {Skill}ADD_WORKER
hover {Skill}SPEED_UP
wait 0.1
show LevelController/bubble/Title
click {Skill}FREEZE
click {Skill}SPEED_UP
wait 1
click {Skill}SPEED_UP
show Worker(Clone)
wait 3.1
show Worker(Clone)
show LevelController/timer
wait 3
click {Skill}ADD_WORKER
show World/Castle/workers
wait 6.1
show World/Castle/workers
" + Complete, "level_2", Play.Home(DIFFICULTY_NAMES.HARD), "CHEATS");
            // The pieces are read from index 1 on, one for each show or inspect command in script
            // order; this script has seven.
            string[] shows = Play.Shows(output);
            // At 2.1 s the bar is 0.05 full. SPEED_UP and FREEZE each carry an "active" child
            // while FAST_RES_GENERATE is still disabled, so the buttons do not all become usable
            // together.
            Assert.Contains("Slider sprite=skill_bar fill=0.05\n  BUTTON_SKILL_SPEED_UP sprite=skill_fast_speed (button)\n    active sprite=skill_fast_speed\n" +
                            "  BUTTON_SKILL_FREEZE sprite=skill_freeze (button)\n    active sprite=skill_freeze\n  BUTTON_SKILL_FAST_RES_GENERATE sprite=skill_fast_res_generate (button, disabled)\n", shows[1]);
            Assert.Contains($"({Skill}ADD_WORKER is not interactable)", output);
            Assert.Contains("Title text=\"Workers run faster\"", shows[2]);
            Assert.Contains($"({Skill}SPEED_UP is not interactable)", output);               // the freeze spent the stored time
            Assert.Contains("fast_particle", shows[3]);
            Assert.DoesNotContain("fast_particle", shows[4]);                                  // after its 3 s
            Assert.Contains("gold sprite=medal_gold fill=0.99", shows[5]);                     // 5 s given back (else 0.97)
            Assert.Contains("3 sprite=worker_home", shows[6]);                                 // the magic worker, for 6 s
            Assert.DoesNotContain("\n  3 ", shows[7]);
            // Three skills went through: FREEZE, the second SPEED_UP and the second ADD_WORKER.
            // That matches the count of 3, so the refused clicks add nothing to it.
            Assert.Contains("<item key=\"ach_magicWandHARD\" value=\"3\" />", output);
            Assert.Contains("<item key=\"ach_nonMagicHeatHARD\" value=\"0\" />", output);
        }

        [Fact]
        public void Skills_FasterGeneration_MoreIncome_AddedResources_AndOnEasyTheFreezeIsSwapped() {
            // No Play.Home argument is passed, so this runs on easy. The farm's harvest count is
            // timed with and without FAST_RES_GENERATE, then MORE_RES and PLUS_RES are used.
            string output = Play.Run(Begin + $@"
wait 3.05
show World/Farm/Harvest/Canvas/count
click {Skill}FAST_RES_GENERATE
wait 4.5
show World/Farm/Harvest/Canvas/count
wait 1
show World/Farm/Harvest/Canvas/count
click {Skill}MORE_RES
click World/Bush
wait 3
show LevelController/skills
show LevelController/resources
wait 0.6
click {Skill}PLUS_RES
show LevelController/resources", "level_2");
            string[] shows = Play.Shows(output);
            // After 3.05 s the farm has made one harvest at its normal rate of one per 3 s.
            Assert.Contains("count text=\"1\"", shows[1]);
            Assert.Contains("count text=\"5\"", shows[2]);                                     // one a second instead of one in 3 s
            Assert.Contains("count text=\"5\"", shows[3]);                                     // back to 3 s with the button's 4 s
            Assert.Contains("BUTTON_SKILL_PLUS_MANY_RES sprite=skill_plus_res_6", shows[4]);    // easy: the freeze is swapped
            Assert.Contains("food text=\"31\"", shows[5]);                                     // 10 + 1 from the bush
            // PLUS_RES, clicked 0.6 s after the previous show, raises food from 31 to 34 between
            // the two reads.
            Assert.Contains("food text=\"34\"\n    icon sprite=food_res\n  wood text=\"23\"", shows[6]);
            Assert.Contains("gem text=\"3\"", shows[6]);
        }

        [Fact]
        public void HeroSkills_ProfilePercents_SpeedUpWorkers_RaiseFoodIncomeAndLengthenSkills() {
            // The three percents sit under keys ending in HARD, the difficulty passed to Play.Home
            // for this run.
            var skills = new Dictionary<string, int> { ["skill2_percentHARD"] = 100, ["skill3_percentHARD"] = 50, ["skill4_percentHARD"] = 100 };
            string output = Play.Run(Begin + $@"
click World/Bush
wait 0.55
show World/Bush
wait 0.5
click {Skill}SPEED_UP
wait 1.5
show LevelController/incomes
show LevelController/resources
wait 3.5
show Worker(Clone)
wait 1.3
show Worker(Clone)", "level_2", Play.Home(DIFFICULTY_NAMES.HARD, skills));
            string[] shows = Play.Shows(output);
            // 0.55 s after the click the worker is already at the bush and its time bar is
            // showing.
            Assert.Contains("time_bar", shows[1]);                                             // there in 0.5 s, not 1
            Assert.Contains("income_text(Clone) text=\"+15\"", shows[2]);
            Assert.Contains("food text=\"35\"", shows[3]);
            Assert.Contains("fast_particle", shows[4]);                                        // 3 s doubled
            // This read comes 6.3 s after the SPEED_UP click and finds the particle gone, while at
            // 5 s it was still on.
            Assert.DoesNotContain("fast_particle", shows[5]);
        }

        [Fact]
        public void Heroes_GoWhereTheirTypeIsNeeded_TheAltarCrownsTheWarriorKingAndTheDruidQueen() {
            // The first camp click comes before any king exists and is refused. After crown_king
            // the Warrior walks off and is shown shining, and a second camp click sends him to the
            // camp. crown_queen then sends the Druid.
            string output = Play.Run(Begin + @"
wait 0.2
click World/SkeletonCamp
click World/WarriorAltar
show World/WarriorAltar/Canvas
click World/WarriorAltar/Canvas/buttons/crown_king
wait 2.5
show World/Warrior
click World/SkeletonCamp
wait 1.8
show World/Warrior/image
click World/WarriorAltar
click World/WarriorAltar/Canvas/buttons/crown_queen
wait 2.5
show World/Druid
show LevelController/resources", "level_2");
            string[] shows = Play.Shows(output);
            // Everything echoed before the first "> click World/WarriorAltar", that is, the reply
            // to the early camp click.
            string refused = output.Substring(0, output.IndexOf("> click World/WarriorAltar"));
            Assert.Contains("WarriorAltar \n", refused);                                        // a king is needed: the altar flashes
            Assert.DoesNotContain("addWorkerTarget", refused);
            Assert.Contains("crown_king sprite=button (button)\n      icon sprite=crown_king\n        ready sprite=ready_glow", shows[1]);
            // "Worker road:" lists the waypoints of a walk. This route, 0; 5; 38, is the one taken
            // before the "crown_king" stage finishes.
            Assert.Contains("Worker road: 0; 5; 38; \nstartMoving Warrior", output);
            Assert.Contains("Object \"WarriorAltar\" has fineshed stage \"crown_king\" №1", output);
            Assert.Contains("shine", shows[2]);
            Assert.Contains("Worker road: 0; 17; 18; 41; \nstartMoving Warrior", output);      // the king goes to the camp
            Assert.Contains("tool_workpow", shows[3]);
            Assert.Contains("startMoving Druid", output);
            Assert.Contains("shine", shows[4]);
            Assert.Contains("gold text=\"10\"", shows[5]);
        }

        [Fact]
        public void Enemies_CampsSpawn_TheGhostFreezesAWorker_TheSkeletonScaresOne_AWarriorKillsTheGhost() {
            // With no Play.Home the achievement keys carry the EASY suffix. The wait is split into
            // 2.9 s and 1.1 s so the camps' first spawn can be placed on one side of 3 s. Workers
            // then go to the mine and the quarry, the ice is broken and the ghost is clicked to be
            // fought.
            string output = Play.Run(Begin + @"
wait 2.9
wait 1.1
click World/Mine
click World/Quarry
wait 2.2
show Ice(Clone)
click Ice(Clone)
wait 0.1
show Worker(Clone)
wait 1.3
click Ghost(Clone)
wait 3
" + Complete, "level_2", null, "CHEATS");
            string[] shows = Play.Shows(output);
            // Output up to the mine click, which holds the spawn lines and the scared worker's
            // walk home.
            string start = output.Substring(0, output.IndexOf("> click World/Mine"));
            Assert.Equal(2, Count(start, "GOGOGO enemy"));                                     // after 3 s, one a camp
            // The spawn lines come after the echo of "> wait 1.1", so none came within the first
            // 2.9 s.
            Assert.True(start.IndexOf("GOGOGO") > start.IndexOf("> wait 1.1"));
            Assert.Contains("Worker road: 18; 17; 0; \nstartMoving Worker(Clone) \nWorker go home", output);   // scared off the skeleton's beat
            // After 2.2 s an Ice clone exists with a HitImage child, which is then clicked.
            Assert.Contains("Ice(Clone)\n  HitImage", shows[1]);
            Assert.Contains("Object \"Ice(Clone)\" has fineshed stage \"melt\" №1", output);
            Assert.Contains("scary_particle", shows[2]);
            Assert.Contains("addWorkerTarget Ghost(Clone)", output);
            Assert.Contains("Object \"Ghost(Clone)\" has fineshed stage \"fight\" №1", output);
            Assert.Contains("<item key=\"ach_ghostEASY\" value=\"2\" />", output);                // and the skeleton the tower shot
        }

        [Fact]
        public void Towers_ShootTheSkeletonDown_ScareWorkers_UntilTheAmuletShieldsThem() {
            // A worker sent to the lumber before the amulet is scared home past the tower and
            // never chops. After the amulet, the tower's hits kill the skeleton and the second
            // trip finishes, leaving 30 wood.
            string output = Play.Run(Begin + @"
click World/Lumber
wait 3.5
show Skeleton(Clone)
click World/Amulet
wait 4.5
show Skeleton(Clone)
click World/Lumber
wait 6
show LevelController/resources", "level_2");
            string[] shows = Play.Shows(output);
            // Output up to the amulet click. No finished "chop" in it shows the first trip failed.
            string first = output.Substring(0, output.IndexOf("> click World/Amulet"));
            Assert.Contains("Worker road: 43; 32; 28; 26; 22; 3; 1; 0; \nstartMoving Worker(Clone) \nWorker go home", output);
            Assert.DoesNotContain("\"chop\"", first);
            Assert.Contains("Skeleton(Clone)\n  image\n", shows[1]);
            Assert.Contains("Skeleton(Clone)\n  radar_zone\n  image_death\n    body", shows[2]);  // two hits of the tower
            Assert.Contains("Object \"Lumber\" has fineshed stage \"chop\" №1", output);
            Assert.Contains("wood text=\"30\"", shows[3]);
        }

        [Fact]
        public void Gangsters_TheBanditIsPushedBackAndReturns_TheDoubleOneSwitchesPosts_TheSodaOneSpoilsTheOrchard() {
            // The bandit is fought, then the gangster posts are clicked in turn while only one of
            // them takes clicks. 5.5 s later the bandit is back for a second fight, and meanwhile
            // the orchard is picked twice with no worker sent there.
            string output = Play.Run(Begin + @"
click World/Bandit
wait 3
click World/Gangsters/gangsterFirst
click World/Gangsters/gangsterSecond
wait 1
show World/Bandit
wait 5.5
click World/Bandit
wait 3", "level_2");
            string[] shows = Play.Shows(output);
            Assert.Contains("(World/Gangsters/gangsterFirst catches no click)", output);       // the other post is on now
            Assert.Contains("Object \"gangsterSecond\" has fineshed stage \"catch\" №1", output);
            // Only "fill=0." is matched, so any part-filled timebar below 1 passes.
            Assert.Contains("timebar\n    time sprite=bandit_timebar fill=0.", shows[1]);
            // Only the reply to the last bandit click is searched, so this is the Warrior's second
            // trip.
            Assert.Contains("Worker road: 0; 1; 3; 22; 23; \nstartMoving Warrior", output.Substring(output.LastIndexOf("> click World/Bandit")));
            // Exactly 2: one fight before the bandit was pushed back and one after it returned.
            Assert.Equal(2, Count(output, "Object \"Bandit\" has fineshed stage \"fight1\" №1"));
            Assert.Contains("Object \"Orchard\" has fineshed stage \"pick\" №2", output);
            Assert.DoesNotContain("addWorkerTarget Orchard", output);
        }

        [Fact]
        public void Curse_DoublesTheWellsCostUntilTheDruidDispelsIt_TheBellSendsTheCitizenHome() {
            // The well's bubble asks 15+15 wood and the click on it is refused. The witch hut's
            // "dispel" brings the cost back to 15 and the well is then paid. The citizen's walk is
            // also checked.
            string output = Play.Run(Begin + @"
click World/Bell
wait 3.2
hover World/Well
wait 0.1
show LevelController/bubble
click World/Well
click World/WitchHut
wait 3
hover World/Bush
hover World/Well
wait 0.1
show LevelController/bubble
click World/Well
show LevelController/resources", "level_2");
            string[] shows = Play.Shows(output);
            Assert.Contains("Title text=\"Well (cursed)\"\n  NeedRow\n    label text=\"Need\"\n    icon0 sprite=wood_res\n    count0 text=\"15+15\"", shows[1]);
            Assert.Contains("Lumber \n", output);                                               // 30 wood refused: the wood maker flashes
            Assert.Contains("Object \"WitchHut\" has fineshed stage \"dispel\" №2", output);
            Assert.Contains("Title text=\"Well\"\n  NeedRow\n    label text=\"Need\"\n    icon0 sprite=wood_res\n    count0 text=\"15\"", shows[2]);
            // After the dispelled well takes 15 wood, 5 are left. So 20 were held when the cursed
            // price of 30 was refused.
            Assert.Contains("wood text=\"5\"", shows[3]);
            Assert.Contains("Worker road: 10; 7; 5; 0; \nstartMoving Citizen", output);
            string walk = output.Substring(output.IndexOf("startMoving Citizen"));
            // The walk is cut at the next hover echo, so only lines printed between the citizen's
            // start and that hover are searched.
            Assert.Contains("(-1.00, 0.00, 0.00) | (0.00, 0.00, 0.00)", walk.Substring(0, walk.IndexOf("> hover World/Well")));   // to the castle
        }

        // ------------------------------------------------------------------ rules, in-process on the level
        [Fact]
        public void Rules_WhoIsScaredOrDefenceless_AnEnemyDiesAtZeroHp() {
            // Runs the body in-process under the name "Level2Tests". Play.Start loads the level
            // and Play.Commands plays script commands, so components and singletons can be read
            // and called between commands.
            Play.InProcess("Level2Tests", () => {
                Play.Start("level_2");
                Play.Commands(Begin.Trim().Split('\n'));
                CWorker worker = CUnitController.Instance.getWorkers()[0];
                var warrior = GameObject.Find("World/Warrior").GetComponent<CHero>();
                worker.ScareMe();                                              // at home: not scared
                Assert.False(worker.isWorkerInPanic());
                Assert.False(worker.isDefenseless());                          // in the castle
                // The quarry and bandit clicks send the worker out; 0.3 s later it is between
                // places.
                Play.Commands("click World/Quarry");
                Play.Commands("click World/Bandit");
                Play.Commands("wait 0.3");
                Assert.True(worker.isDefenseless());                           // on the road
                warrior.ScareMe();                                             // a hero never panics
                Assert.False(warrior.isWorkerInPanic());
                worker.ScareMe();
                Assert.True(worker.isWorkerInPanic());
                // A panicking worker drops its target, and the quarry's marker state is back to 0.
                Assert.Null(worker.getTarget());
                Assert.Equal(0, GameObject.Find("World/Quarry").GetComponent<CUniversalObject>().getVMarkerState());
                Play.Commands("wait 2");
                Assert.False(worker.isWorkerInPanic());                        // home again
                Play.Commands("click World/Bush");
                Play.Commands("wait 1");
                Assert.False(worker.isDefenseless());                          // working
                Play.Commands("wait 1.2");
                Assert.True(worker.isDefenseless());                           // carrying the berries home

                // After one more second a skeleton has spawned. Two HitEnemy(1) calls take it from
                // alive to dead.
                Play.Commands("wait 1");
                var skeleton = GameObject.Find("Skeleton(Clone)").GetComponent<EnemySkeleton>();
                skeleton.HitEnemy(1);
                Assert.True(skeleton.isAlive());
                skeleton.HitEnemy(1);
                Assert.False(skeleton.isAlive());
                // The award table is read from the member "level_awards" of
                // CInGameAwards.Instance. The count is taken after the death so the extra hit can
                // be compared against it.
                var awards = (Dictionary<string, int>)Host.Scenes.Get(CInGameAwards.Instance, "level_awards");
                int kills = awards["ach_ghost"];
                skeleton.HitEnemy(1);                                          // a hit on the dead one kills no more
                Assert.Equal(kills, awards["ach_ghost"]);
                Play.Commands("wait 0.1");
                // GameObject.Find returns only active objects, and Unity's implicit bool is true
                // for a found one. So image_death is active 0.1 s after the death.
                Assert.True(GameObject.Find("Skeleton(Clone)/image_death"));
            });
        }

        [Fact]
        public void Rules_TheCurseOutlastsStageZero_ATowerSwitchedOffAndOnShootsOnce_ALateCampKeepsTheOthers() {
            // One level run checks four things. The curse's sprite is off while the well sits at
            // stage 0 and on again at stage 1. A curse with nothing nearby deactivates its object.
            // A tower switched off and on lands one shot. A camp made late leaves existing enemies
            // in zone queries.
            Play.InProcess("Level2Tests", () => {
                Play.Start("level_2");
                Play.Commands(Begin.Trim().Split('\n'));
                var curse = UnityEngine.Object.FindObjectOfType<Curse>();
                var well = GameObject.Find("World/Well").GetComponent<CUniversalObject>();
                // The stage is set through config before SetEnable, so the curse starts on a
                // stage-0 well.
                well.config.current_stage = 0;
                curse.SetEnable(true);                                         // cursed while the well waits at stage 0
                Play.Commands("wait 0.1");
                Assert.False(curse.GetComponentInChildren<SpriteRenderer>(true).enabled);
                well.config.current_stage = 1;
                Play.Commands("wait 0.1");
                Assert.True(curse.gameObject.activeSelf);                      // shown again
                Assert.True(curse.GetComponentInChildren<SpriteRenderer>(true).enabled);
                // A new object at the origin whose nearest waypoint lists no objects. Enabling a
                // curse on it turns the object itself off.
                var lone = new GameObject("LoneCurse");
                Assert.Empty(CWaypoins.Instance.getNearPoint(lone.transform.position).objects);
                lone.AddComponent<Curse>().SetEnable(true);                   // nothing there to curse
                Assert.False(lone.activeSelf);

                var tower = GameObject.Find("World/Tower").GetComponent<Tower>();
                tower.enable(false);
                tower.enable(true);                                            // while its loop waits for a target
                var skeleton = GameObject.Find("Skeleton(Clone)").GetComponent<EnemySkeleton>();
                var hp = typeof(CEnemy).GetField("current_HP", BindingFlags.Instance | BindingFlags.NonPublic);
                // Steps 0.05 s at a time, at most 300 steps (15 s), until current_HP falls below
                // max_HP. current_HP is read through reflection as a non-public field of CEnemy.
                for (int i = 0; i < 300 && (float)hp.GetValue(skeleton) == skeleton.max_HP; i++) Play.Commands("wait 0.05");
                Play.Commands("wait 0.6");
                // Two HitEnemy(1) calls kill a skeleton in the rule above, so HP of 1 after 0.6 s
                // means one point lost to a single shot.
                Assert.Equal(1f, (float)hp.GetValue(skeleton));               // one shot, the next 1.5 s on

                // Graf and then EnemyBase are added to a new object. A zone query over a 50-unit
                // box about the origin must still list the spawned skeleton.
                var late = new GameObject("LateCamp");
                late.AddComponent<Graf>();
                late.AddComponent<EnemyBase>();                                // a camp made during the level
                Assert.Contains(skeleton, EnemyBase.GetEnemiesInZone(new Bounds(Vector3.zero, new Vector3(50, 50, 50))));
            });
        }
    }
}
