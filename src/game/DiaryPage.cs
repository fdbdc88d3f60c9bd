/*
 * Holds one diary page's content; LocalizeAllText replaces the Name and MainText keys with their
 * looked-up text in place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
    public class DiaryPage : MonoBehaviour {
        public string Name;
        public Sprite Photo;
        public string MainText;
        public Sprite ExtraImage;

        public void LocalizeAllText() {
            Name = TextReplaceController.getTextByKey(Name);
            MainText = TextReplaceController.getTextByKey(MainText);
        }
    }
}
