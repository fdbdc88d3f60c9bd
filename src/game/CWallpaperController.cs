/*
 * Drives a wallpaper gallery. Thumbnails load from jpg files under a relative resource folder, and
 * choosing one opens a large 1920x1080 preview. Picking a resolution copies that file into a
 * folder in the user's Documents, and a button sets the copy as the Windows desktop wallpaper. The
 * image name and resolution are kept in fields between these UI calls, so setPictureResolution
 * must run after showBigImage and before SetWallpaper.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;


namespace game
{
    public class CWallpaperController : MonoBehaviour 
    {
        public GameObject SmallePicturesPanel;
        public Panel BigPicturePanel;

        public Image BigPicture;
        public Button setWallPapersButton;

        public List<Image> small_images;
        public Text text;
        #region Api Import
        static readonly uint SPI_SETDESKWALLPAPER = 20;
        static readonly uint SPIF_UPDATEINIFILE = 0x1;
        static readonly uint SPIF_SENDWININICHANGE = 0x2;
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SystemParametersInfo(uint action, uint uParam, string vParam, uint winIni);
        #endregion

        string resource_path = "assets/wallpapers/";
        private string save_to_str;
        private string document_path;
       

        private string  imageName;
        private string resolution;

        void Awake()
        {
            document_path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            save_to_str = TextReplaceController.getTextWithParameter<string>("saveTo", Application.productName + "_Wallpapers");
            // The trailing slash matters, because later paths are built by plain string
            // concatenation with file names.
            document_path = Path.Combine(document_path, Application.productName + "_Wallpapers/");
            Directory.CreateDirectory(document_path);
        }

	    void Start ()
        {
            foreach (var image in small_images)
            {
                // Each thumbnail file is named after its Image object: an object named X loads
                // "assets/wallpapers/X.jpg".
                var path_str = resource_path + image.gameObject.name + ".jpg";
                Debug.Log("Load Sprite");
                Debug.Log("image name :" + path_str);
                Debug.Log("image exist :" + File.Exists(path_str));

                image.sprite = CommonIncludes.LoadNewSprite(resource_path + image.gameObject.name + ".jpg");
                Debug.Log("result :" + image.sprite);
            }
	    }

        void OnEnable()
        {
            hideBigImage();
        }

        public void showBigImage(Image image)
        {
            imageName = image.gameObject.name;
            // Removes exactly 9 characters starting at the last '(', so "forest(640x360)" becomes
            // "forest". A name without '(', or with a shorter suffix, makes Remove throw
            // ArgumentOutOfRangeException.
            imageName = imageName.Remove(imageName.LastIndexOf('('),9);
            BigPicture.sprite = CommonIncludes.LoadNewSprite(resource_path + imageName + "(1920x1080).jpg");
            // Stays disabled until setPictureResolution picks a resolution.
            setWallPapersButton.interactable = false;
            changeState(true);
        }

        public void hideBigImage()
        {
            changeState(false);
            // Releases the texture and the sprite made by showBigImage before dropping the reference.
            if (BigPicture.sprite)
            {
                Destroy(BigPicture.sprite.texture);
                Destroy(BigPicture.sprite);
            }
            BigPicture.sprite = null;
        }

        void changeState(bool isBigButtonActiv)
        {
            if (isBigButtonActiv)
                BigPicturePanel.Open();
            else
                BigPicturePanel.Close();
            SmallePicturesPanel.SetActive(!isBigButtonActiv);
        }

        public void setPictureResolution(string res)
        {
            text.text = save_to_str;
            // Resolution choices count only while the large preview is open.
            if (!BigPicturePanel.isCurent)
                return;
            resolution = res;
            // res is appended as is, so it has to match the resource file's suffix. An existing
            // copy in Documents is kept and a missing resource is skipped, yet the button is
            // enabled in either case.
            if (!File.Exists(document_path + getFullName()))
            {
                if(File.Exists(resource_path + getFullName()))
                    File.Copy(resource_path + getFullName(), document_path + getFullName());
            }
            setWallPapersButton.interactable = true;
        }

        public void onBackButtonPress()
        {
            if (BigPicturePanel.isCurent)
            {
                hideBigImage();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void goToFolder()
        {
            // The folder may have been deleted since Awake.
            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            // Process.Start hands the folder path to the shell, which opens it in the file
            // browser.
            System.Diagnostics.Process.Start(document_path);
        }

        private string getFullName()
        {
            return imageName + resolution + ".jpg";
        }

        public void SetWallpaper()
        {
            string path = document_path + getFullName(); 
            SetWallpaper(path);
        }

        void SetWallpaper(string path)
        {
            // SPI_SETDESKWALLPAPER sets the wallpaper from path. The flags write the change to the
            // user profile and broadcast it to other windows.
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }
    }
}
