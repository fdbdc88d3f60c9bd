// Jobs of the main menu's panels: player profiles and difficulty, sound settings, credits, soundtrack and
// wallpapers; and the profile rules they rest on (the profile whose hash does not match is in StartTests).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Drives one scripted menu session on a fresh home directory, then starts the menu again
        /// on the same home to check what was saved. Play.Shows(output)[k] is the text of the k-th
        /// show command, so shows[1] is the first show.
        /// </summary>
        [Fact]
        public void Profiles_CreateSetDifficultySelectDelete_AndTheChoiceSurvivesARestart() {
            // Both runs share this home, so the second run reads the profile files the first run
            // wrote.
            string home = Play.NewHome();
            // In order, the script creates Anna and picks Hard. It presses Ok on an empty name,
            // then tries "anna", which differs from Anna only in case, and cancels. It then
            // creates Bob, selects row 0 (Anna), reopens the profiles and deletes row 1 (Bob).
            string output = Play.Run(@"
wait 0.1
type Canvas/CreatePanel/NameInput Anna
click Canvas/CreatePanel/Ok
click Canvas/Profiles/Modes/Hard
show Canvas/Profiles/Modes
click Canvas/Profiles/Buttons/Create_button
click Canvas/CreatePanel/Ok
type Canvas/CreatePanel/NameInput anna
click Canvas/CreatePanel/Ok
click Canvas/CreatePanel/Cancel
click Canvas/Profiles/Buttons/Create_button
type Canvas/CreatePanel/NameInput Bob
click Canvas/CreatePanel/Ok
show Canvas/Profiles/Modes
click Canvas/Profiles/Row0
click Canvas/Profiles/Buttons/Select_button
show Canvas/Menu/Welcome
click Canvas/Menu/Profiles
click Canvas/Profiles/Row1
click Canvas/Profiles/Buttons/Delete_button
quit", "MainMenuScene", home);
            string[] shows = Play.Shows(output);
            Assert.Contains("Easy [ ]\n  Normal [ ]\n  Hard [x]", shows[1]);    // the mode toggles are one choice
            // This counts whole output lines, so exactly two refusals must occur: the empty name
            // and "anna".
            Assert.Equal(2, output.Split('\n').Count(l => l == "(Canvas/CreatePanel/Ok is not interactable)"));  // empty, then repeated in another case
            Assert.Contains("Easy [x]\n  Normal [ ]\n  Hard [ ]", shows[2]);    // a new profile starts on EASY
            Assert.Contains("Welcome text=\"Welcome, Anna!\"", shows[3]);      // clicking row 0 chose her
            // Deleting Bob has to remove his profile file from anywhere under the home, not just
            // clear his row.
            Assert.Empty(Directory.GetFiles(home, "Bob.xml", SearchOption.AllDirectories));

            // The second run creates nothing, so the welcome text and the highlighted row can only
            // come from the saved current profile.
            string again = Play.Run("wait 0.1\nshow Canvas/Menu/Welcome\nclick Canvas/Menu/Profiles\nshow Canvas/Profiles", "MainMenuScene", home);
            Assert.Contains("Welcome, Anna!", again);
            // Row 1 is empty because Bob was deleted, and row 0 is highlighted as the selected
            // profile.
            Assert.Contains("Row0 sprite=row_highlight\n    Name text=\"Anna\"\n  Row1\n    Name text=\"\"", again);
            // The deeper indentation appears because Modes is nested one level below the shown
            // Canvas/Profiles. Hard being checked shows that the difficulty survived the restart.
            Assert.Contains("Easy [ ]\n    Normal [ ]\n    Hard [x]", again);
        }

        [Fact]
        public void ProfileNames_KeepOnlyAcceptedCharacters_AndASeventhProfileIsRefused() {
            // The first name holds a '!' and a lowercase 'l', so the test sees both the dropped
            // character and the replaced one in a single row.
            var commands = new System.Text.StringBuilder("wait 0.1\ntype Canvas/CreatePanel/NameInput Al!ce_1\nclick Canvas/CreatePanel/Ok\n");
            // Six more names follow, giving seven attempts in all. The seventh, G, must be refused
            // because the Create button is disabled once six profiles exist.
            foreach (string name in new[] { "B", "C", "D", "E", "F", "G" })
                commands.Append("click Canvas/Profiles/Buttons/Create_button\ntype Canvas/CreatePanel/NameInput " + name + "\nclick Canvas/CreatePanel/Ok\n");
            commands.Append("show Canvas/Profiles");
            string output = Play.Run(commands.ToString(), "MainMenuScene");
            string rows = Play.Shows(output).Last();
            Assert.Contains("Name text=\"AIce_1\"", rows);                      // '!' dropped, 'l' typed as 'I'
            // Row 5 is the sixth and last row. It holds F, the newest profile, which is
            // highlighted.
            Assert.Contains("Row5 sprite=row_highlight\n    Name text=\"F\"", rows);
            Assert.DoesNotContain("\"G\"", rows);
            // After six profiles the Create button is drawn disabled, and the later click on it is
            // logged as not interactable.
            Assert.Contains("Create_button sprite=button (button, disabled)", rows);
            Assert.Contains("(Canvas/Profiles/Buttons/Create_button is not interactable)", output);
        }

        [Fact]
        public void ProfileProperties_AreKeptPerDifficulty_CommonOnesAreShared() {
            // This test needs no scene. It swaps the private static Instance for a fresh manager
            // through reflection, so the property defaults are known.
            FieldInfo instance = typeof(CProfileManager).GetField("Instance", BindingFlags.Static | BindingFlags.NonPublic);
            object before = instance.GetValue(null);
            instance.SetValue(null, new CProfileManager());
            try {
                CProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.HARD;
                // Under HARD, setProperty stores the name with the difficulty appended, so
                // "level1_medal" becomes the common key "level1_medalHARD".
                CProfileManager.setProperty("level1_medal", 3);
                Assert.Equal(3, CProfileManager.getCommonProperty("level1_medalHARD"));
                CProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.NORMAL;
                // The same name read under NORMAL maps to "level1_medalNORMAL", which was never
                // set and so reads 0.
                Assert.Equal(0, CProfileManager.getProperty("level1_medal"));
                // music_volume is a common property, and on a fresh manager it reads 50 whatever
                // the difficulty.
                Assert.Equal(50, CProfileManager.getCommonProperty("music_volume"));
            } finally {
                // Putting the previous instance back keeps this swap from leaking into other tests
                // that run in the same process.
                instance.SetValue(null, before);
            }
        }

        /// <summary>Audio plays nothing a player could read from the host, so this one runs the menu in-process
        /// (its files under the test's HOME go in a folder of its own, removed at the end).</summary>
        [Fact]
        public void Sound_MenuMusicAtTheProfileVolume_ButtonsClick_TheSoundtrackSwapsIt_CreditsScroll() {
            Play.InProcess("MainMenuTests", () => {
                Play.Start("MainMenuScene");
                // A profile has to exist before the menu gets past the create panel, so Ann is
                // created and the panel is closed.
                Play.Commands("wait 0.1", "type Canvas/CreatePanel/NameInput Ann", "click Canvas/CreatePanel/Ok", "click Canvas/Profiles/Buttons/Close_button");
                // The volume is saved and the scene is started again, so the music picks up 80
                // from the profile when it loads.
                CProfileManager.setCommonProperty("music_volume", 80);
                CProfileManager.saveProfile();
                Play.Start("MainMenuScene");
                Play.Commands("wait 5");
                AudioSource[] sources = GameObject.Find("SoundManager").GetComponents<AudioSource>();
                // The test relies on the component order on SoundManager: the first source is the
                // music and the second plays clicks.
                AudioSource music = sources[0], clicks = sources[1];
                Assert.True(music.isPlaying);
                Assert.Equal("main_menu", music.clip.name);
                // A profile volume of 80 becomes a source volume of 0.8, checked to three
                // decimals.
                Assert.Equal(0.8f, music.volume, 3);
                Assert.False(clicks.isPlaying);

                // Opening the soundtrack panel plays a click and pauses the menu music.
                Play.Commands("click Canvas/Menu/Soundtrack");
                Assert.True(clicks.isPlaying);
                Assert.False(music.isPlaying);
                // A track chosen on the panel plays through the same music source, which is why
                // the clip name changes on music.
                Play.Commands("click Canvas/Soundtrack/Track_1");
                Assert.Equal("map_theme", music.clip.name);
                // After the panel closes and five seconds pass, the menu theme is back and
                // playing.
                Play.Commands("click Canvas/Soundtrack/Close", "wait 5");
                Assert.Equal("main_menu", music.clip.name);
                Assert.True(music.isPlaying);

                Play.Commands("click Canvas/Menu/Credits", "wait 2");
                var content = (RectTransform)GameObject.Find("Canvas/Credits/Content").transform;
                // After two seconds the credits have scrolled to an offset between 150 and 250.
                float scrolled = content.anchoredPosition.y;
                Assert.InRange(scrolled, 150f, 250f);
                Play.Commands("wait 3");
                // Three seconds later the offset is smaller, so the scroll has wrapped back toward
                // its start.
                Assert.True(content.anchoredPosition.y < scrolled);          // back to the start past its height

                // Escape closes the credits, and Standart starts the game. Three seconds later
                // MapScene is active and the music source plays the map clip.
                Play.Commands("key Escape", "click Canvas/Menu/Standart", "wait 3");
                Assert.Equal("MapScene", Engine.ActiveScene);
                Assert.Equal("map", music.clip.name);
            });
        }

        [Fact]
        public void Sound_ATimedLoopIsNotCutByTheTimerOfAnEarlierOneOnItsSource() {
            Play.InProcess("MainMenuTests", () => {
                Play.Start("MainMenuScene");
                var go = new GameObject("Bell");
                AudioSource source = go.AddComponent<AudioSource>();
                // The sender can be any component on the bell object. The loop's timer is tied to
                // the sender and the source passed to StartSound.
                var sender = go.AddComponent<CIncomeText>();
                AudioClip ring = AudioClip.Create("ring", 44100, 1, 44100, false);    // 1 s
                CSoundManager.StartSound(sender, source, ring, 3f);                // loops, stopped after 3 s
                Play.Commands("wait 1");
                // At t = 1 s the same clip is restarted on the same source for 10 s. The first
                // call's 3 s timer is still pending and would fire at t = 3 s.
                CSoundManager.StartSound(sender, source, ring, 10f);
                // At t = 4 s the first timer has passed, yet the sound must still be playing.
                Play.Commands("wait 3");
                Assert.True(source.isPlaying);
                // At t = 11 s the second call's 10 s, counted from t = 1 s, have run out, so the
                // source is stopped.
                Play.Commands("wait 7");
                Assert.False(source.isPlaying);
            });
        }

        [Fact]
        public void Cursor_TheSystemCursorStopsTheClickCursor() {
            Play.InProcess("MainMenuTests", () => {
                Play.Start("MainMenuScene");
                Play.Commands("wait 0.1");
                // With the click cursor set, Cursor.current names its up-state texture.
                GameController.setCursor(CURSOR_TYPE.CLICK_CURSOR);
                Play.Commands("wait 0.1");
                Assert.Equal("click_up_cursor", Cursor.current.name);
                // Switching to the system cursor clears the custom one, so Cursor.current becomes
                // null.
                GameController.setSystemCursor(true);
                Play.Commands("wait 0.1");
                Assert.Null(Cursor.current);
            });
        }

        [Fact]
        public void Credits_ShowTheAuthorsEntries_NamesUnderTheirHeaders() {
            string output = Play.Run("wait 0.1\ntype Canvas/CreatePanel/NameInput Ann\nclick Canvas/CreatePanel/Ok\nclick Canvas/Profiles/Buttons/Close_button\n" +
                                     "click Canvas/Menu/Credits\nshow Canvas/Credits/Content", "MainMenuScene");
            // The first Header and Body are the panel's own text objects. Each later entry is a
            // cloned Space, Header and Body, in that order. The "\r" removal makes the comparison
            // independent of line endings.
            Assert.Contains(@"Content
  Header text=""Credits""
  Body text=""Thank you for playing!""
  Space(Clone)
  Header(Clone) text=""Programming""
  Body(Clone) text=""The Programming Team""
  Space(Clone)
  Header(Clone) text=""Art""", Play.Shows(output).Last().Replace("\r", ""));
        }

        [Fact]
        public void Soundtrack_PlayTurnsIntoStop_OneAtATime_SaveCopiesTheMp3() {
            string home = Play.NewHome();
            // Track_0 is started, then Track_1, and the panel is shown. Track_1 is clicked again
            // to stop it, the map_theme save button is clicked, and the panel is shown again.
            string output = Play.Run(@"
wait 0.1
type Canvas/CreatePanel/NameInput Ann
click Canvas/CreatePanel/Ok
click Canvas/Profiles/Buttons/Close_button
click Canvas/Menu/Soundtrack
click Canvas/Soundtrack/Track_0
click Canvas/Soundtrack/Track_1
show Canvas/Soundtrack
click Canvas/Soundtrack/Track_1
click Canvas/Soundtrack/map_theme
show Canvas/Soundtrack", "MainMenuScene", home);
            string[] shows = Play.Shows(output);
            // Starting Track_1 turns Track_0 back to play, so only one track is shown as playing
            // at a time.
            Assert.Contains("Track_0 sprite=play", shows[1]);
            Assert.Contains("Track_1 sprite=stop", shows[1]);
            // The save notice is not there before any save.
            Assert.DoesNotContain("SaveText", shows[1]);
            // A second click on the playing track stops it, and its sprite returns to play.
            Assert.Contains("Track_1 sprite=play", shows[2]);
            Assert.Contains("SaveText text=\"Saved to Documents/Game_OST\"", shows[2]);
            // Single() requires exactly one mp3 under the home, so only the saved track was
            // copied.
            string copy = Directory.GetFiles(home, "*.mp3", SearchOption.AllDirectories).Single();
            Assert.Equal("map_theme.mp3", Path.GetFileName(copy));
            // The copy must be byte-for-byte the same as the asset.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Play.Root, "assets/music/map_theme.mp3")), File.ReadAllBytes(copy));
        }

        [Fact]
        public void Wallpapers_ThumbnailOpensThePreview_ResolutionSavesIt_ThenItBecomesTheDesktopWallpaper() {
            string home = Play.NewHome();
            // A thumbnail opens the big preview. SetWallpaper is clicked once before a resolution
            // is picked and once after. Back then returns to the thumbnail list.
            string output = Play.Run(@"
wait 0.1
type Canvas/CreatePanel/NameInput Ann
click Canvas/CreatePanel/Ok
click Canvas/Profiles/Buttons/Close_button
click Canvas/Menu/Wallpapers
show Canvas/Wallpapers/Pictures
click Canvas/Wallpapers/Pictures/forest(320x180)
click Canvas/Wallpapers/BigPicture/SetWallpaper
click Canvas/Wallpapers/BigPicture/Resolutions/1920x1080
click Canvas/Wallpapers/BigPicture/SetWallpaper
show Canvas/Wallpapers
click Canvas/Wallpapers/BigPicture/Resolutions/Back
show Canvas/Wallpapers", "MainMenuScene", home);
            string[] shows = Play.Shows(output);
            Assert.Contains("sea(320x180) sprite=sea(320x180)", shows[1]);
            Assert.Contains("(Canvas/Wallpapers/BigPicture/SetWallpaper is not interactable)", output);   // no resolution saved yet
            // Picking 1920x1080 both saves the picture and switches the preview to that size.
            Assert.Contains("Picture sprite=forest(1920x1080)", shows[2]);
            Assert.Contains("SaveText text=\"Saved to Documents/Game_Wallpapers\"", shows[2]);
            // Back leaves the preview, and the thumbnail list shows again.
            Assert.Contains("Pictures", shows[3]);
            string saved = Directory.GetFiles(home, "forest(1920x1080).jpg", SearchOption.AllDirectories).Single();
            // The .wallpaper file in the home holds the path of the saved picture, which is how
            // the desktop wallpaper gets set.
            Assert.Equal(saved, File.ReadAllText(Path.Combine(home, ".wallpaper")).Trim());
        }
    }
}
