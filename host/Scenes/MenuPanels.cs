// The main menu's other panels (built in code in place of the scene file): credits, soundtrack and
// wallpapers, each a Panel under the menu, opened by a menu button.
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void MenuPanels(Transform canvas, GameObject menu, Panel menuPanel) {
            Credits(canvas, menu, menuPanel);
            Soundtrack(canvas, menu, menuPanel);
            Wallpapers(canvas, menu, menuPanel);
        }

        /// <summary>A panel under the menu, closed, with a Close button, opened by a menu button of its name.</summary>
        static Panel MenuPanel(string name, Transform canvas, GameObject menu, Panel menuPanel, out GameObject go) {
            go = Obj(name, canvas, true);
            Panel self = Panel(go, menuPanel);
            Button(name, menu.transform, self, "Open");
            return self;
        }

        static void Credits(Transform canvas, GameObject menu, Panel menuPanel) {
            Panel self = MenuPanel("Credits", canvas, menu, menuPanel, out GameObject go);
            // The texts' parent scrolls up, back to the start past its height.
            var content = Obj("Content", go.transform, true);
            ((RectTransform)content.transform).sizeDelta = new Vector2(600, 400);
            Engine.BuildingAsset = true;
            Transform space = Obj("Space", null, true).transform;
            Engine.BuildingAsset = false;
            Add<CreditsPanel>(go, c => {
                c.HeaderText = Label("Header", content.transform);
                c.BodyText = Label("Body", content.transform);
                c.space = space;
            });
            Button("Close", go.transform, self, "Close");
            go.SetActive(false);
        }

        static void Soundtrack(Transform canvas, GameObject menu, Panel menuPanel) {
            Panel self = MenuPanel("Soundtrack", canvas, menu, menuPanel, out GameObject go);
            var music = Add<CMusicPanelController>(go);
            music.playSprite = Blank("play");
            music.stopSprite = Blank("stop");
            string[] tracks = { "menu_theme", "map_theme" };
            music.AudioClips = tracks.Select(Clip).ToArray();
            for (int i = 0; i < tracks.Length; i++) {
                // The play button's Image name carries the track number at index 6.
                Button play = Button("Track_" + i, go.transform, null, null);
                Image image = play.GetComponent<Image>();
                image.sprite = music.playSprite;
                play.onClick.AddPersistentListener(music, "playBottonClick", image);
                // The save button is named as the mp3 file it copies.
                Button save = Button(tracks[i], go.transform, null, null);
                save.onClick.AddPersistentListener(music, "copyFile", save);
            }
            music.SaveText = Label("SaveText", go.transform).gameObject;
            Button("Folder", go.transform, music, "goToFolder");
            Button("Close", go.transform, self, "Close");
            go.SetActive(false);
        }

        static void Wallpapers(Transform canvas, GameObject menu, Panel menuPanel) {
            Panel self = MenuPanel("Wallpapers", canvas, menu, menuPanel, out GameObject go);
            var wall = Add<CWallpaperController>(go);
            var pictures = Obj("Pictures", go.transform, true);
            wall.SmallePicturesPanel = pictures;
            wall.small_images = new List<Image>();
            foreach (string name in new[] { "sea", "forest" }) {
                // A thumbnail: its name is the file name under assets/wallpapers/.
                Button thumbnail = Button(name + "(320x180)", pictures.transform, null, null);
                Image image = thumbnail.GetComponent<Image>();
                image.sprite = null;
                thumbnail.onClick.AddPersistentListener(wall, "showBigImage", image);
                wall.small_images.Add(image);
            }
            var big = Obj("BigPicture", go.transform, true);
            wall.BigPicturePanel = Panel(big, self);
            wall.BigPicture = Picture("Picture", big.transform);
            // The preview's own buttons; the set button stays out of them, disabled until a resolution is saved.
            var choices = Obj("Resolutions", big.transform, true);
            wall.BigPicturePanel.ButtonHolder = choices;
            Button("1920x1080", choices.transform, wall, "setPictureResolution", "(1920x1080)");
            Button("Back", choices.transform, wall, "onBackButtonPress");
            wall.setWallPapersButton = Button("SetWallpaper", big.transform, wall, "SetWallpaper");
            big.SetActive(false);
            wall.text = Label("SaveText", go.transform);
            Button("Folder", go.transform, wall, "goToFolder");
            Button("Close", go.transform, self, "Close");
            go.SetActive(false);
        }
    }
}
