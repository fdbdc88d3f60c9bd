// Jobs of the mini-game levels (level_4 Majong, level_5 Shard, level_6 Bang) and the rules they rest on:
// when a Majong tile is free, the medal each timer gives, StarScore's silver and gold thresholds.
using System;
using System.Collections.Generic;
using System.Linq;
using Majong;
using MiniGame;
using MiniGames;
using ShardGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Levels 4 to 6 run here in two ways: through a host process fed a command script, checked
    /// against its printed scene dumps and saved profile keys, or in this process, where the tile,
    /// timer and score components are built by hand and driven frame by frame.
    /// </summary>
    public class MiniGameTests
    {
        /// <summary>A HOME whose last player, Ann, plays on NORMAL (EASY, the default, keeps every medal).</summary>
        static string NormalHome() {
            // A fresh HOME is driven through the main menu to create a player and pick Normal; the
            // quit makes the host write the profile, so later runs with this HOME save medal keys
            // ending in NORMAL.
            string home = Play.NewHome();
            Play.Run("wait 0.5\ntype Canvas/CreatePanel/NameInput Ann\nclick Canvas/CreatePanel/Ok\nclick Canvas/Profiles/Modes/Normal\nquit", "MainMenuScene", home);
            return home;
        }

        /// <summary>Clears level_4's board: Z+W, then X+Y (a pair after the shuffle), A+D and B+C, showing the board
        /// after the first two pairs.</summary>
        const string MajongSolve = @"
click Board/Layer1/Z
click Board/Layer1/W
wait 2
show Board
click Board/Layer1/X
click Board/Layer1/Y
wait 2
show Board
click Board/Layer0/A
click Board/Layer0/D
click Board/Layer0/B
click Board/Layer0/C
wait 2
show Majong/level_result_panel";

        /// <summary>
        /// Z is clicked before play and then refused, Y with A is refused because A lies under X,
        /// and the 61 s wait runs past the gold time before the board is solved.
        /// </summary>
        [Fact]
        public void Majong_CoveredAndSideBlockedTilesRefused_PairsGo_ShuffleWhenNoOpenPair_ThenMedalSaved() {
            // Types: A2 B4 C4 D1 below; X1 Y2 over A and D, Z3 W3 beside them. EASY: no medal is lost.
            string output = Play.Run(@"
click Board/Layer1/Z
click Majong/start_panel/play
click Board/Layer1/Y
click Board/Layer0/A
click Board/Layer0/B
click Board/Layer1/X
wait 61" + MajongSolve, "level_4");
            // Shows cuts at each "scene " marker, so index 0 is the output before the first show
            // and index 1 is the first dump.
            string[] shows = Play.Shows(output);
            Assert.Equal("Board Layer0 A B C D Layer1 X Y", Names(shows[1]));   // Y+A, X+Y refused; Z+W went
            Assert.Equal("Board Layer0 A B C D Layer1", Names(shows[2]));       // the shuffle paired X and Y
            Assert.Contains("time text=\"Time: 1:05\"", shows[3]);
            // The wait went past the 60 s gold time, yet gold (3) is saved, because EASY keeps
            // every medal.
            Assert.Contains("<item key=\"level4_medalEASY\" value=\"3\" />", output);
        }

        /// <summary>
        /// The level is finished, left through the result panel, reopened from the map's fifth
        /// level button and finished again, all in one host process.
        /// </summary>
        [Fact]
        public void Majong_ReachedFromTheMap_FinishedTwiceInASession_ShowsItsResultBothTimes() {
            string output = Play.Run("click Majong/start_panel/play" + MajongSolve + @"
click Majong/level_result_panel/continue_button
wait 3
click Canvas/Map/Viewport/Move/StandartLevels/level (4)
wait 3
click Majong/start_panel/play" + MajongSolve, "level_4");
            Assert.DoesNotContain("Exception", output);
            // The session lasts far more than 4 s, so "0:04" shows the clock started again for the
            // second run.
            Assert.Contains("title text=\"Stone Hills\"\n  time text=\"Time: 0:04\"", Play.Shows(output).Last());
        }

        /// <summary>
        /// Skip(1) drops the rest of the "scene" line, TakeWhile stops at the host's next line
        /// starting with "&gt;", and blank and "selection" lines are left out, giving names such as
        /// "Board Layer0 A B C D".
        /// </summary>
        static string Names(string show) {
            var lines = show.Split('\n').Skip(1).TakeWhile(l => !l.StartsWith(">")).Select(l => l.Trim());
            return string.Join(" ", lines.Where(l => l.Length > 0 && l != "selection"));
        }

        [Fact]
        public void Shard_TapsAddSubtractAddTimeAndCollect_ReachingTheScoreFinishesWithTheMedal() {
            // Pattern 111, 2, 3, 4111 (plus, minus, time, all); the score to reach is 6.
            string output = Play.Run(@"
wait 0.5
click Shard/start_panel/play
wait 0.5
click Shard/Targets/plus(Clone)
click Shard/Targets/plus(Clone)
wait 0.5
click Shard/Targets/plus(Clone)
wait 0.5
click Shard/Targets/plus(Clone)
wait 0.6
click Shard/Targets/minus(Clone)
wait 1.7
show Shard/Panel
wait 0.5
click Shard/Targets/time(Clone)
wait 1
show Shard/Panel
wait 1.4
click Shard/Targets/all(Clone)
wait 2.1
click Shard/Targets/plus(Clone)
wait 0.5
click Shard/Targets/plus(Clone)
wait 0.5
show Shard
click Shard/Targets/plus(Clone)
wait 0.5
show Shard", "level_5", NormalHome());
            string[] shows = Play.Shows(output);
            Assert.Contains("Timer sprite=timer_bar fill=0.97", shows[1]);
            Assert.Contains("Timer sprite=timer_bar fill=0.99", shows[2]);        // 4 s given back
            Assert.DoesNotContain("level_result_panel", shows[3]);                // 3 - 3 + 3 + 2: a second tap scored nothing
            // The result panel appears after the third plus tap of the second run, with 10 s on
            // its clock.
            Assert.Contains("time text=\"Time: 0:10\"", shows[4]);
            // The level was finished within the gold time, so NORMAL still saves gold.
            Assert.Contains("<item key=\"level5_medalNORMAL\" value=\"3\" />", output);
        }

        [Fact]
        public void Bang_HitsAddWrongOnesSubtract_TargetsOnlyAtFreePlaces_TimerEndShowsStarsAndKeepsTheBetter() {
            // Pattern 1, 3, 21, 1111, 21 (apple, bomb, pear) at 3 places every 2 s; gold at 12, silver at 2; 20 s.
            string home = NormalHome();
            string output = Play.Run(@"
wait 1.5
click Bang/Targets/apple(Clone)
show Bang/Minigame_Interface/Score
wait 1.3
click Bang/Targets/bomb(Clone)
show Bang/Minigame_Interface/Score
wait 2.7
click Bang/Targets/apple(Clone)
click Bang/Targets/pear(Clone)
wait 2
show Bang/Targets
wait 13
show Bang/Minigame_Interface", "level_6", home);
            string[] shows = Play.Shows(output);
            // One apple gives a score of 1. With silver at 2, the silver star is filled 1 / 2 =
            // 0.50 and gold is still empty.
            Assert.Contains("silver sprite=star fill=0.50\n  gold sprite=star fill=0.00\n  Count text=\"1\"", shows[1]);
            // The bomb takes the score from 1 back to 0.
            Assert.Contains("Count text=\"0\"", shows[2]);
            Assert.Equal("Targets apple(Clone) apple(Clone) apple(Clone)", Names(shows[3]));   // 1111 at 3 free places
            // The result panel comes only after the 20 s timer ends; no score finishes the level
            // earlier.
            Assert.Contains("level_result_panel\n    title text=\"River Town\"", shows[4]);
            Assert.Contains("<item key=\"level6_medalNORMAL\" value=\"2\" />", output);        // silver

            // The same HOME is used again and nothing is tapped for 21 s, so the run ends on a
            // score of 0, a worse result than before.
            string worse = Play.Run("wait 21\nshow Bang/Minigame_Interface/Score", "level_6", home);
            Assert.Contains("Count text=\"0\"", worse);
            // The worse finish must not replace the saved silver (2) with a lower value.
            Assert.DoesNotContain("level6_medalNORMAL\" value=\"1\"", worse);
        }

        [Fact]
        public void Bang_AZeroDigitSpawnsNothing_ATargetTappedLateFreesItsPlaceOnce() {
            var log = new List<string>();
            // The game's log is collected into the list rather than printed, so exceptions can be
            // checked after the body ends.
            Play.InProcess("MiniGameTests", log, () => {
                Play.Start("level_6");
                var bang = GameObject.Find("Bang").GetComponent<BangGame.BangGameController>();
                bang.Pattern = new List<int> { 102 };                       // pear, nothing, apple
                Play.Commands("wait 0.5");
                // The 0 digit spawned nothing between the pear and the apple, so only two targets
                // are active.
                Assert.Equal("pear(Clone) apple(Clone)", Children("Bang/Targets"));

                // Start loads the scene again, so the controller must be looked up anew; the old
                // reference belongs to the unloaded scene.
                Play.Start("level_6");
                bang = GameObject.Find("Bang").GetComponent<BangGame.BangGameController>();
                bang.Pattern = new List<int> { 1 };
                bang.PatternTime = 1;
                bang.Positions.RemoveRange(1, 2);                           // one place; an apple rises 1 s, holds 2, sinks 1
                // The apple is tapped at 2.5 s, while it holds. Three seconds later only one apple
                // stands at the single place, so the place was freed once by the tap and not a
                // second time when the sinking would have ended.
                Play.Commands("wait 2.5", "click Bang/Targets/apple(Clone)", "wait 3");
                Assert.Equal("apple(Clone)", Children("Bang/Targets"));     // the next apple, alone at the place
            });
            // Checked after InProcess returns, so this also covers anything logged during its
            // teardown.
            Assert.DoesNotContain(log, l => l.Contains("Exception"));
        }

        [Fact]
        public void PauseMenus_StopTheGame_RestartReloads_ExitGoesToTheMap() {
            // Z and W are clicked while the menu is open, then the game resumes, and later restart
            // is used.
            string majong = Play.Run(@"
click Majong/start_panel/play
click Majong/Menu
click Board/Layer1/Z
click Board/Layer1/W
click Majong/in_game_menu/buttons/resume
wait 2
show Board/Layer1
click Majong/Menu
click Majong/in_game_menu/buttons/restart
wait 3
show Majong", "level_4");
            string[] shows = Play.Shows(majong);
            Assert.Contains("Z", Names(shows[1]).Split(' '));                   // no tile is taken while paused
            // Restart loads level_4 again: the dump begins with the scene name, and the start
            // panel is back.
            Assert.StartsWith("level_4", shows[2]);
            Assert.Contains("start_panel", shows[2]);

            // The first restart is declined with "no", and the second is confirmed with "yes".
            string shard = Play.Run(@"
click Shard/start_panel/play
click Shard/Menu
click Shard/in_game_menu/buttons/restart
show Shard/in_game_menu
click Shard/in_game_menu/simple_panel/no_button
click Shard/in_game_menu/buttons/restart
click Shard/in_game_menu/simple_panel/yes_button
wait 0.2
show Shard", "level_5");
            shows = Play.Shows(shard);
            // While the confirmation asks, the restart button is shown disabled.
            Assert.Contains("restart sprite=button (button, disabled)", shows[1]);
            Assert.Contains("title text=\"Start the level again?\"", shows[1]);
            Assert.Contains("start_panel", shows[2]);

            // The menu opens 1 s into the 20 s level, and the clock is read before and after a 2 s
            // wait.
            string bang = Play.Run(@"
wait 1
click Bang/Minigame_Interface/Menu
show Bang/Minigame_Interface/Clock
wait 2
show Bang/Minigame_Interface/Clock
click Bang/Minigame_Interface/in_game_menu/buttons/exit
click Bang/Minigame_Interface/in_game_menu/simple_panel/yes_button
wait 0.5
show Canvas_UI/Menu/Back", "level_6");
            shows = Play.Shows(bang);
            // After 1 s of 20 s, the clock fills 1 / 20 = 0.05.
            Assert.Contains("fill sprite=clock_fill fill=0.05", shows[1]);
            Assert.Contains("fill sprite=clock_fill fill=0.05", shows[2]);     // the clock stands while paused
            // Exiting and confirming with "yes" leads to the map scene.
            Assert.StartsWith("MapScene", shows[3]);
        }

        // ------------------------------------------------------------------ rules, in-process
        static MajongChip Chip(string name) {
            // A lone tile with a 2D collider and the tile component, placed on no board;
            // neighbours are linked by hand in the test.
            var go = new GameObject(name);
            go.AddComponent<BoxCollider2D>();
            return go.AddComponent<MajongChip>();
        }

        [Fact]
        public void MajongTile_IsFreeWithNothingAbove_AndNotClosedOnBothSidesOfARowOrColumn() {
            // Reset clears objects left by earlier in-process tests.
            Engine.Reset();
            MajongChip tile = Chip("tile"), left = Chip("left"), right = Chip("right"), top = Chip("top"), bottom = Chip("bottom"), above = Chip("above");
            tile.AddNearChip(left, SIDE.LEFT);
            tile.AddNearChip(top, SIDE.TOP);
            // The row is closed on the left only and the column on the top only, so neither is
            // closed on both sides.
            Assert.True(tile.IsActive);
            tile.AddNearChip(right, SIDE.RIGHT);
            // Left and right are both present, so the row is closed on both sides.
            Assert.False(tile.IsActive);
            left.SetCompleted();                       // a neighbour that goes tells the tile
            Assert.True(tile.IsActive);
            tile.AddNearChip(bottom, SIDE.BOTTOM);
            // The row is open again, but top and bottom now close the column.
            Assert.False(tile.IsActive);
            top.SetCompleted();
            // Removing top opens the column, yet a tile above still blocks this one.
            tile.AddNearChip(above, SIDE.ABOVE);
            Assert.False(tile.IsActive);
            above.SetCompleted();
            Assert.True(tile.IsActive);
            tile.SetCompleted();                       // no tile has it as a neighbour
            Assert.True(tile.IsCompleted);
        }

        /// <summary>
        /// Only the direct children that are active themselves are listed, by name, in hierarchy
        /// order.
        /// </summary>
        static string Children(string path) {
            return string.Join(" ", GameObject.Find(path).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        }

        [Fact]
        public void Majong_TheOnlyOpenTileGoes_ASpareBelowTakesItsTypeAndPairsWithItsMate() {
            // T1 S5 U1 over a spare slot, B5 and two more: once T+U go, S is the only open tile.
            string[] board = Host.Scenes.MajongLayers;
            var log = new List<string>();
            // The first string is layer 0 and the second is layer 1.
            Host.Scenes.MajongLayers = new[] { ". B5 . .", "T1 S5 U1 ." };
            try {
                Play.InProcess("MiniGameTests", log, () => {
                    Play.Start("level_4");
                    Play.Commands("click Majong/start_panel/play", "click Board/Layer1/T", "click Board/Layer1/U", "wait 2");
                    Assert.Equal("empty B", Children("Board/Layer0"));          // S gone, the spare in play
                    Assert.Equal("", Children("Board/Layer1"));
                    Assert.Equal(Color.white, GameObject.Find("Board/Layer0/B").GetComponent<SpriteRenderer>().color);   // layer 0 is now the current one
                    // The spare took sprite chip_5, the type of S, which is what lets it pair with
                    // B.
                    Assert.Equal("chip_5", GameObject.Find("Board/Layer0/empty").GetComponent<SpriteRenderer>().sprite.name);
                    Play.Commands("click Board/Layer0/empty", "click Board/Layer0/B", "wait 2");
                    // Clearing the spare and B finishes the level.
                    Assert.True(GameObject.Find("Majong").GetComponent<MajongController>().LevelCompleted);
                });
            } finally {
                Host.Scenes.MajongLayers = board;
            }
            Assert.DoesNotContain(log, l => l.Contains("Exception") || l.Contains("couldn't"));
        }

        /// <summary>An inactive game object with the controller T (set up) and its timer U with their HUD.</summary>
        static GameObject TimedGame<T, U>(Action<T> setup) where T : MonoBehaviour where U : MonoBehaviour {
            Engine.Reset();
            var go = new GameObject("game");
            go.SetActive(false);
            setup(go.AddComponent<T>());
            U timer = go.AddComponent<U>();
            var stars = Enumerable.Range(0, 3).Select(i => { var s = new GameObject("star" + i, typeof(RectTransform)); s.AddComponent<Image>(); return s; }).ToList();
            typeof(U).GetField("TimerImage").SetValue(timer, new GameObject("bar", typeof(RectTransform)).AddComponent<Image>());
            typeof(U).GetField("Stars").SetValue(timer, stars);
            go.SetActive(true);
            Engine.Frame(0);
            return go;
        }

        /// <summary>
        /// The seconds are stepped one frame at a time, so the medal can change on any of them.
        /// </summary>
        static int MedalAfter(GameObject game, int seconds) {
            for (int i = 0; i < seconds; i++) Engine.Frame(1);
            return game.GetComponent<IMiniGameTimer>().Medal;
        }

        [Fact]
        public void Timers_GoldFor60s_ThenSilverAndBronze20sEach_ThenNone_StoppedByPause_ShardTimeRewinds() {
            GameObject majong = TimedGame<MajongController, MajongTimer>(m => m.Layers = new List<GameObject>());
            majong.GetComponent<MajongController>().Pause = false;
            // The seconds add up to 59, 60, 79, 80 and 100. So gold holds below 60, silver from
            // 60, bronze from 80, and nothing at 100.
            Assert.Equal(new[] { 3, 2, 2, 1, 0 }, new[] { 59, 1, 19, 1, 20 }.Select(s => MedalAfter(majong, s)));
            majong.GetComponent<MajongController>().Pause = true;
            // The paused seconds must not move the clock: FullTime stays 100.
            MedalAfter(majong, 5);
            Assert.Equal(100f, majong.GetComponent<IMiniGameTimer>().FullTime);

            GameObject shard = TimedGame<ShardGameController, ShardTimer>(s => s.Pattern = new List<int> { 1 });
            // Shard's timer stays paused until PauseTime(false), so 70 s leave gold in place.
            Assert.Equal(3, MedalAfter(shard, 70));                     // paused until started
            shard.GetComponent<ShardGameController>().PauseTime(false);
            Assert.Equal(3, MedalAfter(shard, 58));
            shard.GetComponent<ShardTimer>().AddTime(4);
            // After 58 s, AddTime(4) brings the time back to 54, so the totals are 59 (gold), 60
            // (silver) and 80 (bronze).
            Assert.Equal(new[] { 3, 2, 1 }, new[] { 5, 1, 20 }.Select(s => MedalAfter(shard, s)));
        }

        static StarScore Stars(int needToGold) {
            var go = new GameObject("Score");
            go.SetActive(false);
            // Children are added in the order bronze, silver, gold, then Count. The root has no
            // Image, so images[1] is silver and images[2] is gold.
            foreach (string star in new[] { "bronze", "silver", "gold" }) new GameObject(star, typeof(RectTransform)).AddComponent<Image>().transform.SetParent(go.transform);
            new GameObject("Count", typeof(RectTransform)).AddComponent<Text>().transform.SetParent(go.transform);
            var score = go.AddComponent<StarScore>();
            score.NeedToGold = needToGold;
            go.SetActive(true);
            return score;
        }

        [Fact]
        public void StarScore_SilverTenBelowGold_GoldAtNeedToGold_SilverFromZeroBelowTen_ScoreNeverBelowZero() {
            Engine.Reset();
            StarScore score = Stars(15);
            // NeedToGold is 15, so silver comes at 5. Scores of 4, 5, 14 and 15 give 0, 1, 1 and
            // 2.
            Assert.Equal(new[] { 0, 1, 1, 2 }, new[] { 4, 1, 9, 1 }.Select(d => { score.ChangeScore(d); return score.getCurenResult(); }));
            score.ChangeScore(-5);
            Image[] images = score.GetComponentsInChildren<Image>();
            // Gold fills (10 - 5) / (15 - 5) = 0.5.
            Assert.Equal(new[] { 1f, 0.5f }, new[] { images[1].fillAmount, images[2].fillAmount });   // 10: silver full, gold half
            Assert.Equal("10", score.GetComponentInChildren<Text>().text);

            StarScore low = Stars(8);
            low.ChangeScore(-2);
            // NeedToGold 8 is below ten, so silver counts from zero. The -2 is held at 0, and the
            // result is still 1.
            Assert.Equal(1, low.getCurenResult());
            Assert.Equal("0", low.GetComponentInChildren<Text>().text);
        }
    }
}
