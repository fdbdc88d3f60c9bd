/*
 * Counts play time for the shard game and demotes the medal from gold to silver to bronze to none
 * as each phase's time runs out. It drains TimerImage across the phases and drops a star at each
 * demotion. Counting stops while the controller is paused, and AddTime pushes back the current
 * phase's deadline. On Easy, time is still counted but no medal is lost.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniGames;
using System.Collections.Generic;
using game;

namespace ShardGame{
    public class ShardTimer : MonoBehaviour, IMiniGameTimer {
        public float GoldTime = 60;
        public float SilverTime = 20;
        public float BronzeTime = 20;

        public Image TimerImage;
        public List<GameObject> Stars;
        private float currentTimer = 0;
        private int currentMedal = 3;
        private float fullTime = 0;

        ShardGameController controller;

        bool isRelaxMode = false;


        public int Medal { get { return currentMedal; } }
        public float FullTime { get {return fullTime; } }
        void Start() {
            controller = this.GetComponent<ShardGameController>();
            if(CProfileManager.isExist())
                isRelaxMode = CProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY;
            else
                isRelaxMode = false;
        }

        void Update() {
            if(controller.Pause)
                return;
            currentTimer += Time.deltaTime;
            fullTime += Time.deltaTime;
            if(isRelaxMode)
                return;
            // The bar spends half its length on gold and a quarter each on silver and bronze. With
            // GoldTime 60 the bar shows 0.75 after 30 s, and silver starts at 0.5.
            if(currentMedal == 3) {
                if(currentTimer < GoldTime)
                    TimerImage.fillAmount = 1 - currentTimer / (GoldTime * 2);
                else
                    removeMedal();
            } else if(currentMedal == 2) {
                if(currentTimer < SilverTime)
                    TimerImage.fillAmount = 0.5f - currentTimer / (SilverTime * 4);
                else
                    removeMedal();
            } else if(currentMedal == 1) {
                if(currentTimer < BronzeTime)
                    TimerImage.fillAmount = 0.25f - currentTimer / (BronzeTime * 4);
                else
                    removeMedal();
            }
        }

        public void AddTime(float delta) {
            // Lowering currentTimer lengthens only the current medal phase.
            currentTimer -= delta;
        }

        void removeMedal() {
            --currentMedal;
            currentTimer = 0;
            // The index is the medal just lost, after the decrement, so losing gold animates
            // Stars[2] and losing bronze animates Stars[0]. Stars needs three entries.
            var star = Stars[currentMedal];
            var rect = star.GetComponent<RectTransform>();
            var img = star.GetComponent<Image>();
            var pos = rect.localPosition;
            var endPos = new Vector3(pos.x, pos.y - 50, pos.z);
            StartCoroutine(CommonIncludes.universalLerp(pos, endPos, 0.25f, p => rect.localPosition = p));
            StartCoroutine(CommonIncludes.universalLerp(1, 0, 0.25f, a => img.color = new Color(1,1, 1, a)));
        }
    }
}
