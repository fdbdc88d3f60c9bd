/*
 * Spawns targets in timed waves. Every PatternTime seconds Update reads the next Pattern entry,
 * picks random free spawn positions and instantiates Target prefabs there, marking each position
 * as taken. Each Target receives this controller and its position index, calls FreePlace when it
 * leaves or is tapped, and reports score changes through ChangeScore to the StarScore child.
 * FinishGame stops further waves by pushing the countdown far ahead and then shows the result
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniGame;
using game;

namespace BangGame{
    public class BangGameController : MonoBehaviour {
        public float PatternTime = 2;
        public List<int> Pattern;
        public List<Transform> Positions = new List<Transform>();
        public float PatternTimeLeft { get; private set; }
        /// <summary>
        /// One flag per entry of Positions, at the same index; true means no live target sits
        /// there. It is sized in Start, so Positions must be filled before then.
        /// </summary>
        bool[] isFreePosition;
        public List<Target> TargetPrefab;

        StarScore score;
        Text scoreText;

        int patternIndex = 0;
        // Use this for initialization
        Transform TargetsConteiner;
        void Start() {
            TargetsConteiner = transform.Find("Targets");
            scoreText = GetComponentInChildren<Text>();
            isFreePosition = new bool[Positions.Count];
            for(int i = 0; i < isFreePosition.Length; ++i) {
                isFreePosition[i] = true;
            }
            score = gameObject.GetComponentInChildren<StarScore>();
        }

        // Update is called once per frame
        void Update() {
            if(Input.GetKeyDown(KeyCode.Escape))
                GetComponentInChildren<InGameMenu>(true).showInGameMenu(true);
            PatternTimeLeft -= Time.deltaTime;
            if(PatternTimeLeft > 0)
                return;
            // Adding the period instead of resetting keeps the cadence: with PatternTime 2 and a
            // countdown that overshot to -0.05, the next wave comes in 1.95 seconds.
            PatternTimeLeft += PatternTime;
            // Rebuilt every wave. getFreeIndex removes each index it hands out, so two targets in
            // one wave never share a position.
            var free_indexes = new List<int>();
            for(int i = 0; i < Positions.Count; ++i) {
                if(!isFreePosition[i])
                    continue;
                free_indexes.Add(i);
            }
            // Each pattern entry is read digit by digit from the lowest: digit d spawns
            // TargetPrefab[d - 1], so 312 spawns prefab 1, then 0, then 2. A zero digit spawns
            // nothing, and digits beyond the free positions are dropped.
            int value = Pattern[patternIndex];
            ++patternIndex;
            if(patternIndex >= Pattern.Count) {
                patternIndex = 0;
            }
            // Start delay for each target in the wave, growing by 0.1 to 0.2 seconds per spawn so
            // the targets appear one after another.
            float timer = 0;
            while((value > 0) && (free_indexes.Count > 0)) {
                if(value % 10 == 0) { value /= 10; continue; }
                var target = Instantiate(TargetPrefab[value % 10 - 1]);
                value /= 10;
                int place_index = getFreeIndex(free_indexes);
                target.transform.position = Positions[place_index].position;
                isFreePosition[place_index] = false;
                target.ControllerStart(this, place_index, timer);
                target.transform.SetParent(TargetsConteiner);
                target.gameObject.SetActive(true);

                timer += UnityEngine.Random.Range(0.1f, 0.2f);
            }
        }
        public void ChangeScore(int delta) {
            score.ChangeScore(delta);
        }

        internal void FreePlace(int placeIndex) {
            isFreePosition[placeIndex] = true;
        }

        private int getFreeIndex(List<int> indexes) {
            if(indexes.Count <= 0)
                return -1;
            int random_num = UnityEngine.Random.Range(0, indexes.Count);
            int target_index = indexes[random_num];
            indexes.RemoveAt(random_num);
            return target_index;
        }

        public void FinishGame() {
            // Moves the next wave 100000 seconds away, which stops spawning while Update keeps
            // running.
            PatternTimeLeft = 100000;
            var resultPanel = transform.Find("Minigame_Interface").Find("level_result_panel");
            resultPanel.GetComponent<ResultPanel>().show();

        }
    }
}
