/*
 * Counts unpaused play time for the MajongController on the same object and takes away medal stars
 * as time runs out. Gold lasts GoldTime, then silver lasts SilverTime, then bronze lasts
 * BronzeTime, and each expiry slides down and fades out one star. The timer image drains in
 * stages: from 1 to 0.5 during gold, to 0.25 during silver, and to 0 during bronze. In relax mode,
 * set by EASY profile difficulty, total time is still kept but the medal never drops.
 */
using UnityEngine;
using game;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Majong
{
    public class MajongTimer : MonoBehaviour, MiniGames.IMiniGameTimer
    {
        public float GoldTime = 60, SilverTime = 20, BronzeTime = 20;

        public Image TimerImage;
        public List<GameObject> Stars;

        float currentTimer;

        /// <summary>
        /// Starts at 3. No branch handles 0, so once bronze runs out the medal stays at 0.
        /// </summary>
        int currentMedal = 3;
        public int Medal {
            get { return currentMedal; }
        }

        MajongController controller;

        /// <summary>
        /// Total unpaused time. It keeps counting in relax mode and after every medal is lost.
        /// </summary>
        float fullTime;
        public float FullTime
        {
            get { return fullTime; }
        }

        bool isRelaxMode = false;

        void Start()
        {
            controller = GetComponent<MajongController>();
            // Without a profile, relax mode is off.
            isRelaxMode = CProfileManager.isExist() ? (CProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY) : false;
        }

        void Update()
        {
            if (controller.Pause)
                return;

            currentTimer += Time.deltaTime;
            fullTime += Time.deltaTime;

            if (isRelaxMode)
                return;

            if (currentMedal == 3)
            {
                if (currentTimer < GoldTime) {
                    TimerImage.fillAmount = 1 - currentTimer / (GoldTime * 2);
                }
                else
                    removeMedal();
            }
            else if (currentMedal == 2)
            {
                if (currentTimer < SilverTime)
                {
                    TimerImage.fillAmount = 0.5f - currentTimer / (SilverTime * 4);
                }
                else
                    removeMedal();
            }
            else if (currentMedal == 1)
            {
                if (currentTimer < BronzeTime)
                {
                    TimerImage.fillAmount = 0.25f - currentTimer / (BronzeTime * 4);
                }
                else
                    removeMedal();
            }

        }

        void removeMedal()
        {
            currentMedal--;
            currentTimer = 0;
            // After the decrement, currentMedal indexes the star being lost, so the first expiry
            // hides Stars[2]. It slides 50 units down and fades out over 0.25 s.
            var rect = Stars[currentMedal].GetComponent<RectTransform>();
            var img = Stars[currentMedal].GetComponent<Image>();
            var lastpos = rect.localPosition;
            var nextpos = new Vector3(lastpos.x, lastpos.y-50, lastpos.z);
            StartCoroutine(CommonIncludes.universalLerp(lastpos, nextpos, 0.25f, delegate (Vector3 p) { rect.localPosition = p; }));
            StartCoroutine(CommonIncludes.universalLerp(1, 0, 0.25f, delegate (float a) { img.color = new Color(1, 1, 1, a); }));
        }
    }
}
