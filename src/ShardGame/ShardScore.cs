/*
 * Keeps the shard game's score between 0 and NeedScore, fires an animator trigger on each change,
 * and shows progress by brightening the child Images in order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ShardGame{
	public class ShardScore : MonoBehaviour {
        public static readonly int trigerAddScore = Animator.StringToHash("AddScore");
        public static readonly int trigerSubScore = Animator.StringToHash("SubScore");
        Animator animator;
        public int NeedScore;
        int curentScore;
        Color brightColor = Color.white;
        Color darkColor = new Color(0.25f, 0.25f, 0.25f,0.5f);
        List<Image> Shards;

        // Use this for initialization
        void Start() {
            Shards = new List<Image>(transform.GetComponentsInChildren<Image>());
            this.animator = GetComponentInChildren<Animator>(true);
            animator.gameObject.SetActive(true);
            ChangeScore(0);

        }

        public bool ChangeScore(int delta) {
            bool goalReached = false;
            animator.SetTrigger(delta > 0 ? trigerAddScore : trigerSubScore);
            curentScore += delta;
            // The cap is applied before the floor. Reaching or passing NeedScore reports the goal,
            // however large the delta.
            if (curentScore >= NeedScore) {
                curentScore = NeedScore;
                goalReached = true;
            }
            if(curentScore < 0)
                curentScore = 0;
            // Each image gets t minus its index, clamped by Color.Lerp. With 4 images, NeedScore 8
            // and score 3, t is 1.5: the first image is bright, the second half lit and the rest
            // dark.
            float t = (float)(Shards.Count * curentScore) / NeedScore;
            for(int i = 0;i<Shards.Count;++i) {
                Shards[i].color = Color.Lerp(darkColor, brightColor, t);
                t -= 1;
            }
            return goalReached;
        }
    }
}
