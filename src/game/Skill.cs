/*
 * Skill kinds with explicit values 0 to 11, plus a callback type that takes a name and a float
 * time cost.
 */
using UnityEngine;

namespace game
{
    public enum E_SKILL_TYPE
    {
        E_SKILL_FAST_SPEED = 0,
        E_SKILL_FREEZE = 1,
        E_SKILL_FAST_RES_GENERATE = 2,
        E_SKILL_PLUS_RES_3 = 3,
        E_SKILL_MORE_RES = 4,
        E_SKILL_PLUS_WORKER = 5,
        E_SKILL_PLUS_RES_6 = 6,
        E_SKILL_PLUS_FOOD_1 = 7,
        E_SKILL_PLUS_WOOD_1 = 8,
        E_SKILL_PLUS_IRON_1 = 9,
        E_SKILL_PLUS_GOLD_1 = 10,
        E_SKILL_PLUS_GEMS_1 = 11,
        /// <summary>
        /// E_LAST gets the value 12, one past the last explicit skill, so it equals the number of
        /// skills.
        /// </summary>
        E_LAST
    }

    public delegate void SkillDelegate(string f_name, float timeCost);
}
