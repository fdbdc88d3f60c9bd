/*
 * Counts award progress during a level, tells the player when a goal is reached, and adds the
 * counts to the saved profile. addProgress raises a counter in level_awards. checkAchievment then
 * compares that counter plus the saved profile value with each matching entry in the static
 * Achievments list. When a goal is reached, it adds the counter to the profile at once and calls
 * showPanel, which queues the movePanel coroutine so notices follow each other instead of
 * overlapping. saveResults runs when the level ends: it adds all remaining counters to the profile
 * and sets them back to zero. OnLevelFinishedLoading finds the notice panel again after each scene
 * load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
    public class CInGameAwards : MonoBehaviour
    {
        /// <summary>
        /// Holds the counts gained in this level that are not yet in the profile. addProgress
        /// ignores names that are not keys. addExtraAwardProgress adds its level award as a new key
        /// through the indexer, and saveResults then saves it like the others.
        /// </summary>
        private Dictionary<string, int> level_awards;
        public static List<Achievment> Achievments;

        private RectTransform achievmentPanel;

        /// <summary>
        /// Each notice lasts showTime, split into three equal parts: slide in, hold, slide out.
        /// </summary>
        private float showTime = 3f;
        /// <summary>
        /// Unscaled time at which the most recently queued notice starts. showPanel uses it to put
        /// the next notice after it.
        /// </summary>
        private float lastStartTime;
        private float levelLoadTime;

        public List<string> award_medal_image;

        public static CInGameAwards Instance { get; private set; }

        void OnEnable()
        {
            Instance = this;
            award_medal_image = new List<string>();
            level_awards = new Dictionary<string, int>();

            level_awards.Add("ach_magicWand", 0);
            level_awards.Add("ach_stars", 0);
            level_awards.Add("ach_heand", 0);
            level_awards.Add("ach_nonMagicHeat", 0);
            level_awards.Add("ach_wreath", 0);
            level_awards.Add("ach_ghost", 0);
            level_awards.Add("ach_beer", 0);
            level_awards.Add("ach_food", 0);
            level_awards.Add("ach_gem", 0);
            level_awards.Add("ach_iron", 0);
            level_awards.Add("ach_gold", 0);
            level_awards.Add("ach_wood", 0);
            level_awards.Add("ach_cage", 0);
            level_awards.Add("ach_runes", 0);
            level_awards.Add("ach_staffLife", 0);
            level_awards.Add("ach_staffLifeDeath", 0);
            level_awards.Add("ach_swordFire", 0);
            level_awards.Add("ach_swordFireIce", 0);

#pragma warning disable 618
            // Subscribes each time the component is enabled and never unsubscribes, so repeated
            // enables add repeated handlers.
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
#pragma warning restore 618
        }

        public void saveResults()
        {
            // Runs first so the one-off award for this level is included in the totals below.
            addExtraAwardProgress(GameController.Current_level_number);

            // A level with no magic wand progress adds one to the non-magic count. addProgress may
            // show its notice at once.
            if (level_awards["ach_magicWand"] == 0)
                addProgress("ach_nonMagicHeat", 1);
            // A negative wand count is set to 0 so that adding it cannot lower the saved total.
            if (level_awards["ach_magicWand"] < 0)
                level_awards["ach_magicWand"] = 0;

            foreach (var level_award in level_awards)
                CProfileManager.setProperty(level_award.Key, CProfileManager.getProperty(level_award.Key) + level_award.Value);
            // Iterates over a copy of the keys, because changing values while enumerating the
            // dictionary itself would throw.
            foreach (var key in new List<string>(level_awards.Keys))
                level_awards[key] = 0;

            CProfileManager.saveProfile();
        }

        /// <summary>
        /// The time is recorded on every load, and showPanel uses it. If the panel is missing, the
        /// method returns and keeps the earlier reference. This return also skips the Map branch
        /// for a scene whose name contains both words.
        /// </summary>
        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            levelLoadTime = Time.unscaledTime;
            if (scene.name.Contains("level"))
            {
                var achievmentPanelObject = GameObject.Find("AchievmentPanel");
                if (!achievmentPanelObject)
                    return;
                achievmentPanel = achievmentPanelObject.GetComponent<RectTransform>();
            }

            if (scene.name.Contains("Map"))
            {
                // The Map scene also refreshes the awards display. Every object on this path must
                // exist, or the chained Find calls throw.
                GameObject.Find("Canvas_UI").transform.Find("Awards_panel").Find("Scroll View").Find("Viewport").Find("AwardsControl").GetComponent<AwardsControl>().setAwardsValue(true);

                var achievmentPanelObject = GameObject.Find("AchievmentPanel");
                if (!achievmentPanelObject)
                    return;
                achievmentPanel = achievmentPanelObject.GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Only the listed levels give a one-off award, with a count of 1. Any other level returns
        /// at once.
        /// </summary>
        void addExtraAwardProgress(int Lvl)
        {
            string award = string.Empty;

            switch (Lvl)
            {
                case 3:
                    award = "ach_tree";
                    break;
                case 4:
                    award = "ach_warlock";
                    break;
                case 7:
                    award = "ach_goddess";
                    break;
                case 8:
                    award = "ach_stalactite";
                    break;
                case 9:
                    award = "ach_sqordAndStaff";
                    break;
                case 17:
                    award = "ach_lotus";
                    break;
                case 25:
                    award = "ach_hostage";
                    break;
                case 32:
                    award = "ach_restore";
                    break;
                case 44:
                    award = "ach_dispel";
                    break;
                case 52:
                    award = "ach_punishment";
                    break;
                default:
                    return;
            }

            if (award != string.Empty)
                level_awards[award] = 1;

            checkAchievment(award);
        }

        public void addProgress(ResourceList resList)
        {
            foreach (var res in resList)
            {
                // Turns a resource sprite name into an award key; for example "wood_res" becomes
                // "ach_wood". Resources whose key is not tracked are dropped by the overload
                // below.
                var resName = "ach_" + res.Key.name.Replace("_res", string.Empty);
                addProgress(resName, res.Value);
            }
        }

        public void addProgress(string _name, int _count)
        {
            if (!level_awards.ContainsKey(_name))
                return;
            level_awards[_name] += _count;
            checkAchievment(_name);
        }

        /// <summary>
        /// Returns without doing anything until a panel is found and Achievments is set. Progress
        /// still stays in level_awards until saveResults.
        /// </summary>
        void checkAchievment(string _name)
        {
            if (achievmentPanel == null)
                return;
            if (Achievments == null)
                return;

            for (int i = 0; i < Achievments.Count; i++)
            {
                Achievment achievment = Achievments[i];
                if (_name != achievment.Need)
                    continue;

                // Example: NeedCount 10, saved value 7 and current 3 give 10, which is not more
                // than 10, so the goal counts as complete.
                int current = level_awards[_name];
                int old = CProfileManager.getProperty(_name);

                if (achievment.isComplete)
                    continue;

                if (achievment.NeedCount > current + old)
                    continue;

                achievment.isComplete = true;
                // Stores the updated entry back at index i so the list keeps the completed state.
                Achievments[i] = achievment;

                // The count is added to the profile and zeroed here so saveResults does not add it
                // a second time.
                CProfileManager.setProperty(_name, CProfileManager.getProperty(_name) + level_awards[_name]);
                CProfileManager.saveProfile();
                level_awards[_name] = 0;
                showPanel(achievment, achievmentPanel);
            }
        }

        void showPanel(Achievment achiev, RectTransform panel)
        {
            // Time left until the previous notice ends. Example: it started at 10 s and now is 11
            // s, so 10 + 3 − 11 = 2 s to wait. A negative value means no wait.
            float waitTime = lastStartTime + showTime - Time.unscaledTime;
            if (Time.timeSinceLevelLoad < 2f && lastStartTime < levelLoadTime)
            {
                // Within the first 2 s after a load a wait left from before the load gets shorter
                // by the time still left; at 0.5 s it drops by 1.5 s. A notice queued in this
                // scene keeps its whole wait.
                waitTime += Time.timeSinceLevelLoad - 2f;
            }
            StartCoroutine(movePanel(achiev, waitTime, panel));
            // The next notice is queued after this one's delayed start.
            lastStartTime = Time.unscaledTime + Mathf.Max(waitTime, 0f);
        }

        IEnumerator movePanel(Achievment achiev, float waitTime, RectTransform panel)
        {
            if (waitTime > 0f)
                yield return new WaitForSecondsRealtime(waitTime);

            // The three phases each take one third of showTime, so 1 s each with the default
            // value.
            float timePart = showTime / 3f;

            panel.GetChild(0).GetComponent<Image>().sprite = achiev.Image;
            panel.GetChild(1).GetComponent<Text>().text = achiev.Name;

            // The panel slides up by its own height from x = 0 and then returns to its starting y.
            Vector2 minVector = new Vector2(0, panel.anchoredPosition.y);
            Vector2 maxVector = minVector + new Vector2(0, panel.sizeDelta.y);

            // Steps by each frame's unscaled delta, so the slide takes timePart at any frame rate.
            for (float t = 0f; t < timePart; t += Time.unscaledDeltaTime)
            {
                panel.anchoredPosition = Vector2.Lerp(minVector, maxVector, t / timePart);
                yield return null;
            }

            // Sets the exact end position, because the loop stops just before t reaches timePart.
            panel.anchoredPosition = maxVector;
            yield return new WaitForSecondsRealtime(timePart);

            // The slide back starts one frame in, since the panel already rests at maxVector.
            for (float t = Time.unscaledDeltaTime; t < timePart; t += Time.unscaledDeltaTime)
            {
                panel.anchoredPosition = Vector2.Lerp(maxVector, minVector, t / timePart);
                yield return null;
            }
            panel.anchoredPosition = minVector;
        }
    }
}
