// Jobs of the world map (medals, locks, the move to a level, the diary, books, puzzle, awards) and of
// the cartoons, through the host; and the award and gold-time rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Most tests run the map through Play.Run, with a profile seeded by Play.Home for a difficulty
    /// and a set of key/value pairs. A few run in-process to change scene objects directly.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Level buttons are named "level (n)", so Level + "(4)" names the button for level 4.
        /// </summary>
        const string Level = "Canvas/Map/Viewport/Move/StandartLevels/level ";
        const string Awards = "Canvas_UI/Awards_panel/Scroll View/Viewport/AwardsControl/";

        /// <summary>
        /// Medals builds profile entries for an inclusive range of levels. For example,
        /// Medals("NORMAL", 1, 2, 1) gives level1_medalNORMAL = 1 and level2_medalNORMAL = 1.
        /// </summary>
        static Dictionary<string, int> Medals(string suffix, int from, int to, int medal) {
            var d = new Dictionary<string, int>();
            for (int i = from; i <= to; i++) d["level" + i + "_medal" + suffix] = medal;
            return d;
        }


        [Fact]
        public void Map_ShowsMedalsOfTheCurrentDifficulty_LocksLevels_AndALevelLoadsThroughTheLoadingScreen() {
            // Levels 1 and 2 have NORMAL medals. Level 3 has only a HARD one, so on NORMAL level 3
            // counts as unplayed.
            var profile = new Dictionary<string, int> { ["level1_medalNORMAL"] = 3, ["level2_medalNORMAL"] = 1, ["level3_medalHARD"] = 2 };
            string output = Play.Run($@"
wait 0.2
show Canvas/Map/Viewport/Move/StandartLevels
click {Level}(4)
hover {Level}(3)
show Canvas/bubble
click {Level}(3)
wait 0.2
show Canvas", "MapScene", Play.Home(DIFFICULTY_NAMES.NORMAL, profile));
            string[] shows = Play.Shows(output);
            // The medal value picks the button sprite and how many mark children appear. Medal 3
            // gives three marks, and medal 1 gives one, so level (3) follows right after level 2's
            // single mark.
            Assert.Contains("level (1) sprite=map_medal3 (button)\n    Text text=\"1\"\n    medal1 sprite=map_medal_mark\n    medal2 sprite=map_medal_mark\n    medal3", shows[1]);
            Assert.Contains("level (2) sprite=map_medal1 (button)\n    Text text=\"2\"\n    medal1 sprite=map_medal_mark\n  level (3)", shows[1]);
            Assert.Contains("level (3) sprite=map_playable (button)", shows[1]);          // the HARD medal does not count on NORMAL
            // Level 4 stays locked because level 3 has no NORMAL medal, and clicking it is
            // refused.
            Assert.Contains("level (4) sprite=map_locked (button, disabled)", shows[1]);
            Assert.Contains("level (4) is not interactable", output);
            // Hovering a level fills the bubble with that level's number.
            Assert.Contains("body\n    Text text=\"3\"", shows[2]);
            // Clicking level 3 goes through LoadingScene, which shows level 3's photo, name and
            // quote.
            Assert.StartsWith("LoadingScene", shows[3]);
            Assert.Contains("Photo sprite=hero3\n  NamePlate\n    Name text=\"Forest Road\"\n  Quote text=\"Every road starts with a first step. (Level 3)\"", shows[3]);
        }

        [Fact]
        public void Map_LevelsOpenAfterTheirPrerequisite_AndBackReturnsToTheMenu() {
            // The EASY medal on level 2 unlocks level 3. The medal on level 101 is the only one
            // among the extra levels.
            var profile = new Dictionary<string, int> { ["level2_medalEASY"] = 1, ["level101_medalEASY"] = 1 };
            string output = Play.Run($@"
wait 0.2
show Canvas/Map/Viewport/Move
show Canvas_UI/Menu/done_all_levels
click Canvas_UI/Menu/Back
wait 2
show Canvas/Menu/Welcome
quit", "MapScene", Play.Home(DIFFICULTY_NAMES.EASY, profile));
            string[] shows = Play.Shows(output);
            Assert.Contains("level (1) sprite=map_playable (button)", shows[1]);         // its own prerequisite
            Assert.Contains("level (3) sprite=map_playable (button)", shows[1]);         // after level 2
            Assert.Contains("level (4) sprite=map_locked (button, disabled)", shows[1]);
            // The extra-level counter reads 1/6, and only level 101's medal counts toward it.
            Assert.Contains("done_all_levels text=\"1/6\"", shows[2]);
            // Back leads to the main menu, which greets the profile's name.
            Assert.Contains("Welcome text=\"Welcome, Tom!\"", shows[3]);
            // The saved profile printed in the output records one extra level done as ach_beerEASY
            // = 1.
            Assert.Contains("<item key=\"ach_beerEASY\" value=\"1\" />", output);       // one extra level done
        }

        [Fact]
        public void Cartoons_AdvanceByClickOrTimer_ChainToTheNext_ThenMoveToTheSceneOfTheSetting() {
            // From the main menu on a profile that never saw a cartoon: they return to the menu.
            string all = Play.Run(@"
wait 0.1
click Canvas/Menu/Cartoons
wait 2
show Canvas
key Mouse0
wait 0.1
show Canvas
wait 10
show Canvas
key Mouse0
wait 0.1
key Mouse0
wait 0.1
key Mouse0
wait 0.1
key Mouse0
wait 0.1
key Mouse0
wait 0.1
key Mouse0
wait 0.1
show
wait 2
show", "MainMenuScene", Play.Home(DIFFICULTY_NAMES.NORMAL));
            string[] shows = Play.Shows(all);
            Assert.Contains("Text text=\"A storm drives the settlers from their old home.\"\n  Cartoon1\n    Slide1 sprite=cartoon1_1\n", shows[1]);
            Assert.Contains("Text text=\"They find a quiet valley by the river.\"\n  Cartoon1\n    Slide2", shows[2]);
            Assert.Contains("Text text=\"The bridge is old, but it still holds.\"\n  Cartoon2\n    Slide1", shows[3]);
            Assert.StartsWith("LoadingScene", shows[4]);
            Assert.StartsWith("MainMenuScene", shows[5]);

            // From the map: a cartoon opens after its level, and returns to the map.
            string map = Play.Run(@"
wait 0.1
click Canvas_UI/Menu/Cartoons
click Canvas/Map/Viewport/Move/ColectionsLevels/Cartoon (3)
click Canvas/Map/Viewport/Move/ColectionsLevels/Cartoon (2)
wait 2
show Canvas
key Mouse0
wait 0.1
key Mouse0
wait 2
show Canvas_UI/Menu", "MapScene", Play.Home(DIFFICULTY_NAMES.NORMAL, Medals("NORMAL", 1, 2, 1)));
            shows = Play.Shows(map);
            Assert.Contains("Cartoon (3) is not interactable", map);
            Assert.StartsWith("Cartoon_2\nCanvas\n  Text text=\"The bridge is old, but it still holds.\"", shows[1]);
            Assert.StartsWith("MapScene", shows[2]);
        }

        [Fact]
        public void Diary_OffersLevelsUpToTheFirstWithoutMedal_AndShowsThePage() {
            // Levels 1 to 7 have medals, so level 8 is the first without one. It is the last level
            // offered, and its page is shown.
            string output = Play.Run(@"
wait 0.2
click Canvas_UI/Menu/Diary
show Canvas_UI/Diary
click Canvas_UI/Diary/Levels/Row3
click Canvas_UI/Diary/Levels/ButtonUP
click Canvas_UI/Diary/Levels/Row1
show Canvas_UI/Diary", "MapScene", Play.Home(DIFFICULTY_NAMES.NORMAL, Medals("NORMAL", 1, 7, 2)));
            string[] shows = Play.Shows(output);
            // The list shows Levels 6 to 9, and row 3 (Level 9) is disabled because it lies past
            // level 8.
            Assert.Contains("Row0 text=\"Level 6\" (button)\n    Row1 text=\"Level 7\" (button)\n    Row2 text=\"Level 8\" (button)\n    Row3 text=\"Level 9\" (button, disabled)", shows[1]);
            // ButtonDown is disabled because no later levels are offered.
            Assert.Contains("ButtonDown sprite=arrow (button, disabled)", shows[1]);
            // The page of the level to play next.
            Assert.Contains("Photo sprite=hero8\n    Name text=\"Gold Valley\"\n    Story text=\"Every road starts with a first step. (Level 8)\"\n    TaskTitle text=\"Task:\"\n    Task text=\"Build, gather and reach the goals of level 8.\"", shows[1]);
            Assert.Contains("Row3 is not interactable", output);
            // After ButtonUP, row 4 reads Level 5, so this page starts at Level 1. Clicking row 1
            // then opens Level 2's page.
            Assert.Contains("Row4 text=\"Level 5\" (button)", shows[2]);
            Assert.Contains("Photo sprite=hero2\n    Name text=\"The Old Bridge\"", shows[2]);

            // Without any medal the first level's page is offered, and only it.
            string fresh = Play.Run("wait 0.2\nclick Canvas_UI/Menu/Diary\nshow Canvas_UI/Diary", "MapScene");
            // With no medals at all, Level 1 is the only row enabled, and its page is shown.
            Assert.Contains("Row0 text=\"Level 1\" (button)\n    Row1 text=\"Level 2\" (button, disabled)", fresh);
            Assert.Contains("Photo sprite=hero1\n    Name text=\"A New Home\"", fresh);
        }

        [Fact]
        public void CharacterBookAndGuide_PageUpAndDown_AndShowTheChosenEntry() {
            // ButtonDown moves to the second group of characters. A second ButtonDown is refused,
            // and ButtonUP returns to the first group. In the guide, Row0 of page 2 is Level 6, so
            // a page holds five levels. Eight more pages down reach entries 46 to 50, and row 1 is
            // entry 47.
            string output = Play.Run(@"
wait 0.2
click Canvas_UI/Menu/Characters
click Canvas_UI/Characters/Levels/ButtonDown
click Canvas_UI/Characters/Levels/Row2
show Canvas_UI/Characters
click Canvas_UI/Characters/Levels/ButtonDown
click Canvas_UI/Characters/Levels/ButtonUP
show Canvas_UI/Characters/Levels/Row0
click Canvas_UI/Characters/Close
click Canvas_UI/Menu/Guide
show Canvas_UI/Guide/ScreenImage
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/Row2
show Canvas_UI/Guide
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/ButtonDown
click Canvas_UI/Guide/Levels/Row1
show Canvas_UI/Guide/CurentLevel", "MapScene");
            string[] shows = Play.Shows(output);
            // Row0 of the second character group is Druid Elm, and its row 2 opens the ghost's
            // entry in the right panel.
            Assert.Contains("Row0 text=\"Druid Elm\" (button)", shows[1]);
            Assert.Contains("PersRightPanel\n    Photo sprite=npc_ghost\n    Name text=\"The Ghost\"\n    Text text=\"Haunts the ruins of the keep.\"", shows[1]);
            Assert.Contains("ButtonDown is not interactable", output);                  // no group after the last
            Assert.Contains("Row0 text=\"King Arnold\" (button)", shows[2]);
            // Before any choice, the guide shows level 1's screen image.
            Assert.Contains("ScreenImage sprite=1", shows[3]);
            Assert.Contains("CurentLevel text=\"Level 8\"\n  ScreenImage sprite=8\n  Levels\n    Row0 text=\"Level 6\"", shows[4]);
            Assert.Contains("task_body text=\"Complete every goal of level 8.\"\n      strategy_body text=\"Send workers to food first, then to wood.\"", shows[4]);
            // Entry 47 displays as B2, so entry 46 is the first collection level.
            Assert.Contains("CurentLevel text=\"Level B2\"", shows[5]);                        // the collection levels follow the 45
        }

        [Fact]
        public void CharacterBook_WithFewerCharactersThanRows_ShowsThemAndLeavesTheOtherRowsOff() {
            Play.InProcess("MapTests", () => {
                Play.Start("MapScene");
                var book = GameObject.Find("Canvas_UI").transform.Find("Characters").GetComponent<NpcPanel>();
                // All but the first two character images are removed before the book opens. This
                // assumes the list holds at least two.
                book.NpcImages.RemoveRange(2, book.NpcImages.Count - 2);
                Play.Commands("wait 0.2", "click Canvas_UI/Menu/Characters", "wait 0.1");
                Assert.Equal("Queen Mira", GameObject.Find("Canvas_UI/Characters/Levels/Row1").GetComponent<Text>().text);
                // A row with no character gets empty text and a button that cannot be clicked.
                Assert.Equal("", GameObject.Find("Canvas_UI/Characters/Levels/Row2").GetComponent<Text>().text);
                Assert.False(GameObject.Find("Canvas_UI/Characters/Levels/Row2").GetComponent<Button>().interactable);
            });
        }

        [Fact]
        public void Puzzle_HidesTheCoverOfCollectedParts_AndClearsTheAttentionMark() {
            var profile = new Dictionary<string, int> { ["puzzle_part4NORMAL"] = 1, ["puzzle_attentionNORMAL"] = 1 };
            string output = Play.Run("wait 0.2\nclick Canvas_UI/Menu/Puzzle\nshow Canvas_UI/Puzzle/Parts", "MapScene", Play.Home(DIFFICULTY_NAMES.NORMAL, profile));
            // Only the output after the puzzle opens is kept, so the next check looks between
            // opening the puzzle and showing it.
            string opened = output.Substring(output.IndexOf("> click Canvas_UI/Menu/Puzzle"));
            // The attention flag is saved as 0 before the show command, so opening the puzzle is
            // what clears it.
            Assert.Contains("<item key=\"puzzle_attentionNORMAL\" value=\"0\" />", opened.Substring(0, opened.IndexOf("> show")));
            // The trailing space ties the match to the element's own line, so a longer name that
            // merely starts with puzzle_part4 does not count.
            Assert.DoesNotContain("puzzle_part4 ", Play.Shows(output)[1]);
            Assert.Contains("puzzle_part5 sprite=puzzle_cover", Play.Shows(output)[1]);
        }

        [Fact]
        public void Awards_ShowTheLevelReachedWithTooltip_NewGoldStarsAddToAchStarsOnce_ALevelShowsTheNotice() {
            // Levels 1 and 2 have gold (3) medals, food is at 600, and gold is at 5000.
            var profile = Medals("EASY", 1, 2, 3);
            profile["ach_foodEASY"] = 600;
            profile["ach_goldEASY"] = 5000;
            string home = Play.Home(DIFFICULTY_NAMES.EASY, profile);
            // The same script runs twice on one home. It shows the notice panel, then the food,
            // gold and stars entries of the awards list.
            const string commands = "wait 1.5\nshow Canvas_UI/AchievmentPanel\nclick Canvas_UI/Menu/Awards\nshow " + Awards + "ach_food\nshow " + Awards + "ach_gold\nshow " + Awards + "ach_stars\nquit";
            string first = Play.Run(commands, "MapScene", home);
            string[] shows = Play.Shows(first);
            Assert.Contains("Image sprite=ach_stars\n  Text text=\"Stars\"", shows[1]);          // two gold stars reach bronze
            // Food at 600 is past bronze (500), so the next level shown is silver at 2000.
            Assert.Contains("icon sprite=ach_food\n  name text=\"Food\"\n  text text=\"Gather food.\"\n  result text=\"Collected: 600/2000\"", shows[2]);
            Assert.Contains("result text=\"\"", shows[3]);                                     // gold: nothing left to reach
            Assert.Contains("result text=\"Collected: 2/4\"", shows[4]);
            // Two gold medals add 2 to ach_starsEASY.
            Assert.Contains("<item key=\"ach_starsEASY\" value=\"2\" />", first);

            // The stars are counted once: a second visit adds nothing and shows no notice.
            string second = Play.Run(commands, "MapScene", home);
            // On the second visit ach_starsEASY is already 2. No notice text appears, and the
            // count never doubles to 4.
            Assert.Contains("AchievmentPanel\n  Image\n  Text text=\"\"", second);
            Assert.DoesNotContain("value=\"4\"", second);

            // Nor does a level's end count them again; inside the level an award it reaches shows its notice.
            profile = Medals("EASY", 1, 1, 3);
            // Food at 495 is 5 short of bronze at 500, so gathering at the bush during the level
            // crosses it. The level run passes the CHEATS argument.
            profile["ach_foodEASY"] = 495;
            string level = Play.Run("wait 0.2\nclick " + Level + "(1)\nwait 3\nclick LevelController/start_panel/Play\nclick LevelController/dialog_panel/next\nclick LevelController/dialog_panel/next\n" +
                "click World/Bush\nwait 6\nshow LevelController/AchievmentPanel\nkey KeypadEnter\nwait 0.1\nclick LevelController/dialog_panel/next\nwait 3.5", "MapScene", Play.Home(DIFFICULTY_NAMES.EASY, profile), "CHEATS");
            Assert.Contains("AchievmentPanel\n  Image sprite=ach_food\n  Text text=\"Food\"", Play.Shows(level)[1]);
            // Only level 1 holds gold in this profile, so the stars stay at 1 after the level
            // ends.
            Assert.Contains("<item key=\"ach_starsEASY\" value=\"1\" />", level);
            Assert.DoesNotContain("<item key=\"ach_starsEASY\" value=\"2\" />", level);
        }

        [Fact]
        public void AwardLevelsHolder_ExactKeyGivesItsFirstLevel_SuffixPicksBronzeSilverGold() {
            string cwd = Directory.GetCurrentDirectory();
            try {
                // fillDictionary runs with the working directory set to Play.Root. The earlier
                // directory is restored in finally.
                Directory.SetCurrentDirectory(Play.Root);
                var holder = new CAwardLevelsHolder();
                typeof(CAwardLevelsHolder).GetMethod("fillDictionary", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(holder, null);
                // The _b, _s and _g suffixes pick the first, second and third level of ach_food:
                // 500, 2000 and 5000.
                Assert.Equal(new[] { 500, 2000, 5000 }, new[] { holder.getLevelByName("ach_food_b"), holder.getLevelByName("ach_food_s"), holder.getLevelByName("ach_food_g") });
                Assert.Equal(500, holder.getLevelByName("ach_food"));
                // An unknown suffix, an unknown award or a key without '_' each give -1.
                Assert.Equal(-1, holder.getLevelByName("ach_food_x"));
                Assert.Equal(-1, holder.getLevelByName("ach_unknown_b"));
                Assert.Equal(-1, holder.getLevelByName("unknown"));                                // no '_' to cut at
                // getLevelsByShortName returns every level of the award. ach_tree has the single
                // level 1, and an unknown name gives an empty array.
                Assert.Equal(new[] { 1 }, holder.getLevelsByShortName("ach_tree"));
                Assert.Empty(holder.getLevelsByShortName("ach_unknown"));
            } finally {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void LevelsConfig_GoldTime_HardHasItsOwnTable_OtherDifficultiesTheNormalOne() {
            // All six tables start empty, so addAll alone fills them.
            var config = new CLevelsConfig {
                LevelsGoldTime = new List<float>(), ExtraLevelsGoldTime = new List<float>(), CollectorGoldTime = new List<float>(),
                HardLevelsGoldTime = new List<float>(), HardExtraLevelsGoldTime = new List<float>(), HardCollectorGoldTime = new List<float>()
            };
            // addAll is private, so it is called through reflection.
            typeof(CLevelsConfig).GetMethod("addAll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(config, null);
            // EASY uses the NORMAL table (490 for level 7), and only HARD reads its own (450).
            Assert.Equal(490, config.getGoldTime(7, DIFFICULTY_NAMES.NORMAL));
            Assert.Equal(490, config.getGoldTime(7, DIFFICULTY_NAMES.EASY));
            Assert.Equal(450, config.getGoldTime(7, DIFFICULTY_NAMES.HARD));
            // Level 60 is past the end of the NORMAL table, so the result is 0.
            Assert.Equal(0, config.getGoldTime(60, DIFFICULTY_NAMES.NORMAL));                  // past the table
            Assert.Equal(0, config.getGoldTime(1007, DIFFICULTY_NAMES.HARD));                  // the collector table is empty
        }
    }
}
