/*
 * Runs the shard mini-game. It spawns Shard prefabs in timed waves at random free positions and
 * tracks which positions are taken. It routes score, bonus time and click sounds from shards to
 * ShardScore, ShardTimer and the sound manager. Reaching the score goal finishes the level once.
 * Pause is the flag that ShardTimer reads; PauseTime also sets Time.timeScale, and the in-game
 * menu toggles both.
 */
using game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ShardGame{
    public class ShardGameController : MonoBehaviour {
        public float PatternTime = 2;
        public List<int> Pattern;
        public List<Transform> Positions = new List<Transform>();
        public bool Pause { get; private set; }
        bool[] isFreePosition;
        public List<Shard> TargetPrefab;

		Transform TargetsConteiner;
        ShardScore score;

        private float PatternTimeLeft;
        private int patternIndex = 0;

        public GameObject InGameMenuPanel;
        

        bool LevelCompleted;
        public AudioClip ChipClick;
        private AudioSource audioSorce;
        public float time = 80.0f;
        void Awake() {
            this.audioSorce = this.gameObject.AddComponent<AudioSource>();
        }

        // Use this for initialization
        void Start() {
			// The level starts frozen, with timeScale 0 and Pause true. Update still runs, and
			// because the countdown starts at 0, the first wave spawns on the first frame even
			// while the game is frozen.
			PauseTime(true);

			TargetsConteiner = transform.Find ("Targets");
			score = GetComponentInChildren<ShardScore>();
            this.isFreePosition = new bool[this.Positions.Count];
            for(int i = 0; i < this.isFreePosition.Length; ++i) {
                this.isFreePosition[i] = true;
            }
            // Normal and Easy both add 20 to time; other difficulties keep the inspector value.
            switch(CProfileManager.CurrentProfileDifficulty){
                case DIFFICULTY_NAMES.NORMAL:
                this.time += 20;
                break;
                case DIFFICULTY_NAMES.EASY:
                this.time += 20;
                break;
            }
        }

        // Update is called once per frame
        void Update() {
            if(Input.GetKeyDown(KeyCode.Escape))
                ShowInGameMenu(true);
            PatternTimeLeft -= Time.deltaTime;
            if(PatternTimeLeft > 0)
                return;
            PatternTimeLeft += PatternTime;
            var free_indexes = new List<int>();
            for(int i = 0; i < Positions.Count; ++i) {
                if(!isFreePosition[i])
                    continue;
                free_indexes.Add(i);
            }
            int value = Pattern[patternIndex];
            ++patternIndex;
            if(patternIndex >= Pattern.Count) {
                patternIndex = 0;
            }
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
                // Tapped score shards fly here, to the score display. The bonus-time shard
                // replaces this with the Panel object's position.
                target.EndPosition = score.transform.position;
                timer += UnityEngine.Random.Range(0.1f, 0.2f);
            }
        }

        internal void ClickSound() {
            CSoundManager.StartSound(this, audioSorce, ChipClick, 0);
        }
        internal void FreePlace(int placeIndex) {
            isFreePosition[placeIndex] = true;
        }

        public void ChangeScore(int delta) {
            // ShardScore returns true once the score reaches NeedScore, which ends the level.
            if(score.ChangeScore(delta))
                FinishGame();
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
            // The guard makes sure the result is shown only once, even if the goal is reached
            // again, for example by several shards from one collect-all. Pause stops ShardTimer
            // and the countdown push stops new waves; timeScale is left unchanged.
            if(LevelCompleted)
                return;
            Pause = true;
            PatternTimeLeft = 100000;
            LevelCompleted = true;
            GetComponentInChildren<CLevelResult>(true).show();
        }

        public void ChangeTime(int delta) {
            GetComponent<ShardTimer>().AddTime(delta);
        }

        public void ShowInGameMenu(bool show) {
            // After the level is complete, Escape no longer opens the menu or changes time.
            if(LevelCompleted)
                return;
            InGameMenuPanel.SetActive(show);
            PauseTime(show);
        }

        public void PauseTime(bool pause) {
            // timeScale 0 also freezes the WaitForSeconds delays in shard coroutines and the shard
            // spin.
            Time.timeScale = pause ? 0 : 1;
            Pause = pause;
        }
    }
}
