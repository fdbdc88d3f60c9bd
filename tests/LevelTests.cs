// Jobs of the first play level ("level_1") through the host, and the rules they rest on: payment and
// refusal, paths round a dangerous point, stage moves by name, medals by difficulty, the best medal kept,
// objects made during the level, a walker held at a dangerous point.
using System;
using System.Collections.Generic;
using game;
using QPath;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Most tests drive the level through Play.Run scripts and check the printed output. The tests
    /// below the divider work in-process or on bare objects.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// Begin starts the level and clicks through the two opening dialog lines. It ends with a
        /// newline so more script can be appended to it.
        /// </summary>
        internal const string Begin = "wait 0.1\nclick LevelController/start_panel/Play\nclick LevelController/dialog_panel/next\nclick LevelController/dialog_panel/next\n";
        /// <summary>
        /// Complete uses KeypadEnter, which finishes the level only in the CHEATS build (see the
        /// cheats test). It then clicks the closing dialog and waits 3.5 s for the result panel.
        /// </summary>
        const string Complete = "key KeypadEnter\nwait 0.1\nclick LevelController/dialog_panel/next\nwait 3.5\n";

        [Fact]
        public void Start_PanelHoldsTime_DialogThenMonolog_GuidePages_PuzzlePartSaved() {
            string output = Play.Run(@"
wait 1
show LevelController/start_panel
click World/PuzzlePart
click LevelController/start_panel/Play
show LevelController/dialog_panel
click LevelController/dialog_panel/next
show LevelController/dialog_panel
click LevelController/dialog_panel/next
show LevelController/monolog
click LevelController/guide_button
show LevelController/Guide_panel
click LevelController/Guide_panel/next
click LevelController/Guide_panel/next
show LevelController/Guide_panel
click LevelController/Guide_panel/close
click World/PuzzlePart
wait 0.6
show LevelController/new_puzzle_panel", "level_1");
            // The tests number the printed blocks from 1 in the order of the script's show
            // commands.
            string[] shows = Play.Shows(output);
            Assert.Contains("Episode text=\"Episode 1\"", shows[1]);
            Assert.Contains("Level_text text=\"Every road starts with a first step. (Level 1)\"", shows[1]);
            Assert.Contains("goal3 text=\"Gather 30 food\"", shows[1]);
            // The order in the output is compared with the Play click: the stage's progress and
            // the saved puzzle part both come after it, even though the puzzle was first clicked
            // while the start panel was up.
            int play = output.IndexOf("> click LevelController/start_panel/Play");
            Assert.True(output.IndexOf("fineshed stage \"grow\"") > play);        // the panel held time (and the puzzle click)
            Assert.True(output.IndexOf("puzzle_part1EASY") > play);
            Assert.Contains("left_panel\n    pers sprite=pers_hero\n    Text text=\"We have arrived. Let us get to work!\"", shows[2]);
            Assert.Contains("right_panel\n    pers sprite=pers_friend\n    Text text=\"First we need food and wood.\"", shows[3]);
            Assert.Contains("Text text=\"There is so much to do.\"", shows[4]);
            Assert.Contains("Index text=\"1/2\"", shows[5]);
            // The guide has two pages, so the first page must not show a third.
            Assert.DoesNotContain("page3", shows[5]);
            Assert.Contains("Index text=\"2/2\"", shows[6]);
            Assert.Contains("text_first", shows[7]);
            // The puzzle part is written into the saved profile, not just shown.
            Assert.Contains("<item key=\"puzzle_part1EASY\" value=\"1\" />", output);
        }

        [Fact]
        public void Resources_HudShowsTheStart_IncomeTextShowsAGain() {
            string output = Play.Run(Begin + @"
show LevelController/resources
wait 2
click World/Bush
wait 5
show LevelController/incomes
show LevelController/resources", "level_1");
            string[] shows = Play.Shows(output);
            // The level starts with 10 food, 20 wood and 0 iron.
            Assert.Contains("food text=\"10\"\n    icon sprite=food_res\n  wood text=\"20\"\n    icon sprite=wood_res\n  iron text=\"0\"", shows[1]);
            // One gathered bush shows a +10 food income text, and food goes from 10 to 20 in the
            // next show.
            Assert.Contains("income_text(Clone) text=\"+10\"\n    icon sprite=food_res", shows[2]);
            Assert.Contains("food text=\"20\"", shows[3]);
        }

        [Fact]
        public void Working_PaysOrRefuses_RightClickRefunds_WorkerGoesRoundTheUnbuiltHouse_StagesAdvance() {
            string output = Play.Run(Begin + @"
wait 1
hover World/House
wait 0.1
show LevelController/bubble
click World/Tavern
click World/House
show LevelController/resources
show World/House/reachable_mark
key Mouse1
hover World/Tavern
show LevelController/resources
wait 1
click World/Tree
wait 10
show LevelController/resources", "level_1");
            string[] shows = Play.Shows(output);
            // Hovering the house shows its price in the bubble: 20 wood and 10 food.
            Assert.Contains("Title text=\"House\"\n  NeedRow\n    label text=\"Need\"\n    icon0 sprite=wood_res\n    count0 text=\"20\"\n    icon1 sprite=food_res\n    count1 text=\"10\"", shows[1]);
            Assert.Contains("hero1 sprite=icon_worker", shows[1]);
            // Wood falls from 20 to 10 and food stays at 10. The tavern was paid for, and the
            // house, clicked next, could not be.
            Assert.Contains("food text=\"10\"\n    icon sprite=food_res\n  wood text=\"10\"", shows[2]);   // the tavern paid, the house not
            Assert.Contains("\nTree \n", output);                                                      // alarm where wood comes from
            // The house's reachable mark shows not_enough when its price can't be paid.
            Assert.Contains("not_enough", shows[3]);
            // The right click gives back the waiting tavern's price, so wood returns to 20.
            Assert.Contains("wood text=\"20\"", shows[4]);                                             // the waiting tavern's price back
            // The printed walk goes through points 1, 5 and 8, avoiding point 3 where the unbuilt
            // house stands.
            Assert.Contains("1; 5; 8; \n", output);                                                   // not through the house (3)
            Assert.DoesNotContain("3; 4; ", output);
            // The tree's stage 2 "chop" finishes without any click for stage 1, and wood ends at
            // 30.
            Assert.Contains("fineshed stage \"chop\" №2", output);                                     // stage 1 "grow" went by itself
            Assert.Contains("wood text=\"30\"", shows[5]);
        }

        [Fact]
        public void Upgrades_PayWithoutWorkers_WithinTheCounts_HiringAddsAWalkingWorker() {
            // The CHEATS build is used so the Alpha keys change resources (Alpha1 adds 50 in the
            // cheats test) and the upgrades can be paid for.
            string output = Play.Run(Begin + @"
click World/House
wait 1.8
show World/House/Canvas
wait 2.2
show World/House/Canvas
click World/House/Canvas/upgrade_button
key Alpha1
key Alpha2
wait 0.1
click World/Tavern
wait 4
click World/Tavern
show World/Castle/workers
click World/Tavern/Canvas/upgrade_button
show World/Castle/workers
click World/Bush
click World/Tree
wait 0.5
click World/House/Canvas/upgrade_button
click World/House/Canvas/upgrade_button
show LevelController/resources
show World/House", "level_1", buildType: "CHEATS");
            string[] shows = Play.Shows(output);
            // "fill=0." matches any fraction below one, so the house is still building at 1.8 s.
            Assert.Contains("time_bar sprite=time_bar\n    fill sprite=time_bar_fill fill=0.", shows[1]);   // building
            Assert.DoesNotContain("upgrade_button", shows[1]);
            // Once built, the upgrade button is there but disabled, and the click on it is
            // reported as not interactable.
            Assert.Contains("upgrade_button sprite=button (button, disabled)", shows[2]);
            Assert.Contains("(World/House/Canvas/upgrade_button is not interactable)", output);
            Assert.DoesNotContain("2 sprite=", shows[3]);                                            // a plain click hires no one
            // Only the tavern's upgrade adds the castle's second worker icon.
            Assert.Contains("1 sprite=worker_home\n  2 sprite=", shows[4]);
            // The output is cut to the part between the bush click and the next house click, so
            // both walks must be printed in that window, meaning they set off together.
            string both = output.Substring(output.IndexOf("> click World/Bush"));
            both = both.Substring(0, both.IndexOf("> click World/House"));                           // both set off at once
            Assert.Contains("1; 7; \n", both);                                                        // to the stand beside each
            Assert.Contains("1; 5; 8; \n", both);
            Assert.Contains("wood text=\"20\"\n    icon sprite=wood_res\n  iron text=\"0\"\n    icon sprite=iron_res\n  gold text=\"10\"", shows[5]);
            // After the house's second upgrade the button is gone, so two is its count of
            // upgrades.
            Assert.DoesNotContain("upgrade_button", shows[6]);                                        // two upgrades, then none
        }

        [Fact]
        public void Castle_ItsHireButtonAsksTheScenesPrice_PaysForAWorker_AndGoesAtTheMaximum() {
            string output = Play.Run(Begin + @"
show World/Castle
hover World/Castle/ControllerCanvas/upgrade_button
wait 0.1
show LevelController/bubble
click World/Bush
wait 5
click World/Castle/ControllerCanvas/upgrade_button
wait 0.1
show World/Castle
show LevelController/resources", "level_1");
            string[] shows = Play.Shows(output);
            // The hire button is disabled at the start: there are 10 food and the price is 20.
            Assert.Contains("ControllerCanvas\n    upgrade_button sprite=button (button, disabled)", shows[1]);   // 10 food of 20
            Assert.Contains("NeedRow\n    label text=\"Need\"\n    icon0 sprite=food_res\n    count0 text=\"20\"", shows[2]);
            // After hiring, the castle shows two workers and no hire button, and food has gone
            // from 20 to 0.
            Assert.Contains("1 sprite=worker_home\n    2 sprite=worker_home\n  ControllerCanvas\n", shows[3]);
            Assert.DoesNotContain("upgrade_button", shows[3]);                                      // two of two workers
            Assert.Contains("food text=\"0\"", shows[4]);
        }

        [Fact]
        public void Objectives_AllMet_CompleteTheLevel_ResultSavesTheMedal_ContinueOpensTheNextLevel() {
            // A fresh home gives an empty profile, so the saved medal and award items below can
            // only come from this run.
            string home = Play.NewHome();
            string output = Play.Run(Begin + @"
click World/House
click World/Bush
wait 9
click World/Tree
click World/Bush
wait 14
click World/Tree
click World/Bush
wait 14
show LevelController/objectives
click World/House/Canvas/upgrade_button
click World/Tree
wait 10
click World/House/Canvas/upgrade_button
click World/Tavern
wait 4
click World/Tavern/Canvas/upgrade_button
show LevelController/objectives
wait 1
show LevelController/dialog_panel
click LevelController/dialog_panel/next
wait 3.5
show LevelController/level_result_panel
click LevelController/level_result_panel/continue_button
wait 1
show Canvas/Map/Viewport/Move/StandartLevels", "level_1", home);
            string[] shows = Play.Shows(output);
            // Midway through, goals 2 and 3 are checked and goal 1 is not yet.
            Assert.Contains("goal2 text=\"    Build the tavern and hire a worker\"\n  goal3 text=\"    Gather 30 food\"\n    check", shows[1]);
            Assert.DoesNotContain("goal1 text=\"    Build the house and upgrade it twice\"\n    check", shows[1]);
            // Splitting on the check sprite and subtracting one counts how often it appears; all
            // three goals must be checked.
            Assert.Equal(3, shows[2].Split(new[] { "check sprite=check" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("setLevelComplete\ndance", output);
            Assert.Contains("Text text=\"Well done! The village can grow now.\"", shows[3]);
            // The script's waits add up to about 51 seconds before the end, so the time is matched
            // only by its "0:5" prefix.
            Assert.Contains("title text=\"A New Home\"\n  time text=\"Time: 0:5", shows[4]);
            // On EASY the medal is saved as 3, next to the award earned on the way.
            Assert.Contains("<item key=\"level1_medalEASY\" value=\"3\" />", output);
            Assert.Contains("<item key=\"ach_nonMagicHeatEASY\" value=\"1\" />", output);
            Assert.Contains("level (1) sprite=map_medal3", shows[5]);
            // Continue opens the map, where level 1 shows its medal and level 2 is playable.
            Assert.Contains("level (2) sprite=map_playable (button)", shows[5]);
        }

        [Fact]
        public void Menu_OpensWithEscape_AsksBeforeRestartAndExit_TimeRunsAfterExit() {
            string output = Play.Run(Begin + @"
key Escape
show LevelController/in_game_menu
click LevelController/in_game_menu/buttons/restart
show LevelController/simple_panel
click LevelController/simple_panel/no_button
click LevelController/in_game_menu/buttons/resume
show LevelController
click LevelController/menu_button
click LevelController/in_game_menu/buttons/restart
click LevelController/simple_panel/yes_button
wait 0.1
show LevelController/start_panel
click LevelController/start_panel/Play
click LevelController/dialog_panel/next
click LevelController/dialog_panel/next
click LevelController/menu_button
click LevelController/in_game_menu/buttons/exit
click LevelController/simple_panel/yes_button
wait 1
inspect MapWorld/Mill/blades", "level_1");
            string[] shows = Play.Shows(output);
            Assert.Contains("resume sprite=button (button)\n", shows[1]);
            Assert.Contains("title text=\"Start the level again?\"", shows[2]);
            // After "no" and resume, the menu is gone and the level goes on.
            Assert.DoesNotContain("\n  in_game_menu\n", shows[3]);
            // Confirming the restart loads level_1 again with its start panel.
            Assert.StartsWith("level_1", shows[4]);
            Assert.Contains("Episode text=\"Episode 1\"", shows[4]);
            Assert.StartsWith("MapScene", shows[5]);
            // On the map, the mill's blades are printed turning, which shows time runs again after
            // leaving through the menu.
            Assert.Contains("blades pos=(0, 0.5, 0) rot=", shows[5]);                                 // the mill turns
        }

        [Fact]
        public void Cheats_OnlyWithTheCheatsBuild_AddFiftyAndComplete() {
            // The same script runs in both builds, so any difference comes from the build type
            // alone.
            const string keys = Begin + "key Alpha1\nkey Alpha4\nwait 0.1\nshow LevelController/resources\n" + Complete + "show LevelController\n";
            string[] plain = Play.Shows(Play.Run(keys, "level_1"));
            Assert.Contains("food text=\"10\"", plain[1]);
            // Without cheats, the keys do nothing: food stays at 10, KeypadEnter doesn't end the
            // level, and the tutorial text remains.
            Assert.DoesNotContain("level_result_panel", plain[2]);
            Assert.Contains("\n  tutorial text=", plain[2]);
            string[] cheats = Play.Shows(Play.Run(keys, "level_1", buildType: "CHEATS"));
            Assert.Contains("food text=\"60\"", cheats[1]);
            Assert.Contains("gold text=\"50\"", cheats[1]);
            Assert.Contains("level_result_panel", cheats[2]);
            Assert.DoesNotContain("\n  tutorial text=", cheats[2]);                                   // CTutorialControl hidden
            Assert.Contains("timer\n", cheats[2]);
            // Only the part before the result panel is searched: on EASY the timer shows no
            // gold-medal clock.
            Assert.DoesNotContain("medal_gold", cheats[2].Substring(0, cheats[2].IndexOf("level_result_panel")));  // EASY: no medal clock
        }

        [Fact]
        public void Medal_OnHardGoldIsLostAfterItsTime_TheBestMedalIsKept() {
            string home = Play.NewHome();
            // The first run creates a profile named Hardy in Hard mode and quits, so the next runs
            // in this home play on HARD.
            Play.Run("wait 5\nkey Space\nwait 2\ntype Canvas/CreatePanel/NameInput Hardy\nclick Canvas/CreatePanel/Ok\nclick Canvas/Profiles/Modes/Hard\nquit", null, home);
            string fast = Play.Run(Begin + Complete, "level_1", home, "CHEATS");
            Assert.Contains("<item key=\"level1_medalHARD\" value=\"3\" />", fast);
            // After 205 s of play the timer shows silver and no longer gold, and the level is then
            // completed.
            string slow = Play.Run(Begin + "wait 205\nshow LevelController/timer\n" + Complete, "level_1", home, "CHEATS");
            Assert.Contains("silver sprite=medal_silver fill=", slow);
            Assert.DoesNotContain("gold sprite=medal_gold", Play.Shows(slow)[1]);
            Assert.DoesNotContain("level1_medalHARD\" value=\"2\"", slow);                             // medal 2 does not replace 3
            // The slower run's medal 2 is not saved over the earlier 3.
            Assert.Contains("<item key=\"level1_medalHARD\" value=\"3\" />", slow);
        }

        // ------------------------------------------------------------------ rules, in-process
        [Fact]
        public void Objects_MadeDuringTheLevel_AnInstantFirstStageEndsSafely_WorkBesideTheCastleFreesItsWorker() {
            Play.InProcess("LevelTests", () => {
                Play.Start("level_1");
                Play.Commands(Begin.Trim().Split('\n'));
                // The new objects are placed under the scene's World transform, like the level's
                // own objects.
                var parts = new Host.LevelParts { World = GameObject.Find("World").transform };
                Sprite food = ResourceList.BaseResources[0];
                // A local function makes a new sprout stage on each call, so the bush and the seed
                // don't share one Stage.
                Stage Sprout() { return Host.Scenes.ObjectStage("sprout", null, null, 0, Host.Scenes.Needs(null, E_PEOPLE_TYPE.E_TIME)); }
                var bush = Host.Scenes.UniversalObject(parts, "Sprout", "obj_bush", new Vector3(3, 1), Sprout(),
                    Host.Scenes.ObjectStage("gather", null, Host.Scenes.Res(food, 10), 1, Host.Scenes.Needs("Gather")));
                bush.LevelStart();                                                      // as an enemy's object starts
                // Stage numbers count from 1 (see the stage test), so 2 means the sprout stage
                // ended at start and the bush moved on to gathering.
                Assert.Equal(2, bush.config.current_stage);
                var seed = Host.Scenes.UniversalObject(parts, "Seed", "obj_bush", new Vector3(3, -1), Sprout());
                seed.LevelStart();
                // The seed has only the sprout stage. Once it finishes at start, nothing is left,
                // and the seed does not stay dangerous.
                Assert.False(seed.isDanger);                                            // all done at once: safe

                // A well by the castle, reached at the castle's own point: its worker works at home.
                var well = Host.Scenes.UniversalObject(parts, "Well", "obj_well", new Vector3(-0.5f, -0.3f),
                    Host.Scenes.ObjectStage("draw", null, Host.Scenes.Res(food, 10), 0.5f, Host.Scenes.Needs("Gather")));
                // The well is marked as not static before LevelStart, so it starts as a placed
                // object and not a fixed one.
                well.isStaticPosition = false;
                well.LevelStart();
                CWorker worker = CUnitController.Instance.getWorkers()[0];
                Play.Commands("click World/Well", "wait 1.5");
                // Food goes from 10 to 20: the well's 10 are handed in, and the worker is free
                // again within 1.5 s.
                Assert.Equal("20", GameObject.Find("LevelController/resources/food").GetComponent<UnityEngine.UI.Text>().text);
                Assert.True(worker.isFreeState());                                      // the bag handed in, not carried on
            });
        }

        [Fact]
        public void Stages_MoveByName_NextKeepsTheStage_AnUnknownNameKeepsIt() {
            // Three stages: build, upgrade, ruin. current_stage counts from 1.
            var config = new CObjectConfig { arr_stage = new[] { new Stage { StageName = "build" }, new Stage { StageName = "upgrade" }, new Stage { StageName = "ruin" } } };
            config.setStageByName("ruin");
            // "ruin" is the third stage, so it gives 3, not its array index 2.
            Assert.Equal(3, config.current_stage);
            config.setStageByName("next");
            // "next" from the last stage has nowhere to go, and the stage stays at 3.
            Assert.Equal(3, config.current_stage);
            config.setStageByName("upgrade");
            // Stage 2 is arr_stage[1], which again shows the one-based count.
            Assert.Same(config.arr_stage[1], config.getCurrentStage());
            config.setStageByName("nowhere");
            // An unknown name leaves the stage at 2, and a stage of -1 gives no current stage.
            Assert.Equal(2, config.current_stage);
            config.current_stage = -1;
            Assert.Null(config.getCurrentStage());
        }

        /// <summary>
        /// Builds a small waypoint graph on a fresh engine. The object stays inactive while the
        /// graph is filled, so CWaypoins wakes only once its points and edges are in place.
        /// </summary>
        static CWaypoins Graph() {
            Engine.Reset();
            var go = new GameObject("Waypoints");
            go.SetActive(false);
            // 0 - 1 - 2 straight; 0 - 3 - 4 - 2 the long way; 5 hangs off 1 only; 6 is linked to none.
            var graf = go.AddComponent<Graf>();
            graf.points = new List<Vector3> { new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(0, -1), new Vector3(1, -2), new Vector3(1, 1), new Vector3(5, 5) };
            // Each point has its own property entry, so there are seven empty strings for seven
            // points.
            graf.pointProperties = new List<string> { "", "", "", "", "", "", "" };
            // Pairs of point indices make six edges: 0-1, 1-2, 0-3, 3-4, 4-2 and 1-5.
            int[] e = { 0, 1, 1, 2, 0, 3, 3, 4, 4, 2, 1, 5 };
            for (int i = 0; i < e.Length; i += 2) graf.edges.Add(new Edge { start = e[i], end = e[i + 1] });
            var waypoints = go.AddComponent<CWaypoins>();
            waypoints.stepPrefab = new GameObject("step");
            go.SetActive(true);
            return waypoints;
        }

        [Fact]
        public void Paths_GoRoundADangerousPoint_AndThroughItWhenItIsTheOnlyWay() {
            CWaypoins waypoints = Graph();
            List<Point> p = waypoints.points;
            Assert.Equal(new[] { p[0], p[1], p[2] }, waypoints.getPath(p[0], p[2]));

            var blocker = new GameObject("Rock").AddComponent<CUniversalObject>();
            // isDanger is set through reflection, and p[1] then carries the dangerous object.
            typeof(CUniversalObject).GetProperty("isDanger").SetValue(blocker, true);
            p[1].AddObject(blocker);
            // With p[1] dangerous, the walk from 0 to 2 takes the long way through 3 and 4.
            Assert.Equal(new[] { p[0], p[3], p[4], p[2] }, waypoints.getPath(p[0], p[2]));
            // Since a safe path exists, no dangerous point is reported for 0 to 2.
            Assert.Null(waypoints.isRoadDanger(p[0], p[2]));
            Assert.Equal(new[] { p[0], p[1], p[5] }, waypoints.getPath(p[0], p[5]));    // the only way
            // Point 5 can only be reached through 1, so the path goes through the danger and p[1]
            // is the point reported.
            Assert.Same(p[1], waypoints.isRoadDanger(p[0], p[5]));
            waypoints.MarkAllReachablePointFrom(p[0]);
            // Marking from p[0] stops at the danger, so p[5] keeps a search cost of -1.
            Assert.Equal(-1, p[5].search_cost);                                            // not past the danger
        }

        [Fact]
        public void Walking_APausedUnitWaitsOutItsDangerousProblem_AWayToNowhereLeavesTheWalkOn() {
            List<Point> p = Graph().points;
            var rock = new GameObject("Rock").AddComponent<CUniversalObject>();
            rock.transform.position = p[1].position;
            // The rock gets a one-unit box and p[1] as its place, so its zone covers the points
            // round (1, 0).
            rock.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one;
            ((List<Point>)Host.Scenes.Get(rock, "placePoses")).Add(p[1]);
            var danger = typeof(CUniversalObject).GetProperty("isDanger");
            danger.SetValue(rock, true);
            p[1].AddObject(rock);
            var walker = new GameObject("Walker").AddComponent<People>();
            new GameObject("image").transform.SetParent(walker.transform);
            walker.speed = 1;
            // One frame runs before the walk is ordered, so the walker is set up first.
            Engine.Frame(0.1f);
            walker.moveFromTo(p[0], p[5]);                                                 // through the rock: the only way
            // Seven frames of 0.1 at speed 1 come to 0.7, which puts the walker inside the rock's
            // unit box round (1, 0) on its way to p[1].
            for (int i = 0; i < 7; i++) Engine.Frame(0.1f);
            walker.pauseMove(true);                                                        // held in the rock's zone
            for (int i = 0; i < 3; i++) Engine.Frame(0.1f);
            // While paused at a dangerous problem, the walker stays still across three frames.
            Assert.False(walker.isMoving);
            danger.SetValue(rock, false);
            Engine.Frame(0.1f);
            // Once the rock is no longer dangerous, one frame is enough to start it again.
            Assert.True(walker.isMoving);                                                  // solved: on again
            walker.moveTo(p[6]);                                                           // no way there
            for (int i = 0; i < 6; i++) Engine.Frame(0.1f);
            // Asking for p[6], which no edge reaches, doesn't stop the walk in progress.
            Assert.True(walker.isMoving);
            for (int i = 0; i < 25; i++) Engine.Frame(0.1f);
            // The remaining path 0-1-5 is 2 units long, so 25 more frames of 0.1 are enough to end
            // exactly on p[5].
            Assert.Equal((Vector2)p[5].position, (Vector2)walker.transform.position);      // and the walk's end reached
            walker.moveMaxTo(p[6]);                                                        // nothing to walk: there at once
            // moveMaxTo with an unreachable target leaves nothing to walk, and the walker counts
            // as arrived at once.
            Assert.True(walker.isArrived);
        }
    }
}
