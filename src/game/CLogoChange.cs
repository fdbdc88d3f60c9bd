/*
 * If both the config text file and the logo file it names exist, replaces this object's Image
 * sprite with that logo and resizes the image to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace game
{
    public class CLogoChange : MonoBehaviour
    {
        string configName = "assets/strings/Config.xml";
        string subDirName = "assets/logos/";

        void Start()
        { 
            LoadLogoSprite();
        }
        void LoadLogoSprite()
        {
            string logoName = getLogoName(configName);
            if (!File.Exists(subDirName + logoName))
                return;
            
            Image image = GetComponent<Image>();
            image.sprite = CommonIncludes.LoadNewSprite(subDirName + logoName);
            image.SetNativeSize();
        }

        string getLogoName(string configName)
        {
            if (!File.Exists(configName))
                return string.Empty;
            
            string content = File.ReadAllText(configName);
            int index = content.IndexOf("InGameLogo Name");
            if (index < 0)
                return string.Empty;
            
            // For text such as InGameLogo Name="logo.png", this points just past the first quote
            // after the match, and the name runs to the next quote, giving logo.png.
            index = content.IndexOf('"', index) + 1;
            // 0 means no quote was found.
            if (index <= 0)
                return string.Empty;

            int length = content.IndexOf('"', index) - index;
            if (length < 0)
                return string.Empty;

            return content.Substring(index, length);
        }
    }
}
