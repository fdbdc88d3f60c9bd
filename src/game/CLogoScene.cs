/*
 * Plays a sequence of splash logos listed in an XML file, then moves to the main menu. Start loads
 * each usable Logo entry into three parallel lists: sprite, display time in milliseconds, and
 * skippable flag. nextLogo steps through those lists and destroys the previous sprite each time.
 * Update fades each logo in and out and advances when its time runs out, or on any key if the logo
 * is skippable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace game
{
    public class CLogoScene : MonoBehaviour
    {
        public Image mainImage;

        public string subDirName = "assets/";
        public string configName = "logos/Logos.xml";

        public float timeToHide = 1.0f;
        private float midleTime = 0;
        private float curentTime = 0;
        private int curentIndex = -1;
        private bool curentSkippable;

        public List<Sprite> Sprites;
        private List<int> Times;
        private List<bool> Skippables;

        private Color fadeColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);


        void Start()
        {
            Sprites = new List<Sprite>();
            Times = new List<int>();
            Skippables = new List<bool>();

            if (File.Exists(subDirName + configName))
            {
                string configText;
                using (StreamReader sr = new StreamReader(subDirName + configName))
                    configText = sr.ReadToEnd();

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps the parser from fetching external DTDs or entities
                // referenced by the file.
                xmlDoc.XmlResolver = null;
                Debug.Log(configText);
                xmlDoc.LoadXml(configText); // load the file.
                if (xmlDoc.DocumentElement.Name == "Logos")
                {
                    foreach (XmlNode node in xmlDoc.DocumentElement)
                    {
                        if (node.Name != "Logo")
                            continue;
                        // Attributes are read by position, not by name: image path under assets/,
                        // time in milliseconds, then a flag that counts as true when its value
                        // starts with 't'.
                        if (node.Attributes.Count < 3)
                            continue;
                        
                        string imageName = subDirName + node.Attributes[0].Value;
                        
                        if (!File.Exists(imageName))
                            continue;
                        
                        Sprites.Add(CommonIncludes.LoadNewSprite(imageName));
                        Times.Add(int.Parse(node.Attributes[1].Value));
                        Skippables.Add(node.Attributes[2].Value[0] == 't');
                    }
                }
            }
            nextLogo();

            // Lengthens only the first logo. Because midleTime is unchanged, its alpha starts
            // below zero, so the logo stays hidden about 0.5 s before fading in.
            curentTime += 0.5f;
        }

        void nextLogo()
        {
            if (curentIndex >= 0)
                Destroy(Sprites[curentIndex]);

            curentIndex++;
            if (curentIndex >= Sprites.Count)
            {
                CSceneManager.Instance.moveToScene("MainMenuScene");
                return;
            }
            startLogo(curentIndex);
        }

        void startLogo(int index)
        {
            mainImage.color = fadeColor;
            mainImage.sprite = Sprites[index];
            curentSkippable = Skippables[index];
            curentTime = Times[index] / 1000.0f + timeToHide * 2.0f;
            midleTime = curentTime/ 2.0f;
        }

        void Update()
        {
            if (Input.anyKeyDown && curentSkippable)
                nextLogo();

            curentTime -= Time.deltaTime;
            Color _color = fadeColor;
            // Alpha rises with elapsed time until the middle, then falls with the time left. For
            // 2000 ms with timeToHide 1, curentTime starts at 4 with middle 2, so alpha is 0.5
            // after 0.5 s and again 0.5 s before the end, and above 1 in between.
            _color.a = (curentTime > midleTime ? midleTime * 2 - curentTime : curentTime) / timeToHide;

            mainImage.color = _color;
            if (curentTime < 0)
                nextLogo();

        }
    }
}
