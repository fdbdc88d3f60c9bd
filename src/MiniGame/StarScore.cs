/*
 * Tracks a non-negative score and shows it as text and as two filling stars. The silver threshold
 * is NeedToGold - 10, floored at 0, and on easy difficulty NeedToGold becomes 0, so any score
 * earns gold. getCurenResult maps the score to 2, 1 or 0 for gold, silver or neither.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace MiniGame
{
    public class StarScore : MonoBehaviour
    {
        public int NeedToGold;
        private int curentScore;
        private int NeedToSilver;

        private Image SilverStar;
        private Image GoldStar;
        private Text Count;

        private int deltaSilverGold = 10;

        private void Awake()
        {
            if ( CProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY )
            {
                NeedToGold = 0;
            }

            NeedToSilver = NeedToGold - deltaSilverGold;
            if (NeedToSilver < 0)
            {
                NeedToSilver = 0;
            }

            Image[] images = GetComponentsInChildren<Image>();

            // Uses the second and third Image found on this object and its children.
            SilverStar = images[1];
            GoldStar = images[2];
            Count = GetComponentInChildren<Text>();
        }

        void Start()
        {
            ChangeScore(0);
            
        }

        public void ChangeScore(int delta)
        {
            curentScore += delta;
            if (curentScore < 0)
            {
                curentScore = 0;
            }

            // With NeedToSilver at 0 silver is earned from the start, so its star is full.
            SilverStar.fillAmount = NeedToSilver > 0 ? (float)curentScore / NeedToSilver : 1f;
            // Gold fills over the 10 points above silver; e.g. with gold at 30, silver at 20 and a
            // score of 25, the silver fill is 1.25 and the gold fill 0.5.
            GoldStar.fillAmount = ((float)curentScore - NeedToSilver) / deltaSilverGold;

            Count.text = curentScore.ToString();
        }

        public int getCurenResult()
        {
            // With NeedToGold at 10 or less silver is 0, so any score is at least silver.
            if (NeedToGold <= curentScore)
            {
                return 2;
            }
            if (NeedToSilver <= curentScore)
            {
                return 1;
            }

            return 0;
        }
    }
}
