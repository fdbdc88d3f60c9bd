/*
 * Reads the skill percentages saved in the profile shortly after the level starts and applies each
 * positive one. Skills 1, 4, 5 and 7 are stored as percentage properties for other code to read.
 * Skill 2 speeds up workers through CUnitController. Skills 3, 6, 8 and 9 add an income percentage
 * for one base resource through CLevelController.
 */
using UnityEngine;
using System.Collections;

namespace game
{
    /// <summary>
    /// контроллирует прокачанные скилы, используется на игровом уровне для учета бонусов.
    /// </summary>
    public class CInGameHeroSkills : MonoBehaviour
    {
        /// <summary>
        /// A float value, so the division in workerFastSpeed is done in floating point.
        /// </summary>
        const float allPercent = 100f; 

        public static CInGameHeroSkills Instance { get; private set; }

        /// <summary>
        /// These percentages stay 0 unless the matching profile skill is positive.
        /// </summary>
        public int rain_shtorm_timer_percent { get; private set; }  //skill1
        public int sun_rainbow_timer_percent { get; private set; }  //skill7
        public int wind_moon_timer_percent { get; private set; }    //skill5

        public int skill_bonus_time_percent { get; private set; }   //skill4

        void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(enableSkills());
        }

        IEnumerator enableSkills()
        {
            // Waits 0.1 s of scaled time before reading the profile. The CUnitController and
            // CLevelController instances must exist by then.
            yield return new WaitForSeconds(0.1f);
            for (int i = 1; i <= 9; i++)
            {
                // Reads the profile properties skill1_percent to skill9_percent. Without a profile
                // every value is 0, so all skills are skipped.
                int skill_percent = (CProfileManager.isExist()) ? CProfileManager.getProperty("skill" + i + "_percent"): 0;
                if (skill_percent <= 0)
                    continue;

                switch (i)
                {
                    case 1:
                        rain_shtorm_timer_percent = skill_percent;
                        break;
                    case 2:
                        workerFastSpeed(skill_percent);
                        break;
                    case 3:
                        // Skills 3, 6, 8 and 9 match ResourceList.BaseResources indices 0 to 3 in
                        // that order.
                        moreResources(skill_percent, ResourceList.BaseResources[0]);
                        break;
                    case 4:
                        skill_bonus_time_percent = skill_percent;
                        break;
                    case 5:
                        wind_moon_timer_percent = skill_percent;
                        break;
                    case 6:
                        moreResources(skill_percent, ResourceList.BaseResources[1]);
                        break;
                    case 7:
                        sun_rainbow_timer_percent = skill_percent;
                        break;
                    case 8:
                        moreResources(skill_percent, ResourceList.BaseResources[2]);
                        break;
                    case 9:
                        moreResources(skill_percent, ResourceList.BaseResources[3]);
                        break;
                }

            }
            yield break;
        }

        void workerFastSpeed(int skill_percent)
        {
            // Adds default_speed × percent / 100. Example: a default speed of 2 at 25 % adds 0.5.
            CUnitController.Instance.speedUp(CUnitController.Instance.default_speed * skill_percent / allPercent, true);
        }

        void moreResources(int skill_percent, Sprite type)
        {
            CLevelController.Instance.addBonusIncomeResourcePercent(type, skill_percent);
        }
    }
}
