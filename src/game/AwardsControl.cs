/*
 * Fills a panel of Award children from profile progress and, the first time, builds the global
 * achievement list. Awake collects the awards, including inactive ones. Each enable reruns
 * setAwardsValue, which builds CInGameAwards.Achievments only while it is still null. On its first
 * Start the panel hides itself: it moves away for a frame, is deactivated, and then gets its
 * original anchored position back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class AwardsControl : MonoBehaviour
    {
        private readonly List<Award> Awards = new List<Award>(30);
        bool isFirstTime = true;

        private Vector3 normalSize = new Vector3(1, 1, 1);
        private Vector3 bigSise = new Vector3(1.05f, 1.05f, 1.05f);

        private void Awake()
        {
            Awards.AddRange(gameObject.GetComponentsInChildren<Award>(true));
        }

        void Start()
        {
            if (isFirstTime)
            {
                StartCoroutine(Off());
                isFirstTime = false;
            }
        }

        IEnumerator Off()
        {
            // The panel is the object three levels up from this one.
            var rect = transform.parent.parent.parent.GetComponent<RectTransform>();
            var startPos = rect.anchoredPosition3D;
            rect.position = new Vector3(100, 100, 100);
            yield return new WaitForEndOfFrame();
            rect.gameObject.SetActive(false);
            rect.anchoredPosition3D = startPos;
        }

        private void OnEnable()
        {
            // Only the first enable, while the global list is null, builds it. Later enables just
            // refresh each award's levels, colour and texts.
            setAwardsValue(CInGameAwards.Achievments == null);
        }

        public void setAwardsValue(bool setGlobalAchievment)
        {
            if (setGlobalAchievment)
                CInGameAwards.Achievments = new List<Achievment>(Awards.Count);

            var goldAwardsCount = 0;

            foreach (var award in Awards)
            {
                award.parentStart();
                var awardName = award.gameObject.name;
                var profileKey = awardName;

                // A name with two or more underscores loses its last segment to form the profile
                // key, so "a_b_2" reads "a_b" while "a_b" stays unchanged. Several awards can
                // therefore share one counter.
                if (awardName.IndexOf('_', awardName.IndexOf('_') + 1) >= 0)
                    profileKey = awardName.Remove(awardName.LastIndexOf('_'));

                var SumValue = CProfileManager.getProperty(profileKey);

                // The result is the next threshold, or 0 once the top one is reached.
                var rishedAmount = award.setRichedValue(SumValue);

                if (award.isGoldMedal()) goldAwardsCount++;

                var tipText = TextReplaceController.getText("%" + awardName + "_text%");
                var tipName = TextReplaceController.getText("%" + awardName + "_name%");

                // When no next threshold is returned the progress line is left empty; otherwise it
                // shows something like 12/20.
                var tipResult = rishedAmount <= 0
                    ? string.Empty
                    : TextReplaceController.getTextWithParameter<string>("Collected", SumValue.ToString() + "/" + rishedAmount.ToString());

                award.setFullTipText(tipName, tipText, tipResult);

                if (!setGlobalAchievment) continue;
                // Awards with every level reached (next threshold 0) are left out of the global
                // list.
                if (rishedAmount == 0) continue;

                // The first child's Image sprite becomes the icon stored with the achievement.
                var sprite = award.gameObject.transform.GetChild(0).GetComponent<Image>().sprite;
                CInGameAwards.Achievments.Add(new Achievment(profileKey, Mathf.Abs(rishedAmount), sprite, tipName));
            }
        }
    }
}
