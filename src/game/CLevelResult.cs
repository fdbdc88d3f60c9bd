/*
 * Fills in and shows the end-of-level panel, then saves the results. It first saves the award
 * progress, then shows the level name, the time and the medals from the level timer or a minigame
 * timer, and stores the medal if it beats the saved one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLevelResult : MonoBehaviour
    {
        public Text title;
        public Text time_text;

        public void show()
        {
            gameObject.SetActive(true);
            if (CInGameAwards.Instance)
                CInGameAwards.Instance.saveResults();

            title.text = TextReplaceController.getLevelName(GameController.Current_level_number);

            int seconds = 0;
            int medal = 0;
            if (CLevelTiming.Instance)
            {
                // Example: 125 seconds is shown as "2:05".
                seconds = (int)(CLevelTiming.Instance.game_main_timer + CLevelTiming.Instance.externalChangedTime);
                medal = CLevelTiming.Instance.medal;
            }
            else if(transform.parent.GetComponent<MiniGames.IMiniGameTimer>() != null)
            {
                seconds = (int)transform.parent.GetComponent<MiniGames.IMiniGameTimer>().FullTime;
                medal = transform.parent.GetComponent<MiniGames.IMiniGameTimer>().Medal;
            }

            string time = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            time_text.text = TextReplaceController.getTextWithParameter("Time", time);

            var medals_transform = transform.Find("medals");
            // Children 3 to 5 are the medal images. Those above the earned count are dimmed, so
            // with a medal of 2 only child 5 is dimmed.
            for (int i = 3; i < 6; i++)
            {
                if (i < medal + 3)
                    continue;
                medals_transform.GetChild(i).GetComponent<Image>().color = new Color(0, 0, 0, 0.25f);
            }

            string property_level_medal = "level" + GameController.Current_level_number + "_medal";
            int saved_medal = CProfileManager.getProperty(property_level_medal);
            int new_medal = medal;
            // At least one medal is recorded. The saved value is only replaced by a higher one.
            if (new_medal <= 0)
                new_medal = 1;
            if (new_medal > saved_medal)
                CProfileManager.setProperty(property_level_medal, new_medal);
            CProfileManager.saveProfile();
        }
    }
}
