// Jobs of the start: the splash, scene moves through the loading screen, the main menu, a tampered profile refused.
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void Splash_ShowsEachLogo_SkipsOnlySkippableOnes_ThenLoadsTheMenu() {
            // The key at 1 s comes while the first logo shows, and the second key comes after the
            // 4 s wait.
            string output = Play.Run(@"
wait 1
key Space
show Canvas/Logo
wait 4
show Canvas/Logo
key Space
wait 0.2
show Canvas
wait 2
show Canvas/Menu");
            string[] shows = Play.Shows(output);
            Assert.Contains("Logo sprite=studio", shows[1]);            // not skippable: a key does not skip it
            Assert.Contains("Logo sprite=publisher", shows[2]);         // the entry with a missing image is passed over
            Assert.StartsWith("LoadingScene", shows[3]);                // a key skipped the skippable one
            // The loading scene shows a progress bar; its fill value is not checked.
            Assert.Contains("Progress sprite=progress fill=", shows[3]);
            Assert.StartsWith("MainMenuScene", shows[4]);
        }

        [Fact]
        public void SceneMoves_GoThroughTheLoadingScreen_AndKeepOneOfEachKeptObject() {
            // Ok is clicked once before any name is typed and once after.
            string output = Play.Run(@"
wait 5
key Space
show
wait 2
click Canvas/CreatePanel/Ok
type Canvas/CreatePanel/NameInput Bob
click Canvas/CreatePanel/Ok
key Escape
click Canvas/Menu/Cartoons
wait 1
show");
            string[] shows = Play.Shows(output);
            Assert.StartsWith("LoadingScene", shows[1]);
            string last = shows[shows.Length - 1];
            Assert.StartsWith("AllCartoon", last);
            // Each object kept across scenes must appear as exactly one line after two scene
            // moves.
            foreach (string kept in new[] { "GameController", "ProfileManager", "SoundManager", "LevelsConfig", "AwardLevelsHolder", "SceneManager" })
                Assert.Single(last.Split('\n'), l => l == kept);
        }

        [Fact]
        public void MainMenu_CollectionIsClosedWithoutMedal_EscClosesIt_StandardReachesTheMap_QuitSaves() {
            string home = Play.NewHome();
            // The name is typed and confirmed, Escape closes what follows, then the collection is
            // opened and closed, and the map is reached before quitting saves.
            string output = Play.Run(@"
wait 5
key Space
wait 2
type Canvas/CreatePanel/NameInput Eve
click Canvas/CreatePanel/Ok
key Escape
click Canvas/Menu/Collection
show Canvas/CollectionClosed
key Escape
show Canvas
click Canvas/Menu/Standart
wait 1
show Canvas
quit", home: home);
            string[] shows = Play.Shows(output);
            Assert.Contains("CollectionClosed", shows[1]);
            Assert.DoesNotContain("CollectionClosed", shows[2]);
            // The Standart button is shown active, not disabled.
            Assert.Contains("Standart sprite=button (button)\n", shows[2]);
            Assert.StartsWith("MapScene", shows[3]);
            // The last directory found under HOME is taken as the one that holds the saved files.
            string folder = Directory.GetDirectories(home, "*", SearchOption.AllDirectories).Last();
            Assert.True(File.Exists(Path.Combine(folder, "common_settings")));
            Assert.True(File.Exists(Path.Combine(folder, "Eve.xml")));
        }

        [Fact]
        public void Profile_ATamperedFileIsRefused() {
            string home = Play.NewHome();
            Play.Run("wait 5\nkey Space\nwait 2\ntype Canvas/CreatePanel/NameInput Ann\nclick Canvas/CreatePanel/Ok\nquit", home: home);
            string file = Directory.GetFiles(home, "Ann.xml", SearchOption.AllDirectories).Single();
            string text = File.ReadAllText(file);
            // The character at index 40 becomes 'B' if it was 'A' and 'A' otherwise, so the file
            // content always changes.
            File.WriteAllText(file, text.Substring(0, 40) + (text[40] == 'A' ? 'B' : 'A') + text.Substring(41));
            string refused = Play.Run("wait 0.1\nshow Canvas", "MainMenuScene", home);
            Assert.Contains("Hash does not match", refused);
            Assert.Contains("MessagePanel", refused);
            // The refused file is deleted, and a message panel tells the player.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void Profile_AFileEndingInASingleCharacterNewlineIsRead() {
            string home = Play.NewHome();
            Play.Run("wait 5\nkey Space\nwait 2\ntype Canvas/CreatePanel/NameInput Ann\nclick Canvas/CreatePanel/Ok\nquit", home: home);
            string file = Directory.GetFiles(home, "Ann.xml", SearchOption.AllDirectories).Single();
            // The saved file's CRLF line ends become LF.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\r\n", "\n"));
            string read = Play.Run("wait 0.1\nshow Canvas/Menu/Welcome", "MainMenuScene", home);
            Assert.DoesNotContain("Hash does not match", read);
            Assert.Contains("Welcome text=\"Welcome, Ann!\"", read);
            // Changing only the line ends does not break the hash check.
            Assert.True(File.Exists(file));                                     // not removed as damaged
        }
    }
}
