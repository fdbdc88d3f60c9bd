// Jobs of the level's controller and its panels on the first play level ("level_1"), in-process for the
// state that printed output does not show: the in-game menu closed by a call, the end without fireworks,
// the bubble's visibility, a long dialog line cut in parts, award notices queued one after another, the
// music of a restarted level; and a cartoon without slides.
using System.Collections.Generic;
using System.Reflection;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test runs inside Play.InProcess under this class's name, so the level's live objects
    /// and static state can be read and changed directly instead of only through printed output.
    /// </summary>
    public class LevelControllerTests
    {
        /// <summary>
        /// Begin ends with a newline, so it is trimmed before splitting; without Trim the last
        /// entry would be an empty command. It leaves four commands: wait, Play, and two clicks on
        /// next.
        /// </summary>
        static readonly string[] Begin = LevelTests.Begin.Trim().Split('\n');

        [Fact]
        public void Menu_ClosesWithFalse_TheBubbleHidesFromTheQuery_TheEndNeedsNoFireworks() {
            Play.InProcess("LevelControllerTests", () => {
                Play.Start("level_1");
                // The child is renamed before Begin runs, so the level is already missing an
                // object named "fireworks" when play starts.
                GameObject.Find("LevelController").transform.Find("fireworks").name = "stars";   // a level without fireworks
                Play.Commands(Begin);
                CLevelController level = CLevelController.Instance;

                Play.Commands("key Escape");
                // GameObject.Find only returns active objects, so this checks that Escape opened
                // the menu, and the Null check below checks that the call closed it.
                Assert.True(GameObject.Find("LevelController/in_game_menu").activeSelf);
                level.showInGameMenu(false);
                Assert.Null(GameObject.Find("LevelController/in_game_menu"));
                // Closing the menu must also put time back to normal speed, or every later wait in
                // the test would stall.
                Assert.Equal(1f, Time.timeScale);

                // The 0.1 s wait gives the bubble a frame to appear after the hover.
                Play.Commands("hover World/House", "wait 0.1");
                Assert.True(level.Bubble.isBubbleVisible());
                level.Bubble.hideBubble();
                Assert.False(level.Bubble.isBubbleVisible());

                // The end is reached by this call instead of the objectives, and the closing
                // dialog still has to be clicked through before the result panel comes up.
                level.setLevelComplete();
                Play.Commands("wait 0.1", "click LevelController/dialog_panel/next", "wait 3.5");
                Assert.True(level.isUIPanelVisible());
                Assert.NotNull(GameObject.Find("LevelController/level_result_panel"));
            });
        }

        [Fact]
        public void Dialog_ALineOverTheLimitIsShownInParts() {
            Play.InProcess("LevelControllerTests", () => {
                Play.Start("level_1");
                // The text table is a private static dictionary read through reflection. It is
                // changed in place, so the finally block restores the entry, or later tests would
                // see the doubled line.
                var table = (Dictionary<string, string>)typeof(TextReplaceController).GetProperty("table", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                string first = table["level1_dialog_1"];
                string sentence = "We have walked for many days along the river, through the hills and the old forest.";
                // The two copies are joined by a space. That is why the second part is compared
                // after Trim: the split leaves that space at its start.
                table["level1_dialog_1"] = sentence + " " + sentence;
                try {
                    Play.Commands("wait 0.1", "click LevelController/start_panel/Play");
                    Text text = GameObject.Find("LevelController/dialog_panel/left_panel/Text").GetComponent<Text>();
                    Assert.Equal(sentence, text.text);
                    Play.Commands("click LevelController/dialog_panel/next");
                    Assert.Equal(sentence, text.text.Trim());
                    Play.Commands("click LevelController/dialog_panel/next");
                    // After both parts of the long line, one more next moves the dialog on to its
                    // usual second line in the right panel.
                    Assert.Equal("First we need food and wood.", GameObject.Find("LevelController/dialog_panel/right_panel/Text").GetComponent<Text>().text);
                } finally {
                    table["level1_dialog_1"] = first;
                }
            });
        }

        [Fact]
        public void AwardNotices_FollowOneAnother_AlsoInTheFirstSecondsOfALevel() {
            // The icon is made outside the in-process run, so it is ready before any Achievment is
            // created, and all five awards share it.
            Sprite icon = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            try {
                Play.InProcess("LevelControllerTests", () => {
                    Play.Start("level_1");
                    // Ten seconds pass before the reload, so "the first seconds" are counted from
                    // the level's restart and not from the game's start.
                    Play.Commands("wait 10");                                                 // the game has run a while
                    Engine.LoadNow("level_1");
                    Play.Commands(Begin);
                    // The static award list is replaced with two one-step awards. The finally
                    // block at the end sets it back to null, even when an assertion fails.
                    CInGameAwards.Achievments = new List<Achievment> { new Achievment("ach_food", 1, icon, "Food"), new Achievment("ach_wood", 1, icon, "Wood") };
                    CInGameAwards.Instance.addProgress("ach_food", 1);                       // in the level's first two seconds
                    CInGameAwards.Instance.addProgress("ach_wood", 1);
                    // Child 1 of the panel is the Text that shows the current award's name.
                    Text name = GameObject.Find("LevelController/AchievmentPanel").transform.GetChild(1).GetComponent<Text>();
                    Play.Commands("wait 2.5");
                    Assert.Equal("Food", name.text);                                          // the second waits for the first
                    Play.Commands("wait 6");
                    Assert.Equal("Wood", name.text);

                    CInGameAwards.Achievments = new List<Achievment> { new Achievment("ach_gem", 1, icon, "Gem"), new Achievment("ach_gold", 1, icon, "Gold"), new Achievment("ach_iron", 1, icon, "Iron") };
                    foreach (string key in new[] { "ach_gem", "ach_gold", "ach_iron" }) CInGameAwards.Instance.addProgress(key, 1);
                    Play.Commands("wait 4.5");
                    // With three awards given together, Gem comes first, Gold is showing by 4.5 s
                    // and Iron by 7.5 s, so none of them is skipped.
                    Assert.Equal("Gold", name.text);                                          // three at once: one after another
                    Play.Commands("wait 3");
                    Assert.Equal("Iron", name.text);
                });
            } finally {
                CInGameAwards.Achievments = null;
            }
        }

        [Fact]
        public void Music_ALevelRestartedWhileItFadesInReachesItsVolume() {
            Play.InProcess("LevelControllerTests", () => {
                Play.Start("level_1");
                // The level's music is set after Start. It is set again after the reload below, so
                // both runs ask for the same music.
                CLevelConfig.Instance.music = LEVEL_MUSIC_TYPE.VILLAGE;
                Play.Commands("wait 1");
                AudioSource music = GameObject.Find("SoundManager").GetComponent<AudioSource>();
                // One second into the fade, the volume must be partway up, neither silent nor
                // already at full.
                Assert.InRange(music.volume, 0.05f, 0.3f);                                    // fading in to 0.5
                Engine.LoadNow("level_1");                                                    // restarted: the same music goes on
                CLevelConfig.Instance.music = LEVEL_MUSIC_TYPE.VILLAGE;
                Play.Commands("wait 5");
                Assert.Equal("level_music0", music.clip.name);
                // The third argument compares to three decimal places, so the volume has to have
                // settled at 0.5 and not stopped partway.
                Assert.Equal(0.5f, music.volume, 3);
            });
        }

        [Fact]
        public void Cartoon_WithoutSlides_MovesOnWithoutError() {
            // The log is collected by the run and checked only after it returns, so an exception
            // anywhere in the run fails the test.
            var log = new List<string>();
            Play.InProcess("LevelControllerTests", log, () => {
                Play.Start("Cartoon_2");
                // This profile value names the scene that follows the cartoon, which is the scene
                // checked at the end.
                CProfileManager.SetString("AfterCartooneScene", "MapScene");
                // Clearing the cartoon's strings gives it no slides to show, and the Mouse0 press
                // then has nothing to step through.
                GameObject.Find("Canvas/Cartoon2").GetComponent<CCartoonScene>().strings.Clear();
                Play.Commands("wait 0.1", "key Mouse0", "wait 3");
                Assert.Equal("MapScene", Engine.ActiveScene);
            });
            Assert.DoesNotContain(log, l => l.Contains("Exception"));
        }
    }
}
