/*
 * Shows the end-of-level panel. It saves in-game awards when that instance exists and titles the
 * panel with the current level's name. It then reads the medal from a sibling StarScore, darkens
 * the medals not earned and stores the result in the profile when it beats the saved one.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace MiniGame
{
    public class ResultPanel : MonoBehaviour
    {
        public Text title;
        public Text time_text;

        public void show()
        {
            this.gameObject.SetActive(true);

            if (CInGameAwards.Instance)
            {
                CInGameAwards.Instance.saveResults();
            }
            title.text = TextReplaceController.getLevelName(GameController.Current_level_number);
            
            StarScore starScore = this.transform.parent.GetComponentInChildren<StarScore>();

            int medal = starScore.getCurenResult();

            // getCurenResult gives 0 to 2, so after this clamp medal also indexes names and the
            // medal images.
            if (medal < 0)
            {
                medal = 0;
            }

            // All three keys are equal, so every medal shows the same message.
            string[] names = new string[] { "Congrats_nothing", "Congrats_nothing", "Congrats_nothing" };

            Text congratsText = transform.Find("congrats_text").GetComponent<Text>();
            congratsText.text = TextReplaceController.getTextByKey(names[medal]);

            Transform medals = transform.Find("medals");
            for (int i = 0; i < 3; i++)
            {
                // Images up to the medal index stay as they are; e.g. medal 1 darkens only image
                // 2.
                if (i <= medal)
                {
                    continue;
                }

                medals.GetChild(i).GetComponent<Image>().color = new Color(0, 0, 0, .25f);

            }

            string medalKey = "level" + GameController.Current_level_number + "_medal";

            int savedMedal = CProfileManager.getProperty(medalKey);

            // The profile stores medal + 1 (1 to 3), so 0 means not played; MapDiary counts any
            // value above 0 as done.
            int curentMedal = medal + 1;
            if (curentMedal <= 0)
            {
                curentMedal = 1;
            }
            // if curentMedal < savedMedal it means that value was changed during gameplay
            if (curentMedal > savedMedal)
            {
                CProfileManager.setProperty(medalKey, curentMedal);
            }

            // The profile is saved even when the medal is unchanged.
            CProfileManager.saveProfile();
        }
    }
}
