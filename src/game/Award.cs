/*
 * Shows one achievement icon. parentStart caches the Image, greys it, and loads the thresholds for
 * the object's name, cut down to the number of sprites. setRichedValue lights the icon once any
 * threshold is reached and returns the next threshold to aim for, or 0 once the top one is
 * reached. Tip texts go into child Text objects found by name, and hovering darkens an icon that
 * is not yet lit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Award : MonoBehaviour
    {
        private Image self;
        public int lastValue;

        public List<Sprite> Sprites;
        private List<int> Levels;
        /// <summary>
        /// Black at about 20% alpha, used while the pointer is over an icon that is not yet lit.
        /// </summary>
        private Color startAlphaColor = new Color(0.0f, 0.0f, 0.0f, 50.0f / 255.0f);
        private Color shadowColor = new Color(0.6f, 0.6f, 0.6f);

        public string[] TipText;

        public void parentStart()
        {
            self = gameObject.GetComponent<Image>();
            self.color = shadowColor;

            TipText = new string[3];

            Levels = new List<int>();
            Levels.AddRange(CAwardLevelsHolder.Instance.getLevelsByShortName(gameObject.name));

            // Thresholds beyond the sprite count are dropped, so three sprites keep only the first
            // three levels.
            while (Levels.Count > Sprites.Count)
            {
                Levels.RemoveAt(Levels.Count - 1);
            }
        }

        public bool isGoldMedal()
        {
            // Gold means the highest threshold that was kept has been reached.
            return Levels[Levels.Count - 1] <= lastValue;
        }

        public int setRichedValue(int value)
        {
            lastValue = value;
            // The scan goes from the top. With levels 5, 10 and 20, a value of 12 lights the icon
            // and returns 20, a value of 25 returns 0, and a value of 3 leaves it grey and returns
            // 5.
            for (int i = Levels.Count - 1; i >= 0; i--)
            {
                if (value < Levels[i]) continue;

                self.color = Color.white;

                if (i == Levels.Count - 1) return 0;

                return Levels[i + 1];
            }

            return Levels[0];
        }

        internal void setFullTipText(string tipName, string tipText, string tipResult)
        {
            // The texts are stored in TipText even when the matching child is missing.
            TipText[0] = tipName;
            TipText[1] = tipText;
            TipText[2] = tipResult;

            FindTextAndFill("name", tipName);
            FindTextAndFill("text", tipText);
            FindTextAndFill("result", tipResult);
        }

        private void FindTextAndFill(string textName, string text)
        {
            var childTrans = transform.Find(textName);
            if (!childTrans) return;

            var textParam = childTrans.GetComponent<Text>();
            if (!textParam) return;

            textParam.text = text;
        }

        public void MouseOver()
        {
            // White marks a lit icon, and hovering never changes it.
            if (self.color == Color.white) return;
            self.color = startAlphaColor;
        }

        public void MouseExit()
        {
            if (self.color == Color.white) return;
            self.color = shadowColor;
        }
    }
}
